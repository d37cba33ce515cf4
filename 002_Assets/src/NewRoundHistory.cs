/*
 * Writes a round separator label, e.g. round 3 reads "-----------3 -----------".
 */
using UnityEngine;
using UnityEngine.UI;

public class NewRoundHistory : MonoBehaviour
{
    [SerializeField] public Text Number;

    public void Setup(int currentRoundIndex)
    {
        Number.text = "-----------" + currentRoundIndex.ToString() + " -----------";
    }
}

// Stand-in for UniRate (the rate-this-app prompt): no store exists, so asking for a rating is only logged.
using UnityEngine;

public class UniRate : MonoBehaviour
{
    static UniRate instance;

    /// <summary>The one UniRate object, created on first use.</summary>
    public static UniRate Instance
    {
        get
        {
            if (instance == null) instance = new GameObject("UniRate").AddComponent<UniRate>();
            return instance;
        }
    }

    public void RateIfNetworkAvailable() { Debug.Log("UniRate: would ask the player to rate the game"); }
}

/*
 * A token that follows the pointer during a drag and remembers the StockCounter that spawned it. A
 * drop target calls DragSuccess on it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StockToken : MonoBehaviour
{
    public StockCounter stockCounter;
    public int StockIndex;

	void Start () {

	}
	
	void Update () {
	
	}

    public void DragSuccess()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Drop");
        // After any successful drop, this counter's later drags may start in either direction.
        stockCounter.DragTriggerDir = DragTriggerDir.Both;
        stockCounter.DragSuccess();
        stockCounter.DragState = DragState.Waiting;
        GetComponent<Image>().raycastTarget = true;
        TrashMan.despawn(gameObject);
    }
}

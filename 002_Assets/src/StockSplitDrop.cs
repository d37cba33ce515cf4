/*
 * A drop target that accepts only tokens dragged from split counters, which are not undo counters.
 * It marks the drag as successful and registers the token's stock with SellingController as a
 * downgrade.
 */
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.EventSystems;

public class StockSplitDrop : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        if(StockCounter.draggedObject.stockCounter.IsUndo)
        {
            return;
        }
        if (StockCounter.draggedObject.stockCounter.IsSplit)
        {
            StockCounter.draggedObject.DragSuccess();
            SellingController._.AddToSell(StockCounter.draggedObject.StockIndex, SellingController.SellOption.Downgrade);
        }
    }
}

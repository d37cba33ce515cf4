/// <summary>
/// Where a drag of a card or token stands: Waiting (nothing pressed; the default), TriggerDist
/// (pressed, the pointer has not yet moved far enough), Dragging (the object follows the
/// pointer), NoLongClick (the pointer moved in a direction the object may not be dragged, so the
/// gesture is left to the scroll view).
/// </summary>
public enum DragState
{
    Waiting = 0,
    TriggerDist = 1,
    Dragging = 2,
    NoLongClick = 3
}

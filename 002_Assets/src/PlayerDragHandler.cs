using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Lets a player entry of the new-game screen be dragged onto a seat (a PlayerDropHandler).
/// Dragging starts once the pointer has moved ParameterHolder.DragTriggerDist in an allowed
/// direction (DragTriggerDir); a move the other way is left to the list's ScrollRect. An entry
/// dropped beside the seats leaves its seat for the list (the own player goes back to its seat),
/// one taken from the list slides back.
/// </summary>
[RequireComponent(typeof(MenuPlayer))]
public class PlayerDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public DragTriggerDir DragTriggerDir = DragTriggerDir.Both;
    public DragState DragState;

    /// <summary>The handler whose gesture is under way; only one entry is dragged at a time.</summary>
    public static PlayerDragHandler draggedObject;

    private Vector3 startMousePosition;
    private Transform startParent;
    private int startIndex;
    private Vector2 startPosition;
    private int startSeat;
    private bool dropped;

    /// <summary>The entry that moves with the pointer: this one, or the copy a copy handler made.</summary>
    public MenuPlayer Dragged { get; private set; }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (draggedObject != null && draggedObject.DragState != DragState.Waiting)
            return;
        if (DragTriggerDir == DragTriggerDir.None)
            return;

        startMousePosition = Input.mousePosition;
        DragState = DragState.TriggerDist;
        draggedObject = this;
    }

    public void OnDrag(PointerEventData eventData)
    {
        var scrollRect = GetComponentInParent<ScrollRect>();

        if (draggedObject == this && DragState == DragState.TriggerDist)
        {
            Vector3 delta = Input.mousePosition - startMousePosition;
            float triggerDist = zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist;
            bool horizontal = Mathf.Abs(delta.x) >= triggerDist;
            bool vertical = !horizontal && Mathf.Abs(delta.y) >= triggerDist;

            if ((horizontal && (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Horizontal))
                || (vertical && (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Vertical)))
            {
                StartDragging();
                DragState = DragState.Dragging;
            }
            else if (horizontal || vertical)
            {
                DragState = DragState.NoLongClick;
            }
        }

        if (draggedObject == this && DragState == DragState.Dragging && Dragged != null)
        {
            FollowPointer();
        }
        else if (scrollRect != null)
        {
            // Entries catch the drag events, so a move that drags nothing is handed on for the
            // list to scroll.
            scrollRect.SendMessage("OnDrag", eventData);
        }
    }

    /// <summary>
    /// Called by the seat the entry was dropped on, before OnEndDrag.
    /// </summary>
    public void DragSuccess()
    {
        dropped = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (draggedObject != this)
            return;
        draggedObject = null;

        if (DragState == DragState.Dragging && Dragged != null)
        {
            SetRaycastTarget(Dragged, true);
            if (!dropped)
                DropOutside();
        }
        DragState = DragState.Waiting;
    }

    /// <summary>
    /// The entry that is moved: copy handlers hand out a new copy here.
    /// </summary>
    protected virtual MenuPlayer PickUp()
    {
        return GetComponent<MenuPlayer>();
    }

    private void StartDragging()
    {
        var manager = zfMonoBehaviourSingleton<NewGameManager>.Instance;
        dropped = false;
        Dragged = PickUp();

        var moved = Dragged.transform;
        startParent = moved.parent;
        startIndex = moved.GetSiblingIndex();
        startPosition = Dragged.GetComponent<RectTransform>().anchoredPosition;
        startSeat = manager.SeatOf(Dragged);

        // The entry draws above the lists while it is dragged; it must not catch the drop itself.
        moved.SetParent(manager.DragLayer != null ? manager.DragLayer : manager.transform, true);
        SetRaycastTarget(Dragged, false);
    }

    private void FollowPointer()
    {
        var manager = zfMonoBehaviourSingleton<zfTransitionQueueManager>.Instance;
        Canvas canvas = manager != null ? manager.GetComponent<Canvas>() : null;
        Vector3 pointer = Input.mousePosition;

        if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay && Camera.main != null)
        {
            pointer.z = canvas.planeDistance;
            Dragged.transform.position = Camera.main.ScreenToWorldPoint(pointer);
        }
        else
        {
            Dragged.transform.position = pointer;
        }
    }

    private void DropOutside()
    {
        var manager = zfMonoBehaviourSingleton<NewGameManager>.Instance;
        if (startSeat >= 0 && Dragged.IsOwnPlayer)
        {
            // The own player always takes part.
            manager.SetPlayer(Dragged, startSeat);
        }
        else if (startSeat >= 0 || Dragged != GetComponent<MenuPlayer>())
        {
            manager.RemovePlayer(Dragged);
        }
        else
        {
            // Back to its place in the list.
            var moved = Dragged.transform;
            moved.SetParent(startParent, true);
            moved.SetSiblingIndex(startIndex);
            Go.to(Dragged.GetComponent<RectTransform>(), zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig()
                .vector2Prop("anchoredPosition", startPosition)
                .setEaseType(GoEaseType.SineOut));
        }
    }

    private static void SetRaycastTarget(MenuPlayer player, bool on)
    {
        if (player == null)
            return;
        var group = player.GetComponent<CanvasGroup>();
        if (group != null)
            group.blocksRaycasts = on;
        var graphic = player.GetComponent<Graphic>();
        if (graphic != null)
            graphic.raycastTarget = on;
    }
}

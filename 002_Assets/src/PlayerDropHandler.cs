using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A seat on the new-game screen: takes the player entry dropped on it (Content) and shows the
/// empty-seat look while it has none.
/// </summary>
public class PlayerDropHandler : MonoBehaviour, IDropHandler
{
    [Tooltip("Shown while the seat is empty.")]
    public GameObject EmptySeat;

    [HideInInspector]
    public GameObject Content;

    public void OnDrop(PointerEventData eventData)
    {
        var drag = PlayerDragHandler.draggedObject;
        if (drag == null || drag.DragState != DragState.Dragging || drag.Dragged == null)
            return;

        var manager = zfMonoBehaviourSingleton<NewGameManager>.Instance;
        int seat = Array.IndexOf(manager.DropHandlers, gameObject);
        if (seat < 0)
            return;

        drag.DragSuccess();
        manager.SetPlayer(drag.Dragged, seat);
    }

    /// <summary>
    /// Forgets an entry that has been moved away from the seat, and shows the seat as empty or
    /// taken.
    /// </summary>
    public void CheckContent()
    {
        if (Content != null && Content.transform.parent != transform)
            Content = null;
        if (EmptySeat != null)
            EmptySeat.SetActive(Content == null);
    }
}

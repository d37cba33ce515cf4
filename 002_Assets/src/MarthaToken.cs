/*
 * Lets a UI element be dragged in allowed directions while letting other movement scroll its
 * enclosing ScrollRect. OnBeginDrag records the pointer and enters TriggerDist; OnDrag waits until
 * the pointer has moved DragTriggerDist in some axis, then either starts a real drag or hands the
 * gesture to the ScrollRect. A real drag saves the start layout, moves the element to the movement
 * layer and makes it follow the pointer. DragSuccess marks a drop as accepted; otherwise OnEndDrag
 * calls ReturnCard, which tweens it back. The static draggedObject keeps other tokens from
 * starting while one is busy.
 */
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Drag-Anker
/// </summary>
public class MarthaToken : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Pointer position at OnBeginDrag; OnDrag measures the trigger distance from it.
    /// </summary>
    private Vector3 startMousePosition;
    /// <summary>
    /// None disables dragging; ReturnCard sets it to None for the length of the return tween.
    /// </summary>
    public DragTriggerDir DragTriggerDir = DragTriggerDir.None;
    public DragState DragState;

    /// <summary>
    /// Shared by every token; a new drag can begin only when this is null or in Waiting.
    /// </summary>
    public static MarthaToken draggedObject;

    // Start Parameters
    private Transform startParentTransform;
    /// <summary>
    /// Anchored position, rotation, sibling index and uniform scale restored by ReturnCard.
    /// </summary>
    private Vector2 startPosition;
    private Vector3 startAngles;
    private int startIndex;
    private float startScale;
    /// <summary>
    /// Set by DragSuccess; it stops OnEndDrag from returning the card and StartDragging from
    /// overwriting the saved start values.
    /// </summary>
    public bool dragsuccess = false;

    /// <summary>
    /// OnBeginDrag is called, when the mouse button is pushed for the first time
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Another token that is still mid-gesture blocks this one.
        if (draggedObject != null && draggedObject.DragState != DragState.Waiting)
            return;

        if (this.DragTriggerDir == DragTriggerDir.None)
            return;

        startMousePosition = Input.mousePosition;
        this.DragState = DragState.TriggerDist;

        draggedObject = this;
    }

    /// <summary>
    /// StartDragging can only be called, when the distance exceeds ParameterHolder.Instance.DragTriggerDist
    /// </summary>
    private void StartDragging()
    {
        // After an accepted drop the earlier start values are kept rather than recaptured.
        if (!dragsuccess)
        {
            startParentTransform = this.transform.parent;
            startPosition = GetComponent<RectTransform>().anchoredPosition;
            startAngles = this.transform.localEulerAngles;
            startIndex = this.transform.GetSiblingIndex();
            startScale = this.transform.localScale.x;
        }

        MarthaController._.ShowBroker(true);
        dragsuccess = false;
        // The true argument keeps the world position, so the element doesn't jump when it changes
        // parent.
        this.transform.SetParent(MovementLayerManager.Instance.transform, true);
        // With raycasts off, pointer hits go to whatever lies under the dragged element.
        GetComponent<Image>().raycastTarget = false;
    }

    /// <summary>
    /// OnDrag should only be called on draggedObject, because there will be an empty OnDrag-Event for all other objects, while the object with draggedObject Dragging is still active.
    /// This enables the cancellation of the PointerEventData of all other objects.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
        if (draggedObject == null)
            return;

        var scrollRect = GetComponentInParent<ScrollRect>();

        // Once a gesture is handed to scrolling, this token ignores it until it ends.
        if (this.DragState == DragState.NoLongClick)
        {
            return;
        }
        else if (this.DragState == DragState.TriggerDist)
        {
            Vector3 delta = Input.mousePosition - startMousePosition;

            // Horizontal is tested first, so with a threshold of 10 and a delta of (12, 15) the
            // horizontal rule decides.
            if (Mathf.Abs(delta.x) >= ParameterHolder.Instance.DragTriggerDist)
            {
                if (this.DragTriggerDir == DragTriggerDir.Both || this.DragTriggerDir == DragTriggerDir.Horizontal)
                {
                    StartDragging();
                    this.DragState = DragState.Dragging;
                }
                else
                {
                    // The direction isn't allowed, so this event goes to the enclosing ScrollRect.
                    this.DragState = DragState.NoLongClick;
                    if (scrollRect != null)
                        scrollRect.SendMessage("OnDrag", eventData);
                }
            }
            else if (Mathf.Abs(delta.y) >= ParameterHolder.Instance.DragTriggerDist)
            {
                if (this.DragTriggerDir == DragTriggerDir.Both || this.DragTriggerDir == DragTriggerDir.Vertical)
                {
                    StartDragging();
                    this.DragState = DragState.Dragging;
                }
                else
                {
                    this.DragState = DragState.NoLongClick;
                    if (scrollRect != null)
                        scrollRect.SendMessage("OnDrag", eventData);
                }
            }
            else if (scrollRect != null)
            {
                // Below the threshold, movement is passed on for scrolling.
                scrollRect.SendMessage("OnDrag", eventData);
            }
            return;
        }
        else if (this.DragState == DragState.Dragging)
        {
            // How the pointer maps to a position depends on that canvas's render mode.
            Canvas canvas = zfTransitionQueueManager._.GetComponent<Canvas>();

            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                var v3 = Input.mousePosition + new Vector3(0, 25, 0);
                // Setting z to the plane distance puts ScreenToWorldPoint on the canvas plane; the
                // element sits 25 pixels above the pointer.
                v3.z = canvas.planeDistance;
                transform.position = Camera.main.ScreenToWorldPoint(v3);
            }
            else if (canvas.renderMode == RenderMode.WorldSpace)
            {
                var v3 = Input.mousePosition + new Vector3(0, 40, 0);
                v3.z = canvas.planeDistance;
                // In world space the point is scaled by 5.3 and z is taken from the movement
                // layer.
                var pos = Camera.main.ScreenToWorldPoint(v3) * 5.3f;
                pos.z = MovementLayerManager._.transform.position.z;
                transform.position = pos;
            }
            else
                transform.position =  Input.mousePosition + new Vector3(0, 25, 0);
        }
    }

    /// <summary>
    /// Marks the drag as successful. This method is called with the target index, or -1.
    /// </summary>
    public void DragSuccess(int index)
    {
        // Waiting lets any token start the next drag.
        dragsuccess = true;
        this.DragState = DragState.Waiting;
        // For -1 the broker stays shown.
        if (index != -1)
            MarthaController._.ShowBroker(false);
        MarthaController._.SetSource(true, index);
        GetComponent<Image>().raycastTarget = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (this.DragTriggerDir == DragTriggerDir.None)
            return;

        // Only a drag that reached Dragging without acceptance is returned; a gesture that never
        // passed the threshold just resets.
        if (this.DragState == DragState.Dragging && !dragsuccess)
        {
            ReturnCard();
        }
        else if (!dragsuccess)
        {
            this.DragState = DragState.Waiting;
        }
        else
        {
            this.DragState = DragState.Waiting;
        }
        GetComponent<Image>().raycastTarget = true;
    }

    /// <summary>
    /// Calls the return animation, which moves the card back to their startposition.
    /// </summary>
    public void ReturnCard()
    {
        // Blocks new drags until the tween completes.
        DragTriggerDir = DragTriggerDir.None;
        // Parent and sibling order are restored first, so the tweened anchoredPosition is relative
        // to the original parent.
        transform.SetParent(startParentTransform);
        transform.SetSiblingIndex(startIndex);
        MarthaController._.ShowBroker(false);
        MarthaController._.SetSource(false, -1);
        Go.to(transform.GetComponent<RectTransform>(),ParameterHolder.Instance.GUIMovementDuration,new GoTweenConfig()
            .vector2Prop("anchoredPosition", startPosition)
            .localEulerAngles(startAngles)
            .scale(startScale)
            .onComplete(tween=>{
                // The direction is set to Both here, not to its value before the return.
                DragTriggerDir = DragTriggerDir.Both;
                this.DragState = DragState.Waiting;
                GetComponent<Image>().raycastTarget = true;
            })
            );
    }

}

/*
 * Drives one draggable stack of stock in the UI. It shows an amount with an optional counter,
 * turns a long enough pointer move into a dragged token, and flies tokens along curved paths.
 * Setup sets the amount and fades, then calls Activate, which allows input only while the amount
 * is above zero. A drag moves from TriggerDist to Dragging or NoLongClick, and StartDragging takes
 * one unit off the stack. If no drop target calls DragSuccess before the drag ends, OnEndDrag
 * either asks a controller to undo or flies the token back and restores the unit. The static
 * draggedObject is shared by all counters, and a new drag is refused while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP.Model;

public class StockCounter : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Activate sets this to true and Deactivate sets it to false. Every drag handler returns at
    /// once while it is false.
    /// </summary>
    public bool Interactable;
    /// <summary>
    /// Passed to the undo calls in OnEndDrag.
    /// </summary>
    public int Index;
    public bool IsSplit;
    /// <summary>
    /// With IsUndo set, a drag that no drop target accepts calls an undo on a controller instead of
    /// returning the token. With IsSplit set (and IsUndo not), the downgrade target is shown while
    /// dragging.
    /// </summary>
    public bool IsUndo;
    public bool IsDownGrade;
    /// <summary>
    /// Sets which axis may start a drag. With None, passing the trigger distance always ends in
    /// NoLongClick.
    /// </summary>
    public DragTriggerDir DragTriggerDir = DragTriggerDir.None;

    [SerializeField]
    private CanvasGroup counterGroup;

    [SerializeField]
    private Text count;

    /// <summary>
    /// The last amount given to Setup. Activate, the undo calls and the minus-one and plus-one
    /// updates during a drag all read it.
    /// </summary>
    public int stockAmount;

    Vector3 startMousePosition;
    [HideInInspector]
    public DragState DragState;
    public GameObject DragPrefab;
    /// <summary>
    /// Shared by every counter. While it is non-null, OnBeginDrag on any counter returns without
    /// starting.
    /// </summary>
    public static StockToken draggedObject;
    /// <summary>
    /// A drop target sets this through DragSuccess, and each new drag start clears it.
    /// </summary>
    bool dragsuccess = false;

    #region private methods
    /// <summary>
    /// The whole stack is visible from an amount of 1 up, but the number only from 2 up. For
    /// example, an amount of 1 shows one token with no counter. Returns whether any stock is left.
    /// </summary>
    public bool Setup(int amount, bool animate = false)
    {
        count.text = amount + string.Empty;
        if (animate)
        {
            // The fades take 0.25 seconds, but the text, stockAmount and input state below change
            // at once, not after the fade.
            Go.to(GetComponent<CanvasGroup>(), 0.25f, new GoTweenConfig().floatProp("alpha", amount > 0 ? 1 : 0));
            Go.to(counterGroup, 0.25f, new GoTweenConfig().floatProp("alpha", amount > 1 ? 1 : 0));
        }
        else
        {
            GetComponent<CanvasGroup>().alpha = amount > 0 ? 1 : 0;
            counterGroup.alpha = amount > 1 ? 1 : 0;
        }
        this.stockAmount = amount;
        // Because Activate runs here, Setup also undoes an earlier Deactivate.
        Activate();
        return amount > 0 ? true : false;
    }

    /// <summary>
    /// Interaction and raycasts follow the amount, but Interactable is set to true even at zero.
    /// The flag alone therefore does not mean the stack can be touched.
    /// </summary>
    public void Activate()
    {
        var group = GetComponent<CanvasGroup>();
        group.interactable = this.stockAmount > 0 ? true : false;
        group.blocksRaycasts = this.stockAmount > 0 ? true : false;
        this.Interactable = true;
    }

    public void Highlight()
    {
        if (stockAmount > 0)
        {
            // A punch ease toward scale 1 gives a short bounce. Empty stacks are skipped.
            Go.to(transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(1).setEaseType(GoEaseType.Punch));
        }
    }

    public void Deactivate()
    {
        var group = GetComponent<CanvasGroup>();
        group.interactable = false;
        group.blocksRaycasts = false;
        this.Interactable = false;
    }

    public int GetAmount()
    {
        return stockAmount;
    }

    /// <summary>
    /// Takes a token from the pool onto the movement layer and flies it from this counter to the
    /// target along a curve. Then it despawns the token and resolves the promise. The flight takes
    /// 0.65 of the GUI movement duration, and stockAmount does not change.
    /// </summary>
    public Promises.Promise AnimateTokenTo(Transform target)
    {
        var def = new Promises.Deferred();
        var token = TrashMan.spawn(DragPrefab);
        token.transform.SetParent(MovementLayerManager._.transform);
        token.transform.localScale = Vector3.one;
        token.transform.position = this.transform.position;

        var start = transform.position;
        var end = target.position;
        // The control point is the midpoint raised 100 units. For example, start (0,0) and end
        // (200,0) give a control point of (100,100).
        var control = GetMidpoint(start, end) + Vector3.up * 100;

        StartCoroutine(AnimateBezier(token.transform, start, control, end, ParameterHolder._.GUIMovementDuration * 0.65f, () =>
        {
            TrashMan.despawn(token);
            def.Resolve();
        }));
        return def.Promise();
    }

    /// <summary>
    /// Shrinks a pooled token to scale 0 while moving it 60 units up from this counter, over half
    /// the GUI movement duration. Then it despawns the token and resolves the promise. stockAmount
    /// does not change.
    /// </summary>
    public Promises.Promise DiscardToken()
    {
        var def = new Promises.Deferred();
        var token = TrashMan.spawn(DragPrefab);
        token.transform.SetParent(MovementLayerManager._.transform);
        token.transform.localScale = Vector3.one;
        token.transform.position = this.transform.position;

        Go.to(token.transform, ParameterHolder._.GUIMovementDuration * 0.5f,
              new GoTweenConfig().scale(0).position(transform.position + Vector3.up * 60)
              .onComplete(a =>
              {
                  TrashMan.despawn(token);
                  def.Resolve();
              }));
        return def.Promise();
    }

    #endregion

    #region event handlers

    /// <summary>
    /// Only records the start position and creates the dragged token. The stack is not reduced
    /// until OnDrag passes the trigger distance.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!this.Interactable)
        {
            return;
        }

        if (draggedObject != null)
        {
            return;
        }

        var gameData = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();

        startMousePosition = Input.mousePosition;

        // TriggerDist means the pointer has not yet moved far enough to count as a drag.
        DragState = DragState.TriggerDist;
        var go = Instantiate(DragPrefab);
        draggedObject = go.GetComponent<StockToken>();
        draggedObject.stockCounter = this;
        draggedObject.transform.localScale = Vector3.one;
        draggedObject.transform.position = this.transform.position;
        dragsuccess = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!this.Interactable)
        {
            return;
        }

        if (draggedObject == null)
        {
            return;
        }

        if (DragState == DragState.TriggerDist)
        {
            Vector3 dif = Input.mousePosition - startMousePosition;
            // The horizontal distance is checked first. For example, with a threshold of 20, a
            // move of 30 right and 30 up takes the horizontal branch. A direction that is not
            // allowed sets NoLongClick, and OnDrag then ignores all further movement in this drag.
            if (Math.Abs(dif.x) >= ParameterHolder.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Horizontal)
                {
                    StartDragging();
                    DragState = DragState.Dragging;
                }
                else
                {
                    DragState = DragState.NoLongClick;
                }
            }
            else if (Math.Abs(dif.y) >= ParameterHolder.Instance.DragTriggerDist)
            {
                if (DragTriggerDir == DragTriggerDir.Both || DragTriggerDir == DragTriggerDir.Vertical)
                {
                    StartDragging();
                    DragState = DragState.Dragging;
                }
                else
                {
                    DragState = DragState.NoLongClick;
                }
            }
        }
        else if (DragState == DragState.Dragging)
        {
            Vector3 offset = new Vector3(0, 50, 0);//slightly higher then the position of the

            // The token's placement depends on the render mode of the canvas on
            // zfTransitionQueueManager.
            var canvas = zfTransitionQueueManager._.GetComponent<Canvas>();
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                // on convention screens, calculate the position based on the camera, else, the debug function, will put it in the wrong position
                Vector3 pos = Input.mousePosition + offset;
                pos.z = canvas.planeDistance;
                draggedObject.transform.position = Camera.main.ScreenToWorldPoint(pos);
            }
            else if (canvas.renderMode == RenderMode.WorldSpace)
            {
                Vector3 pos = Input.mousePosition + offset;
                pos.z = canvas.planeDistance;
                // The camera point is multiplied by 5.3, and z is taken from the movement layer,
                // so the token lies on that layer's plane.
                Vector3 worldPos = Camera.main.ScreenToWorldPoint(pos) * 5.3f;
                worldPos.z = MovementLayerManager._.transform.position.z;
                draggedObject.transform.position = worldPos;
            }
            else
            {
                // On an overlay canvas, screen pixels serve directly as the world position.
                draggedObject.transform.position = Input.mousePosition + offset;
            }
        }
    }

    /// <summary>
    /// Has three outcomes. A real drag that no target accepted gives the unit back, either by undo
    /// or by flying the token back. A press that never became a drag destroys the token this
    /// counter made. A successful drop only resets the state.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!this.Interactable)
        {
            return;
        }

        if (DragState == DragState.Dragging && !dragsuccess)
        {
            if (IsUndo)
            {
                var dataHolder = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData(); //cached to improve performance
                // In the action phase the undo goes to ChandaController. Otherwise
                // SellingController gets a sell option, with Downgrade taking precedence over
                // Split and Split over Regular. The call also passes whether this stack is now
                // empty.
                if (dataHolder.Data.Phase == GamePhase.ActionPhase)
                {
                    ChandaController._.Undo(Index, IsDownGrade, IsSplit);
                }
                else
                {
                    if (IsDownGrade)
                    {
                        SellingController._.UndoSell(Index, stockAmount == 0, SellingController.SellOption.Downgrade);
                    }
                    else if (IsSplit)
                    {
                        SellingController._.UndoSell(Index, stockAmount == 0, SellingController.SellOption.Split);
                    }
                    else
                    {
                        SellingController._.UndoSell(Index, stockAmount == 0, SellingController.SellOption.Regular);
                    }
                }

                TrashMan.despawn(draggedObject.gameObject);
            }
            else
            {
                // The token flies back in 0.25 seconds, and only when it lands is the unit added
                // back and the portfolio refreshed. During the flight the shown count stays one
                // short.
                Go.to(draggedObject.transform, 0.25f, new GoTweenConfig().position(this.transform.position)
                      .onComplete(a =>
                      {
                          Setup(stockAmount + 1);
                          PortfolioController._.DataUpdate(MainGameScreenManager._.ActivePlayer);
                          TrashMan.despawn(draggedObject.gameObject);
                      }));
            }
            // Hides the downgrade target that StartDragging showed for split stacks.
            if (IsSplit)
            {
                SellingController._.ShowDownGrade(false);
            }
        }
        else if (!dragsuccess)
        {
            // The ownership check keeps a counter whose drag was refused from destroying the token
            // that another counter is dragging.
            if (draggedObject != null && draggedObject.stockCounter == this)
            {
                Destroy(draggedObject.gameObject);
                draggedObject = null;
            }
            DragState = DragState.Waiting;
        }
        else
        {
            DragState = DragState.Waiting;
        }
    }
    #endregion

    /// <summary>
    /// A drop target calls this through StockToken.DragSuccess before OnEndDrag runs, so OnEndDrag
    /// skips returning the unit.
    /// </summary>
    public void DragSuccess()
    {
        dragsuccess = true;
    }

    /// <summary>
    /// Moves the token onto the movement layer while keeping its world position. It turns off the
    /// token's raycast target so that drop handlers underneath receive the pointer, then takes one
    /// unit off the stack.
    /// </summary>
    private void StartDragging()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Drag");
        draggedObject.transform.SetParent(MovementLayerManager.Instance.transform, true);
        draggedObject.transform.localScale = Vector3.one;
        draggedObject.GetComponent<Image>().raycastTarget = false;

        // Setup also hides the stack when the amount reaches zero. The portfolio of the active
        // player is then refreshed.
        Setup(stockAmount - 1);
        PortfolioController._.DataUpdate(MainGameScreenManager._.ActivePlayer);
        
        if (IsSplit && !IsUndo)
        {
            SellingController._.ShowDownGrade(true);
        }
    }

    /// <summary>
    /// Flies a token that already exists into this counter. When it lands, the amount goes up by
    /// one, the token is despawned and the promise resolves.
    /// </summary>
    public Promises.Promise AddToken(Transform drag)
    {
        var def = new Promises.Deferred();

        //Physics: middle point of a quadratic bezier curve is (a+b)/2
        //to add a bit of variation, the middle point is shifted to the middle of the middle + random shift
        var start = drag.position;
        var end = transform.position;
        // This works out to three quarters of start plus a quarter of end, plus half of a random
        // offset, which is up to 500 per axis. For example, start (0,0) and end (400,0) with no
        // offset give a control point of (100,0).
        var control = GetMidpoint(start, GetMidpoint(start, end) + RandomVector(1000));

        StartCoroutine(AnimateBezier(drag, start, control, end, ParameterHolder._.GUIMovementDuration * 0.5f, () =>
        {
            Setup(stockAmount + 1);
            TrashMan.despawn(drag.gameObject);
            def.Resolve();
        }));
        return def.Promise();
    }

    /// <summary>
    /// Each of x and y is uniform in the range from minus maxRange to maxRange, and z is 0.
    /// </summary>
    private Vector3 RandomVector(float maxRange)
    {
        //the minus 1 offset, shifts the range between -1 and 1, instead of 0 and 1. This way, its a general solution
        var x = (UnityEngine.Random.value * 2 - 1) * maxRange;
        var y = (UnityEngine.Random.value * 2 - 1) * maxRange;
        return new Vector3(x, y, 0);
    }

    private Vector3 GetMidpoint(Vector3 v1, Vector3 v2)
    {
        var x = (v1.x + v2.x) / 2;
        var y = (v1.y + v2.y) / 2;
        var z = (v1.z + v2.z) / 2;

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Lerps from start to control, then from that point to end, using the same t. For example,
    /// start (0,0), control (100,100), end (200,0) and t 0.5 give (50,50) and then (125,25).
    /// </summary>
    private Vector3 LerpBezier(Vector3 start, Vector3 control, Vector3 end, float t)
    {
        var fromStartToControl = Vector3.Lerp(start, control, t);
        var result = Vector3.Lerp(fromStartToControl, end, t);

        return result;
    }

    IEnumerator AnimateBezier(Transform counter, Vector3 start, Vector3 control, Vector3 end, float duration, Action onComplete)
    {
        float timer = 0;
        // timer is the fraction of the duration that has passed. It can overshoot 1 on the last
        // frame, but Vector3.Lerp clamps t, so the token lands exactly on end.
        while (timer < 1) //percentage of animation complete
        {
            timer += Time.deltaTime * (1 / duration);
            counter.transform.position = LerpBezier(start, control, end, timer);
            yield return 0;
        }
        Run.After(0, onComplete);
    }
}

/*
 * Lets one UI element be shown as a full card, a small token, a share icon or a maverick marker,
 * and lets the player drag it, click it and switch between those looks. A press in OnBeginDrag
 * only arms a drag. OnDrag starts the real drag through StartDragging once the pointer has moved
 * DragTriggerDist along an allowed axis; until then, or when the axis is not allowed, it passes
 * the motion to an enclosing ScrollRect. On release OnEndDrag raycasts for a drop handler, which
 * is expected to call DragSuccess; if none does, ReturnCard tweens the element back to where it
 * was picked up. The static draggedObject is shared by every instance, and while its DragState is
 * not Waiting no other element starts a drag or takes a click.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Promises;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardDragController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler  {
	/// <summary>
	/// Goes to TriggerDist on a press, to Dragging once the threshold is crossed on an allowed
	/// axis, and to NoLongClick when the motion goes to the scroll view instead. It returns to
	/// Waiting after a drop, a return tween or a release.
	/// </summary>
	public DragState DragState;
	/// <summary>
	/// OnPointerClick ignores clicks unless this is true.
	/// </summary>
	public bool AcceptClick;

	public CardType cardType;
	public StockType stockType;
	public FeeType feeType;
	public ActionCardType actionCardType;
	public CommodityType CommodityType;
	public Guid playerId;
	public bool isSecret;
	public bool isActiveSecret;
	/// <summary>
	/// Pile index recorded by DragSuccess. It is -1 after SetupCard, and ReturnCard sets it to -1
	/// once it has reopened that pile.
	/// </summary>
	public int currentSlot;
	public int startPile;
	public int startPileIndex;
	
	[SerializeField]
	private RectTransform cardBackground;
	[SerializeField]
	private Image playerHighlight;
	[SerializeField]
	private CanvasGroup tokenGroup;
	[SerializeField]
	private RectTransform cardLogo;
	[SerializeField]
	private GameObject additionalLogo;
	[SerializeField]
	private CanvasGroup secretGroup;
	
	/// <summary>
	/// The element that most recently began a drag. It is not set back to null here, so the guards
	/// look at its DragState rather than at null alone.
	/// </summary>
	public static CardDragController draggedObject;
	
	/// <summary>
	/// Pickup state that ReturnCard restores. StartDragging records it only when the element is not
	/// already selected.
	/// </summary>
	private Transform startParentTransform;
	private Vector2 startPosition;
	private Vector3 startAngles;
	private int startIndex;
	private float startScale;
	/// <summary>
	/// Cleared in StartDragging and set by DragSuccess while a drop handler runs, so OnEndDrag can
	/// tell whether the drop was accepted.
	/// </summary>
	private bool dragsuccess = false;
	private bool isCard = false;
	private bool isShare = false;
	private bool isMaverick = false;

	/// <summary>
	/// None blocks every drag. ReturnCard sets None for the length of its tween and then sets Both.
	/// </summary>
	public DragTriggerDir DragTriggerDir = DragTriggerDir.None;

	/// <summary>
	/// True while the return tween runs. All three drag callbacks do nothing while it is set.
	/// </summary>
	public bool returning { get; private set; }

	public StockpileCard cardData { get; set; }

	public bool IsSelected { get; set; }

	/// <summary>
	/// A maverick marker can be dragged in either direction and receives raycasts from the start.
	/// </summary>
	public void SetupMaverick() {
		this.isMaverick = true;
		this.DragTriggerDir = DragTriggerDir.Both;
		GetComponent<Image>().raycastTarget = true;
	}

    public void OnBeginDrag(PointerEventData eventData)
	{
        // Another element is still in a drag or a return, so this press is ignored.
        if (draggedObject != null && draggedObject.DragState != DragState.Waiting)
        {
            return;
        }

        if (this.DragTriggerDir == DragTriggerDir.None)
        {
            return;
        }

        if (this.returning)
        {
            return;
        }

        // While Tutorial is 2, only an element in card form can start a drag.
        if (zfMonoBehaviourSingleton<MainGameScreenManager>.@_.Tutorial == 2 && !this.isCard)
        {
            return;
        }

        if (!this.isShare && !this.isMaverick)
        {
            // A hand card reports its current secret state to HandCardController as soon as it is
            // pressed.
            zfMonoBehaviourSingleton<HandCardController>.@_.SetSecret(this, this.isSecret);
        }

        // Picking up a maverick while a different maverick is still selected sends that other one
        // back first, so only one stays selected.
        if (this.isMaverick && draggedObject != this && draggedObject != null && draggedObject.isMaverick && draggedObject.IsSelected)
        {
            draggedObject.ReturnCard();
        }

        // Only the press position is recorded here; OnDrag compares against it to decide when the
        // real drag begins.
        this.startMousePosition = Input.mousePosition;

        this.DragState = DragState.TriggerDist;
        draggedObject = this;
    }
	
	private Vector3 startMousePosition;
	
	private void StartDragging() {
		if (this.isCard || this.isShare || this.isMaverick) {
			// A maverick stays selected after a successful drop. A later drag therefore keeps the
			// position from the first pickup, and ReturnCard sends it back there.
			if (!IsSelected) {
				this.startParentTransform = this.transform.parent;
				this.startPosition = this.GetComponent<RectTransform>().anchoredPosition;
				this.startAngles = this.transform.localEulerAngles;
				this.startIndex = this.transform.GetSiblingIndex();
				this.startScale = this.transform.localScale.x;

                if (this.isMaverick)
                {
                    IsSelected = true;
                    zfMonoBehaviourSingleton<StockpileController>.@_.SelectMaverickMark(this);
                }
			}
		}
         
		this.dragsuccess = false;
		
		// Reparenting with worldPositionStays true keeps the element where it is on screen.
		// Turning raycastTarget off lets the raycast in OnEndDrag reach the targets below it
		// rather than the element itself.
		this.transform.SetParent(zfMonoBehaviourSingleton<MovementLayerManager>.Instance.transform, true);
		this.GetComponent<Image>().raycastTarget = false;

		if (this.isCard) {
			// A full card shrinks to its token form, with a spin, while it is being dragged.
			this.CardToToken(true);
		}
		
		MonoBehaviourSingleton<SoundManager>.Instance.Play("Drag");
	}
	
	public void OnDrag(PointerEventData eventData) {
		if(draggedObject == null) {
			return;
		}
		
		if (returning) {
			return;
		}
		// Motion that is not a drag of this element is forwarded to the nearest ScrollRect above
		// it, so the list it sits in can still scroll.
		var parentScrollRect = GetComponentInParent<ScrollRect>();
		if(this.DragState == DragState.NoLongClick) {
			if (parentScrollRect != null) {
				parentScrollRect.SendMessage("OnDrag", eventData);
			}
			return;
		}
		
		if(this.DragState == DragState.TriggerDist) {
			// The x axis is tested first. With DragTriggerDist 20 and a diff of (25, 30), the drag
			// counts as horizontal; if DragTriggerDir is Vertical, the state becomes NoLongClick
			// and the list scrolls instead.
			var diff = Input.mousePosition - startMousePosition;
			
			if(Math.Abs(diff.x) >= zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist) {
                if (this.DragTriggerDir == DragTriggerDir.Both || this.DragTriggerDir == DragTriggerDir.Horizontal)
                {
				    this.StartDragging();
				    this.DragState = DragState.Dragging;
                }else
                {
                    this.DragState = DragState.NoLongClick;
                    if (parentScrollRect != null)
                    {
                        parentScrollRect.SendMessage("OnDrag", eventData);
                    }
                }
			} else if(Math.Abs(diff.y) >= zfMonoBehaviourSingleton<ParameterHolder>.Instance.DragTriggerDist) {
				
                if (this.DragTriggerDir == DragTriggerDir.Both || this.DragTriggerDir == DragTriggerDir.Vertical)
				{
				    this.StartDragging();
				    this.DragState = DragState.Dragging;
                }else
                {
                    this.DragState = DragState.NoLongClick;
                    if (parentScrollRect != null)
                    {
                        parentScrollRect.SendMessage("OnDrag", eventData);
                    }
                }
                
			}else {
                if (parentScrollRect != null)
                {
					parentScrollRect.SendMessage("OnDrag", eventData);
                }
            }
			
		} else if(this.DragState == DragState.Dragging) {
			// In camera and world-space canvases the element follows the pointer raised by an
			// eighth of the screen height, which is 135 pixels on a 1080-pixel screen. World space
			// also scales the point by 5.3 and pins z to the movement layer. An overlay canvas
			// uses a fixed 25-pixel lift.
			var mainCanvas = zfMonoBehaviourSingleton<zfTransitionQueueManager>.@_.GetComponent<Canvas>();

			
			if(mainCanvas.renderMode == RenderMode.ScreenSpaceCamera) {
				Vector3 mousePos = Input.mousePosition + new Vector3(0, Screen.height / 8f, 0);
				mousePos.z = mainCanvas.planeDistance;
                this.transform.position = Camera.main.ScreenToWorldPoint(mousePos);
			} else if(mainCanvas.renderMode == RenderMode.WorldSpace) {
				Vector3 mousePos = Input.mousePosition + new Vector3(0, Screen.height / 8f, 0);
				mousePos.z = mainCanvas.planeDistance;
				Vector3 newPos = Camera.main.ScreenToWorldPoint(mousePos) * 5.3f;
				newPos.z = zfMonoBehaviourSingleton<MovementLayerManager>.@_.transform.position.z;
				
				this.transform.position = newPos;
			} else {
                this.transform.position = Input.mousePosition + new Vector3(0, 25, 0);
			}
		}
	}
	
	/// <summary>
	/// Called by a drop target from inside OnDrop. It marks the drop as accepted, ends the drag,
	/// and stores the target pile's index.
	/// </summary>
	public void DragSuccess(Stockpile pile) {
		this.dragsuccess = true;
		this.DragState = DragState.Waiting;
		this.currentSlot = pile.PileIndex;
	}
	
	public void OnEndDrag(PointerEventData eventData) {
		
		if (this.DragTriggerDir == DragTriggerDir.None)
        {
            return;
        }

        if (returning) {
			return;
		}
		
		// The ray uses the same raised point the element is drawn at. All three branches produce
		// that point. Only the first hit that has an IDropHandler gets OnDrop.
		if(this.DragState == DragState.Dragging && !dragsuccess) {
			var eventSystem = zfMonoBehaviourSingleton<zfTransitionQueueManager>.@_.gameObject.GetComponent<EventSystem>();
			//// Fire ray
            var data = new PointerEventData(eventSystem);

            var mainCanvas = zfMonoBehaviourSingleton<zfTransitionQueueManager>.@_.GetComponent<Canvas>();

			if (mainCanvas.renderMode == RenderMode.ScreenSpaceCamera) {
				data.position = Input.mousePosition + new Vector3(0, Screen.height / 8f, 0);
			} else if (mainCanvas.renderMode == RenderMode.WorldSpace) {
				data.position = Input.mousePosition + new Vector3(0, Screen.height / 8f, 0);
			} else {
				data.position = Input.mousePosition + new Vector3(0, Screen.height / 8f, 0);
			}

			var results = new List<RaycastResult>();
            zfMonoBehaviourSingleton<zfTransitionQueueManager>.@_.gameObject.GetComponent<GraphicRaycaster>().Raycast(data, results);
			foreach (RaycastResult result in results) {
				var dropHandler = result.gameObject.GetComponent<IDropHandler>();
				if (dropHandler != null) {
					dropHandler.OnDrop(data);
					break;
				}
			}
			
			// dragsuccess is true here only if that handler called DragSuccess.
			if(dragsuccess) {
				this.DragState = DragState.Waiting;
			} else {
				this.ReturnCard();
				return;
			}
		} else if(dragsuccess) {
			this.DragState = DragState.Waiting;
			return;
		} else {
			// A press that never became a drag (TriggerDist or NoLongClick) ends here, and the
			// image takes raycasts again.
			this.DragState = DragState.Waiting;
		}
		this.GetComponent<Image>().raycastTarget = true;
	}
	
	/// <summary>
	/// Sets DragTriggerDir to None and returning to true so nothing can pick the element up
	/// mid-tween. The tween's onComplete sets Both, so an element that was Horizontal or Vertical
	/// before comes back as Both.
	/// </summary>
	private void ReturnCard() {
		this.returning = true;
		
		this.DragTriggerDir = DragTriggerDir.None;
		
		this.transform.SetParent(this.startParentTransform);
		this.transform.SetSiblingIndex(this.startIndex);

		if (this.isMaverick)
		{
			this.IsSelected = false;
			zfMonoBehaviourSingleton<StockpileController>.@_.SelectMaverickMark(null);
		}
		

		// Hand cards tell HandCardController to check placement again and grow back from token to
		// card.
		if (!this.isShare && !this.isMaverick) {
            zfMonoBehaviourSingleton<HandCardController>.@_.CheckPlacementComplete();
		    this.TokenToCard();
		}

		Go.to(this.transform.GetComponent<RectTransform>(), zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("anchoredPosition", this.startPosition).localEulerAngles(this.startAngles).scale(this.startScale).onComplete(tween => {
			this.DragTriggerDir = DragTriggerDir.Both;
			this.DragState = DragState.Waiting;
            this.GetComponent<Image>().raycastTarget = true;
            this.returning = false;
        }));      
		
		var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
		// While a PlaceCommodityCards action is waiting, a card taken off a pile makes that pile take
		// drops again and pulse; currentSlot is then set to -1 so this happens once.
		if (data.Data.RoundDescription.ActionToComplete != null && data.Data.RoundDescription.ActionToComplete.Type == ActionType.PlaceCommodityCards && this.currentSlot != -1) {
            zfMonoBehaviourSingleton<StockpileController>.@_.GetStockpile(this.currentSlot).AcceptDrop = true;
			if(zfMonoBehaviourSingleton<StockpileController>.@_.GetStockpile(this.currentSlot).gameObject.activeInHierarchy) {
                StartCoroutine(zfMonoBehaviourSingleton<StockpileController>.@_.GetStockpile(this.currentSlot).PulseDrag());	
			}
			
			this.currentSlot = -1;
		}
	}
	
	/// <summary>
	/// Share icon: no card background, the logo at 45 percent, a 50 by 50 rect, and never secret.
	/// SetSecret is called instantly so there is no fade.
	/// </summary>
	public void SetupShare() {
		this.playerHighlight.enabled = false;
		this.cardBackground.localScale = Vector3.zero;
		this.cardLogo.localScale = Vector3.one * 0.45f;
		this.cardLogo.GetComponent<Image>().enabled = true;

		if(this.additionalLogo != null) {
			additionalLogo.SetActive(true);
		}
		
		this.tokenGroup.alpha = 1f;
		
		this.isCard = false;
		this.isShare = true;
		this.isMaverick = false;
		this.GetComponent<RectTransform>().sizeDelta = Vector2.one * 50;

		var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.@_.GetCurrentGameData();

		SetSecret(false, false, true);
	}
	/// <summary>
	/// Pile token: the highlight takes the colour of the player who placed the card, if any. The
	/// token is secret unless every player knows it, and active when the local active player is one
	/// of those who know it.
	/// </summary>
	public void SetupToken(StockpileCard card)
	{
		cardData = card;
		this.playerHighlight.enabled = card.PlacedBy != default(Guid);
		this.playerHighlight.GetComponent<RectTransform>().sizeDelta = Vector2.one * 67;
		this.cardBackground.localScale = Vector3.zero;
		this.cardLogo.localScale = Vector3.one * 0.45f;
		this.cardLogo.GetComponent<Image>().enabled = false;

		if(this.additionalLogo != null) {
			additionalLogo.SetActive(false);
		}
		
		if (card.PlacedBy != default(Guid)) {
			this.playerHighlight.color = zfMonoBehaviourSingleton<PlayerInfoController>.@_.GetPlayerInfo(card.PlacedBy).GetColor();
		}
		
		this.tokenGroup.alpha = 1f;
		
		this.isCard = false;
		this.isShare = false;
		this.isMaverick = false;
		
		var data = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.@_.GetCurrentGameData();
		
		SetSecret(!(card.KnownBy.Count == data.Data.PlayerGuidsSorted.Count), card.KnownBy.Contains(zfMonoBehaviourSingleton<MainGameScreenManager>.@_.ActivePlayer), true);
		
		var secretText = this.secretGroup.gameObject.GetComponentInChildren<Text>();
		// The last entry in KnownBy that is not the placer sets the text colour. With KnownBy [A,
		// B, C] placed by A, C's colour wins.
		for(var i = 0; i < card.KnownBy.Count; i++) {
			if (card.KnownBy[i] != card.PlacedBy) {
				secretText.color = zfMonoBehaviourSingleton<PlayerInfoController>.@_.GetPlayerInfo(card.KnownBy[i]).GetColor();
			}
		}
		
		// Tokens on a pile take no raycasts, so they get no drags or clicks until something turns
		// raycasts back on.
		this.GetComponent<Image>().raycastTarget = false;
		
		this.GetComponent<RectTransform>().sizeDelta = Vector2.one * 60;
	}
	
	/// <summary>
	/// Fades the secret label to the given player's colour over half of GUIMovementDuration.
	/// </summary>
	public void ShowSecretToPlayer(Guid player) {
		var secretText = this.secretGroup.gameObject.GetComponentInChildren<Text>();
		Go.to(secretText, zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f, new GoTweenConfig().colorProp("color", zfMonoBehaviourSingleton<PlayerInfoController>.@_.GetPlayerInfo(player).GetColor()));
	}
	
	/// <summary>
	/// Full hand card: a 110 by 150 rect, the highlight in the active player's colour, and no pile
	/// slot.
	/// </summary>
	public void SetupCard(StockpileCard card, bool secret = false) {
        cardData = card;
		this.playerHighlight.enabled = true;
		this.playerHighlight.GetComponent<RectTransform>().sizeDelta = Vector2.one * 67;
		this.playerHighlight.color = zfMonoBehaviourSingleton<PlayerInfoController>.@_.GetPlayerInfo(zfMonoBehaviourSingleton<MainGameScreenManager>.@_.ActivePlayer).GetColor();
		this.cardBackground.localScale = Vector3.one;
		this.cardLogo.localScale = Vector3.one;
		this.cardLogo.GetComponent<Image>().enabled = true;

		if(this.additionalLogo != null) {
			additionalLogo.SetActive(true);
		}
		
		this.tokenGroup.alpha = 0f;
		
		this.isCard = true;
		this.isShare = false;
		this.isMaverick = false;
		
		SetSecret(secret, true, true);
		
		this.currentSlot = -1;
		
		this.GetComponent<RectTransform>().sizeDelta = new Vector2(110, 150);
	}
	
	/// <summary>
	/// The background shrinks over 0.25 s. From 0.125 s the logo shrinks to 0.45 over 0.375 s, so
	/// everything finishes at 0.5 s; then the logo hides, the rect becomes 60 by 60 and the promise
	/// resolves. isCard turns false at once, before the animation ends.
	/// </summary>
	public Promise CardToToken(bool rotate = false) {
		var def = new Deferred();
		
		Go.to(this.cardBackground, 0.25f, new GoTweenConfig().scale(0f));
		if(rotate) {
			Go.to(this.transform, 0.25f, new GoTweenConfig().localEulerAngles(Vector3.forward * 359.9f));
		}
		Run.After(0.125f, () => {
			Go.to(this.cardLogo, 0.375f, new GoTweenConfig().scale(0.45f).onComplete(a => {
				this.cardLogo.GetComponent<Image>().enabled = false;

				if(this.additionalLogo != null) {
					additionalLogo.SetActive(false);
				}
				
				this.GetComponent<RectTransform>().sizeDelta = Vector2.one * 60;
				def.Resolve();
			}));
			Go.to(this.tokenGroup, 0.25f, new GoTweenConfig().floatProp("alpha", 1f));
		});
		
		this.isCard = false;
		
		return def.Promise();
	}
	
	/// <summary>
	/// Reverses CardToToken. The rect is set to card size at once, the token fades out, and the
	/// logo grows back. The background starts growing at 0.125 s, and the promise resolves when it
	/// finishes at 0.375 s.
	/// </summary>
	public Promise TokenToCard() {
		var def = new Deferred();
		
		this.GetComponent<RectTransform>().sizeDelta = new Vector2(110, 150);
		
		Go.to(this.tokenGroup, 0.25f, new GoTweenConfig().floatProp("alpha", 0f));
		
		Go.to(this.cardLogo, 0.375f, new GoTweenConfig().scale(1f));
		this.cardLogo.GetComponent<Image>().enabled = true;

		if(this.additionalLogo != null) {
			additionalLogo.SetActive(true);
		}

		Run.After(0.125f, () => {
			Go.to(this.cardBackground, 0.25f, new GoTweenConfig().scale(1f).onComplete(tween => {
				def.Resolve();
			}));
		});
		
		this.isCard = true;
		
		return def.Promise();
	}
	
	/// <summary>
	/// Commodity cards keep their look. Otherwise the alphas are: card form gives token 0; secret
	/// and active gives token 1 and secret label 0.5; secret but not active gives token 0 and label
	/// 1; not secret gives token 1 and label 0.
	/// </summary>
	public void SetSecret(bool secret, bool activeSecret, bool instant = false) {
		if (this.cardType == CardType.Commodity) {
			return;
		}

		this.isSecret = secret;
		this.isActiveSecret = activeSecret;
		if (instant) {
			this.tokenGroup.alpha = (isCard ? 0 : isSecret ? activeSecret ? 1 : 0 : 1);
			this.secretGroup.alpha = (isSecret ? (activeSecret ? 0.5f : 1f) : 0f);
		} else {
			Go.to(this.tokenGroup, 0.5f, new GoTweenConfig().floatProp("alpha", (isCard ? 0 : isSecret ? activeSecret ? 1 : 0 : 1)));
			Go.to(this.secretGroup, 0.5f, new GoTweenConfig().floatProp("alpha", (isSecret ? (activeSecret ? 0.5f : 1f) : 0f)));
		}
	}
	
	/// <summary>
	/// Non-commodity cards toggle their own secret state. A commodity card is only made secret,
	/// never unmade, and only when the active local player holds the SecretiveStuart investor.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (draggedObject != null && draggedObject.DragState != DragState.Waiting)
		{
			return;
		}
		
		if (!this.AcceptClick) {
			return;
		}

		if(this.cardType != CardType.Commodity) {

			// At TutorialStep 6 of tutorial 2, clicking an open card moves the tutorial on.
			// Clicking a card that is already secret does nothing.
			if(zfMonoBehaviourSingleton<MainGameScreenManager>.@_.Tutorial == 2 && zfMonoBehaviourSingleton<MainGameScreenManager>.@_.TutorialStep == 6) {
				if(!this.isSecret) {
					zfMonoBehaviourSingleton<TutorialHelper>.@_.AdvanceTutorial();
				} else {
					return;
				}
			}
			
			MonoBehaviourSingleton<SoundManager>.Instance.Play("HideCard");
			this.SetSecret(!this.isSecret, true);
			zfMonoBehaviourSingleton<HandCardController>.@_.SetSecret(this, this.isSecret);
		} else if (zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data.Players[MainGameScreenManager.Instance.ActiveLocalPlayer].Investors.Contains(InvestorType.SecretiveStuart)) {
			this.SetSecret(true, true);
			zfMonoBehaviourSingleton<HandCardController>.@_.SetSecret(this, this.isSecret);
		}
	}

	private void Start () {
		
	}
	
	private void Update () {
		
	}
}

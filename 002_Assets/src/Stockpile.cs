/*
 * Drives one on-screen stockpile of the game board: it lays out spawned card tokens on up to three
 * arcs, takes cards dropped by the player, shows the owner and price of the current bid, and opens
 * a radial menu of bid options. Game state is read each time from the shared game data, where
 * PileIndex selects this pile's entries in the StockPiles, StockPileBids and InvestorToBid
 * collections. SetupAdding and SetupPricing switch the pile between a drop mode and a bidding mode
 * through AcceptDrop and AcceptDrag, which also keep the pulse coroutines running. Layout changes
 * are animated with Go tweens, and the multi-step animations return promises that resolve after
 * timed delays. ReceiveStockpile hands the pile's cards to a player once bidding ends, and
 * RevealSecrets animates secret cards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Stockpile : MonoBehaviour, IDropHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IBiddable, IPointerClickHandler {
    
	[SerializeField] private CanvasGroup showGroup;
    [SerializeField] private CanvasGroup ownerGroup;
    [SerializeField] private CanvasGroup ownerGroupAnim;
    [SerializeField] private Image supplyInfo;
    [SerializeField] private Image demandInfo;
    [SerializeField] private Sprite frameSprite;
    [SerializeField] private RawImage ownerImage;
    [SerializeField] private RawImage ownerAnimImage;
    [SerializeField] private Image colorFrame;
    [SerializeField] private Image priceFrame;

    /// <summary>
    /// The three layer counts are cumulative limits: cards 0-7 go to the first layer, 8-14 to the
    /// second and 15-16 to the third. That gives the rings capacities of 8, 7 and 2, and
    /// ChildPositions and UpdatePilePositions both rely on this.
    /// </summary>
    [SerializeField] private Transform firstLayer; //8
    private int firstLayerCount = 8;
    [SerializeField] private Transform secondLayer; //15
    private int secLayerCount = 15;
    [SerializeField] private Transform thirdLayer; //17
    private int thirdLayerCount = 17;

    public GameObject testCard;

    public int PileIndex;

    public bool AcceptDrop = false;
    public bool AcceptDrag = false;

    [SerializeField] private List<RadialPricingOption> pricing;
    [SerializeField] private CanvasGroup radialMenu;
    [SerializeField] private CanvasGroup currentPrice;
    
    /// <summary>
    /// The pricing option currently shown as this pile's price; it sits under currentPrice, while
    /// all other options sit under radialMenu.
    /// </summary>
    private RadialPricingOption activeBid;
    
    [SerializeField] private Image dragAttractor;
    [SerializeField] private Image bidAttractor;
    /// <summary>
    /// Owner whose avatar is currently shown. Guid.Empty means none is shown, and UpdateOwner then
    /// skips the fly-away animation of the previous avatar.
    /// </summary>
    private System.Guid LastOwner;
    
    /// <summary>
    /// Puts the pile into card-placing mode: drops are accepted, bidding drags are not, and owner
    /// and price visuals return to their neutral state.
    /// </summary>
    public void SetupAdding() {
        AcceptDrop = true;
        AcceptDrag = false;
        
        currentPrice.alpha = 0;
        demandInfo.enabled = false;
        supplyInfo.enabled = true;
        
        ownerGroup.alpha = 0;
        ownerGroupAnim.alpha = 0;
        LastOwner = System.Guid.Empty;
        
        colorFrame.sprite = frameSprite;
        colorFrame.color = Color.white;
        priceFrame.enabled = false;
        priceFrame.color = Color.white;
        
        // Unity cannot start a coroutine on an inactive object, so the drop pulse runs only while
        // the pile is shown; it stops by itself once AcceptDrop turns false.
        if(gameObject.activeInHierarchy)StartCoroutine(PulseDrag());
    }

    public void SetupMaverick() {
        AcceptDrop = true;
        
        foreach (var stock in GetStocks()) {
            stock.SetupMaverick();
        }
    }

    /// <summary>
    /// Shows a new bid owner. When the owner changes from one real owner to another, the old avatar
    /// is copied to the animation image and thrown away along a Bezier curve while it fades and
    /// shrinks to a quarter of its size. After that, the frames take on the new owner's color.
    /// </summary>
    public void UpdateOwner(System.Guid owner) {
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData();
        
        if (owner != LastOwner && LastOwner != System.Guid.Empty) {
            ownerAnimImage.texture = ownerImage.texture;
            ownerGroupAnim.alpha = 1;
            ownerGroupAnim.transform.localScale = Vector3.one;
            ownerGroupAnim.GetComponent<RectTransform>().anchoredPosition = new Vector2(-3, 3);

            ownerImage.texture = PlayerInfoController._.GetPlayerInfo(owner).GetAvatar();
            
            var startPos = ownerGroupAnim.transform.position;
            var midPos = startPos + new Vector3(-140, 900);
            var endPos = startPos + new Vector3(-160, -360);
        
            StartCoroutine(Assets._GarvoVoSharedScripts.Helpers.AnimationHelper.AnimateBezier(ownerGroupAnim.transform, startPos, midPos, endPos, ParameterHolder._.GUIMovementDuration));
            Go.to(ownerGroupAnim, ParameterHolder._.GUIMovementDuration,
                new GoTweenConfig().floatProp("alpha", 0));
            Go.to(ownerGroupAnim.transform, ParameterHolder._.GUIMovementDuration,
                new GoTweenConfig().scale(0.25f));
        }
            
        LastOwner = owner;
        
        ownerImage.texture = PlayerInfoController._.GetPlayerInfo(owner).GetAvatar();
        
        // The frame color tweens over a quarter of the movement duration, and the owner-specific
        // sprite is swapped in only when the tween completes.
        Go.to(colorFrame, ParameterHolder._.GUIMovementDuration*0.25f, new GoTweenConfig()
            .colorProp("color", PlayerInfoController._.GetPlayerInfo(owner).GetColor())
            .onComplete(a => { colorFrame.sprite = PlayerInfoController._.GetPlayerInfo(owner).GetFrame(); }));
        
        Go.to(priceFrame, ParameterHolder._.GUIMovementDuration*0.25f, new GoTweenConfig()
            .colorProp("color", PlayerInfoController._.GetPlayerInfo(owner).GetColor())
            .onComplete(a => { priceFrame.enabled = true;
                priceFrame.sprite = PlayerInfoController._.GetPlayerInfo(owner).GetPriceFrame();}));
        
        Go.to(ownerGroup, ParameterHolder._.GUIMovementDuration*0.25f, new GoTweenConfig()
            .floatProp("alpha", 1));
    }
    
    /// <summary>
    /// Puts the pile into bidding mode for PlayerId. Dragging, which opens the radial menu, is
    /// allowed only when PlayerId is the active local player and that player does not already hold
    /// this pile's bid.
    /// </summary>
    public void SetupPricing(System.Guid PlayerId) {
        AcceptDrop = false;
        AcceptDrag = MainGameScreenManager._.ActiveLocalPlayer == PlayerId;
        
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        // Piles whose index is outside the current StockPiles array are left untouched.
        if (PileIndex < gameData.Data.StockPiles.Length) {
            var currentBid = gameData.Data.StockPileBids[PileIndex];

            if (AcceptDrag) {
                AcceptDrag = currentBid.Owner != MainGameScreenManager._.ActiveLocalPlayer;
            }

            if(gameObject.activeInHierarchy)StartCoroutine(PulseBid());
            
            if (currentBid.Owner != System.Guid.Empty) {
                UpdateOwner(currentBid.Owner);
            }
            else {
                ownerGroup.alpha = 0;
                ownerGroupAnim.alpha = 0;
                LastOwner = System.Guid.Empty;
                
                colorFrame.sprite = frameSprite;
                colorFrame.color = Color.white;
                priceFrame.enabled = false;
                priceFrame.color = Color.white;
                
                demandInfo.enabled = true;
                supplyInfo.enabled = false;
            }
            
            // Only the option at the current meeple place is parented under currentPrice; every
            // other option goes back into the radial menu.
            for (int i = 0; i < pricing.Count; i++) {
                if (i == currentBid.CurrentMeeplePlace) pricing[i].transform.SetParent(currentPrice.transform); 
                else pricing[i].transform.SetParent(radialMenu.transform);
            }

            activeBid = pricing[currentBid.CurrentMeeplePlace];
            activeBid.Setup(true, this);
            
            // GetRadialPositions(1) yields a single point at angle 3π/4 and radius 63, about
            // (-44.5, 44.5), which is the resting spot of the shown price.
            activeBid.GetComponent<RectTransform>().anchoredPosition = GetRadialPositions(1)[0];
            activeBid.transform.localScale = Vector3.one;

            currentPrice.alpha = 1;
            ShowRadialMenu(false);
        }
    }

    public void ResetFrame() {
        colorFrame.sprite = frameSprite;
        colorFrame.color = Color.white;
        priceFrame.enabled = false;
        priceFrame.color = Color.white;
    }

    /// <summary>
    /// Removes all card and token children from the three layers and hides the attractors and the
    /// radial menu.
    /// </summary>
    public void Clear() {
        // Children are gathered first and despawned afterwards, so despawning cannot change a
        // layer while it is being enumerated.
        var children = new List<Transform>();
        
        foreach (Transform child in firstLayer) {
            children.Add(child);
        }
        
        foreach (Transform child in secondLayer) {
            children.Add(child);
        }

        foreach (Transform child in thirdLayer) {
            children.Add(child);
        }

        // The pricing options are put back under the radial menu one by one as last sibling, so
        // their sibling order follows the list order.
        for (int i = 0; i < pricing.Count; i++) {
            pricing[i].transform.SetParent(radialMenu.transform);
            pricing[i].transform.SetAsLastSibling();
        }
        
        foreach (Transform child in children) {
            TrashMan.despawn(child.gameObject);
        }
        
        dragAttractor.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        bidAttractor.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        
        radialMenu.alpha = 0;
    }

    /// <summary>
    /// Fades the pile in from a cleared, ownerless state. It returns at once if showGroup alpha is
    /// already within 0.01 of 1, so calling it again on a visible pile does not clear its cards.
    /// </summary>
    public void ShowPile() {
        if (Mathf.Abs(showGroup.alpha - 1) < 0.01f) return;
        
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        if (PileIndex < gameData.Data.StockPiles.Length) {
            Clear();
            gameObject.SetActive(true);

            showGroup.alpha = 0;
            showGroup.interactable = true;
            showGroup.blocksRaycasts = true;
            currentPrice.alpha = 0;
            
            ownerGroup.alpha = 0;
            ownerGroupAnim.alpha = 0;
            LastOwner = System.Guid.Empty;
            
            colorFrame.color = Color.white;
            priceFrame.color = Color.white;

            Go.to(showGroup, 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        }
    }

    /// <summary>
    /// Rebuilds the pile's contents from game data. With setup true, neither show branch can run,
    /// so the pile always ends up hidden and inactive.
    /// </summary>
    public void UpdatePile(bool setup) {
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        // During investor bidding, the pile shows one investor token instead of cards. Piles
        // beyond the InvestorToBid count fall through to the stockpile branches.
        if (gameData.Data.Phase == GamePhase.InvestorBiddingPhase && PileIndex < gameData.Data.InvestorToBid.Count && !setup) {
            gameObject.SetActive(true);
            var investorType = gameData.Data.InvestorToBid[PileIndex];

            Clear();

            // ChildPositions(1) places the token at the end of the first arc: the angle is 1.1π +
            // 7 × 0.18π = 2.36π and the radius is 60, which gives about (21.5, 58.3).
            var childPos = ChildPositions(1);
            
            var token = TrashMan.spawn(Prefabholder.Instance.GetInvestorToken(investorType));
            
            token.transform.SetParent(firstLayer);
            token.transform.localScale = Vector3.one;
            token.transform.localPosition = Vector3.zero;
                
            var tokenRect = token.GetComponent<RectTransform>();
            tokenRect.anchoredPosition = childPos[0];
        }
        else {
            if (PileIndex < gameData.Data.StockPiles.Length) {
                // Cards are only laid out in the supply and demand phases; in any other phase the
                // pile is hidden.
                if ((gameData.Data.Phase == GamePhase.SupplyPhase || gameData.Data.Phase == GamePhase.DemandPhase) && !setup) {
                    gameObject.SetActive(true);

                    var pile = gameData.Data.StockPiles[PileIndex];

                    Clear();

                    var childPos = ChildPositions(pile.Count);

                    for (int i = 0; i < pile.Count; i++) {
                        var card = TrashMan.spawn(Prefabholder.Instance.GetCard(pile[i]));
                        
                        // The layer is chosen by card index using the cumulative limits: for
                        // example, index 7 goes to the first layer, 8 to the second and 15 to the
                        // third.
                        card.transform.SetParent(i < firstLayerCount ? firstLayer : (i < secLayerCount ? secondLayer : thirdLayer));
                        card.transform.localScale = Vector3.one;
                        card.transform.localPosition = Vector3.zero;
            
                        var cardRect = card.GetComponent<RectTransform>();
                        cardRect.anchoredPosition = childPos[i];

                        // Each token records its pile and its index within the pile, which is what
                        // GetToken later looks up.
                        card.GetComponent<CardDragController>().startPile = PileIndex;
                        card.GetComponent<CardDragController>().startPileIndex = i;
                        card.GetComponent<CardDragController>().SetupToken(pile[i]);
                    }
                }
                else {
                    showGroup.alpha = 0;
                    showGroup.interactable = false;
                    showGroup.blocksRaycasts = false;
                    gameObject.SetActive(false);
                    
                    demandInfo.enabled = false;
                    supplyInfo.enabled = true;
                }
                
                
            }
            else {
                showGroup.alpha = 0;
                showGroup.interactable = false;
                showGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
                
                demandInfo.enabled = false;
                supplyInfo.enabled = true;
            }
        }
    }

    /// <summary>
    /// Tutorial version of UpdatePile: the given list is laid out only on piles 0 to 2, and every
    /// other pile is hidden.
    /// </summary>
    public void UpdateTutorialPile(List<StockpileCard> pile) {
        if (PileIndex < 3) {
            gameObject.SetActive(true);

            Clear();

            var childPos = ChildPositions(pile.Count);

            for (int i = 0; i < pile.Count; i++) {
                var card = TrashMan.spawn(Prefabholder.Instance.GetCard(pile[i]));
                
                card.transform.SetParent(i < firstLayerCount ? firstLayer : (i < secLayerCount ? secondLayer : thirdLayer));
                card.transform.localScale = Vector3.one;
                card.transform.localPosition = Vector3.zero;
            
                var cardRect = card.GetComponent<RectTransform>();
                cardRect.anchoredPosition = childPos[i];

                card.GetComponent<CardDragController>().startPile = PileIndex;
                card.GetComponent<CardDragController>().startPileIndex = i;
                card.GetComponent<CardDragController>().SetupToken(pile[i]);
            }
        }
        else {
            showGroup.alpha = 0;
            showGroup.interactable = false;
            showGroup.blocksRaycasts = false;
            gameObject.SetActive(false);
            
            demandInfo.enabled = false;
            supplyInfo.enabled = true;
        }
    }

    /// <summary>
    /// Re-spreads every card of the pile over the arcs with an animation, so a newly added card
    /// finds its place. All cards are first moved into the third layer, and each tween moves its
    /// card back into its final layer when it completes.
    /// </summary>
    public Promises.Promise UpdatePilePositions() {
        Promises.Deferred def = new Promises.Deferred();
        var tempChildren = new List<Transform>();

        // SetParent appends, so the third layer ends up holding its own cards first, then the
        // second layer's cards, then the first layer's cards.
        if (secondLayer.childCount > 0) {
            for (int i = 0; i < secondLayer.childCount; i++) {
                tempChildren.Add(secondLayer.GetChild(i));
            }    
        }

        for (int i = 0; i < firstLayer.childCount; i++) {
            tempChildren.Add(firstLayer.GetChild(i));
        }

        for (int i = 0; i < tempChildren.Count; i++) {
            tempChildren[i].SetParent(thirdLayer);
        }

        var childPos = ChildPositions(thirdLayer.childCount);
        
        // With up to 8 cards, child i simply takes position i on the first arc.
        if (childPos.Count <= firstLayerCount) { //show only first layer
            for (int i = 0; i < childPos.Count; i++) {
                var rect = thirdLayer.GetChild(i).GetComponent<RectTransform>();
                Go.to(rect, ParameterHolder._.GUIMovementDuration,
                    new GoTweenConfig().vector2Prop("anchoredPosition", childPos[i]).scale(1).onComplete(a => { rect.SetParent(firstLayer); rect.SetAsFirstSibling(); }));
            }
        }
        else if (childPos.Count <= secLayerCount) { //show first layer and second layer
            // The last 8 children take the first arc and the earliest children fill the second
            // arc. For example, with 10 cards, children 2-9 go to positions 0-7 and children 0 and
            // 1 go to positions 8 and 9.
            for (int i = 0; i < firstLayerCount; i++) {
                var rect = thirdLayer.GetChild((childPos.Count-firstLayerCount)+i).GetComponent<RectTransform>();
                Go.to(rect, ParameterHolder._.GUIMovementDuration,
                    new GoTweenConfig().vector2Prop("anchoredPosition", childPos[i]).scale(1).onComplete(a => { rect.SetParent(firstLayer); rect.SetAsFirstSibling(); }));
            }

            for (int i = firstLayerCount; i < childPos.Count; i++) {
                var rect = thirdLayer.GetChild(i-firstLayerCount).GetComponent<RectTransform>();
                Go.to(rect, ParameterHolder._.GUIMovementDuration,
                    new GoTweenConfig().vector2Prop("anchoredPosition", childPos[i]).scale(1).onComplete(a => { rect.SetParent(secondLayer); rect.SetAsFirstSibling(); }));
            }
        }
        else { //show first, second and third layer
            // With 17 cards, children 9-16 take the first arc, children 2-8 take the second and
            // children 0-1 keep third-layer positions 15 and 16.
            for (int i = 0; i < firstLayerCount; i++) {
                var rect = thirdLayer.GetChild((childPos.Count-firstLayerCount)+i).GetComponent<RectTransform>();
                Go.to(rect, ParameterHolder._.GUIMovementDuration,
                    new GoTweenConfig().vector2Prop("anchoredPosition", childPos[i]).scale(1).onComplete(a => { rect.SetParent(firstLayer); rect.SetAsFirstSibling(); }));
            }

            for (int i = firstLayerCount; i < secLayerCount; i++) {
                var rect = thirdLayer.GetChild((childPos.Count-secLayerCount)+(i-firstLayerCount)).GetComponent<RectTransform>();
                Go.to(rect, ParameterHolder._.GUIMovementDuration,
                    new GoTweenConfig().vector2Prop("anchoredPosition", childPos[i]).scale(1).onComplete(a => { rect.SetParent(secondLayer); rect.SetAsFirstSibling(); }));
            }
            
            // These cards are already in the third layer, so they are only moved and not
            // reparented.
            for (int i = secLayerCount; i < childPos.Count; i++) {
                var rect = thirdLayer.GetChild(i-secLayerCount).GetComponent<RectTransform>();
                Go.to(rect, ParameterHolder._.GUIMovementDuration,
                    new GoTweenConfig().vector2Prop("anchoredPosition", childPos[i]).scale(1));
            }
        }
        
        // The promise resolves on a timer of one movement duration, not when the individual tweens
        // report completion.
        Run.After(ParameterHolder._.GUIMovementDuration, () => def.Resolve());
        return def.Promise();
    }
    
    /// <summary>
    /// Attaches a dropped card to the first layer that still has room, then lets
    /// UpdatePilePositions re-sort every card. The returned promise resolves after the placement
    /// sound has played. With check set, the hand is asked whether placement is complete before the
    /// animation starts.
    /// </summary>
    public Promises.Promise AddCard(CardDragController card, bool check, bool maverick = false) {
        Promises.Deferred def = new Promises.Deferred();
        
        if(firstLayer.childCount < firstLayerCount) card.transform.SetParent(firstLayer);
        else if(secondLayer.childCount < secLayerCount-firstLayerCount) card.transform.SetParent(secondLayer);
        else card.transform.SetParent(thirdLayer);

        if(check) HandCardController._.CheckPlacementComplete();
        UpdatePilePositions().Done(() => {
            if(card.cardType == CardType.Commodity) MonoBehaviourSingleton<SoundManager>.Instance.Play("PlaceCommodity");
            else MonoBehaviourSingleton<SoundManager>.Instance.Play("PlaceCard");
            def.Resolve();
        });
        return def.Promise();
    }
    
    /// <summary>
    /// Accepts a card being dragged onto this pile, but only while AcceptDrop is set and a card is
    /// actually in the Dragging state.
    /// </summary>
    public void OnDrop(PointerEventData eventData) {
        if (!AcceptDrop) return;
        
        var game = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        if (CardDragController.draggedObject == null || CardDragController.draggedObject.DragState != DragState.Dragging) return;
        var card = CardDragController.draggedObject;
        
        // When commodity cards are being placed and the card came from another pile's slot, that
        // source pile is opened for drops again and starts pulsing, and the card's slot is reset
        // to -1.
        if (game.Data.RoundDescription.ActionToComplete != null &&
            game.Data.RoundDescription.ActionToComplete.Type == ActionType.PlaceCommodityCards &&
            card.currentSlot != -1) {
            
            StockpileController._.GetStockpile(card.currentSlot).AcceptDrop = true;
            if(StockpileController._.GetStockpile(card.currentSlot).gameObject.activeInHierarchy) StartCoroutine(StockpileController._.GetStockpile(card.currentSlot).PulseDrag());
            card.currentSlot = -1;
        }

        card.DragSuccess(this);
        // A card that is not selected asks for the placement check. After the animation the card
        // takes raycasts again, and under the commodity action this pile stops accepting drops
        // until something sets AcceptDrop again.
        AddCard(card, !card.IsSelected).Done(() => {
            card.GetComponent<Image>().raycastTarget = true;
            if (game.Data.RoundDescription.ActionToComplete != null &&
                game.Data.RoundDescription.ActionToComplete.Type == ActionType.PlaceCommodityCards) {
                AcceptDrop = false;
            }
            
            if (MainGameScreenManager._.Tutorial == 2) {
                TutorialHelper._.AdvanceTutorial(false);
            }
        });
    }

    /// <summary>
    /// Computes the anchored positions for count cards on three concentric arcs around an offset
    /// center of (-4, 4). The radii are 60, 90 and 120, and neighboring cards are 0.18π apart. The
    /// list holds min(count, 17) entries.
    /// </summary>
    private List<Vector2> ChildPositions(int count) {
        List<Vector2> positions = new List<Vector2>();

        float radius = 60;
        float stepSize = Mathf.PI * 0.18f;

        //first layer
        float count2 = Mathf.Min(count, firstLayerCount);
        // The start angle moves forward by one step for each empty slot, so the arc always ends at
        // 2.36π. For example, 3 cards sit at 2.0π, 2.18π and 2.36π, while 8 cards start at 1.1π.
        float firstAngle = Mathf.PI * 1.1f + (firstLayerCount-count2) * stepSize;
            
        for (int i = 0; i < count && i < firstLayerCount; i++) {
            float x = (-4 + radius * Mathf.Cos(firstAngle + i * stepSize));
            float y = (4 + radius * Mathf.Sin(firstAngle + i * stepSize));

            positions.Add(new Vector2(x, y));
        }
            
        if (count > firstLayerCount) {
            radius += 30;

            //second layer
            count2 = Mathf.Min(count - firstLayerCount, secLayerCount-firstLayerCount);
            // The second arc works the same way with 7 slots and always ends at 1.2π + 6 × 0.18π =
            // 2.28π.
            float secAngle = Mathf.PI * 1.2f + (secLayerCount-firstLayerCount-count2) * stepSize;
                
            for (int i = 0; i < count - firstLayerCount && i < secLayerCount-firstLayerCount; i++) {
                float x = (-4 + radius * Mathf.Cos(secAngle + i * stepSize));
                float y = (4 + radius * Mathf.Sin(secAngle + i * stepSize));

                positions.Add(new Vector2(x, y));
            }
        }
        
        if (count > secLayerCount) {
            radius += 30;

            count2 = Mathf.Min(count - secLayerCount, thirdLayerCount-secLayerCount);
            // The third arc always starts at 1.3π, and at most its 2 slots are filled.
            float thirdAngle = Mathf.PI * 1.3f;

            //third layer
            for (int i = 0; i < count - secLayerCount && i < thirdLayerCount-secLayerCount; i++) {
                float x = (-4 + radius * Mathf.Cos(thirdAngle + i * stepSize));
                float y = (4 + radius * Mathf.Sin(thirdAngle + i * stepSize));

                positions.Add(new Vector2(x, y));
            }
        }

        return positions;
    }

    /// <summary>
    /// Opens the bid menu when a drag begins on a biddable pile. In tutorial 2 at step 12, only
    /// pile 0 reacts.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        if (!AcceptDrag) return;
        if (MainGameScreenManager._.Tutorial == 2 && MainGameScreenManager._.TutorialStep == 12 &&
            PileIndex != 0) return;
        
        ShowRadialMenu(true);
    }

    public void OnEndDrag(PointerEventData eventData) {
        if (!AcceptDrag) return;
        if (MainGameScreenManager._.Tutorial == 2 && MainGameScreenManager._.TutorialStep == 12 &&
            PileIndex != 0) return;
        
        ShowRadialMenu(false);
    }

    /// <summary>
    /// Makes pricing option index the shown price: the previous option returns to the radial menu
    /// as inactive and the new one slides to the price spot. With input false, this is a display
    /// change only.
    /// </summary>
    public void BidOnStockpile(int index, bool input, System.Guid PlayerID) {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("HideCard");
        activeBid.transform.SetParent(radialMenu.transform);
        activeBid.Setup(false, this);
        activeBid = pricing[index];
        activeBid.Setup(true, this);
        activeBid.transform.SetParent(currentPrice.transform);
        
        Go.to(activeBid.GetComponent<RectTransform>(), 0.3f, new GoTweenConfig().vector2Prop("anchoredPosition", GetRadialPositions(1)[0]));

        // At this tutorial step the bid is shown as the local player's without reaching the
        // controller, and the tutorial advances instead.
        if (MainGameScreenManager._.Tutorial == 2 && MainGameScreenManager._.TutorialStep == 12) {
            ShowRadialMenu(false);
            UpdateOwner(MainGameScreenManager._.ActiveLocalPlayer);
            TutorialHelper._.AdvanceTutorial(false);
            return;
        }
        else if (input) {
            var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
            if (gameData.Data.StockPileBids[PileIndex].CurrentMeeplePlace == index &&
                gameData.Data.StockPileBids[PileIndex].Owner != System.Guid.Empty) {//highest bidder pressed his own bid
                StockpileController._.SetupBidding(PlayerID);
            }
            else {
                // The local player is shown as owner right away, before the controller processes
                // the bid.
                UpdateOwner(MainGameScreenManager._.ActiveLocalPlayer);
                StockpileController._.SetupBid(PileIndex, index);
            }
        }

        ShowRadialMenu(false);
    }
    
    /// <summary>
    /// Opens or closes the radial bid menu and refreshes which options are visible and affordable.
    /// Opening it also closes the menus on the other piles. In both cases the controller's click
    /// permission is set to the same show value at the end.
    /// </summary>
    public void ShowRadialMenu(bool show = true) {
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        var currentBid = gameData.Data.StockPileBids[PileIndex];
        var localPlayer = gameData.Data.Players[MainGameScreenManager._.ActivePlayer];
        
        // In investor bidding the budget is the investor's fixed cash. Otherwise, the cost of
        // every bid the player currently leads, this pile included, is subtracted. For example,
        // with cash 10 and a lead at place 3 (cost 6), 4 remains, so place 2 (cost 3) is
        // affordable and place 3 is not.
        int cash = localPlayer.Cash;
        if (gameData.Data.Phase == GamePhase.InvestorBiddingPhase) {
            cash = GameComponentsController.GetInvestorCash(gameData.Data.InvestorToBid[PileIndex], gameData.Data.OptionalRules[(int)OptionalRules.TwoPlayers]);
        }
        else {
            for (int j = 0; j < gameData.Data.StockPileBids.Length; j++) {
                if (gameData.Data.StockPileBids[j].Owner == localPlayer.Id) {
                    cash -= MeepleToCash(gameData.Data.StockPileBids[j].CurrentMeeplePlace, localPlayer.Investors.Contains(InvestorType.DiscountDonald));
                }
            }    
        }
        
        for (int i = 0; i < pricing.Count; i++) {
            // Options below the current meeple place are hidden, because bids can only stay at the
            // current place or rise.
            pricing[i].gameObject.SetActive(i >= currentBid.CurrentMeeplePlace);
        }
        
        if (show) {
            MonoBehaviourSingleton<SoundManager>.Instance.Play("Slide");
            
            var positions = GetRadialPositions(pricing.Count-currentBid.CurrentMeeplePlace);
            int pos = 0;
            float delay = 0;
            
            for (int i = currentBid.CurrentMeeplePlace; i < pricing.Count; i++) {
                var option = pricing[i];
                // An option is enabled when its cost is 0 or within the budget. The
                // CunningCarlosBlocker flag additionally disables the single option one place
                // above the current one.
                option.Setup(i == activeBid.Index, this, i != activeBid.Index,
                    (MeepleToCash(i, localPlayer.Investors.Contains(InvestorType.DiscountDonald)) == 0 ||
                     MeepleToCash(i, localPlayer.Investors.Contains(InvestorType.DiscountDonald)) <= cash) &&
                    !(currentBid.CunningCarlosBlocker && i == currentBid.CurrentMeeplePlace + 1));
                if (i == activeBid.Index) {
                    var targetPos = positions[pos];
                    Go.to(option.GetComponent<RectTransform>(), 0.25f,  new GoTweenConfig().vector2Prop("anchoredPosition", targetPos));
                }
                else {
                    option.GetComponent<RectTransform>().anchoredPosition = positions[pos];
                }
                
                // Each option scales up 0.05 s after the previous one, which makes the menu unfold
                // in sequence.
                Run.After(delay, () => Go.to(option.transform, 0.2f,  new GoTweenConfig().scale(1)));
                delay += 0.05f;
                pos++;
            }
            
            // Input opens only after the fade-in. The price itself becomes clickable only while
            // nobody owns the bid.
            Go.to(radialMenu, 0.25f,  new GoTweenConfig().floatProp("alpha", 1).onComplete(a => {
                radialMenu.interactable = true;
                radialMenu.blocksRaycasts = true;
                if (currentBid.Owner == System.Guid.Empty) {
                    currentPrice.interactable = true;
                    currentPrice.blocksRaycasts = true;
                }

            }));
            
            // Piles 0 to 4 are visited and every active one other than this pile closes its menu,
            // so only one menu is open at a time. The nested calls pass false, which does not
            // recurse further.
            for (int i = 0; i < 5; i++) {
                if (i != PileIndex) {
                    var withoutThis = StockpileController._.GetStockpile(i);
                    if (withoutThis.gameObject.activeInHierarchy) {
                        withoutThis.ShowRadialMenu(false);
                    }
                }
            }
        }
        else {
            // The price stops taking input immediately, while the menu turns non-interactive only
            // after its fade-out ends.
            currentPrice.interactable = false;
            currentPrice.blocksRaycasts = false;
            Go.to(radialMenu, 0.25f,  new GoTweenConfig().floatProp("alpha", 0).onComplete(a => {
                radialMenu.interactable = false;
                radialMenu.blocksRaycasts = false;
            }));
            
            Go.to(activeBid.GetComponent<RectTransform>(), 0.25f,  new GoTweenConfig().vector2Prop("anchoredPosition", GetRadialPositions(1)[0]));
        }
        
        StockpileController._.AllowClick(show);
    }

    /// <summary>
    /// The DiscountDonald investor makes each step one place cheaper. For example, place 3 costs 3
    /// instead of 6. Unknown places cost 0.
    /// </summary>
    private int MeepleToCash(int meeplePos, bool donald) {
        // The discount shifts the place down by one before the table lookup, so with it place 8
        // maps to place 7 and costs 25 instead of 0.
        if (meeplePos > 0 && donald) {
            meeplePos--;
        }
        
        // Costs per place, from 0 to 7: 0, 1, 3, 6, 10, 15, 20, 25.
        switch (meeplePos) {
            case 0:
                return 0;
            case 1:
                return 1;
            case 2:
                return 3;
            case 3:
                return 6;
            case 4:
                return 10;
            case 5:
                return 15;
            case 6:
                return 20;
            case 7:
                return 25;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns count points on a circle of radius 63, starting at 3π/4 and going clockwise. The gap
    /// is 2π/count, capped at 0.4π: 5 options are 0.4π apart and 8 options are 0.25π apart. A count
    /// of 0 gives an empty list.
    /// </summary>
    private List<Vector2> GetRadialPositions(int count) {
        List<Vector2> positions = new List<Vector2>();

        float radius = 63f;
        float firstAngle = (3 * Mathf.PI) / 4;
        float stepSize = Mathf.Min(2 * Mathf.PI / count, (Mathf.PI*0.4f));
            
        for (int i = 0; i < count; i++) {
            float x = (radius * Mathf.Cos(firstAngle - stepSize * i));
            float y = (radius * Mathf.Sin(firstAngle - stepSize * i));

            positions.Add(new Vector2(x, y));
        }

        return positions;
    }

    /// <summary>
    /// Left empty on purpose: Unity's event system sends begin-drag and end-drag only to objects
    /// that also implement IDragHandler.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {
       
    }

    /// <summary>
    /// Runs a chain of promises: the portfolio switches to the player, the bid token flies into the
    /// player's cash and the cash value is set. Each card is then sent to the hand, the player info
    /// or the portfolio. The returned promise resolves two movement durations after the pile has
    /// faded out.
    /// </summary>
    public Promises.Promise ReceiveStockpile(System.Guid playerID, bool isLocal, int cash) { //uses move portfolio to animate the stockpile to the character, then puts the cards on the portfolio and player array
        Promises.Deferred def = new Promises.Deferred();
        
        float delay = 0;
        var dragList = GetStocks();
        PortfolioController._.SwitchToPlayer(playerID).Done(() => {
            // A zero price fades out early, since no token value goes into the cash.
            if (cash == 0) {
                Go.to(currentPrice, ParameterHolder._.GUIMovementDuration*0.25f, new GoTweenConfig().floatProp("alpha", 0));
            }
            
            PlayerInfoController._.GetPlayerInfo(playerID).AddTokenToCash(activeBid.GetComponent<RectTransform>(), cash).Done(() => {
                activeBid.transform.SetParent(currentPrice.transform);
                activeBid.transform.localScale = Vector3.one;
                currentPrice.alpha = 0;
                
                PlayerInfoController._.GetPlayerInfo(playerID).SetCash(cash).Done(() => {
                    var stockTypes = new List<StockType>();
                    var commodityTypes = new List<CommodityType>();
                    for (int i = 0; i < dragList.Count; i++) {
                        if (dragList[i].cardType == CardType.Stock) {
                            // For viewers other than the local player, a secret stock that is not
                            // actively revealed is passed to the portfolio layout as Unknown.
                            if (dragList[i].isSecret && !dragList[i].isActiveSecret && !isLocal) {
                                stockTypes.Add(StockType.Unknown);
                            }
                            else {
                                stockTypes.Add(dragList[i].stockType);
                            }
                        }

                        if (dragList[i].cardType == CardType.Commodity) {
                            commodityTypes.Add(dragList[i].CommodityType);
                        }
                    }

                    if (stockTypes.Count > 0 || commodityTypes.Count > 0) {
                        PortfolioController._.UpdatePositions(stockTypes, false, false, commodityTypes);
                        // When the portfolio is rearranged, the cards wait half a movement
                        // duration so that the new slots exist first.
                        delay += ParameterHolder._.GUIMovementDuration * 0.5f;
                    }
                                
                    for (int i = 0; i < dragList.Count; i++) {
                        var drag = dragList[i];
                        // Each card leaves at its own delay value, which is read when the call is
                        // scheduled. Cards are spaced a quarter duration apart, and a fee card
                        // adds two more durations before the next card so its alert can play.
                        Run.After(delay, () => {
                            drag.transform.SetParent(MovementLayerManager._.transform);
                            if (drag.cardType == CardType.Action) {
                                if (isLocal) HandCardController._.AddTokenToHand(drag);
                                else PlayerInfoController._.GetPlayerInfo(playerID).AddToken(drag);
                            }
                            else if (drag.cardType == CardType.Fee) {
                                // Fee cards raise a fee alert once their token has arrived,
                                // passing whether the receiving player holds the BrokerBernie
                                // investor.
                                PlayerInfoController._.GetPlayerInfo(playerID)
                                    .AddToken(drag, true).Done(() => {
                                        PlayerInfoController._.GetPlayerInfo(playerID).FeeAlert(drag.feeType, zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance
                                        .GetCurrentGameData().Data.Players[playerID].Investors.Contains(InvestorType.BrokerBernie));
                                    });
                            }
                            else {
                                PortfolioController._.AddTokenToPortfolio(drag, playerID);
                            }
                        });
                
                        if (drag.cardType == CardType.Fee) {
                            delay += ParameterHolder._.GUIMovementDuration * 2;
                        }
                        
                        delay += ParameterHolder._.GUIMovementDuration * 0.25f;
                    }
                            
                    Run.After(delay, () => {
                        showGroup.interactable = false;
                        showGroup.blocksRaycasts = false;
                        Go.to(showGroup, ParameterHolder._.GUIMovementDuration,
                            new GoTweenConfig().floatProp("alpha", 0));
                        
                        PortfolioController._.DataUpdate(playerID);
                        
                        Run.After(ParameterHolder._.GUIMovementDuration * 2, () => {
                            def.Resolve();
                        });
                    });
            });
            });
        });
        return def.Promise();
    }

    /// <summary>
    /// Animates the reveal of secret cards to revealingPlayer with a punch scale, and shrinks
    /// WarrenAction cards to nothing. The promise resolves after one movement duration.
    /// </summary>
    public Promises.Promise RevealSecrets(System.Guid revealingPlayer) {
        Promises.Deferred def = new Promises.Deferred();
        var dragList = GetStocks();
        for (int i = 0; i < dragList.Count; i++) {
            if (dragList[i].isSecret && dragList[i].playerId != revealingPlayer) {
                // The card switches to its revealed look only when the local player is the
                // revealer or the card's owner. The first argument is whether more than two
                // players are in the game.
                if(revealingPlayer == MainGameScreenManager._.ActiveLocalPlayer) dragList[i].SetSecret(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.PlayerGuidsSorted.Count > 2, true);
                if(dragList[i].playerId == MainGameScreenManager._.ActiveLocalPlayer) dragList[i].SetSecret(zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.PlayerGuidsSorted.Count > 2, true);
                dragList[i].ShowSecretToPlayer(revealingPlayer);
                Go.to(dragList[i].transform, ParameterHolder._.GUIMovementDuration,  new GoTweenConfig().scale(2).setEaseType(GoEaseType.Punch));
            }
            else if (dragList[i].cardType == CardType.WarrenAction) {
                Go.to(dragList[i].transform, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(0));
            }
        }

        Run.After(ParameterHolder._.GUIMovementDuration, () => def.Resolve());
        return def.Promise();
    }
    
    /// <summary>
    /// Collects the pile's card controllers layer by layer, first, then second, then third, taking
    /// each layer's children from last to first.
    /// </summary>
    public  List<CardDragController> GetStocks() {
        List<CardDragController> dragList = new List<CardDragController>();

        for (int i = firstLayer.childCount-1; i >= 0; i--) {
            var drag = firstLayer.GetChild(i).GetComponent<CardDragController>();
            dragList.Add(drag);
        }
        
        for (int i = secondLayer.childCount-1; i >= 0; i--) {
            var drag = secondLayer.GetChild(i).GetComponent<CardDragController>();
            dragList.Add(drag);
        }
        
        for (int i = thirdLayer.childCount-1; i >= 0; i--) {
            var drag = thirdLayer.GetChild(i).GetComponent<CardDragController>();
            dragList.Add(drag);
        }

        return dragList;
    }

    /// <summary>
    /// Counts secret cards placed by anyone other than playerID.
    /// </summary>
    public int GetSecretCount(System.Guid playerID) {
        var dragList = GetStocks();
        int count = 0;

        for (int i = 0; i < dragList.Count; i++) {
            if (dragList[i].isSecret && dragList[i].cardData.PlacedBy != playerID) {
                count++;
            }
        }

        return count;
    }
    
    /// <summary>
    /// Counts cards placed by playerID; cards without cardData are skipped.
    /// </summary>
    public int GetStockCount(System.Guid playerID) {
        var dragList = GetStocks();
        int count = 0;

        for (int i = 0; i < dragList.Count; i++) {
            if (dragList[i].cardData != null && dragList[i].cardData.PlacedBy == playerID) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Finds the card whose recorded pile index equals index, taking the first match in GetStocks
    /// order. It returns null when no card matches.
    /// </summary>
    public CardDragController GetToken(int index) {
        var dragList = GetStocks();
        for (int i = 0; i < dragList.Count; i++) {
            if (dragList[i].startPileIndex == index) {
                return dragList[i];
            }
        }

        return null;
    }
    
    /// <summary>
    /// Pulses the bid attractor between 40 and 50 units for as long as dragging and interaction
    /// stay allowed. The timer advances at twice the frame time, so each half-pulse takes about 0.5
    /// s, and when the pulse stops the attractor fades out over about 0.5 s.
    /// </summary>
    private IEnumerator PulseBid() {
        float timer = 0;
        bool animIN = true;
        CanvasGroup cg = bidAttractor.GetComponent<CanvasGroup>();
        RectTransform rect = bidAttractor.GetComponent<RectTransform>();
        Vector2 startSize = new Vector2(40f, 40f);
        Vector2 endSize = new Vector2(50f, 50f);
        
        cg.alpha = 0;
        rect.sizeDelta = startSize;
        
        while (AcceptDrag && MainGameScreenManager._.InteractionAllowed) {
            timer = 0;
            while (timer < 1 && AcceptDrag && MainGameScreenManager._.InteractionAllowed) {
                timer += Time.deltaTime * 2f;

                // Alpha ramps up only until it reaches 1, which means only during the first
                // half-pulse.
                if (cg.alpha < 1) cg.alpha = Mathf.Lerp(0, 1, timer);
                else cg.alpha = 1;
                
                rect.sizeDelta =  Vector2.Lerp(animIN ? startSize : endSize, animIN ? endSize : startSize, timer);
                yield return 0;
            }

            animIN = !animIN;
        }
        
        timer = 0;
        while (timer < 1) {
            timer += Time.deltaTime * 2f;
            cg.alpha = Mathf.Lerp(1, 0, timer);
            yield return 0;
        }
    }
    
    /// <summary>
    /// Same pulse for drops, tinted with the active player's color. It shrinks from 60 to 40 units
    /// while moving from (-50, 50) to (-30, 30) and back, and it runs while AcceptDrop and
    /// interaction stay allowed.
    /// </summary>
    public IEnumerator PulseDrag() {
        float timer = 0;
        bool animIN = true;
        CanvasGroup cg = dragAttractor.GetComponent<CanvasGroup>();
        RectTransform rect = dragAttractor.GetComponent<RectTransform>();
        Vector2 startPos = new Vector2(-50, 50);
        Vector2 startSize = new Vector2(60f, 60f);
        Vector2 endPos = new Vector2(-30, 30);
        Vector2 endSize = new Vector2(40f, 40f);

        dragAttractor.color = PlayerInfoController._.GetPlayerInfo(MainGameScreenManager._.ActivePlayer).GetColor();
        
        cg.alpha = 0;
        rect.anchoredPosition = startPos;
        rect.sizeDelta = startSize;
        
        while (AcceptDrop && MainGameScreenManager._.InteractionAllowed) {
            timer = 0;
            while (timer < 1 && AcceptDrop && MainGameScreenManager._.InteractionAllowed) {
                timer += Time.deltaTime * 2f;

                if (cg.alpha < 1) cg.alpha = Mathf.Lerp(0, 1, timer);
                else cg.alpha = 1;

                rect.anchoredPosition =  Vector2.Lerp(animIN ? startPos : endPos, animIN ? endPos : startPos, timer);
                rect.sizeDelta =  Vector2.Lerp(animIN ? startSize : endSize, animIN ? endSize : startSize, timer);
                yield return 0;
            }

            animIN = !animIN;
        }
        
        timer = 0;
        while (timer < 1) {
            timer += Time.deltaTime * 2f;
            cg.alpha = Mathf.Lerp(1, 0, timer);
            yield return 0;
        }
    }

    /// <summary>
    /// A click opens the bid menu under the same rules as starting a drag.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (!AcceptDrag) return;
        if (MainGameScreenManager._.Tutorial == 2 && MainGameScreenManager._.TutorialStep == 12 &&
            PileIndex != 0) return;
        
        ShowRadialMenu(true);
    }
}

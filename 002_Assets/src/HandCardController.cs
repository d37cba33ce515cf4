/*
 * Manages the on-screen hand of cards for the active player during placement. UpdateHand clears
 * the hand, then spawns cards for the action cards in stockpiles the active player owns and for
 * untriggered Cramer or Deborah investor cards. Each Draw method spawns a pooled prefab to the
 * right of the hand and moves it into a fixed slot taken from GetHandPosition. handIndex tracks
 * the next free slot, and currentCards keeps the spawned controllers in draw order, so Activate or
 * UpdateHand must reset that list before drawing. When placement ends, CompletePlacement sends the
 * chosen slots through MessageManager.
 */
using System.Collections.Generic;
using _GarvoVoLibs;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using Promises;
using UnityEngine;
using Game = garvoVo.Logic.SXP.Model.Game;

public class HandCardController: zfMonoBehaviourSingleton<HandCardController>
{
    /// <summary>
    /// Next free hand slot. Callers pass it to the Draw methods, UpdateHand and AddTokenToHand
    /// advance it, and Clear resets it to zero.
    /// </summary>
    int handIndex=0;
    /// <summary>
    /// Set by Activate; makes CompletePlacement send only the first card's slot.
    /// </summary>
    bool isWarren;
    /// <summary>
    /// Card controllers in the order they were drawn. CompletePlacement uses each card's position
    /// in this list as that card's index.
    /// </summary>
    public List<CardDragController> currentCards;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Despawns every child of the hand through TrashMan and resets the slot counter. It leaves
    /// currentCards as is, so callers reset that list themselves, as UpdateHand does.
    /// </summary>
    public void Clear()
    {
        // The children are copied to a list first, so the transform's children are not enumerated
        // while they are being despawned.
        var children = new List<Transform>();
        foreach (Transform child in transform) {
            children.Add(child);
        }

        foreach (var v in children)
        {
            TrashMan.despawn(v.gameObject);
        }

        handIndex = 0;
    }

    /// <summary>
    /// Moves an existing token into the hand, calls TokenToCard, clears its secret flags, and
    /// tweens it to the next free slot over half the GUI movement duration.
    /// </summary>
    public void AddTokenToHand(CardDragController drag)
    {
        drag.transform.SetParent(transform);
        var rect = drag.GetComponent<RectTransform>();
        drag.TokenToCard();
        drag.SetSecret(false,false,false);
        var a = GetHandPosition(handIndex);
        var pos=new Vector2(a.x,a.y);
        var rot=Vector3.forward*a.z;
         
        Go.to(rect, ParameterHolder._.GUIMovementDuration*0.5f, new GoTweenConfig().vector2Prop("anchoredPosition",pos).localEulerAngles(rot));
        // Advances without waiting for the tween, so several tokens added in a row get consecutive
        // slots.
        handIndex++;
    }

    /// <summary>
    /// Starts a fresh placement by emptying currentCards and recording whether this is the Warren
    /// placement. It does not remove the hand's children.
    /// </summary>
    public void Activate(bool warren = false)
    {
        currentCards = new List<CardDragController>();
        isWarren = warren;
    }
    /// <summary>
    /// Rebuilds the hand for the active player and returns a promise that resolves once the drawn
    /// cards have had time to reach their slots.
    /// </summary>
    public Promise UpdateHand()
    {
        var def = new Deferred();

        var game = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData();
        currentCards = new List<CardDragController>();
        Clear();
        var player= game.Data.Players[MainGameScreenManager._.ActivePlayer];

        // Drawing runs 0.1 seconds after Clear, inside this callback, so the promise always
        // resolves later than this method returns.
        Run.After(0.1f,()=> {
            float delay = 0;
            if (game.Data.Phase == GamePhase.ActionPhase)
            {
                // In the action phase, each action card in every stockpile whose bid owner is the
                // active player is drawn instantly into the next slot, in pile order and then card
                // order.
                for (int i = 0; i < game.Data.StockPiles.Length; i++)
                {
                    if (game.Data.StockPileBids[i].Owner == MainGameScreenManager._.ActivePlayer)
                    {
                        for (int j = 0; j < game.Data.StockPiles[i].Count; j++)
                        {
                            var c = game.Data.StockPiles[i][j];
                            if (c.CardType == CardType.Action)
                            {
                                DrawCard(c, handIndex, true);
                                handIndex += 1;
                            }
                        }
                    }
                }

                // An untriggered CrazyCramer investor adds two animated cards, positive then
                // negative, in consecutive slots, and extends the wait by one GUI movement
                // duration.
                if (player.Investors.Contains(InvestorType.CrazyCramer) && !game.Data.InvestorsTriggered.Contains(InvestorType.CrazyCramer))
                {
                    delay += ParameterHolder._.GUIMovementDuration;
                    DrawCramerCard(handIndex, true);
                    handIndex++;
                    DrawCramerCard(handIndex, false);
                    handIndex += 1;
                }
            }else if (game.Data.RoundDescription.ActionToComplete.Type == ActionType.DividendDeborah)
            {
                if (player.Investors.Contains(InvestorType.DividendDeborah) && !game.Data.InvestorsTriggered.Contains(InvestorType.DividendDeborah))
                {
                    delay += ParameterHolder._.GUIMovementDuration;
                    DrawDeborahCard(handIndex);
                    handIndex += 1;
                }
              
            }
            // If any card was drawn, resolution waits half a movement duration plus the extra
            // delay. For example, a duration of 1 with Cramer cards waits 1.5 seconds, while an
            // empty hand resolves at once.
            if (handIndex > 0)
                Run.After(ParameterHolder._.GUIMovementDuration * 0.5f + delay, () =>
                {
                    def.Resolve();
                });
            else
            {
                def.Resolve();
            }
        });
        return def.Promise();
    }

    /// <summary>
    /// Spawns the Deborah card at slot index and adds it to currentCards. The promise resolves at
    /// once when instant, otherwise when the move tween completes. handIndex is left unchanged.
    /// </summary>
    public Promise DrawDeborahCard(int index,bool instant=false)
    {
        var def = new Deferred();

        var card = TrashMan.spawn(Prefabholder.Instance.GetDeborahCard());
        card.transform.SetParent(transform);
        card.transform.localPosition = Vector3.zero;
        card.transform.localScale = Vector3.one;
        var rect = card.GetComponent<RectTransform>();
        
        // Each drawn card starts 280 units to the right of the hand's anchor and moves from there
        // to its slot.
        rect.anchoredPosition = Vector2.right * 280;
        card.GetComponent<CardDragController>().SetupCard(null);
        currentCards.Add(card.GetComponent<CardDragController>());
        Db.LogWarning(index + " Draw " + card.name);
        var a = GetHandPosition(index);
        var pos=new Vector2(a.x,a.y);
        var rot=Vector3.forward*a.z;
        if (instant)
        {
            rect.anchoredPosition = pos;
            rect.localEulerAngles = rot;
            def.Resolve();
        }
        else
        {
            Go.to(rect, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().vector2Prop("anchoredPosition",pos).localEulerAngles(rot).onComplete((tween) =>
            {
                def.Resolve();
            }));
        }

        return def.Promise();
    }

    /// <summary>
    /// Works like DrawDeborahCard, except that positive picks which Cramer prefab is spawned.
    /// </summary>
    public Promise DrawCramerCard(int index, bool positive, bool instant = false)
    {
        var def = new Deferred();
        var card = TrashMan.spawn(Prefabholder.Instance.GetCramerCard(positive));
        card.transform.SetParent(transform);
        card.transform.localPosition = Vector3.zero;
        card.transform.localScale = Vector3.one;
        var rect = card.GetComponent<RectTransform>();
        
        rect.anchoredPosition = Vector2.right * 280;
        card.GetComponent<CardDragController>().SetupCard(null);
        currentCards.Add(card.GetComponent<CardDragController>());
        Db.LogWarning(index + " Draw " + card.name);
        var a = GetHandPosition(index);
        var pos=new Vector2(a.x,a.y);
        var rot=Vector3.forward*a.z;
        if (instant)
        {
            rect.anchoredPosition = pos;
            rect.localEulerAngles = rot;
            def.Resolve();
        }
        else
        {
            Go.to(rect, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().vector2Prop("anchoredPosition",pos).localEulerAngles(rot).onComplete((tween) =>
            {
                def.Resolve();
            }));
        }
        

        return def.Promise();
    }

    /// <summary>
    /// Spawns a card for a stockpile card and moves it to slot index. Share cards are set up with
    /// the extra flag when the active player holds SecretiveStuart.
    /// </summary>
    public Promise DrawCard(StockpileCard card, int index, bool instant = false, bool secret = false)
    {
        var def = new Deferred();
        var obj = TrashMan.spawn(Prefabholder.Instance.GetCard(card));
        obj.transform.SetParent(transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        var rect = obj.GetComponent<RectTransform>();
        rect.anchoredPosition = Vector2.right * 280;
        if (GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData()
            .Data.Players[MainGameScreenManager.Instance.ActivePlayer].Investors.Contains(InvestorType.SecretiveStuart) && card.CardType==CardType.Stock)
        {
            obj.GetComponent<CardDragController>().SetupCard(card,true);
        }
        else
        {
            obj.GetComponent<CardDragController>().SetupCard(card);
        }

        currentCards.Add(obj.GetComponent<CardDragController>());

        Db.LogWarning(index + " Draw " + obj.name);
        var a = GetHandPosition(index);
        var pos=new Vector2(a.x,a.y);
        var rot=Vector3.forward*a.z;
        if (secret)
        {
            obj.GetComponent<CardDragController>().SetSecret(true, true, true);
        }
        if (instant)
        {
            rect.anchoredPosition = pos;
            rect.localEulerAngles = rot;
            def.Resolve();
        }
        else
        {
            Go.to(rect,ParameterHolder._.GUIMovementDuration*0.5f,new GoTweenConfig().vector2Prop("anchoredPosition",pos).localEulerAngles(rot).onComplete((tween)=> {
                def.Resolve();
            }));
        }
        return def.Promise();
    }

    /// <summary>
    /// Always draws the Warren card into slot 0 and leaves handIndex unchanged. CompletePlacement
    /// relies on it being currentCards[0] when isWarren is set.
    /// </summary>
    public Promise DrawWarrenCard( bool instant = false)
    {
        var def = new Deferred();
        var obj = TrashMan.spawn(Prefabholder.Instance.GetWarrenCard());
        obj.transform.SetParent(transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        var rect = obj.GetComponent<RectTransform>();
        rect.anchoredPosition = Vector2.right * 280;
        
            obj.GetComponent<CardDragController>().SetupCard(null);
        

        currentCards.Add(obj.GetComponent<CardDragController>());

        Db.LogWarning(0 + " Draw " + obj.name);
        var a = GetHandPosition(0);
        var pos=new Vector2(a.x,a.y);
        var rot=Vector3.forward*a.z;
      
        if (instant)
        {
            rect.anchoredPosition = pos;
            rect.localEulerAngles = rot;
            def.Resolve();
        }
        else
        {
            Go.to(rect,ParameterHolder._.GUIMovementDuration*0.5f,new GoTweenConfig().vector2Prop("anchoredPosition",pos).localEulerAngles(rot).onComplete((tween)=> {
                def.Resolve();
            }));
        }
        return def.Promise();
    }

    /// <summary>
    /// Sets how hand cards respond to drag and click. In tutorial 2, step 6 changes only clicking,
    /// step 7 lets only the AmericanAutomotive card be dragged, step 8 allows dragging every card,
    /// and other steps change nothing. Outside that tutorial, all cards drag both ways and clicking
    /// follows click.
    /// </summary>
    public void ActivateCards(bool click = false)
    {
        if (MainGameScreenManager._.Tutorial == 2)
        {
            if (MainGameScreenManager._.TutorialStep == 6)
            {
                foreach (var c in GetComponentsInChildren<CardDragController>())
                {
                    c.AcceptClick = click;
                }
                
            }else if (MainGameScreenManager._.TutorialStep == 7)
            {
                foreach (var c in GetComponentsInChildren<CardDragController>())
                {
                    if (c.stockType == StockType.AmericanAutomotive)
                    {
                        c.DragTriggerDir = DragTriggerDir.Both;
                    }
                    else
                    {
                        c.DragTriggerDir = DragTriggerDir.None;
                    }
                    c.AcceptClick = false;
                }
                
            } else if (MainGameScreenManager._.TutorialStep == 8)
            {
                foreach (var c in GetComponentsInChildren<CardDragController>())
                {
                    c.DragTriggerDir = DragTriggerDir.Both;
                    c.AcceptClick = false;
                }

            }
        }
        else
        {
            foreach (var c in GetComponentsInChildren<CardDragController>())
            {
                c.DragTriggerDir = DragTriggerDir.Both;
                c.AcceptClick = click;
            }
        }

    }

    /// <summary>
    /// Sets every other card in the hand. With SecretiveStuart they are always secret; otherwise they take
    /// the opposite of isSecret.
    /// </summary>
    public void SetSecret(CardDragController card, bool isSecret)
    {
        for (int i = 0; i < currentCards.Count; i++)
        {
            // The card passed in keeps its own state. Only the other cards are updated, with the
            // second flag set and the third cleared.
            if (currentCards[i] != card)
            {
                if (GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData()
                    .Data.Players[MainGameScreenManager.Instance.ActivePlayer].Investors.Contains(InvestorType.SecretiveStuart))
                {
                    currentCards[i].SetSecret(true, true, false);
                }
                else
                {
                    currentCards[i].SetSecret(!isSecret, true, false);
                }
            }
        }
       
    }

    /// <summary>
    /// Enables the end turn button for the active local player once every card has left the hand,
    /// and disables it while any remain.
    /// </summary>
    public void CheckPlacementComplete()
    {
        if (transform.childCount == 0)
        {
            EndTurnButton._.Activate(MainGameScreenManager.Instance.ActiveLocalPlayer);
        }
        else
        {
            EndTurnButton._.Deactivate();
        }
    }

    /// <summary>
    /// Sends the placement result. For Warren this is the first card's slot. Otherwise it is a flat
    /// list built from the last card back to the first, holding each card's index, its slot and,
    /// for non-commodity cards, 1 or 0 for secret. For example, card 1 a secret stock in slot 3 and
    /// card 0 a commodity in slot 5 give [1,3,1,0,5].
    /// </summary>
    public void CompletePlacement()
    {
        if (isWarren)
        {
            MessageManager._.RequestCompleteInteger(MainGameScreenManager._.ActiveLocalPlayer, currentCards[0].currentSlot);
        }
        else
        {
            List<int> result=new List<int>();
            for (int i = currentCards.Count - 1; i >= 0; i--)
            {
                result.Add(i);
                result.Add(currentCards[i].currentSlot);
                if(currentCards[i].cardType!=CardType.Commodity && currentCards[i].cardType != CardType.Commodity)
                    result.Add(currentCards[i].isSecret ? 1 : 0);
            }

            MessageManager._.RequestCompleteIntegerList(MainGameScreenManager._.ActiveLocalPlayer,
                result);
        }
    }

    /// <summary>
    /// Hands the current cards to ActionCardController and returns its promise.
    /// </summary>
    public Promise SetupActionCards()
    {
        
        return ActionCardController._.Setup(currentCards);
    }




    /// <summary>
    /// Returns a fixed slot layout, where x and y are the anchored position and z is the rotation
    /// about the forward axis. Slots alternate between a column at x 135 and one further left,
    /// moving downward. Any index other than 0 to 4, including 5 and negatives, gets the last slot
    /// (60,-64) at -2 degrees. For example, index 2 gives position (135,-10) turned -11 degrees.
    /// </summary>
    Vector3 GetHandPosition(int index)
    {
        if(index==0)
            return new Vector3(135,18,-11);
        if(index==1)
            return new Vector3(80,12,-2);
        if(index==2)
            return new Vector3(135,-10,-11);
        if(index==3)
            return new Vector3(70,-16,-2);
        if(index==4)
            return new Vector3(135,-58,-11);
        return new Vector3(60,-64,-2);
    }
}

/*
 * Lays out a player's action cards, records which stock each card targets, and turns those choices
 * into server requests. Setup must run first: it despawns old cards, gives each card a stock
 * selector, marks every card unassigned (-1) in cardToStock and tweens the cards into a row.
 * SelectStockForAction updates that map as stocks are picked and enables End Turn when every
 * non-Cramer card has one. ConfirmAction or ConfirmDeborahAction then sends the map and despawns
 * the cards. AnimateAction separately flies one Boom or Bust card from a player's marker into the
 * forecast.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using Promise = Promises.Promise;
using Promises;

public class ActionCardController : zfMonoBehaviourSingleton<ActionCardController>
{
    /// <summary>
    /// Maps each card to its chosen stock index, with -1 meaning none yet. It is null until Setup
    /// first creates it.
    /// </summary>
    private Dictionary<CardDragController, int> cardToStock;

    public bool IsActionPhase { get; private set; }
    public Guid ActionPlayer { get; private set; }

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void ActivateActionPhase(Guid playerId)
    {
        IsActionPhase = true;
        ActionPlayer = playerId;
    }

    public void StopActionPhase()
    {
        ActionPlayer = Guid.Empty;
        IsActionPhase = false;
    }

    public void Clear()
    {
        // Children are copied into a list first, so the loop over transform has finished before
        // any child is despawned.
        List<Transform> children = new List<Transform>();
        foreach (Transform child in transform)
        {
            children.Add(child);
        }

        foreach (Transform child in children)
        {
            TrashMan.despawn(child.gameObject);
        }
    }

    public void SelectStockForAction(CardDragController card, int stock)
    {
        // This requires Setup to have run. An unknown card is simply added as a new key.
        cardToStock[card] = stock;

        // When one Cramer card is placed, the other Cramer card is unassigned and its marker
        // hidden.
        if (card.cardType == CardType.CramerAction)
        {
            CardDragController otherCardObject = null;
            // If several Cramer cards of another actionCardType exist, the last one enumerated is
            // reset. A Cramer card with the same actionCardType is never reset.
            foreach (CardDragController cardDragController in cardToStock.Keys)
            {
                if (cardDragController.cardType == CardType.CramerAction && cardDragController.actionCardType != card.actionCardType)
                {
                    otherCardObject = cardDragController;
                }
            }

            if (otherCardObject != null)
            {
                cardToStock[otherCardObject] = -1;
                otherCardObject.GetComponentInChildren<StockSelector>().HideStock();
            }
        }

        // Cramer cards may stay at -1; only the other cards must have a stock before End Turn is
        // enabled.
        bool allSelected = true;
        foreach (KeyValuePair<CardDragController, int> pair in cardToStock)
        {
            if (pair.Value == -1 && pair.Key.cardType != CardType.CramerAction)
            {
                allSelected = false;
            }
        }

        // This method only activates End Turn and has no branch that deactivates it.
        if (allSelected)
        {
            EndTurnButton.Instance.Activate(MainGameScreenManager.Instance.ActiveLocalPlayer);
        }
    }

    public void ConfirmDeborahAction()
    {
        // Sends one integer per card, either its stock index or -1 when it is unassigned. The
        // cards are then despawned, and cardToStock stays as it is until the next Setup.
        foreach (KeyValuePair<CardDragController, int> pair in cardToStock)
        {
            MessageManager.Instance.RequestCompleteInteger(MainGameScreenManager.Instance.ActiveLocalPlayer, pair.Value);
        }
        Clear();
    }

    /// <summary>
    /// Cramer cards go out as CrazyCramer requests; unassigned ones are skipped. The remaining
    /// cards send a pair [card type, stock]. Cramer left unused answers the step asked again with
    /// [-1, -1].
    /// </summary>
    public void ConfirmAction()
    {
        // Cramer cards are gathered here and removed after the loop, because a Dictionary cannot
        // be changed while it is being enumerated.
        List<CardDragController> crazyCramerCards = new List<CardDragController>();
        foreach (KeyValuePair<CardDragController, int> pair in cardToStock)
        {
            if (pair.Key.cardType == CardType.CramerAction)
            {
                crazyCramerCards.Add(pair.Key);

                if (pair.Value != -1)
                {
                    bool boom = pair.Key.actionCardType == ActionCardType.StockBoom;
                    MessageManager.Instance.RequestCrazyCramer(MainGameScreenManager.Instance.ActiveLocalPlayer, (StockType)pair.Value, boom);
                }
            }
        }

        // This is computed before the removals, since cardToStock[card] would throw for a removed
        // key. Example: Boom Cramer on stock 2, Bust Cramer at -1 and one other card on stock 1
        // give one CrazyCramer request (stock 2, boom true), then [type, 1], and no [-1, -1]. With
        // both Cramer cards at -1, [-1, -1] follows the pair. With no Cramer cards, nothing is
        // added.
        bool cramerUnused = crazyCramerCards.Count > 0 && crazyCramerCards.TrueForAll(card => cardToStock[card] == -1);

        foreach (CardDragController card in crazyCramerCards)
        {
            cardToStock.Remove(card);
        }

        foreach (KeyValuePair<CardDragController, int> pair in cardToStock)
        {
            MessageManager.Instance.RequestCompleteIntegerList(MainGameScreenManager.Instance.ActiveLocalPlayer, new List<int>(new[] { (int)pair.Key.actionCardType, pair.Value }));
        }
        if (cramerUnused)
        {
            MessageManager.Instance.RequestCompleteIntegerList(MainGameScreenManager.Instance.ActiveLocalPlayer, new List<int> { -1, -1 });
        }
        Clear();
    }

    public Promise Setup(List<CardDragController> actionCards)
    {
        Deferred def = new Deferred();
        Clear();

        cardToStock = new Dictionary<CardDragController, int>();

        Vector2[] positions = CalculatePositions(actionCards.Count);
        for (int i = 0; i < actionCards.Count; i++)
        {
            GameObject stockSelector = TrashMan.spawn(Prefabholder.Instance.GetStockSelector());
            // The selector becomes a child of the card, with unit scale, zero anchor and no
            // rotation, so it moves with the card in the tween below.
            stockSelector.transform.SetParent(actionCards[i].transform);
            stockSelector.transform.localScale = Vector3.one;
            stockSelector.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            actionCards[i].transform.SetParent(transform);
            stockSelector.transform.localEulerAngles = Vector3.zero;

            stockSelector.GetComponent<StockSelector>().Setup(actionCards[i]);

            cardToStock[actionCards[i]] = -1;

            // Each card tweens over half of GUIMovementDuration to its row slot and to a z
            // rotation of 359.9 degrees.
            Go.to(actionCards[i].GetComponent<RectTransform>(), ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().vector2Prop("anchoredPosition", positions[i]).localEulerAngles(Vector3.forward * 359.9f));
        }

        // The promise is resolved by a separate timer of the same half duration, not by the tweens
        // completing.
        Run.After(ParameterHolder.Instance.GUIMovementDuration * 0.5f, () =>
        {
            def.Resolve();
        });

        // With no cards, SelectStockForAction will never be called, so End Turn is enabled here at
        // once.
        if (actionCards.Count == 0)
        {
            EndTurnButton.Instance.Activate(MainGameScreenManager.Instance.ActiveLocalPlayer);
        }

        return def.Promise();
    }

    public Promise AnimateAction(Guid playerId, bool boom, StockType targetStock)
    {
        Deferred def = new Deferred();
        GameObject cardObject = TrashMan.spawn(Prefabholder.Instance.GetActionCard(boom ? ActionCardType.StockBoom : ActionCardType.StockBust));
        // The card is parented to the player's action marker to take its position, then moved
        // under this controller. Unity's SetParent keeps the world position by default, so the
        // card starts at the marker.
        cardObject.transform.SetParent(PlayerInfoController.Instance.GetPlayerInfo(playerId).GetActionMarker());
        cardObject.transform.localScale = Vector3.one * 0.2f;
        cardObject.transform.localPosition = Vector3.zero;
        RectTransform rect = cardObject.GetComponent<RectTransform>();
        rect.anchoredPosition = Vector2.zero;

        cardObject.GetComponent<CardDragController>().SetupShare();

        cardObject.transform.SetParent(transform);

        cardObject.GetComponent<CardDragController>().TokenToCard();

        // The card flies to the last of four slots, (-490, 110), at full scale. It then gets a
        // punch on scale, then is added to the forecast. The promise resolves only when
        // AddCardToForecast's promise is done.
        Go.to(rect, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("anchoredPosition", CalculatePositions(4)[3]).localEulerAngles(Vector3.zero).scale(1).onComplete(a =>
        {
            StockMarketInfoController.Instance.Darken(false);
            Go.to(rect, 0.5f, new GoTweenConfig().scale(2).setEaseType(GoEaseType.Punch).onComplete((tween) => StockMarketInfoController.Instance.AddCardToForecast(cardObject.GetComponent<CardDragController>(), targetStock).Done(() => def.Resolve())));
        }));

        return def.Promise();
    }

    /// <summary>
    /// Slots are 140 units apart, running left from x = -70 at y = 110. For example, count 3 gives
    /// (-70, 110), (-210, 110) and (-350, 110), and count 0 gives an empty array.
    /// </summary>
    private Vector2[] CalculatePositions(int count)
    {
        Vector2[] positions = new Vector2[count];
        float startXPosition = -70;
        float startYPosition = 110;
        for (int i = 0; i < count; i++)
        {
            positions[i] = new Vector2(startXPosition - i * 140, startYPosition);
        }
        return positions;
    }
}

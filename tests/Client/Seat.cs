using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Model.Actions;
using UnityEngine;

namespace Tests.Client
{
    /// <summary>
    /// A player at the device: answers the steps that the game asks of one seat through the game
    /// screen's controls (investor sheets, the piles' bid menus, dragging hand cards onto piles,
    /// aiming action cards with their stock selectors, End turn), once the screen has set them up.
    /// The rules library's list of a step's moves picks a bid that the rules take.
    /// </summary>
    internal sealed class Seat
    {
        private static readonly InvestorType[] Wanted = { InvestorType.CrazyCramer, InvestorType.DividendDeborah };
        private readonly Guid me;
        private readonly int cramerRound;
        private SXPActionBase answered;
        private int quiet;

        /// <param name="cramerRound">the round from which Crazy Cramer's card is aimed; before it Cramer is left unused</param>
        public Seat(Guid me, int cramerRound)
        {
            this.me = me;
            this.cramerRound = cramerRound;
        }

        public void Act()
        {
            var game = GameHolder.Instance.GetCurrentGameData().Data;
            var step = game.RoundDescription.ActionToComplete;
            // The screen has set the step's controls up once its commands have run and a frame passed.
            quiet = MessageManager.Instance.AreQueuesEmpty() && game.AwaitingInputFromPlayers.Contains(me) && step != answered ? quiet + 1 : 0;
            if (quiet < 3)
                return;
            answered = step;
            switch (step.Type)
            {
                case ActionType.PickInvestor:
                    var choices = game.CurrentInvestorChoice;
                    foreach (var pick in choices.OrderBy(i => !Wanted.Contains(i)).Take(choices.Count / 2))
                        InvestorSelectController.Instance.InvestorClicked(choices.IndexOf(pick), pick);
                    break;
                case ActionType.Bid:
                case ActionType.InvestorBid:
                    var bids = BaseSXPAI.GetAllBidActions(me, game).Where(a => a.ActionIdentifier == "CompleteIntegerList")
                        .Select(a => (List<int>)((object[])a.Arguments)[0]).ToList();
                    var bid = bids.LastOrDefault(b => game.Phase == GamePhase.InvestorBiddingPhase && Wanted.Contains(game.InvestorToBid[b[0]])) ?? bids[0];
                    StockpileController.Instance.GetStockpile(bid[0]).BidOnStockpile(bid[1], true, me);
                    break;
                case ActionType.PlaceSupplyCards:
                case ActionType.PlaceCommodityCards:
                case ActionType.WiseWarren:
                    var hand = HandCardController.Instance.currentCards.ToList();
                    if (hand.Count == 2 && hand.All(c => c.cardType == CardType.Stock))
                        hand[0].OnPointerClick(null);
                    var piles = Enumerable.Range(0, game.StockPiles.Length).Select(StockpileController.Instance.GetStockpile).Where(p => p.AcceptDrop).ToList();
                    for (var i = 0; i < hand.Count; i++)
                        Drag(hand[i], piles[i % piles.Count]);
                    break;
                case ActionType.ActionCard:
                case ActionType.CleverChanda:
                case ActionType.DividendDeborah:
                    // End turn waits for an aimed card, so Cramer is used when its cards are all there is.
                    var selectors = ActionCardController.Instance.GetComponentsInChildren<StockSelector>();
                    var useCramer = game.CurrentRoundIndex >= cramerRound || selectors.All(c => c.GetComponentInParent<CardDragController>().cardType == CardType.CramerAction);
                    for (var i = 0; i < selectors.Length; i++)
                    {
                        var card = selectors[i].GetComponentInParent<CardDragController>();
                        if (card.cardType != CardType.CramerAction || useCramer && card.actionCardType == ActionCardType.StockBoom)
                            selectors[i].SelectStock(i % 6);
                    }
                    break;
            }
            EndTurnButton.Instance.EndTurn();
        }

        private static void Drag(CardDragController card, Stockpile pile)
        {
            Input.mousePosition = Vector3.zero;
            card.OnBeginDrag(null);
            Input.mousePosition = Vector3.right * 100;
            card.OnDrag(null);
            pile.OnDrop(null);
            card.OnEndDrag(null);
        }
    }
}

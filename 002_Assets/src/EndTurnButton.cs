/*
 * A Unity button that ends the local player's turn and pulses while it is usable. Activate records
 * the player and starts the Pulse coroutine. EndTurn first checks for an active drag and for
 * tutorial steps. It then confirms whatever the round's pending action type is and asks the
 * message manager to end the turn. Deactivate clears the Active flag, which is what lets Pulse
 * shrink the button back to normal scale. EndTurn must follow an Activate, because it reads the
 * player id stored there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class EndTurnButton : zfMonoBehaviourSingleton<EndTurnButton>
{
    public AnimationCurve curve;

    // Properties

    public bool Active { get; set; }
    /// <summary>
    /// Player id saved by Activate and sent with every end-turn request and selling confirmation.
    /// </summary>
    private Guid currentPlayer;

    [SerializeField] private Button button;

    // Methods

    public void Activate(Guid playerId)
    {
        Active = true;
        button.interactable = true;
        // Turning off the image's raycastTarget alongside interactable stops the button from
        // receiving pointer hits while it is inactive.
        GetComponent<Image>().raycastTarget = true;

        currentPlayer = playerId;
        // The coroutine keeps pulsing until Deactivate sets Active to false.
        StartCoroutine(Pulse());
    }

    public void Deactivate()
    {
        Active = false;
        button.interactable = false;
        GetComponent<Image>().raycastTarget = false;
    }

    public void EndTurn()
    {
        if (!Active)
        {
            return;
        }

        // A card that is still being dragged, in any state other than Waiting, blocks ending the
        // turn so the drop can finish first.
        if (CardDragController.draggedObject != null &&
            CardDragController.draggedObject.DragState != DragState.Waiting)
        {
            return;
        }
        // At these tutorial steps the press only advances the tutorial and disables the button. No
        // end-turn request is sent and no sound is played.
        if (MainGameScreenManager._.Tutorial == 0 &&
            (MainGameScreenManager._.TutorialStep == 16 || MainGameScreenManager._.TutorialStep == 17))
        {
            TutorialHelper._.AdvanceTutorial(false);

            Deactivate();
            return;
        }
        
        
        if (MainGameScreenManager._.Tutorial == 2 &&
            MainGameScreenManager._.TutorialStep == 19)
        {
            TutorialHelper._.AdvanceTutorial(false);
            Deactivate();
            
            return;
        }

        // In tutorial 3, every press advances the tutorial instead of ending the turn.
        if (MainGameScreenManager._.Tutorial == 3)
        {
            TutorialHelper._.AdvanceTutorial(false);
            Deactivate();
            return;
        }

        var gameData = GameHolder.Instance.GetCurrentGameData();

        // Each branch first commits the selection made for the pending action type, then requests
        // the end of the turn. The exception is Selling, which only hands the player to
        // SellingController and makes no end-turn request here.
        switch (gameData.Data.RoundDescription.ActionToComplete.Type)
        {
            case garvoVo.Logic.SXP.Model.Actions.ActionType.ActionCard:
            case garvoVo.Logic.SXP.Model.Actions.ActionType.CleverChanda:
                // When the player holds CleverChanda and it has not triggered yet, the confirm and
                // end-turn wait until the Chanda animation completes.
                if (gameData.Data.Players[currentPlayer].Investors.Contains(garvoVo.Logic.SXP.Model.InvestorType.CleverChanda) &&
                    !gameData.Data.InvestorsTriggered.Contains(garvoVo.Logic.SXP.Model.InvestorType.CleverChanda))
                {
                    // Confirmation and the end-turn request run in the callback, but Deactivate
                    // and the sound below still run at once, before the animation finishes.
                    ChandaController._.AnimateLocalChanda().Done(
                        delegate
                        {
                            ActionCardController._.ConfirmAction();
                            MessageManager._.RequestEndTurn(currentPlayer);
                        });
                }
                else
                {
                    ActionCardController._.ConfirmAction();
                    MessageManager._.RequestEndTurn(currentPlayer);
                }
                break;
            case garvoVo.Logic.SXP.Model.Actions.ActionType.InvestorBid:
            case garvoVo.Logic.SXP.Model.Actions.ActionType.Bid:
                // If MarthaController reports that it confirmed, the stockpile bid is not
                // confirmed. Otherwise StockpileController confirms the bid. The turn ends in both
                // cases.
                if (MarthaController._.Confirm())
                {
                    MessageManager._.RequestEndTurn(currentPlayer);
                }
                else
                {
                    StockpileController._.ConfirmBid();
                    MessageManager._.RequestEndTurn(currentPlayer);
                }
                break;
            case garvoVo.Logic.SXP.Model.Actions.ActionType.BuyBonds:
                BondsController._.ConfirmBid();
                MessageManager._.RequestEndTurn(currentPlayer);
                break;
            case garvoVo.Logic.SXP.Model.Actions.ActionType.DividendDeborah:
                ActionCardController._.ConfirmDeborahAction();
                MessageManager._.RequestEndTurn(currentPlayer);
                break;
            case garvoVo.Logic.SXP.Model.Actions.ActionType.MaverickMark:
                    InvestorController._.Hide();
                    StockpileController._.ConfirmMaverickMark();
                MessageManager._.RequestEndTurn(currentPlayer);
                break;
            case garvoVo.Logic.SXP.Model.Actions.ActionType.PickInvestor:
                InvestorSelectController._.ConfirmSelection();
                MessageManager._.RequestEndTurn(currentPlayer);
                break;
            case garvoVo.Logic.SXP.Model.Actions.ActionType.PlaceSupplyCards:
            case garvoVo.Logic.SXP.Model.Actions.ActionType.PlaceCommodityCards:
                HandCardController._.CompletePlacement();
                MessageManager._.RequestEndTurn(currentPlayer);
                break;
            case garvoVo.Logic.SXP.Model.Actions.ActionType.Selling:
                SellingController._.ConfirmTransaction(currentPlayer);
                break;
            case garvoVo.Logic.SXP.Model.Actions.ActionType.WiseWarren:
                HandCardController._.CompletePlacement();
                MessageManager._.RequestEndTurn(currentPlayer);
                break;
            // Unhandled action types are logged as a warning, but the turn is still ended.
            default:
                _GarvoVoLibs.Db.LogWarning("<><><><><><> COMPLETE ACTION: " + gameData.Data.RoundDescription.ActionToComplete.Type,
                    null);
                MessageManager._.RequestEndTurn(currentPlayer);
                break;
        }

        Deactivate();
        SoundManager.Instance.Play("AcceptTurn");
    }

    /// <summary>
    /// The pulse has three phases: grow to the base scale, swing between scale 1 and 1.5 while
    /// active, then shrink back to 1. With speed 1.5, the timer takes about 0.67 s to go from 0 to
    /// 1.
    /// </summary>
    IEnumerator Pulse()
    {
        float timer = 0;
        int direction = 1;
        float speed = 1.5f;
        float fromscale = 1f;
        float targetScale = 1.5f;

        // This runs only while the x scale is below 1. A button already at scale 1 or larger skips
        // straight to the pulsing loop.
        while (transform.localScale.x < fromscale)
        {
            timer += Time.deltaTime * direction * speed;
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, curve.Evaluate(timer));
            yield return 0;
        }

        while (Active)
        {
            timer += Time.deltaTime * direction * speed;
            transform.localScale =
                Vector3.Lerp(Vector3.one * fromscale, Vector3.one * targetScale, curve.Evaluate(timer));
            // The timer bounces between 0 and 1. It can overshoot slightly past either bound in
            // one frame before the direction flips.
            if (timer <= 0 && direction == -1 || timer >= 1 && direction == 1)
            {
                direction *= -1;
            }

            yield return 0;
        }

        // The shrink starts from the scale the pulse had reached when it was deactivated.
        float curentscale = transform.localScale.x;

        while (timer > 0)
        {
            // The timer counts down at speed 1 here, not 1.5, so the shrink is slower than a pulse
            // half.
            timer -= Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * curentscale, curve.Evaluate(timer));
            yield return 0;
        }

        // Snaps to exactly scale 1, whatever the last interpolated frame left behind.
        transform.localScale = Vector3.one;
    }
}

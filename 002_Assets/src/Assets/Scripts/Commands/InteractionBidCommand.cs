/*
 * Opens a bidding round for a player. The HUD, hand, snapshot and stockpile bidding are set up at
 * once. After a 0.25-second delay, the code either lets the AI bid, prompts the active local
 * player, or shows a waiting message. The Investor flag only changes which prompt the local player
 * sees.
 */
using I2.Loc;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.AI;
using Assets.Scripts.AIBehaveRuntime;
using Promises;

namespace Assets.Scripts.Commands
{
    public class InteractionBidCommand : ICommand
    {
        public InteractionBidCommand(System.Guid playerId, bool investor)
        {
            this.PlayerId = playerId;
            this.Investor = investor;
        }

        private void DoExecute(Deferred<System.Exception> def)
        {
            var game = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();
            MainGameScreenManager._.UpdateHUDInfos(false);
            MainGameScreenManager._.InteractionAllowed = true;
            StockMarketInfoController._.Darken(true);
            HandCardController._.Clear();
            // The snapshot of the current game is taken on every bid, unlike the action-card
            // commands, which take it only on a player change.
            MainGameScreenManager._.LastStadium = new Game(game.Data);
            StockpileController._.SetupBidding(this.PlayerId);

            // The branch choice runs after the delay, so Execute returns a pending promise, and
            // exceptions thrown inside this callback are not caught by Execute's try block.
            Run.After(0.25f, () =>
            {
                // The AI condition matches the other interaction commands: a local AI seat, or
                // AlwaysAI with a local player.
                if ((game.IsLocal && game.AiPlayers.Contains(this.PlayerId)) || (AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.AlwaysAI && game.LocalPlayers.Contains(this.PlayerId)))
                {
                    MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
                    int index = game.Data.PlayerGuidsSorted.IndexOf(this.PlayerId);

                    AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(index).AI.DoBid(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, MessageManager.Instance, this.PlayerId);
                    def.Resolve();
                    return;
                }
                else if (MainGameScreenManager._.ActiveLocalPlayer == this.PlayerId)
                {
                    // The Martha panel is shown only while the player owns May Know Martha and it
                    // is not in InvestorsTriggered.
                    if (game.Data.Players[this.PlayerId].Investors.Contains(InvestorType.MayknowMartha) && !game.Data.InvestorsTriggered.Contains(InvestorType.MayknowMartha))
                    {
                        MarthaController._.Show(true);
                    }

                    if (!this.Investor)
                    {
                        MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_demand"));
                    }
                    else
                    {
                        MainGameScreenManager.Instance.SetCallToAction(ScriptLocalization.Get("CTA_investorbid"));
                    }
                }
                else
                {
                    MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
                }
                // Reached by both the local-player and waiting branches; the AI branch resolves
                // and returns earlier.
                def.Resolve();
            });
            // The demand marker appears immediately, before the delayed callback runs.
            PlayerInfoController._.ShowDemandMarker(this.PlayerId);

        }

        public string MessageAsString()
        {
            return string.Empty;
        }

        private bool Investor { get; set; }
        private System.Guid PlayerId { get; set; }

        public Promise<System.Exception> Execute()
        {
            Deferred<System.Exception> def = new Deferred<System.Exception>();

            try
            {
                this.DoExecute(def);
            }
            catch (System.Exception e)
            {
                def.Reject(e);
            }
            return def.Promise();
        }
    }
}

/*
 * Starts the bond-buying step for a player. The HUD is refreshed, the forecast is hidden and the
 * current game is stored as LastStadium right away. After 0.25 seconds, the AI buys bonds, the
 * active local player gets the bond bidding UI, or others see a waiting prompt.
 */
using I2.Loc;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.AI;
using Assets.Scripts.AIBehaveRuntime;
using Promises;

namespace Assets.Scripts.Commands
{
    public class InteractionBuyBondsCommand : ICommand
    {
        public InteractionBuyBondsCommand(System.Guid playerId)
        {
            this.PlayerId = playerId;
        }

        private void DoExecute(Deferred<System.Exception> def)
        {
            var game = GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();
            MainGameScreenManager._.UpdateHUDInfos(false);
            MainGameScreenManager._.InteractionAllowed = true;
            StockMarketInfoController._.HideForecast();
            MainGameScreenManager._.LastStadium = new Game(game.Data);
            // Everything inside runs after Execute has returned its still-pending promise.
            Run.After(0.25f, () =>
            {
                // The AI plays for a local AI seat, or for any local player when AlwaysAI is on,
                // and is selected by index in PlayerGuidsSorted.
                if ((game.IsLocal && game.AiPlayers.Contains(this.PlayerId)) || (AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.AlwaysAI && game.LocalPlayers.Contains(this.PlayerId)))
                {
                    MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
                    int index = game.Data.PlayerGuidsSorted.IndexOf(this.PlayerId);

                    AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>.Instance.SelectedAI(index).AI.DoBuyBonds(GameHolderBase<Game, Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data, MessageManager.Instance, PlayerId);
                    def.Resolve();
                }
                else
                {
                    if (this.PlayerId == MainGameScreenManager._.ActiveLocalPlayer)
                    {
                        // Bidding is set up only for the active local player; other humans see
                        // only the waiting prompt.
                        BondsController._.SetupBidding();
                        MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_bonds"));
                    }
                    else
                    {
                        MainGameScreenManager._.SetCallToAction(ScriptLocalization.Get("CTA_waiting"));
                    }
                    def.Resolve();
                }

                // The bond pulse runs on every branch, after the promise has already been
                // resolved.
                PlayerInfoController._.PulseForBonds(PlayerId);
            });

        }

        public string MessageAsString()
        {
            return string.Empty;
        }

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

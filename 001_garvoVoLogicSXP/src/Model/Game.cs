/*
 * Holds one game's full state: players keyed by Guid, turn order, who must act, stock values,
 * decks, piles, bids, forecasts and investor lists. GetCurrentPlayer and SetCurrentPlayer keep
 * CurrentPlayer and AwaitingInputFromPlayers in step. The copy constructor builds a snapshot that
 * gets its own players and most of its own collections, and it marks the snapshot with Copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.Base.garvoVoMessaging;
using garvoVo.Logic.SXP.Model.Actions;
using garvoVo.BaseLogic.Tools;
using garvoVo.BaseLogic;

namespace garvoVo.Logic.SXP.Model 
{
    [Serializable]
    public class Game : IBaseGame<Game, Player, Statistics>
    {
        public void StripGameForSending()
        {
        }

        /// <summary>
        /// Returns a new list, so adding or removing entries leaves TurnSteps untouched; the steps
        /// themselves are the same objects.
        /// </summary>
        public List<TurnStep> GetAllTurnSteps()
        {
            List<TurnStep> returnList = new List<TurnStep>();
            returnList.AddRange(TurnSteps);

            return returnList;
        }

        /// <summary>
        /// Builds a new dictionary with the same Guid keys, each Player upcast to IBasePlayerBase.
        /// </summary>
        public Dictionary<Guid, IBasePlayerBase> BasePlayersDict()
        {
            return Players.ToDictionary(pair => pair.Key, pair => (IBasePlayerBase)pair.Value);
        }

        public MetaGameInfos MetaGameInfos
        { get; set; }

        public NetworkGameInfos NetworkGameInfos { get; set; }

        public Guid Id { get; set; }

        public List<TurnStep> TurnSteps { get; set; }

        public List<garvoVoMessageBase> GameSteps { get; set; }

        public Guid CurrentPlayer { get; set; }

        /// <summary>
        /// The first awaited player wins over CurrentPlayer. Example: if the awaited list is [B, C]
        /// and CurrentPlayer is A, the result is B; if the list is empty, the result is A.
        /// </summary>
        public Guid GetCurrentPlayer()
        {
            if (AwaitingInputFromPlayers.Count < 1)
            {
                return CurrentPlayer;
            }

            return AwaitingInputFromPlayers[0];
        }

        /// <summary>
        /// The Contains check has to run before Clear, or every call would reset the due time.
        /// Example: if the list is [A] and A is set again, no new due time is set; if the list is
        /// [B] and A is set, A gets a due time and the list becomes [A].
        /// </summary>
        public void SetCurrentPlayer(Guid value)
        {
            CurrentPlayer = value;
            if (!AwaitingInputFromPlayers.Contains(value))
                garvoVo.BaseLogic.BaseController.TurnTimeHelper.SetPlayerDueTime(this, value);
            AwaitingInputFromPlayers.Clear();
            AwaitingInputFromPlayers.Add(value);
        }

        public List<Guid> PlayerOrder { get; set; }

        public List<Guid> PlayerGuidsSorted { get; set; }

        public Game PreviousState { get; set; }

        public Dictionary<Guid, Player> Players { get; set; }

        /// <summary>
        /// Its first element is what GetCurrentPlayer reports; SetCurrentPlayer shrinks it to one
        /// entry.
        /// </summary>
        public List<Guid> AwaitingInputFromPlayers { get; set; }

        public List<Guid> AwaitingEndTurnFromPlayers { get; set; }

        public Guid TIdPre { get; set; }

        public Guid TIdPost { get; set; }

        //SXP Game Logic

        public List<SXPActionBase> UndoActions { get; set; }    

        public ActiveRoundDescription RoundDescription { get; set; }

        public bool[] OptionalRules { get; set; }

        public int[] StockValues { get; set; }

        public ForecastPair PublicForecast { get; set; }

        public List<ForecastType> ForecastTypes { get; set; }

        public List<ForecastPair> HiddenForecast { get; set; }

        public int RandomSeed { get; set; }

        public CoreClrRandom RandGenerator { get; set; }

        public int CurrentRoundIndex { get; set; }

        public int EndRoundIndex { get; set; }

        public GamePhase Phase { get; set; }

        public List<InvestorType> InvestorsLeft { get; set; }

        public List<InvestorType> CurrentInvestorChoice { get; set; }

        public List<StockpileCard> MarketDeck { get; set; }

        public List<StockpileCard> CommerceDeck { get; set; }

        public List<StockpileCard>[] StockPiles { get; set; }

        public StockpileBid[] StockPileBids { get; set; }

        public List<StockpileCard> CurrentCardsToPlace { get; set; }

        public List<InvestorType> InvestorsTriggered { get; set; }

        /// <summary>
        /// True only on instances built by the copy constructor; the parameterless constructor
        /// leaves it false.
        /// </summary>
        public bool Copy { get; set; }

        public bool[] StockSoldThisRound { get; set; }

        public List<InvestorType> InvestorToBid { get; set; }

        public Game() { }

        /// <summary>
        /// These source members are read without null checks and must be set: TurnSteps,
        /// PlayerOrder, PlayerGuidsSorted, Players, both awaiting lists, UndoActions,
        /// RoundDescription, OptionalRules, StockValues, StockPileBids and StockSoldThisRound.
        /// PreviousState is not assigned here, so the copy's PreviousState is null.
        /// </summary>
        public Game(Game copy)
        {
            MetaGameInfos = new MetaGameInfos(copy.MetaGameInfos);
            NetworkGameInfos = new NetworkGameInfos(copy.NetworkGameInfos);
            Id = copy.Id;
            // A new list is made, but the TurnStep entries are shared with the source; GameSteps
            // below is handled the same way.
            TurnSteps = new List<TurnStep>(copy.TurnSteps);
            if (copy.GameSteps != null)
                GameSteps = new List<garvoVoMessageBase>(copy.GameSteps);
            CurrentPlayer = copy.CurrentPlayer;
            PlayerOrder = new List<Guid>(copy.PlayerOrder);
            PlayerGuidsSorted = new List<Guid>(copy.PlayerGuidsSorted);
            Players = new Dictionary<Guid, Player>();
            foreach (var pair in copy.Players)
            {
                // Each Player goes through its own copy constructor, so a change to the copy's
                // cash or shares leaves the source player unchanged.
                Players[pair.Key] = new Player(pair.Value);
            }
            AwaitingInputFromPlayers = new List<Guid>(copy.AwaitingInputFromPlayers);
            AwaitingEndTurnFromPlayers = new List<Guid>(copy.AwaitingEndTurnFromPlayers);
            TIdPre = copy.TIdPre;
            TIdPost = copy.TIdPost;

            // The undo list is new, but the action objects in it are shared with the source.
            UndoActions = new List<SXPActionBase>(copy.UndoActions);
            // ValueCopy writes into an existing target, so the target is created first.
            RoundDescription = new ActiveRoundDescription();
            copy.RoundDescription.ValueCopy(RoundDescription);

            // Clone of a one-dimensional bool or int array gives an independent array of the same
            // values.
            OptionalRules = (bool[])copy.OptionalRules.Clone();
            StockValues = (int[])copy.StockValues.Clone();
            if ( copy.PublicForecast != null)
                this.PublicForecast = new ForecastPair(copy.PublicForecast);
            if (copy.ForecastTypes != null)
                this.ForecastTypes = new List<ForecastType>(copy.ForecastTypes);
            if (copy.HiddenForecast != null)
            {
                this.HiddenForecast = new List<ForecastPair>();
                foreach (var item in copy.HiddenForecast)
                {
                    this.HiddenForecast.Add(new ForecastPair(item));
                }
            }

            RandomSeed = copy.RandomSeed;
            RandGenerator = copy.RandGenerator; // no copy as not write enough

            CurrentRoundIndex = copy.CurrentRoundIndex;
            EndRoundIndex = copy.EndRoundIndex;
            Phase = copy.Phase;
            // Null stays null here, so code reading a copy must handle these lists being absent
            // just as it does for the source.
            InvestorsLeft = (copy.InvestorsLeft != null) ? new List<InvestorType>(copy.InvestorsLeft) : null;
            CurrentInvestorChoice = (copy.CurrentInvestorChoice != null) ? new List<InvestorType>(copy.CurrentInvestorChoice) : null;

            if ( copy.MarketDeck != null )
            {
                this.MarketDeck = new List<StockpileCard>();
                foreach (var item in copy.MarketDeck)
                {
                    this.MarketDeck.Add(new StockpileCard(item));
                }
            }

            if (copy.CommerceDeck != null)
            {
                this.CommerceDeck = new List<StockpileCard>();
                foreach (var item in copy.CommerceDeck)
                {
                    this.CommerceDeck.Add(new StockpileCard(item));
                }
            }

            if (copy.StockPiles != null)
            {
                // Each pile gets a new outer array, new inner lists and new cards. An inner pile
                // that is null in the source would throw in the foreach.
                this.StockPiles = new List<StockpileCard>[copy.StockPiles.Length];
                for (int i = 0; i < StockPiles.Length; i++)
                {
                    this.StockPiles[i] = new List<StockpileCard>();
                    foreach (var item in copy.StockPiles[i])
                    {
                        this.StockPiles[i].Add(new StockpileCard(item));
                    }
                }
            }

            // StockPileBids has no null guard, unlike the decks and piles above.
            this.StockPileBids = new StockpileBid[copy.StockPileBids.Length];
            for (int i = 0; i < StockPileBids.Length; i++)
            {
                this.StockPileBids[i] = new StockpileBid(copy.StockPileBids[i]);
            }

            if (copy.CurrentCardsToPlace != null)
            {
                this.CurrentCardsToPlace = new List<StockpileCard>();
                foreach (var item in copy.CurrentCardsToPlace)
                {
                    this.CurrentCardsToPlace.Add(new StockpileCard(item));
                }
            }

            if (copy.InvestorsTriggered != null)
            {
                this.InvestorsTriggered = new List<InvestorType>(copy.InvestorsTriggered);
            }

            this.Copy = true;

            // StockSoldThisRound must be set in the source, because Clone is called on it
            // directly.
            this.StockSoldThisRound = (bool[])copy.StockSoldThisRound.Clone();

            if (copy.InvestorToBid != null)
                this.InvestorToBid = new List<InvestorType>(copy.InvestorToBid);
        }
    }
}

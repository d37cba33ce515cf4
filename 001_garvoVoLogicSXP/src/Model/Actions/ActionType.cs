/*
 * Names the kinds of action and phase step the SXP logic works with. Unlike the model enums beside
 * it, it carries no Serializable attribute. Its values get their integers from declaration order,
 * so inserting an entry renumbers every later one.
 */
namespace garvoVo.Logic.SXP.Model.Actions
{
    public enum ActionType
    {
        Optional,
        StartGame,
        InvestorPickingPhase,
        PlayerSetupPhase,
        ChangePlayer,
        PickInvestor,
        EndTurn,
        BondsBuyingPhase,
        InformationPhase,
        BuyBonds,
        SupplyPhase,
        NewRound,
        PlaceSupplyCards,
        DemandPhase,
        CommoditySupplyPhase,
        PlaceCommodityCards,
        SelectInvestorPriority,
        DemandPhaseResolve,
        MaverickMark,
        WiseWarren,
        Bid,
        ActionPhase,
        ActionCard,
        CrazyCramer,
        CleverChanda,
        SellingPhase,
        Selling,
        MovementPhase,
        RevealAndResolveForecast,
        RoundEndPhase,
        BondsIncome,
        DaringDarote,
        AgileAna,
        DividendDeborah,
        EndGamePhase,
        ScoringAndEndGame,
        MayknowMartha,
		/// <summary>
		/// Entries appended here, after MayknowMartha, leave the numbers of all earlier values
		/// unchanged.
		/// </summary>
		InvestorBiddingPhase,
		InvestorBid,
		InvestorBiddingPhaseResolve
    }
}

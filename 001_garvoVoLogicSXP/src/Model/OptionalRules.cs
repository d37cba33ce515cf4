using System;

namespace garvoVo.Logic.SXP.Model
{
    /// <summary>
    /// Members stay in rulebook order, and an AI instance must have every rule before COUNT set
    /// correctly.
    /// </summary>
    [Serializable()]
    // these optional rules are named according to the section in the rulebook
    // and are ordered in the same way, where all the rules up to COUNT are those
    // that are actual rules, and need to be set correctly to be valid by an AI instance handling the game logic
    // and COUNT is not a valid rule, but used to count the rules
    public enum OptionalRules
    {
        AdvancedBoard,      // board with 2 spaces for the meeple (not in the official game, as yet)
        Investors,          // each player has an investor card that gives benefits
        TwoPlayers,         // uses some variants to make better managed 2 player games
        Bonds,              // players can buy bonds in the phase 1 analysis meeple phase
        CommoditiesAndTaxes, // players can put meeples on commodity and fee cards, and pocket gains and pay fees
        ForecastDice,       // players forecast the dividend and double dividend payouts
        /// <summary>
        /// Under this rule the player with the least total invested cash in their card pile picks
        /// investors first.
        /// </summary>
        InvestorBidding,	// all players simultaneously try to get all the unowned investors,
							// in tandem with pickign the regular order of investors, the player with the lowest
							// total invested cash in their card pile has will be asked to pick investors first
        COUNT,              // 7
    }
}

/*
 * Ties the generic game holder base to this game's Game, Player and Statistics types.
 */
using garvoVo.Logic.SXP.Model;

public class GameHolder : GameHolderBase<Game, Player, Statistics>
{
}

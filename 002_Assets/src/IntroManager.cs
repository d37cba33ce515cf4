/*
 * Ties the generic intro manager base to this game's Game, Player and Statistics types.
 */
using garvoVo.Logic.SXP.Model;

public class IntroManager : IntroManagerBase<Game, Player, Statistics>
{
}

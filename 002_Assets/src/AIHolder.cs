/*
 * Closes the generic AI holder base over the ISXPAI and Game types and adds nothing.
 */
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Model;

public class AIHolder : Assets.Scripts.AIBehaveRuntime.AIHolderBase<IAIObject<ISXPAI, Game>, ISXPAI, Game>
{ }

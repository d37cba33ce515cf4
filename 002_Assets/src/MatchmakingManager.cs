/*
 * Binds the generic matchmaking base to the SXP game's Game, Player and Statistics types, with
 * inviting a player left as a no-op.
 */
using System;
using garvoVo.BaseLogic.BaseController;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using Component = UnityEngine.Component;
using Random = UnityEngine.Random;

public class MatchmakingManager
	: MatchMakingManagerBase<Game, Player, Statistics>
{
    /// <summary>
    /// The player id is not read, so an invite changes nothing here.
    /// </summary>
    public override void InvitePlayerForGame(string playerid)
    {
    }
}

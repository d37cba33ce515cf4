/*
 * On click, opens the small profile for the player in slot playerIndex of the current game, taken
 * in PlayerGuidsSorted order. It passes whether that player is an AI, whether the game is local
 * and whether it is the account in AccountInformationHolder, then plays EnterSmallProfile.
 */
using System;
using UnityEngine;

public class SmallProfileClicked : MonoBehaviour
{


	[SerializeField] private int playerIndex;


	public void OnClicked()
	{

		GameData<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics> data = GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData();
		garvoVo.Logic.SXP.Model.Player player = data.Data.Players[data.Data.PlayerGuidsSorted[playerIndex]];

		SmallProfileManager.Instance.Init(data.AiPlayers.Contains(player.Id), data.IsLocal, player.Id, player.Name, player.ImageUrl, player.Id == AccountInformationHolder.Instance.Id, true, false);
		zfTransitionQueueManager.Instance.Play("EnterSmallProfile");
	}

}

/*
 * A singleton whose Init takes a game and a flag but does nothing with either.
 */
using UnityEngine;
using I2.Loc;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using Promises;

public class ScoresManager : zfMonoBehaviourSingleton<ScoresManager>
{

	public void Init(garvoVo.Logic.SXP.Model.Game data, bool b)
	{
	}

}

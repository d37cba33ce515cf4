/*
 * Unity component that exposes a random-move AI through IAIObject. Init with a game creates the AI
 * once unless forceinit is set, and Init with only a player number throws if that has not happened
 * yet.
 */
using System;
using UnityEngine;
using garvoVo.Logic.SXP.AI;
using garvoVo.Logic.SXP.Model;

public class RandomAI : MonoBehaviour, IAIObject<ISXPAI, garvoVo.Logic.SXP.Model.Game>
{
   public ISXPAI AI { get; private set; }
    private bool initialized;

    public void Init(int playernumber, garvoVo.Logic.SXP.Model.Game game, bool forceinit)
    {
        if (initialized && !forceinit) return;

        initialized = true;
        AI = new garvoVo.Logic.SXP.AI.RandomAI();   
    }

    public void Init(int playernumber)
    {
        if (!initialized) throw new Exception("Should be initialized at this point");
    }

    public void ResetInitialization()
    {
       
    }
}

/*
 * Unity component that builds the standard AI from its inspector values Personality and Evolving.
 * Init with a game creates it once unless forced, and Init with only a player number creates it
 * from the current game data when needed.
 */
using UnityEngine;
using garvoVo.Logic.SXP.AI;using garvoVo.Logic.SXP.Model;

public class StandardAI : MonoBehaviour, IAIObject<ISXPAI, garvoVo.Logic.SXP.Model.Game>
{
    public int Personality;
    public bool Evolving = false;
    public ISXPAI AI { get; private set; }
    private bool initialized = false;

    public void Init(int playernumber, garvoVo.Logic.SXP.Model.Game game, bool forceinit)
    {
        if (initialized && !forceinit) return;

        initialized = true;
        // Personality and Evolving are read only when the AI is created, so later changes take
        // effect only after a call with forceinit set.
        AI = new garvoVo.Logic.SXP.AI.StandardAI(Personality, Evolving);
    }

    public void Init(int playernumber)
    {
        if (!initialized)
        {
            Init(playernumber, GameHolder.@_.GetCurrentGameData().Data, false);
        }
    }

    public void ResetInitialization()
    {
    }
}

/*
 * A singleton component with no members of its own.
 */
using UnityEngine;

using garvoVo.Logic.SXP.Model;

public class SteamStatsAndAchievements : zfMonoBehaviourSingleton<SteamStatsAndAchievements>
{
}

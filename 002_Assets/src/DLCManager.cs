/*
 * Closes the DLC manager base over Game, Player and Statistics and adds nothing.
 */
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using Assets.Scripts.Commands;
using UnityEngine;


public class DLCManager : DLCManagerBase<Game, Player, Statistics>
{
  
}

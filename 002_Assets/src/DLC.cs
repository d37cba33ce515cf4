/*
 * Runs once per object, through DLCBase.Activate, and starts the DLC manager's Init.
 */
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using Assets.Scripts.Commands;
using UnityEngine;


public class DLC : DLCBase
{
    protected override void ActivateAction()
    {
        DLCManager.Instance.Init();        
    }
}

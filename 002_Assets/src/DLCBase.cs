using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using UnityEngine;

/// <summary>
/// A piece of downloadable content, known by its store id (Sku); Activate unlocks it once the
/// store reports it as owned.
/// </summary>
public class DLCBase : MonoBehaviour
{
    public string Sku;

    public bool Activated { get; private set; }

    public void Activate()
    {
        if (Activated)
            return;
        Activated = true;
        ActivateAction();
    }

    protected virtual void ActivateAction()
    {
    }
}

/// <summary>
/// Keeps the game's downloadable content: Init collects what has been activated.
/// </summary>
public class DLCManagerBase<TGame, TPlayer, TStats> : zfMonoBehaviourSingleton<DLCManagerBase<TGame, TPlayer, TStats>>
    where TGame : IBaseGame<TGame, TPlayer, TStats>
    where TPlayer : IBasePlayer<TPlayer, TStats>
    where TStats : IGameStatistics
{
    public List<string> ActiveSkus { get; private set; } = new List<string>();

    public void Init()
    {
        ActiveSkus.Clear();
        foreach (var dlc in FindObjectsOfType<DLCBase>())
        {
            if (dlc.Activated)
                ActiveSkus.Add(dlc.Sku);
        }
    }
}

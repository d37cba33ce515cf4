/*
 * Drives the scoring overlay. Init hides it and clears the table of top holders for six share
 * types, and SetShareHolder fills that table one share at a time. Show then lays out one
 * PlayerScoring row per player in the given order and tweens the panel in. Init must run before
 * SetShareHolder, since the table is only allocated there.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScoringController : zfMonoBehaviourSingleton<PlayerScoringController>
{
    [SerializeField] private PlayerScoring[] scorings;
    [SerializeField] private zfUGUITweener tween;

    private List<Guid>[] topShareHolders;

    [SerializeField] private Image[] arrows;

    public void Init()
    {
        tween.StartTransition("Exit");
        // One list per share type, indexed by the StockType cast to int, so those values must fall
        // between 0 and 5.
        topShareHolders = new List<Guid>[6];
    }
    
    
    public void SetShareHolder(StockType share, List<Guid> holder)
    {
        topShareHolders[(int) share] = holder;
    }

    public void Show(List<Guid> scoringOrder)
    {
        var gd = GameHolderBase<Game, Player, Statistics>.Instance.GetCurrentGameData();
        
        for (int i = 0; i < arrows.Length; i++)
        {
            // Every arrow takes the colour of the first player in the scoring order.
            arrows[i].color = PlayerInfoController.Instance.GetPlayerInfo(scoringOrder[0]).GetColor();    
        }
        
        
        for (int i = 0; i < scorings.Length; i++)
        {
            if (i < scoringOrder.Count)
            {
                // Commodities are always off here, so each row shows its no-commodity panel; rows
                // beyond the player count are hidden.
                scorings[i].Setup(gd.Data.Players[scoringOrder[i]], topShareHolders, false);
                scorings[i].gameObject.SetActive(true);   
            }
            else
            {
                scorings[i].gameObject.SetActive(false);
            }
        }

        SoundManager.Instance.Play("InfoSlides");

        // Wide screens use their own transition, and its completion callback then forces the
        // canvas group fully visible.
        tween.StartTransition(WideScreenScaleController.Instance.IsWideScreen ? "WideScreen" : "Enter", () =>
        {
            if (WideScreenScaleController.Instance.IsWideScreen)
            {
                tween.GetComponent<CanvasGroup>().alpha = 1;
            }
        });
    }


    private List<Vector2> GetPositons(int count)
    {
        List<Vector2> positions = new List<Vector2>();
        // Fixed layouts for two to five players; any other count returns an empty list.
        switch (count)
        {
            case 2:
                positions.Add(new Vector2(0f, 55f));
                positions.Add(new Vector2(0f, -55f));
                break;
            case 3:
                positions.Add(new Vector2(0f, 115f));
                positions.Add(new Vector2(0f, 0f));
                positions.Add(new Vector2(0f, -115f));
                break;
            case 4:
                positions.Add(new Vector2(0f, 115f));
                positions.Add(new Vector2(-235f, 0f));
                positions.Add(new Vector2(235f, 0f));
                positions.Add(new Vector2(0f, -115f));
                break;
            
            case 5:
                positions.Add(new Vector2(0f, 115f));
                positions.Add(new Vector2(-235f, 0f));
                positions.Add(new Vector2(235f, 0f));
                positions.Add(new Vector2(-235f, -115f));
                positions.Add(new Vector2(235f, -115f));
                break;
        }
        
        return positions;
    }
}

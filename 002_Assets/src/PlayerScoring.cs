/*
 * Fills one player's row on the scoring screen. The frame, colour and avatar come from that
 * player's panel in PlayerInfoController, and cash is shown with a k suffix. One of two panels is
 * shown, depending on whether commodities are in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class PlayerScoring : MonoBehaviour
{
    [SerializeField] private Image avatarFrame;
    [SerializeField] private RawImage avatar;
    [SerializeField] private CanvasGroup[] logos;

    [SerializeField] private GameObject commoditiyPanel;
    [SerializeField] private GameObject noCommodityPanel;
    
    [SerializeField] private Text cash;
    [SerializeField] private Text taxes;
    [SerializeField] private Text commodities;
    
    public void Setup(Player player, List<Guid>[] topShareHolders, bool useCommodities)
    {
        avatarFrame.sprite = PlayerInfoController.Instance.GetPlayerInfo(player.Id).GetFrame();
        avatarFrame.color = PlayerInfoController.Instance.GetPlayerInfo(player.Id).GetColor();
        avatar.texture = PlayerInfoController.Instance.GetPlayerInfo(player.Id).GetAvatar();
        cash.text = player.Cash + "k";
        
        for (int i = 0; i < logos.Length; i++)
        {
            // Logo i reads share slot i % 6, so a seventh logo reuses slot 0. A logo is full
            // strength only when the player is among that share's top holders. Otherwise it is
            // dimmed to 0.25, including when the array or the slot is null.
            logos[i].alpha = topShareHolders != null && topShareHolders.Length > i % 6  && topShareHolders[i % 6] != null && topShareHolders[i % 6].Contains(player.Id) ? 1f : 0.25f;
        }
        
        commoditiyPanel.SetActive(useCommodities);
        noCommodityPanel.SetActive(!useCommodities);
    }
}

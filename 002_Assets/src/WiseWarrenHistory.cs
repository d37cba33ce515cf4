/*
 * Fills a history entry with the player's avatar and ring from HistoryManager and shows only the
 * pile icon at pileindex.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class WiseWarrenHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> Piles;

    public void Setup(Guid playerId, int pileindex)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        for (int i = 0; i < Piles.Count; i++)
        {
            GameObject pile = Piles[i];
            // An index outside the list leaves every pile hidden.
            pile.SetActive(i == pileindex);
        }
    }
}

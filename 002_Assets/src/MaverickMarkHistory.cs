/*
 * Fills a history entry for a move between piles: the avatar and ring come from HistoryManager,
 * then one source pile icon and one destination pile icon are shown by index.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class MaverickMarkHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> FromPiles;
    [SerializeField] public List<GameObject> ToPiles;

    public void Setup(Guid playerId, int frompile, int fromcardindex, int topile)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        for (int i = 0; i < FromPiles.Count; i++)
        {
            GameObject pile = FromPiles[i];
            // An index outside the list leaves every icon in that row hidden.
            pile.SetActive(i == frompile);
        }
        for (int i = 0; i < ToPiles.Count; i++)
        {
            GameObject pile = ToPiles[i];
            pile.SetActive(i == topile);
        }
    }
}

/*
 * Fills a history entry for picked investors: the avatar and ring come from HistoryManager, then
 * each of two icon rows shows the icon whose index equals an investor's enum value.
 */
using garvoVo.Logic.SXP.Model;
using System;
using System.Collections.Generic;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class PickedInvestorHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public List<GameObject> Investor1;
    [SerializeField] public List<GameObject> Investor2;

    public void Setup(Guid playerId, List<InvestorType> investors)
    {
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
        for (int i = 0; i < Investor1.Count; i++)
        {
            GameObject investor = Investor1[i];
            // investors must hold at least one element; the first one always selects from the
            // first row.
            investor.SetActive((int)investors[0] == i);
        }

        for (int i = 0; i < Investor2.Count; i++)
        {
            GameObject investor = Investor2[i];
            // With a single investor the second row stays fully hidden, and investors past the
            // second are ignored.
            investor.SetActive((investors.Count > 1 && (int)investors[1] == i));
        }
    }
}

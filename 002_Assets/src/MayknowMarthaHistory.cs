/*
 * Fills a history entry with an acting player and a target. The acting player's avatar always
 * comes from HistoryManager, while an empty target Guid shows the public image and a white ring in
 * place of a second avatar.
 */
using garvoVo.Logic.SXP.Model;
using System;
using Assets._04_Scripts.Specific.History;
using UnityEngine;
using UnityEngine.UI;

public class MayknowMarthaHistory : MonoBehaviour
{
    [SerializeField] public Image AvatarRing;
    [SerializeField] public RawImage AvatarImage;
    [SerializeField] public Image AvatarRing2;
    [SerializeField] public RawImage PublicImage2;
    [SerializeField] public RawImage AvatarImage2;

    public void Setup(Guid playerId, Guid targetplayer, int targetindex)
    {
        if (targetplayer != Guid.Empty)
        {
            PublicImage2.gameObject.SetActive(false);
            HistoryManager.Instance.ProfileHelperFunction(targetplayer, AvatarRing2, AvatarImage2);
        }
        else
        {
            PublicImage2.gameObject.SetActive(true);
            // Set here because ProfileHelperFunction, which would colour this ring, is skipped on
            // this path.
            AvatarRing2.color = Color.white;
        }
        HistoryManager.Instance.ProfileHelperFunction(playerId, AvatarRing, AvatarImage);
    }
}

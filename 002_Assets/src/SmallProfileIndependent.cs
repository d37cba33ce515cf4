/*
 * A profile card panel that shows one player's name, picture, match statistics, rank and
 * friend-action buttons. Init clears the card and records the player's Guid. For non-local players
 * it also asks the GameHub for statistics and ranking, filling the texts and rank images when each
 * promise resolves. The friend handlers update ProfileRepo and send a social request. They then
 * either reload the card with the user's own profile or play the ExitSmallProfile transition.
 */
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.BaseLogic.Profile;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SmallProfileIndependent : MonoBehaviour
{
    public RawImage ProfileImage;
    public Button AddButton, RemoveButton, AcceptButton, RejectButton;
    /// <summary>
    /// Guid of the player currently shown; every ranking, statistics and friend request sends it.
    /// </summary>
    protected Guid ID;
    /// <summary>
    /// Written only when Init is called with isOwn, so it keeps the last own-profile Guid.
    /// </summary>
    public Guid myID;
    public Text Name, GamesPlayedText, ELOText, GamesWonText, GamesLostText;
    public Image[] RankImages;
    public bool Shown;

    public void Start()
    {
        Clear();
    }


    public void Init(bool isai, bool islocal, Guid id, string name, string profilepicurl, bool isOwn, bool canAddFriend, bool acceptrejectfriend)
    {
        Clear();
        ID = id;

        if (isOwn)
            myID = ID;

        // Local players get no network requests, so their statistics and rank stay as Clear left
        // them.
        if (!islocal)
        {
            GetStatistics();
            GetRank();
        }

        Name.text = name;

        ProfileManagerBase.GetProfileImage(profilepicurl).Done(d => ProfileImage.texture = d);

        // Own or local profiles show a disabled Add button with its first child hidden; a profile
        // with none of the flags set shows only Remove; acceptrejectfriend on a remote profile
        // shows Accept and Reject.
        AddButton.gameObject.SetActive(canAddFriend || islocal || isOwn);
        AddButton.interactable = !(isOwn || islocal);
        AddButton.transform.GetChild(0).gameObject.SetActive(!(isOwn || islocal));
        AcceptButton.gameObject.SetActive(acceptrejectfriend && !islocal);
        RejectButton.gameObject.SetActive(acceptrejectfriend && !islocal);
        RemoveButton.gameObject.SetActive(!isOwn && !canAddFriend && !acceptrejectfriend && !islocal);
        Shown = true;
    }

    protected void GetRank()
    {
        MessageManager.GameHub.Ranking(new GuidSignal(ID)).Done(signal =>
        {
            // Reads the characters after the first four of the rank name as an index: a parsed 2
            // activates only RankImages[2], and an index outside the array leaves every image
            // hidden.
            int current = Convert.ToInt32(signal.RankingInfo.MyRankName.Substring(4));

            for (int i = 0; i < RankImages.Length; i++)
            {
                RankImages[i].gameObject.SetActive(i == current);
            }
        }).Fail(signal =>
        {
            var msg = "An error occured";
            LoadingBlockerManager.Instance.ShowBlock(msg, "Ok", () => { LoadingBlockerManager.Instance.HideBlock(); });
        });
    }

    protected void GetStatistics()
    {
        MessageManager.GameHub.Statistics(new GuidSignal(ID)).Done(signal =>
        {
            ELOText.text = signal.GameStatistics.CurrentELOScore.ToString();
            GamesWonText.text = signal.GameStatistics.WonMatches.ToString();
            GamesLostText.text = signal.GameStatistics.LostMatches.ToString();
            GamesPlayedText.text = signal.GameStatistics.PlayedMatches.ToString();
        }).Fail(reply =>
        {
            var msg = "An error occured";
            LoadingBlockerManager.Instance.ShowBlock(msg, "Ok", () => { LoadingBlockerManager.Instance.HideBlock(); });
        });
    }


    /// <summary>
    /// Leaves Name and the Remove, Accept and Reject buttons alone; Init sets those afterwards.
    /// </summary>
    private void Clear()
    {
        AddButton.gameObject.SetActive(false);
        ProfileImage.texture = null;
        GamesPlayedText.text = string.Empty;
        GamesWonText.text = string.Empty;
        GamesLostText.text = string.Empty;
        ELOText.text = string.Empty;

        foreach (var image in RankImages)
        {
            image.gameObject.SetActive(false);
        }
    }



    public void Clicked()
    {
        zfTransitionQueueManager.Instance.Play("ExitSmallProfile");
        Shown = false;
    }


    public void AddFriendClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        // The friend is stored locally before the server answers and removed again if the request
        // returns false; on success the card reloads with the user's own profile.
        var fi = new FriendInfo() { garvoVoAccountID = this.ID, DisplayName = this.Name.text, AcceptedOther = false, AcceptedSelf = true };

        ProfileRepo.Instance.AddFriend(fi);

        Net.Social.PublishFriendRequest(new FriendInfoSignal(fi)).Done(ret =>
         {
             if (ret.Value)
             {
                 ProfileRepo.Instance.MyProfile.Done(info => Init(false, false, info.garvoVoId, info.DisplayName, (info.ProfilePicUrl), true, false, false));
             }
             else
             {
                 ProfileRepo.Instance.RemoveFriend(fi.garvoVoAccountID);
             }
         });
    }

    public void RemoveFriendClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        // Local removal happens at once; the card switches to the user's own profile only after
        // the server call completes.
        ProfileRepo.Instance.RemoveFriend(ID);
        Net.Social.RemoveFriend(new GuidSignal(ID)).Done(_ => ProfileRepo.Instance.MyProfile.Done(info => Init(false, false, info.garvoVoId, info.DisplayName, (info.ProfilePicUrl), true, false, false)));
    }

    public void AcceptFriendship()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        Net.Social.AnswerFriendRequest(new AnswerFriendRequestSignal(true, false, ID)).Done(_ =>
        {
            zfTransitionQueueManager.Instance.Play("ExitSmallProfile");
        });

        // Runs immediately, without waiting for the server reply that triggers the exit
        // transition.
        ProfileRepo.Instance.AddFriend(new FriendInfo() { garvoVoAccountID = ID, DisplayName = Name.text, AcceptedOther = true, AcceptedSelf = true });
    }

    public void RejectFriendship()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        ProfileRepo.Instance.RemoveFriend(ID);

        Net.Social.AnswerFriendRequest(new AnswerFriendRequestSignal(false, false, ID)).Done(_ =>
        {
            zfTransitionQueueManager.Instance.Play("ExitSmallProfile");
        });
    }
}

/*
 * Abstract singleton base for the profile card that fills the name, picture and friend-action
 * buttons and handles the friend actions. Subclasses supply GetRank and GetStatistics, which Init
 * calls for non-local players. Friend handlers update ProfileRepo and call the social service.
 * They then reload the card with the user's own profile or play the ExitSmallProfile transition.
 */
using Assets._GarvoVoLibs.Net;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.Profile;
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class SmallProfileManager : zfMonoBehaviourSingleton<SmallProfileManager>
{
    public RawImage ProfileImage;
    public Button AddButton, RemoveButton, AcceptButton, RejectButton;
    protected Guid ID;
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

        // myID changes only for own profiles.
        if (isOwn)
            myID = ID;

        if (!islocal)
        {
            GetStatistics();
            GetRank();
        }

        Name.text = name;

        ProfileManagerBase.GetProfileImage(profilepicurl).Done(d => ProfileImage.texture = d);

        // Add is visible for addable, local or own profiles but clickable only when neither isOwn
        // nor islocal is set; Remove appears only when none of isOwn, canAddFriend,
        // acceptrejectfriend or islocal is set.
        AddButton.gameObject.SetActive(canAddFriend || islocal || isOwn);
        AddButton.interactable = !(isOwn || islocal);
        AddButton.transform.GetChild(0).gameObject.SetActive(!(isOwn || islocal));
        AcceptButton.gameObject.SetActive(acceptrejectfriend && !islocal);
        RejectButton.gameObject.SetActive(acceptrejectfriend && !islocal);
        RemoveButton.gameObject.SetActive(!isOwn && !canAddFriend && !acceptrejectfriend && !islocal);
        Shown = true;
    }

    /// <summary>
    /// Called by Init with ID already set; never called for local players.
    /// </summary>
    protected abstract void GetRank();

    protected abstract void GetStatistics();


	/// <summary>
	/// Resets the picture, statistics texts and rank images; Name and the other buttons are set by
	/// Init afterwards.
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



    /// <summary>
    /// Close button handler: plays the exit transition and marks the card hidden.
    /// </summary>
    public void Clicked()
    {
        zfTransitionQueueManager.Instance.Play("ExitSmallProfile");
        Shown = false;
    }


    public void AddFriendClicked()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        var fi = new FriendInfo() { garvoVoAccountID = this.ID, DisplayName = this.Name.text, AcceptedOther = false, AcceptedSelf = true };

        // Local add made before the reply, undone if the server's reply value is false.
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

        ProfileRepo.Instance.RemoveFriend(ID);
        // After the server confirms removal, the card reloads from MyProfile as the user's own
        // card.
        Net.Social.RemoveFriend(new GuidSignal(ID)).Done(_ => ProfileRepo.Instance.MyProfile.Done(info => Init(false, false, info.garvoVoId, info.DisplayName, (info.ProfilePicUrl), true, false, false)));
    }

    public void AcceptFriendship()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        Net.Social.AnswerFriendRequest(new AnswerFriendRequestSignal(true, false, ID)).Done(_ =>
        {
            zfTransitionQueueManager.Instance.Play("ExitSmallProfile");
        });

        // Added as accepted on both sides immediately, while the exit transition waits for the
        // server reply.
        ProfileRepo.Instance.AddFriend(new FriendInfo() { garvoVoAccountID = ID, DisplayName = Name.text, AcceptedOther = true, AcceptedSelf = true });
    }

    public void RejectFriendship()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.Play("Click");

        // Removed locally before the rejection is sent.
        ProfileRepo.Instance.RemoveFriend(ID);

        Net.Social.AnswerFriendRequest(new AnswerFriendRequestSignal(false, false, ID)).Done(_ =>
        {
            zfTransitionQueueManager.Instance.Play("ExitSmallProfile");
        });
    }


}

using System;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using ChaosLogic.Util;
using I2.Loc;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's own profile screen: name, picture and the statistics of this game (ranked and
/// friendly games won, lost and played, and the ELO points). ProfileClicked signs in if needed,
/// fetches the profile (ProfileRepo.MyProfile), shows it, opens the screen ("MenuToProfile") and
/// has the game's statistics loaded (LoadStatistics, which the game's own manager implements). A
/// failure is shown on the loading block. GetProfileImage hands out any player's picture.
/// </summary>
public abstract class ProfileManagerBase : zfMonoBehaviourSingleton<ProfileManagerBase>
{
    public Text NameText;
    public RawImage ProfileImage;

    [Header("Statistics")]
    public Text ELOText;
    public Text GamesWonText;
    public Text GamesLostText;
    public Text GamesPlayedText;
    public Text FriendlyGamesWonText;
    public Text FriendlyGamesLostText;
    public Text FriendlyGamesPlayedText;

    /// <summary>The account whose profile is shown.</summary>
    public Guid ID { get; protected set; }

    /// <summary>The picture a player carries (an avatar name or a web address); the standard avatar when it has none.</summary>
    public static Promise<Texture2D> GetProfileImage(string url)
    {
        var def = new Deferred<Texture2D>();
        var repo = ProfilePicsRepo.Instance;
        if (repo == null)
        {
            def.Reject();
            return def.Promise();
        }
        repo.GetProfilePic(url).Done(delegate(zfTuple<string, Texture2D> picture) { def.Resolve(picture.Item2); });
        return def.Promise();
    }

    /// <summary>Opens the player's own profile.</summary>
    public void ProfileClicked()
    {
        ClearStatistics();
        var blocker = LoadingBlockerManager.Instance;
        if (blocker != null)
            blocker.ShowBlock(ScriptLocalization.Get("Loading"));

        var identity = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance;
        if (identity == null)
        {
            Failed();
            return;
        }
        identity.RegisterOrLogin().Done(token =>
        {
            ProfileRepo.Instance.MyProfile.Done(info =>
            {
                if (blocker != null)
                    blocker.HideBlock();
                ID = info.garvoVoId;
                if (NameText != null)
                    NameText.text = info.DisplayName;
                GetProfileImage(info.ProfilePicUrl).Done(texture =>
                {
                    if (ProfileImage != null)
                        ProfileImage.texture = texture;
                });
                if (zfTransitionQueueManager.Instance != null)
                    zfTransitionQueueManager.Instance.Play("MenuToProfile");
                LoadStatistics();
            }).Fail(info => Failed());
        }).Fail(error => Failed());
    }

    /// <summary>Fetches and shows the statistics of the account ID in this game.</summary>
    protected abstract void LoadStatistics();

    private void ClearStatistics()
    {
        foreach (var text in new[] { ELOText, GamesWonText, GamesLostText, GamesPlayedText, FriendlyGamesWonText, FriendlyGamesLostText, FriendlyGamesPlayedText })
        {
            if (text != null)
                text.text = string.Empty;
        }
    }

    private static void Failed()
    {
        var blocker = LoadingBlockerManager.Instance;
        if (blocker != null)
            blocker.ShowBlock(ScriptLocalization.Get("An error occured"), ScriptLocalization.Get("Ok"), () => { });
    }
}

/*
 * Runs the new-game menu's optional-rule toggles and the online player setup. Each rule toggle has
 * a handler that saves a 0/1 flag in PlayerPrefs under the rule's name and tints the rule's image.
 * InitLocalGame and InitCustomGame read those flags back into the toggles. InitCustomGame also
 * switches to online mode. Through a chain of promise callbacks (identity login, LP login,
 * profile, friend list), it seats the local player in the first drop slot and lists friends who
 * play this game, plus an AI entry. PlayClicked counts seated players and asks once for
 * confirmation before a two-player game.
 */
using UnityEngine;
using System.Linq;
using garvoVo.BaseLogic.Profile;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using Assets.__garvoVoVNext.Identity.IdentityManager;

public class SXPNewGameManager : NewGameManager
{
    /// <summary>
    /// Toggle states are stored in PlayerPrefs keys that use the same names as these fields, and
    /// the Init methods read them back.
    /// </summary>
    public Toggle Bonds;
    public Toggle CommoditiesAndTaxes;
    public Toggle AdvancedBoard;
    public Toggle ForecastDie;
    public Toggle Investors;
    public Toggle InvestorBidding;

    /// <summary>
    /// Each image is tinted opaque white while its rule is on and grey at 0.3 alpha while it is
    /// off.
    /// </summary>
    public Image BondsImage;
    public Image CommoditiesAndTaxesImage;
    public Image AdvancedBoardImage;
    public Image ForecastDieImage;
    public Image InvestorsImage;
    public Image InvestorBiddingImage;

    public zfUGUITweener Tweener;
    
    /// <summary>
    /// "Enter" and "Exit" are the tweener transition names that slide the optional-rules panel in
    /// and out.
    /// </summary>
    public void ShowOptionalRules()
    {
        Tweener.StartTransition("Enter");
    }

    public void HideOptionalRules()
    {
        Tweener.StartTransition("Exit");
    }

    /// <summary>
    /// The key string written here must match the one read in InitLocalGame and InitCustomGame, or
    /// the saved choice will not be restored.
    /// </summary>
    public void ToggleCommoditiesAndTaxes(bool value)
    {
        if (value)
        {
            PlayerPrefs.SetInt("CommoditiesAndTaxes", 1);
            CommoditiesAndTaxesImage.color = new Color(1, 1, 1, 1);
        }
        else
        {
            PlayerPrefs.SetInt("CommoditiesAndTaxes", 0);
            CommoditiesAndTaxesImage.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        }
    }

    public void ToggleAdvancedBoard(bool value)
    {
        if (value)
        {
            PlayerPrefs.SetInt("AdvancedBoard", 1);
            AdvancedBoardImage.color = new Color(1, 1, 1, 1);
        }
        else
        {
            PlayerPrefs.SetInt("AdvancedBoard", 0);
            AdvancedBoardImage.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        }
    }

    public void ToggleForecastDie(bool value)
    {
        if (value)
        {
            PlayerPrefs.SetInt("ForecastDie", 1);
            ForecastDieImage.color = new Color(1, 1, 1, 1);
        }
        else
        {
            PlayerPrefs.SetInt("ForecastDie", 0);
            ForecastDieImage.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        }
    }

    /// <summary>
    /// Investor bidding depends on investors. Turning investors off first forces the bidding toggle
    /// off and then locks it. Turning investors on only unlocks bidding, which stays off until the
    /// player picks it.
    /// </summary>
    public void ToggleInvestors(bool value)
    {
        if (value)
        {
            PlayerPrefs.SetInt("Investors", 1);
            InvestorsImage.color = new Color(1, 1, 1, 1);
            InvestorBidding.interactable = true;
        }
        else
        {
            PlayerPrefs.SetInt("Investors", 0);
            // isOn is cleared before interactable is set to false, so bidding is never left locked
            // in the on state.
            InvestorBidding.isOn = false;
            InvestorBidding.interactable = false;
            InvestorsImage.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        }
    }

    public void ToggleInvestorBidding(bool value)
    {
        if (value)
        {
            PlayerPrefs.SetInt("InvestorBidding", 1);
            InvestorBiddingImage.color = new Color(1, 1, 1, 1);
        }
        else
        {
            PlayerPrefs.SetInt("InvestorBidding", 0);
            InvestorBiddingImage.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        }
    }

    public void ToggleBonds(bool value)
    {
        if (value)
        {
            PlayerPrefs.SetInt("Bonds", 1);
            BondsImage.color = new Color(1, 1, 1, 1);
        }
        else
        {
            PlayerPrefs.SetInt("Bonds", 0);
            BondsImage.color = new Color(0.3f, 0.3f, 0.3f, 0.3f);
        }
    }

    /// <summary>
    /// A missing key reads as 0, so every rule starts off, and only a stored value of exactly 1
    /// counts as on.
    /// </summary>
    public override void InitLocalGame()
    {
        base.InitLocalGame();

        CommoditiesAndTaxes.isOn = PlayerPrefs.GetInt("CommoditiesAndTaxes", 0) == 1;
        Bonds.isOn = PlayerPrefs.GetInt("Bonds", 0) == 1;
        AdvancedBoard.isOn = PlayerPrefs.GetInt("AdvancedBoard", 0) == 1;
        ForecastDie.isOn = PlayerPrefs.GetInt("ForecastDie", 0) == 1;
        Investors.isOn = PlayerPrefs.GetInt("Investors", 0) == 1;
        InvestorBidding.isOn = PlayerPrefs.GetInt("InvestorBidding", 0) == 1;
    }

    /// <summary>
    /// Unlike InitLocalGame, this does not call the base method. It restores the toggles and calls
    /// Clear, then restores shuffle from the "Shuffle" key.
    /// </summary>
    public override void InitCustomGame()
    {
        CommoditiesAndTaxes.isOn = PlayerPrefs.GetInt("CommoditiesAndTaxes", 0) == 1;
        Bonds.isOn = PlayerPrefs.GetInt("Bonds", 0) == 1;
        AdvancedBoard.isOn = PlayerPrefs.GetInt("AdvancedBoard", 0) == 1;
        ForecastDie.isOn = PlayerPrefs.GetInt("ForecastDie", 0) == 1;
        Investors.isOn = PlayerPrefs.GetInt("Investors", 0) == 1;
        InvestorBidding.isOn = PlayerPrefs.GetInt("InvestorBidding", 0) == 1;

        Clear();

        SuffleToggle.isOn = 1 == PlayerPrefs.GetInt("Shuffle", 0);

        mode = GameManagerMode.Online;

        // Each stage starts only inside the Done callback of the one before. The seat and friend
        // list are therefore filled only after login, profile fetch and the friend query have all
        // completed.
        garvoVoIdentityManagervNext.Instance.RegisterOrLogin().
            Done(() =>
            {
                LPManager.Instance.Login().
                    Done(s =>
                    {
                        ProfileRepo.Instance.MyProfile.Done(info =>
                        {
                            Assets._GarvoVoLibs.Net.Net.Social.Friends(new garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal(info.garvoVoId))
                                .Done(signal =>
                                {
                                    // The local player is created with true as the first Init
                                    // argument. It goes into DropHandlers[0] and is registered
                                    // through SetPlayer at index 0, so it always occupies seat 0.
                                    var mp = Instantiate(MenuPlayerDragPrefab);
                                    mp.GetComponent<MenuPlayer>().Init(true, false, 0, info.DisplayName, new FriendInfo()
                                    {
                                        garvoVoAccountID = info.garvoVoId,
                                        DisplayName = info.DisplayName
                                    }, info.ProfilePicUrl);

                                    mp.transform.SetParent(DropHandlers[0].transform);
                                    
                                    DropHandlers[0].GetComponent<PlayerDropHandler>().Content = mp;
                                    DropHandlers[0].GetComponent<PlayerDropHandler>().CheckContent();
                                    SetPlayer(mp.GetComponent<MenuPlayer>(), 0);

                                    // After reparenting, the local transform is reset so the
                                    // prefab sits at the slot's origin with unit scale and no
                                    // rotation.
                                    mp.transform.localPosition = new Vector3();
                                    mp.transform.localScale = new Vector3(1, 1, 1);     
                                    mp.transform.localRotation = Quaternion.identity;
                                    
                                    // The prefab carries either a PlayerDragHandler or a
                                    // PlayerCopyDragHandler. Whichever it has is limited to
                                    // horizontal dragging.
                                    if(mp.GetComponent<PlayerDragHandler>() != null)
                                        mp.GetComponent<PlayerDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;
                                    else
                                        mp.GetComponent<PlayerCopyDragHandler>().DragTriggerDir = DragTriggerDir.Horizontal;

                                    // This checks the unfiltered friend count, before the
                                    // game-prefix filter below is applied.
                                    if (signal.Friends.Count > 0)
                                        PlayerInfo.gameObject.SetActive(false);

                                    // Keeps only friends whose game list contains this game's
                                    // prefix. The query is evaluated lazily inside the foreach.
                                    var friends = signal.Friends.Where(friendInfo => friendInfo.GamesInfo.Games.Contains(garvoVoIdentityManagervNext.Instance.GamePrefix));

                                    foreach (var friend in friends)
                                    {
                                        // Only mutual friendships, accepted by both sides, are
                                        // listed.
                                        if (!friend.AcceptedOther || !friend.AcceptedSelf) continue;
                                        var player = Instantiate(MenuPlayerDragPrefab);
                                        player.GetComponent<MenuPlayer>().Init(false, false, 0, friend.DisplayName, friend, friend.ProfilePicUrl);

                                        player.transform.SetParent(PlayerContainer);
                                        player.transform.localPosition = new Vector3();
                                        player.transform.localScale = new Vector3(1, 1, 1);
                                        player.transform.localRotation = Quaternion.identity;

                                        // The foreach variable is fresh on each iteration, so each
                                        // button's listener passes its own player object.
                                        player.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => PlayerClicked(player));
                                    }

                                    // The AI entry uses the copy-drag prefab and depends on the
                                    // unfiltered count. For example, with three friends and none
                                    // playing this game, no friend entries are added, yet one AI
                                    // entry appears and PlayerInfo is hidden.
                                    if (signal.Friends.Count > 0)
                                    {
                                        var ai = Instantiate(MenuPlayerCopyDragPrefab);
                                        ai.GetComponent<MenuPlayer>().Init(false, true, 0, "AI", new FriendInfo { DisplayName = "AI", IsAI = true, ProfilePicUrl = "AI_2"}, "AI_2");

                                        ai.transform.SetParent(PlayerContainer);
                                        ai.transform.localPosition = new Vector3();
                                        ai.transform.localScale = new Vector3(1, 1, 1);
                                        ai.transform.localRotation = Quaternion.identity;

                                        ai.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => PlayerClicked(ai));
                                    }
                                });
                        });
                    });
            });
    }

    /// <summary>
    /// Used as a callback for the play button
    /// </summary>
    public override void PlayClicked()
    {

        // Counts non-null menuPlayers over DropHandlers.Length, so menuPlayers must be at least as
        // long as DropHandlers.
        int playerCount = 0;

        for (int i = 0; i < DropHandlers.Length; i++)
        {
            if(menuPlayers[i] == null)
            {
                continue;
            }
            playerCount++;
        }

        // The warning appears only for exactly two players while "TwoPlayers" is still 0. Choosing
        // yes stores 1, so later two-player starts skip the prompt. Choosing no does nothing, and
        // the game does not start.
        if(playerCount == 2 && PlayerPrefs.GetInt("TwoPlayers", 0) == 0)
        {
            YesNoActionPanelManager.I.Init(I2.Loc.ScriptLocalization.Get("warning_2player"), () =>
            {
                PlayerPrefs.SetInt("TwoPlayers", 1);
                base.PlayClicked();
            }, () =>
            {
                
            }, false);
        }
        else
        {
            base.PlayClicked();
        }
    }
}

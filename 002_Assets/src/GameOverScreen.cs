/*
 * Runs the end-of-match screen: GameOver starts the outro, decides which optional controls to
 * show, displays the scores and resolves its promise once the Enter transition ends. QuitClicked
 * returns to the main menu and then cleans up the finished game by its type. It archives online
 * games on the server, deletes local two-player save files, and drops the replay when the player
 * unchecked the toggle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets;
using Assets._04_Scripts.Specific.History;
using Assets._GarvoVoLibs.Net;
using garvoVo.Logic.SXP.Model;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.SXP;
using UnityEngine;
using UnityEngine.UI;

public class GameOverScreen : zfMonoBehaviourSingleton<GameOverScreen> {

    public Toggle ReplayToggle;
    public Button RateButton;
    public Button QuitButton;
    private zfUGUITweener Tween;

    /// <summary>
    /// The screen starts hidden by running its Exit transition.
    /// </summary>
    void Start(){
        Tween = GetComponent<zfUGUITweener>();
        Tween.StartTransition("Exit");
        RateButton.onClick.AddListener(RateUsClicked);
        QuitButton.onClick.AddListener(QuitClicked);
    }

    public void Clear(){
        Tween.StartTransition("Exit");
    }
    

    public Promises.Promise GameOver(List<Guid> scoreOrder) {
        Promises.Deferred def = new Promises.Deferred();
        SoundManager.Instance.StopPlayingGameMusic();
        SoundManager.Instance.Play("Outro");
        // ShowRate is set to 3 once the player rates, which keeps the button hidden in later
        // games; the default of 1 shows it.
        RateButton.gameObject.SetActive((PlayerPrefs.GetInt("ShowRate", 1) != 3));
        GameData<Game, Player, Statistics> sg = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();
        // The toggle is shown only for online games, and QuitClicked reads its active state to
        // decide whether to remove the replay.
        ReplayToggle.gameObject.SetActive(sg.Data.MetaGameInfos.GameType == GameType.OnlineOpen ||
                                        sg.Data.MetaGameInfos.GameType == GameType.OnlinePrivate);
        zfMonoBehaviourSingleton<PlayerScoringController>.Instance.Show(scoreOrder);
        if (!zfMonoBehaviourSingleton<WideScreenScaleController>.Instance.IsWideScreen)
            zfMonoBehaviourSingleton<HistoryManager>.Instance.Show();

        Tween.StartTransition("Enter", () => {
            def.Resolve();
        });
        return def.Promise();
    }
    public void RateUsClicked() {
        UniRate.Instance.RateIfNetworkAvailable();
        PlayerPrefs.SetInt("ShowRate", 3);
        RateButton.gameObject.SetActive(false);
    }
    public void QuitClicked() {
        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.End_Reason = "match_completed";
        GameData<Game, Player, Statistics> sg = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData();

        zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ToMainMenuClicked();

        // Online games are both archived on the server and removed from the local Games
        // collection.
        if (sg.Data.MetaGameInfos.GameType == GameType.OnlinePrivate || sg.Data.MetaGameInfos.GameType == GameType.OnlineOpen) {
            MessageManager.GameHub.ArchiveGame(new GuidSignal(sg.Data.Id));
            zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games.Remove(sg.Data.Id);
        }

        if (sg.Data.MetaGameInfos.GameType == GameType.Local2Players) {
            zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.Games.Remove(sg.Data.Id);
            string gameFile = Application.persistentDataPath + "/games/" + sg.Data.Id + ".gam";
            // Only a saved game has a file (its folder is missing before the first save).
            if (File.Exists(gameFile)) File.Delete(gameFile);
        }

        // An inactive toggle means a non-online game, so no replay request is sent for it.
        if (ReplayToggle.gameObject.activeSelf && !ReplayToggle.isOn) {
            Net.Social.RemoveReplayFromAccount(new RemoveReplayFromAccountSignal("sxp", sg.Data.Id));
        }

        Tween.StartTransition("Exit");
    }
}

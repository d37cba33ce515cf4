/*
 * Drives the game's top bar. Each frame it refreshes the turn timer and the Victory button, and it
 * turns Escape into a confirm dialog that depends on State. In online games the timer counts down
 * to the local player's due time if they are awaited, otherwise to the earliest due time among the
 * awaited players. Once that time has passed and the local player is not awaited, the Victory
 * button appears so the player can ask to end the game by due time. ChangeState switches the
 * timer, Victory and Skip buttons; entering Skip also turns on animation skipping.
 */
using UnityEngine;
using UnityEngine.UI;
using garvoVo.Logic.SXP.Model;
using System;
using I2.Loc;
using garvoVo.BaseLogic.BaseModel;
using Assets.__garvoVoVNext.Identity.IdentityManager;

public class TopPanelManager : zfMonoBehaviourSingleton<TopPanelManager>
{
    [SerializeField]
    protected Text timer;
    [SerializeField]
    private Image messageImage;
    [SerializeField]
    public Image fastQueueIndicator;
    [SerializeField]
    public Image fastQueueIndicator2;
    [SerializeField]
    private Image matchmakerImage;
    [SerializeField]
    private Image connectivityImage;
    [SerializeField]
    private Animator connectivityAnimator;
    [SerializeField]
    private Image connectivityImage2;
    [SerializeField]
    private Animator connectivityAnimator2;
    [SerializeField]
    private GameObject VictoryButton;
    [SerializeField]
    private GameObject SkipButton;

    /// <summary>
    /// UpdateData and BackPressed branch on this. ChangeState updates the panel along with it,
    /// while assigning the field directly leaves the buttons and timer as they were.
    /// </summary>
    public GameState State = GameState.InMenu;

    protected bool inMatchmaking = false;
    /// <summary>
    /// This tracks the last Victory transition started, so SetVictoryState can ignore the identical
    /// requests that Update sends every frame.
    /// </summary>
    private bool VictoryShowing = false;

    /// <summary>
    /// This is set in OnApplicationQuit so connectivity updates stop touching UI objects while the
    /// app quits.
    /// </summary>
    private bool isShuttingDown = false;
    public bool HideVictory;
    // Update is called once per frame
    void Update()
    {
        UpdateData();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackPressed();
        }
    }

    protected void BackPressed()
    {
        // In any in-game state, Escape asks whether to go back to the menu; in the menu, it asks
        // whether to quit. States not listed here do nothing.
        switch (State)
        {
            case GameState.InGame:
            case GameState.GameEnded:
            case GameState.Calculation:
            case GameState.Skip:
                zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(ScriptLocalization.Get("Really Menu"), () =>
                {
                    zfMonoBehaviourSingleton<MessageManager>.Instance.RequestBackToMenu(false);
                }, () => { });
                break;
            case GameState.InMenu:
                zfMonoBehaviourSingleton<YesNoActionPanelManager>.Instance.Init(ScriptLocalization.Get("Really quit"), Application.Quit, () => { });
                break;
        }
    }

    protected void UpdateData()
    {
        if (State == GameState.InGame)
        {
            // An empty current game id while the bar believes it is in game drops the bar back to
            // the menu state.
            if (GameHolder.@_.CurrentGameGuid == Guid.Empty)
            {
                ChangeState(GameState.InMenu);
                return;
            }
            if (GameHolder.Instance.Games.ContainsKey(GameHolder.@_.CurrentGameGuid))
            {
                GameType type = GameHolder.Instance.Games[GameHolder.@_.CurrentGameGuid].Data.MetaGameInfos.GameType;
                // While reloading, this branch is skipped and control falls through to the
                // clearing step at the end.
                if ((type == GameType.Online || type == GameType.OnlineOpen || type == GameType.OnlinePrivate) && !MainGameScreenManager.Instance.Reloading)
                {
                    GameData<Game, Player, Statistics> gameData = GameHolder.Instance.Games[GameHolder.@_.CurrentGameGuid];
                    Guid idToCheck;
                    if (gameData.Data.AwaitingInputFromPlayers.Contains(zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.garvoVoId))
                    {
                        idToCheck = zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.garvoVoId;
                    }
                    else
                    {
                        // Search for the earliest due time: start at MaxValue and keep a key only
                        // when it is strictly earlier. With A due at 10:00 and B at 09:30, B is
                        // chosen; on a tie, the first key in the list stays.
                        DateTime minValue = DateTime.MaxValue;
                        if (gameData.Data.AwaitingInputFromPlayers.Count == 0)
                        {
                            // When nobody is awaited, the timer is blanked and Victory hidden.
                            SetVictoryState(false);
                            timer.text = string.Empty;
                            return;
                        }
                        idToCheck = gameData.Data.AwaitingInputFromPlayers[0];
                        foreach (Guid key in gameData.Data.AwaitingInputFromPlayers)
                        {
                            if (gameData.Data.MetaGameInfos.PlayerDueTimes[key] >= minValue)
                            {
                                continue;
                            }
                            idToCheck = key;
                            minValue = gameData.Data.MetaGameInfos.PlayerDueTimes[key];
                        }
                    }
                    // The due time is converted to UTC and compared with ServerTimeHolder time
                    // rather than the device clock. Yellow means the local player is awaited,
                    // green that someone else is.
                    TimeSpan timerDue = gameData.Data.MetaGameInfos.PlayerDueTimes[idToCheck].ToUniversalTime() - ServerTimeHolder.Instance.Time;
                    if (GameHolder.Instance.GetCurrentGameData().
                            Data.AwaitingInputFromPlayers.Contains(
                                zfMonoBehaviourSingleton<garvoVoIdentityManagervNext>.Instance.garvoVoId))
                    {
                        timer.color = Color.yellow;
                    }
                    else
                    {
                        timer.color = Color.green;
                    }
                    // A negative remaining time shows "Out of Time". Victory is offered only if
                    // the local player is not awaited, no reload is running, the game has not
                    // ended, and HideVictory is off.
                    if (timerDue.TotalMilliseconds < 0.0)
                    {
                        // out of time
                        timer.text = ScriptLocalization.Get("Out of Time");
                        GameData<Game, Player, Statistics> victoryData = GameHolder.Instance.Games[GameHolder.@_.CurrentGameGuid];
                        if (!
                                victoryData.
                                    Data.AwaitingInputFromPlayers.
                                    Contains(
                                        zfMonoBehaviourSingleton
                                            <garvoVoIdentityManagervNext>.Instance.
                                            garvoVoId) && !
                                                                     MainGameScreenManager.Instance.Reloading &&
                                                                     !victoryData.Data.
                                                                         MetaGameInfos.
                                                                         GameEnded && !HideVictory)
                            SetVictoryState(true);
                    }
                    else if (GameHolder.Instance.Games[GameHolder.@_.CurrentGameGuid].Data.MetaGameInfos.NextTurnDueTime == DateTime.MaxValue)
                    {
                        // A NextTurnDueTime of DateTime.MaxValue is treated as no deadline, so the
                        // timer is blanked.
                        SetVictoryState(false);
                        timer.text = string.Empty;
                    }
                    else
                    {
                        // Hours come from TotalHours, so spans over a day keep counting; 1 day 3 h
                        // 5 m 9 s shows as 27:05:09.
                        timer.text = ((int)timerDue.TotalHours).ToString("00") + ":" + timerDue.Minutes.ToString("00") + ":" + timerDue.Seconds.ToString("00");
                        SetVictoryState(false);
                    }
                    return;
                }
            }
            // This covers local games and reloading online games: the timer is cleared unless the
            // game is a tutorial, whose timer text is set through SetTutorialState.
            if (!GameHolder.Instance.Games.ContainsKey(GameHolder.Instance.CurrentGameGuid) || GameHolder.Instance.Games[GameHolder.@_.CurrentGameGuid].Data.MetaGameInfos.GameType != GameType.Tutorial)
            {
                timer.text = string.Empty;
                SetVictoryState(false);
            }
        }
    }

    protected void SetVictoryState(bool show)
    {
        if (VictoryShowing == show)
            return;
        VictoryShowing = show;
        if (show)
        {
            VictoryButton.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            VictoryButton.GetComponent<zfUGUITweener>().StartTransition("Exit");
        }
    }

    /// <summary>
    /// Unlike SetVictoryState, this has no guard and starts a transition on every call.
    /// </summary>
    private void SetSkipState(bool show)
    {
        if (show)
        {
            SkipButton.GetComponent<zfUGUITweener>().StartTransition("Enter");
        }
        else
        {
            SkipButton.GetComponent<zfUGUITweener>().StartTransition("Exit");
        }
    }

    public void SetTutorialState(string state)
    {
        timer.text = state;
    }

    public void ChangeState(GameState newState)
    {
        var oldState = State;
        State = newState;

        switch (State)
        {
            case GameState.InMenu:
                timer.gameObject.SetActive(false);
                SetVictoryState(false);
                SetSkipState(false);
                break;
            case GameState.InGame:
                timer.gameObject.SetActive(true);
                SetSkipState(false);
                break;
            case GameState.GameEnded:
                timer.gameObject.SetActive(false);
                SetVictoryState(false);
                SetSkipState(false);
                break;
            case GameState.Calculation:
                // Entering Calculation again from Skip or Calculation changes nothing. The Skip
                // button appears after 2 only if the state is still Calculation by then.
                if (oldState == GameState.Skip || oldState == GameState.Calculation) break;
                timer.gameObject.SetActive(false);
                SetVictoryState(false);
                Run.After(2f, () =>
                {
                    if (State == GameState.Calculation)
                        SetSkipState(true);
                });
                break;
            case GameState.Skip:
                // Nothing in this class sets SkipAnimations back to false.
                MainGameScreenManager.Instance.SkipAnimations = true;
                timer.gameObject.SetActive(false);
                SetVictoryState(false);
                SetSkipState(false);
                break;
        }
    }

    public void SetConnectivity(Color color)
    {
        if (!isShuttingDown)
        {
            connectivityImage.color = color;
            // The second connectivity image and animator are optional, and each is checked for
            // null.
            if (connectivityImage2 != null)
            {
                connectivityImage2.color = color;
            }
        }
    }

    public void UpdateMessageImage(bool newmessage)
    {
        messageImage.color = newmessage ? Color.green : Color.white;
    }

    public void UpdateMatchmakerImage(bool matchmaking)
    {
        inMatchmaking = matchmaking;
        matchmakerImage.color = matchmaking ? Color.green : Color.white;
    }

    public void MatchMakerClicked()
    {
        SoundManager.Instance.Play("Click");
        MatchmakingSelectManager.@_.Init(false);
    }

    public void SetConnectivityAnimator(bool active)
    {
        if (!isShuttingDown)
        {
            connectivityAnimator.SetBool("animating", active);
            if (connectivityAnimator2 != null)
            {
                connectivityAnimator2.SetBool("animating", active);
            }
        }
    }

    public void VictoryClicked()
    {
        GameData<Game, Player, Statistics> gameData = GameHolder.@_.GetCurrentGameData();
        if (gameData == null)
        {
            return;
        }
        // After the end-by-due-time request is sent, HideVictory keeps UpdateData from showing the
        // button again until the 120 delay passes.
        MessageManager.GameHub.EndGameBecauseOfDueTime(new garvoVo.BaseLogic.garvoVoMessaging.Signals.GuidSignal(GameHolder.@_.CurrentGameGuid));
        HideVictory = true;
        Run.After(120, () =>
        {
            HideVictory = false;
        });
        SetVictoryState(false);
    }

    public void SkipClicked()
    {
        ChangeState(GameState.Skip);
    }

    private void OnApplicationQuit()
    {
        isShuttingDown = true;
    }
}

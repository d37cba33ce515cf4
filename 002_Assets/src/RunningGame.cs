/*
 * Fills one row of a running-games list, either for a game in progress or for a pending
 * invitation. Init(Game, bool) picks the buttons, status text and timer from the game type and
 * whose input is awaited, fills up to five player slots, and calls UpdateTime when the row is
 * timed. UpdateTime finds the earliest deadline among awaiting players and shows a countdown or
 * Out of Time. Once time is out it clears updatetime and may offer Victory instead of Surrender.
 * Init(notification) shows an invitation row with Accept and Reject instead.
 */
using System;
using System.Linq;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.garvoVoMessaging;
using garvoVo.Logic.SXP.Model;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Assets.__garvoVoVNext.Identity.IdentityManager;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using Text = UnityEngine.UI.Text;


public class RunningGame : RunningGameBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>
{

    /// <summary>
    /// Both Init overloads index slots 0 to 4 directly, so this array needs at least five entries.
    /// </summary>
    [SerializeField] private RunningGamePlayer[] runningGamePlayers;

    public override void Init(garvoVo.Logic.SXP.Model.Game g, bool infocus)
    {
        SetVisibilityAdditionalElements(true);
        // This is reset to true on every Init. The PlayerIsAi branch below turns it off, and so
        // does UpdateTime once time runs out.
        updatetime = true;
        AcceptButton.gameObject.SetActive(false);
        RejectButton.gameObject.SetActive(false);


        SurrenderButton.gameObject.SetActive(true);
        VictoryButton.gameObject.SetActive(false);

        Focus.SetActive(infocus);
        game = g;

        // The name of the GameType enum value is used as the localization key.
        Gametype.text = ScriptLocalization.Get(g.MetaGameInfos.GameType.ToString());

        // Three-player custom games show no timer, turn or buttons, only a fixed waiting message,
        // and the periodic refresh leaves them alone.
        if (game.MetaGameInfos.GameType == GameType.PlayerIsAi)
        {
            TimeLeft.gameObject.SetActive(false);
            ActionPending.color = Color.cyan;
            ActionPending.text = ScriptLocalization.Get("Waiting for game to end");
            updatetime = false;
            VictoryButton.gameObject.SetActive(false);
            SurrenderButton.gameObject.SetActive(false);
            Gametype.gameObject.SetActive(false);
            Turn.gameObject.SetActive(false);
        }
        else if (game.MetaGameInfos.GameType == GameType.Local2Players)
        {
            TimeLeft.gameObject.SetActive(false);
            ActionPending.gameObject.SetActive(false);
        }
        else
        {
            // For the remaining types, a finished game shows Game Ended in cyan with no timer.
            // Otherwise the status is green Waiting for Action when the local id is awaited, and
            // white Waiting for Opponent when it is not.
            if (!game.MetaGameInfos.GameEnded)
            {
                TimeLeft.gameObject.SetActive(true);
                ActionPending.gameObject.SetActive(true);
                if (g.AwaitingInputFromPlayers.Contains(garvoVoIdentityManagervNext.Instance.garvoVoId))
                {
                    ActionPending.text = ScriptLocalization.Get("Waiting for Action");
                    ActionPending.color = Color.green;

                }
                else
                {
                    ActionPending.text = ScriptLocalization.Get("Waiting for Opponent");
                    ActionPending.color = Color.white;
                }
            }
            else
            {
                TimeLeft.gameObject.SetActive(false);
                ActionPending.gameObject.SetActive(true);
                ActionPending.color = Color.cyan;
                ActionPending.text = ScriptLocalization.Get("Game Ended");
            }
        }

        // Local2Players and PlayerIsAi rows hid the timer above, so the deadline is never computed
        // for them.
        if (updatetime && game.MetaGameInfos.GameType != GameType.Local2Players)
        {
            UpdateTime();
        }
        // Slots follow PlayerGuidsSorted order. Slots past the player count are hidden, so three
        // players fill slots 0 to 2 and hide 3 and 4.
        for (int i = 0; i < 5; i++)
        {
            if (game.Players.Count > i)
            {
                runningGamePlayers[i].gameObject.SetActive(true);
                runningGamePlayers[i].SetData(game.Players[game.PlayerGuidsSorted[i]], game);
            }
            else
            {
                runningGamePlayers[i].gameObject.SetActive(false);
            }
        }

        Turn.text = game.CurrentRoundIndex + " / " + game.EndRoundIndex;


    }

    public override void UpdateTime()
    {
        // For an ended game only the button pair is set; TimeLeft is left untouched.
        if (game.MetaGameInfos.GameEnded)
        {
            SurrenderButton.gameObject.SetActive(true);
            VictoryButton.gameObject.SetActive(false);
            return;
        }
        if (game.AwaitingInputFromPlayers.Count > 0)
        {


            // Scans the awaiting players for the earliest due time. Because the comparison is
            // strict, the first player found wins a tie.
            DateTime gameDueTime = game.MetaGameInfos.PlayerDueTimes[game.AwaitingInputFromPlayers[0]];
            Guid earliestDuePlayer = game.AwaitingInputFromPlayers[0];
            for (int i = 1; i < game.AwaitingInputFromPlayers.Count; i++)
            {
                if (game.MetaGameInfos.PlayerDueTimes[game.AwaitingInputFromPlayers[i]] < gameDueTime)
                {
                    gameDueTime = game.MetaGameInfos.PlayerDueTimes[game.AwaitingInputFromPlayers[i]];
                    earliestDuePlayer = game.AwaitingInputFromPlayers[i];
                }
            }
            // The due time is converted to UTC before it is compared with the server clock.
            TimeSpan t = gameDueTime.ToUniversalTime() - ServerTimeHolder.Instance.Time;
            if (t.TotalMilliseconds < 0)
            {
                TimeLeft.color = Color.red;
                updatetime = false;
                TimeLeft.text = ScriptLocalization.Get("Out of Time");
                // Example: the opponent was due an hour ago and the local player is not awaited,
                // so Surrender hides and Victory shows. If the local player is the late one, or is
                // also awaited, the buttons stay as they were.
                if (earliestDuePlayer != garvoVoIdentityManagervNext.Instance.garvoVoId && !game.AwaitingInputFromPlayers.Contains(garvoVoIdentityManagervNext.Instance.garvoVoId))
                {
                    SurrenderButton.gameObject.SetActive(false);
                    VictoryButton.gameObject.SetActive(true);
                }
            }
            else
            {
                TimeLeft.color = Color.white;
                // Hours are not wrapped at 24, so 26 h 5 min 9 s reads 26:05:09.
                TimeLeft.text = ScriptLocalization.Get("Time Left") + " " + ((int)t.TotalHours).ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            }
        }
        else
        {
            SurrenderButton.gameObject.SetActive(true);
            VictoryButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The type is always shown as OnlinePrivate and the status as yellow Invited. Slots take names
    /// and image URLs from the notification.
    /// </summary>
    public override void Init(NotifyCustomTwoPlayerGameCreated invitenotification)
    {
        AcceptButton.gameObject.SetActive(true);
        RejectButton.gameObject.SetActive(true);
        VictoryButton.gameObject.SetActive(false);
        SurrenderButton.gameObject.SetActive(false);

        notification = invitenotification;

        Gametype.text = ScriptLocalization.Get(GameType.OnlinePrivate.ToString());
        ActionPending.text = ScriptLocalization.Get("Invited");
        ActionPending.color = Color.yellow;


        Focus.SetActive(false);


        for (int i = 0; i < 5; i++)
        {
            if (invitenotification.PlayerIdNamePics.Count > i)
            {
                runningGamePlayers[i].gameObject.SetActive(true);
                runningGamePlayers[i].SetData(invitenotification.PlayerIdNamePics[i].Name, invitenotification.PlayerIdNamePics[i].ImageUrl);
            }
            else
            {
                runningGamePlayers[i].gameObject.SetActive(false);
            }
        }

        if (Turn != null)
        {
             Turn.gameObject.SetActive(false);
        }
        TimeLeft.gameObject.SetActive(false);
        SurrenderButton.gameObject.SetActive(false);

        VictoryButton.gameObject.SetActive(false);

        SetVisibilityAdditionalElements(false);
        AddAdditionalInfo(invitenotification.AdditionalGameData);

        string url = invitenotification.CreatorPicture;
        // The texture is assigned whenever the download finishes, which can be after this method
        // returns.
        ProfileManagerBase.GetProfileImage(url).Done((remoteTex => OpponentRawImage.texture = remoteTex));
    }

    /// <summary>
    /// These base hooks are overridden empty, so rows here get no extra info, elements or notes.
    /// </summary>
    protected override void AddAdditionalInfo(IAdditionalGameData additionalGameData)
    {
    }

    protected override void SetVisibilityAdditionalElements(bool visible)
    {

    }

    protected override void RemoveNotes()
    {
    }
}

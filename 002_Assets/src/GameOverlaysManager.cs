using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using garvoVo.BaseLogic.Profile;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages animated game overlays
/// </summary>
public class GameOverlaysManager : zfMonoBehaviourSingleton<GameOverlaysManager>
{
    /// <summary>
    /// The start player name texts.
    /// </summary>
    public Text[] StartPlayerNameTexts;

    /// <summary>
    /// The player images.
    /// </summary>
    public RawImage[] StartPlayerImages;

    /// <summary>
    /// The turn player name text.
    /// </summary>
    public Text TurnPlayerNameText;

    /// <summary>
    /// The turn player image.
    /// </summary>
    public RawImage TurnPlayerImage;

    /// <summary>
    /// The round name text.
    /// </summary>
    public Text RoundNameText;

    /// <summary>
    /// The phase name text.
    /// </summary>
    public Text PhaseNameText;

    /// <summary>
    /// Display time of transitions
    /// </summary>
    public float DisplayTime = 1f;

    /// <summary>
    /// Performs the start animation.
    /// </summary>
    /// <returns>Promise.</returns>
    public Promises.Promise DoStartAnimation(List<IBasePlayerBase> players)
    {
        Promises.Deferred def = new Promises.Deferred();

        for (int i = 0; i < players.Count; i++)
        {
            // Assumes the text and image arrays have at least players.Count entries; more players
            // would go out of range.
            this.StartPlayerNameTexts[i].text = players[i].Name;
            // Copies the loop index so each callback writes to its own slot, not to the final
            // value of i.
            int index = i;
            // Pictures load asynchronously and may arrive after the overlay has already closed.
            zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(players[i].ImageUrl).Done(delegate(ChaosLogic.Util.zfTuple<string, Texture2D> d)
            {
                StartPlayerImages[index].texture = d.Item2;
            });
        }

        // The enter transition's name carries the player count, such as "EnterStartGame3" for
        // three players, while one exit transition serves all counts.
        zfTransitionQueueManager.Instance.Play("EnterStartGame" + players.Count, () =>
        {
            Run.After(this.DisplayTime, () =>
            {
                zfTransitionQueueManager.Instance.Play("ExitStartGame", () =>
                {
                    def.Resolve();
                });
            });
        });

        // The promise resolves only after enter, DisplayTime seconds of hold and exit have all
        // finished.
        return def.Promise();
    }

    /// <summary>
    /// Does the turn animation.
    /// </summary>
    /// <returns>Promise.</returns>
    public Promises.Promise DoTurnAnimation(string playername, Texture playerimage)
    {
        Promises.Deferred def = new Promises.Deferred();

        this.TurnPlayerNameText.text = playername;
        this.TurnPlayerImage.texture = playerimage;

        zfTransitionQueueManager.Instance.Play("EnterNewTurn", () =>
        {
            Run.After(this.DisplayTime, () =>
            {
                zfTransitionQueueManager.Instance.Play("ExitNewTurn", () =>
                {
                    def.Resolve();
                });
            });
        });

        return def.Promise();
    }

    /// <summary>
    /// Does the round animation.
    /// </summary>
    /// <returns>Promise.</returns>
    public Promises.Promise DoRoundAnimation(string roundname)
    {
        Promises.Deferred def = new Promises.Deferred();

        // The round name is placed into the localized pattern looked up under the key "% of 12".
        this.RoundNameText.text = string.Format(ScriptLocalization.Get("% of 12"), roundname);

        zfTransitionQueueManager.Instance.Play("EnterNewRound", () =>
        {
            Run.After(this.DisplayTime, () =>
            {
                zfTransitionQueueManager.Instance.Play("ExitNewRound", () =>
                {
                    def.Resolve();
                });
            });
        });

        return def.Promise();
    }

    /// <summary>
    /// Does the end game animation.
    /// </summary>
    /// <returns>Promise.</returns>
    public Promises.Promise DoEndGameAnimation()
    {
        Promises.Deferred def = new Promises.Deferred();

        zfTransitionQueueManager.Instance.Play("EnterEndgame", () =>
        {
            Run.After(this.DisplayTime, () =>
            {
                zfTransitionQueueManager.Instance.Play("ExitEndgame", () =>
                {
                    def.Resolve();
                });
            });
        });

        return def.Promise();
    }

    /// <summary>
    /// Does the phase animation.
    /// </summary>
    /// <returns>Promise.</returns>
    public Promises.Promise DoPhaseAnimation(string phasename)
    {
        Promises.Deferred def = new Promises.Deferred();

        this.PhaseNameText.text = phasename;

        zfTransitionQueueManager.Instance.Play("EnterPhase", () =>
        {
            Run.After(this.DisplayTime, () =>
            {
                zfTransitionQueueManager.Instance.Play("ExitPhase", () =>
                {
                    def.Resolve();
                });
            });
        });

        return def.Promise();
    }
}

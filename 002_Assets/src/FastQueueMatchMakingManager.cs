
/*
 * Debug IMGUI panel for the fast matchmaking queue: buttons in the top-left corner join or leave
 * the queue and show the account merge name and key in a blocker. The isInFastQueue flag remembers
 * the last join or leave, so that a mobile app losing focus or being paused sends a leave request
 * to the server.
 */
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Matchmaking;

using UnityEngine;
using _GarvoVoSharedScripts.Helpers;

public class FastQueueMatchMakingManager : MonoBehaviour {

    /// <summary>
    /// Set only by the two buttons; it decides whether a focus loss or pause sends a leave request.
    /// </summary>
    private bool isInFastQueue;
    
	void Start () {
	}
	
	void Update () {
	}
    
	/// <summary>
	/// Each button occupies a 100x20 strip stacked at y = 0, 20 and 40; OnGUI can run several times
	/// per frame, but a button returns true only for the click event.
	/// </summary>
	public void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 20), "JoinFastQueue"))
        {
            MessageManager.GameHub.FastQueue(new garvoVo.BaseLogic.garvoVoMessaging.Signals.BoolSignal(true));
            this.isInFastQueue = true;
        }

        if (GUI.Button(new Rect(0, 20, 100, 20), "LeaveFastQueue"))
        {
            MessageManager.GameHub.FastQueue(new garvoVo.BaseLogic.garvoVoMessaging.Signals.BoolSignal(false));
            this.isInFastQueue = false;
        }

        if (GUI.Button(new Rect(0, 40, 100, 20), "Get Merge Infos"))
        {
            // The blocker's single button only hides the blocker again; a failed request shows
            // nothing.
            NetHelpers.AccountMergeInfos().Done(signal =>
            {
                LoadingBlockerManager._.ShowBlock("AccName: " + signal.AccountMergeKeySet.AccountName + " / Key: " + signal.AccountMergeKeySet.Key, I2.Loc.ScriptLocalization.Get("Ok"), () =>
                    {
                        LoadingBlockerManager._.HideBlock();
                    });
            });

        }

    }

    void OnApplicationFocus(bool focusStatus)
    {
        // Desktop players and the Windows editor are excluded, so only other platforms leave the
        // queue, and only when focus is lost (focusStatus false).
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.LinuxPlayer && Application.platform != RuntimePlatform.OSXPlayer && !focusStatus)
        {
            if (this.isInFastQueue && SRManager._.IsOnline)
            {
                MessageManager.GameHub.FastQueue(new garvoVo.BaseLogic.garvoVoMessaging.Signals.BoolSignal(false));
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Same platform filter as the focus handler, but it triggers when the app is paused
        // (pauseStatus true).
        if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.LinuxPlayer && Application.platform != RuntimePlatform.OSXPlayer && pauseStatus)
        {
            if (this.isInFastQueue && SRManager._.IsOnline)
            {
                MessageManager.GameHub.FastQueue(new garvoVo.BaseLogic.garvoVoMessaging.Signals.BoolSignal(false));
            }
        }
    }
}

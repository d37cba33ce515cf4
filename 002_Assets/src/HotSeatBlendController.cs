/*
 * Shows a full-screen hand-over card for hot-seat play, with the next player's frame, avatar and
 * name. Show returns a promise that resolves when that card is tapped. It fades the CanvasGroup in
 * and plays both side tweens' enter transitions, then starts the pulsing tap hint and enables
 * input. The Button on the same object calls ContinueHotSeat. The waitForClick flag is shared by
 * the click handler and the pulse coroutine: it allows a single resolve and ends the pulse.
 */
using System.Collections;
using System.Collections.Generic;
using garvoVo.Logic.SXP.Controller;
using UnityEngine;
using UnityEngine.UI;

public class HotSeatBlendController : zfMonoBehaviourSingleton<HotSeatBlendController> {
    [SerializeField]
    private zfUGUITweener leftTween, rightTween;
    [SerializeField]
    private Image avatarFrame;
    [SerializeField]
    private RawImage avatar;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private CanvasGroup callToTap;

    /// <summary>
    /// Read from this GameObject in Start, so Init and Show rely on Start having run first.
    /// </summary>
    private CanvasGroup mainScreen;

    private Promises.Deferred completeAction;
    /// <summary>
    /// True only from the end of the right tween's enter transition until the first accepted tap.
    /// </summary>
    private bool waitForClick = false;

    // Use this for initialization
    private void Start() {
        mainScreen = GetComponent<CanvasGroup>();
        Button overlayButton = GetComponent<Button>();
        overlayButton.onClick.AddListener(() => { ContinueHotSeat(); });
    }

    public void Init() {
        mainScreen.alpha = 0f;
        mainScreen.interactable = false;
        mainScreen.blocksRaycasts = false;
        leftTween.StartTransition("Exit");
        rightTween.StartTransition("Exit");
        waitForClick = false;
    }

    public Promises.Promise Show(System.Guid playerID) {
        // Each call makes a new deferred, and ContinueHotSeat resolves whichever one is current.
        completeAction = new Promises.Deferred();
        var playerInfo = zfMonoBehaviourSingleton<PlayerInfoController>._.GetPlayerInfo(playerID);
        avatarFrame.sprite = playerInfo.GetFrame();
        avatarFrame.color = playerInfo.GetColor();
        avatar.texture = playerInfo.GetAvatar();
        playerName.text = playerInfo.GetName();
        callToTap.alpha = 0f;
        Go.to(mainScreen, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig()
                .floatProp("alpha", 1f)
                .onComplete(a => {
                    leftTween.StartTransition("Enter");
                    // Input is enabled only once the right tween has finished entering, so taps
                    // during the fade or the slide do nothing.
                    rightTween.StartTransition("Enter", () => {
                        StartCoroutine(PulseCallToTap());
                        waitForClick = true;
                        mainScreen.interactable = true;
                        mainScreen.blocksRaycasts = true;
                    });
                })
        );
        return completeAction.Promise();
    }

    public void ContinueHotSeat() {
        if (waitForClick) {
            // The promise resolves at the tap itself, before the exit transitions and the fade-out
            // play.
            completeAction.Resolve();
            waitForClick = false;
            leftTween.StartTransition("Exit");
            rightTween.StartTransition("Exit", () => {
                Go.to(mainScreen, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig()
                        .floatProp("alpha", 0f));
                mainScreen.interactable = false;
                mainScreen.blocksRaycasts = false;
            });
        }
    }

    private IEnumerator PulseCallToTap() {
        float timer = 0f;
        int direction = 1;
        // Alpha rises by 2 per second, so it reaches 0.5 in about a quarter second.
        while (callToTap.alpha < 0.5f) {
            callToTap.alpha += Time.deltaTime * 2f;
            yield return 0;
        }
        while (waitForClick) {
            // timer moves at 2 units per second and turns around past 0 or 1; Lerp clamps it, so
            // alpha swings between 0.5 and 1 roughly once per second.
            timer += Time.deltaTime * 2f * direction;
            callToTap.alpha = Mathf.Lerp(0.5f, 1f, timer);
            if (timer > 1f && direction == 1 || timer < 0f && direction == -1) {
                direction *= -1;
            }
            yield return 0;
        }
        // Once a tap clears waitForClick, the hint fades out at the same rate and the coroutine
        // ends.
        while (callToTap.alpha > 0f) {
            callToTap.alpha -= Time.deltaTime * 2f;
            yield return 0;
        }

    }

}

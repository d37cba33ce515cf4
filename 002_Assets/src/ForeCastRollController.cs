/*
 * Shows forecast results either instantly or with an animated reveal. RollForecast tweens the
 * background down and the camera into a view pose, then starts one SpinToResult coroutine per
 * rotator, each a quarter second after the last. After a fixed wait it refreshes the predictions,
 * tweens everything back, snaps camera and background to their saved pose and resolves the
 * returned promise. rotator, foreCast and results are matched by index, so each needs at least as
 * many entries as rotator has.
 */
using garvoVo.Logic.SXP.Model;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.Logic.SXP;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ForeCastRollController : zfMonoBehaviourSingleton<ForeCastRollController> {

    [SerializeField] private Camera sceneCamera;
    [SerializeField] private Vector3 camBasePosition;
    [SerializeField] private Vector3 camViewPosition;
    [SerializeField] private Transform farBg;
    /// <summary>
    /// Background position cached in Start; RollForecast tweens relative to it, so Start must run
    /// before the first roll.
    /// </summary>
    private Vector3 farPos;
    [SerializeField] private Image[] rotator;
    [SerializeField] private Text[] foreCast;

    private void Start() {
        farPos = farBg.position;
    }
    private void Update() {
    }

    public void Clear() {
        for(int i = 0; i < foreCast.Length; i++) {
            foreCast[i].text = string.Empty;
        }
    }

    // Sets the forecast value without doing the rolling animation
    public void SetForeCast(List<ForecastType> results) {
        _GarvoVoLibs.Db.LogWarning("SET FORECAST", null);
        // Each result fills the label at the same index, so results may not be longer than
        // foreCast.
        for (int i = 0; i < results.Count; i++) {
            foreCast[i].text =zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.GetForeCastString(results[i]);
            foreCast[i].color =zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.GetForeCastColor(results[i]);
        }
    }

    public Promises.Promise RollForecast(List<ForecastType> results) {
        Promises.Deferred def = new Promises.Deferred();
        // The starting pose is copied so the final onComplete can put camera and background back
        // exactly where they were, even when that differs from camBasePosition or farPos.
        Vector3 farbgoldpos = new Vector3(farBg.transform.position.x, farBg.transform.position.y, farBg.transform.position.z);
        Vector3 scenecamoldpos = new Vector3(sceneCamera.transform.position.x, sceneCamera.transform.position.y, sceneCamera.transform.position.z);
        Quaternion scenecamoldquaternion = new Quaternion(sceneCamera.transform.rotation.x, sceneCamera.transform.rotation.y, sceneCamera.transform.rotation.z, sceneCamera.transform.rotation.w);
        Go.to(farBg.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().position(farPos + Vector3.up * -500f, false));
        Go.to(sceneCamera.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().position(camViewPosition, false).localEulerAngles(Vector3.right * -10f, false)
        .onComplete(moveIn => {
            float timer = 0f;
            for (int i = 0; i < rotator.Length; i++) {
                var transform = rotator[i].transform;
                var text = foreCast[i];
                var result = results[i];
                Run.After(timer, () => StartCoroutine(SpinToResult(transform, text, result)));
                timer += 0.25f;
            }
            SoundManager.Instance.Play("StartRandomValues");
            // With three rotators the loop leaves timer at 0.75, so the wrap-up runs 3.45 s after
            // the move-in completes. One spin takes about 2.72 s at a steady frame rate, so the
            // last reveal is nearly done by then.
            timer += 2.7f; 
            Run.After(timer, () => {
                // In tutorial step 3 the passed results are handed over directly; otherwise
                // UpdatePredictions(true) is called and results is not used here.
                if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == 3) {
                    zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.TutorialUpdatePredictions(results);
                }
                else {
                    zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.UpdatePredictions(true);
                }
                Go.to(farBg.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().position(farPos, false).onComplete(moveOut => farBg.transform.position = farbgoldpos));
                Go.to(sceneCamera.transform, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().position(camBasePosition, false).localEulerAngles(Vector3.right * 360f, false).onComplete(moveOut => { sceneCamera.transform.position = scenecamoldpos; sceneCamera.transform.rotation = scenecamoldquaternion; def.Resolve(); }));
            });
        }));
        return def.Promise();
    }

    /// <summary>
    /// Flips the container eight times by mirroring its Y scale. Flip i advances at (8 - i) times
    /// the frame time, so the first flip takes 1/8 s and the last a full second, and the spin slows
    /// down.
    /// </summary>
    private IEnumerator SpinToResult(Transform container, Text text, ForecastType result) {
        int spins = 8;
        float timer = 0f;
        bool showText = true;
        for (int i = 0; i < spins; i++) {
            timer = 0;
            while (timer < 1f) {
                timer += Time.deltaTime * (spins - i);
                // The text hides halfway through the first flip and only reappears, set to the
                // result, halfway through the last one.
                if (i == 7) {
                    if (!showText && timer > 0.5f) {
                        text.enabled = true;
                        text.text = zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.GetForeCastString( result);
                        text.color =zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.GetForeCastColor(result);
                        showText = true;
                    }
                }
                else if (showText && timer > 0.5f) {
                    text.enabled = false;
                    showText = false;
                }
                // Even flips go from scale 1 to -1 and odd flips go back. Vector3.Lerp clamps t,
                // so a timer that overshoots 1 still ends each flip exactly on a face, and the
                // eighth (odd) flip ends at normal scale.
                container.localScale = Vector3.Lerp(Vector3.one, new Vector3(1f, -1f, 1f), i % 2 == 0 ? timer : 1f - timer);
                yield return 0;
            }
        }
        yield return 0;
    }

}

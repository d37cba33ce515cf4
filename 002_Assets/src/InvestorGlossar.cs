/*
 * Opens an investor glossary and scrolls it to a given investor. The behaviour splits on the
 * screen type. On widescreen the glossary is a scroll view that is always present; it is sized to
 * half the screen height and shown only when the Investors rule is on. On other screens it is a
 * panel that slides in and out through a tween and tracks visibility.
 */
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class InvestorGlossar : zfMonoBehaviourSingleton<InvestorGlossar> {

    zfUGUITweener tween;

    private bool visible;

    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private RectTransform wideScreenScrollView;
    [SerializeField]
    private RectTransform wideScreenContent;

    private void Start() {
        // The tween comes from this GameObject, so Show on a narrow screen needs Start to have
        // run.
        tween = GetComponent<zfUGUITweener>();
    }

    public void Show(bool show) {
        if (zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen) {
            var gamedata = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData();
            var vec2 = wideScreenScrollView.sizeDelta;
            // A screen height of 800 gives a scroll view height of 390.
            vec2.y = zfMonoBehaviourSingleton<WideScreenScaleController>._.ScreenHeight * 0.5f - 10f;
            wideScreenScrollView.sizeDelta = vec2;
            // On widescreen the show argument and visible are not used.
            wideScreenScrollView.gameObject.SetActive(gamedata.Data.OptionalRules[(int)OptionalRules.Investors]);
        }
        else {
            MonoBehaviourSingleton<SoundManager>.Instance.Play("InfoSlides");
            tween.StartTransition((show ? "Enter" : "Exit"));
            visible = show;
            // Opening resets the scroll to the top.
            if (show) content.anchoredPosition = Vector2.zero;
        }
    }

    public void ToggleGlossar() {
        Show(!visible);
    }

    public void ShowInvestor(InvestorType investor) {
        if (zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen) {
            // Each investor entry is 170 units tall, so an enum value of 2 scrolls to y = 340.
            wideScreenContent.anchoredPosition = Vector2.up * ((int)investor * 170f);
        } else {
            Show(true);
            content.anchoredPosition = Vector2.up * ((int)investor * 170f);
        }
    }

    public void HideClicked() {
        if (visible) {
            Show(false);
        }
    }

}

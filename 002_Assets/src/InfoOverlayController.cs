/*
 * Toggles an info overlay that fades its CanvasGroup in or out. When shown, it first enables the
 * child panels that suit the current game's optional rules and game type. visible records the last
 * requested state, so ToggleOverlay flips between the two branches of Show.
 */
using garvoVo.Logic.SXP.Controller;
using UnityEngine;

public class InfoOverlayController : zfMonoBehaviourSingleton<InfoOverlayController> {

    private bool visible = false;

    [SerializeField]
    private CanvasGroup content;

    [SerializeField]
    private GameObject expansionButtons;

    [SerializeField]
    private GameObject turntime;

    [SerializeField]
    private GameObject nextGame;

    // Use this for initialization
    private void Start() {
    }

    public void Show(bool show) {
        // The sound plays on every call, for opening as well as closing.
        MonoBehaviourSingleton<SoundManager>.Instance.Play("InfoSlides");

        visible = show;
        // Raycasts and interaction switch at once, so the overlay stops taking input while it is
        // still fading out.
        content.blocksRaycasts = show;
        content.interactable = show;
        if (show) {
            var gameData = zfMonoBehaviourSingleton<GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>>._.GetCurrentGameData();
            // Expansion buttons appear if Bonds or Commodities and Taxes is on, or if Investors is
            // on and the screen is not widescreen.
            expansionButtons.SetActive((gameData.Data.OptionalRules[(int)garvoVo.Logic.SXP.Model.OptionalRules.Investors] && !zfMonoBehaviourSingleton<WideScreenScaleController>._.IsWideScreen) ||
                                        gameData.Data.OptionalRules[(int)garvoVo.Logic.SXP.Model.OptionalRules.Bonds] ||
                                        gameData.Data.OptionalRules[(int)garvoVo.Logic.SXP.Model.OptionalRules.CommoditiesAndTaxes]);

            // Turn time shows only for Online and OnlineOpen games; next game also shows for
            // Private games.
            turntime.SetActive(gameData.Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.Online ||
                                gameData.Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.OnlineOpen);

            // Unlike turntime, this panel also shows for OnlinePrivate games.
            nextGame.SetActive(gameData.Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.Online ||
                                gameData.Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.OnlineOpen ||
                                gameData.Data.MetaGameInfos.GameType == garvoVo.BaseLogic.BaseModel.GameType.OnlinePrivate);
            Go.to(content, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1f));
        } else {
            // Closing the overlay while the tutorial is at tutorial 2, step 24 advances the
            // tutorial with true.
            if (zfMonoBehaviourSingleton<MainGameScreenManager>._.InTutorial && zfMonoBehaviourSingleton<MainGameScreenManager>._.Tutorial == 2 && zfMonoBehaviourSingleton<MainGameScreenManager>._.TutorialStep == 24 ) {
                zfMonoBehaviourSingleton<TutorialHelper>._.AdvanceTutorial(true);
            }
            Go.to(content, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 0f));
        }
    }

    /// <summary>
    /// Bound to a UI control; it relies on visible matching what is on screen.
    /// </summary>
    public void ToggleOverlay() {
        Show(!visible);
    }

}

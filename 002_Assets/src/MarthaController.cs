/*
 * Runs the panel for one information broker card. It holds a draggable token, and per-player-count
 * broker targets the token can be dropped on. Show resets the token to its holder and hides every
 * broker target. ShowBroker reveals the one target set that fits the player count. SetSource
 * records the chosen drop target and toggles bidding and the end-turn button. Confirm sends the
 * choice as a request and closes the panel. sourceSelected and sourceIndex are shared between
 * SetSource, ReturnToken and Confirm, and Show clears sourceSelected.
 */
using garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class MarthaController : zfMonoBehaviourSingleton<MarthaController> {

    [SerializeField]
    private zfUGUITweener tween;

    [SerializeField]
    private RectTransform Token;
    [SerializeField]
    private RectTransform TokenHolder;

    [SerializeField]
    private CanvasGroup[] InformationBroker;

    private bool sourceSelected;
    /// <summary>
    /// Position in PlayerGuidsSorted, or -1 for a target with no player.
    /// </summary>
    private int sourceIndex;

    public void Show(bool show) {
        tween.StartTransition((show ? "Enter" : "Exit"));

        // Every Show call clears the drag result and the selection, whether opening or closing.
        Token.GetComponent<MarthaToken>().dragsuccess = false;
        sourceSelected = false;

        if (show) {
            Token.SetParent(TokenHolder);
            // Dragging is allowed only while the panel is open; closing sets it to None and hides
            // the token.
            Token.GetComponent<MarthaToken>().DragTriggerDir = DragTriggerDir.Both;
            Token.localScale = Vector3.one;
            Token.anchoredPosition = Vector2.zero;
            Token.GetComponent<CanvasGroup>().alpha = 1f;
        } else {
            Token.GetComponent<MarthaToken>().DragTriggerDir = DragTriggerDir.None;
            Token.GetComponent<CanvasGroup>().alpha = 0f;
            Token.SetParent(TokenHolder);
            Token.localScale = Vector3.one;
            Token.anchoredPosition = Vector2.zero;
        }
        // All broker targets are hidden and made non-interactive on both open and close;
        // ShowBroker has to be called afterwards to reveal one.
        for (int i = 0; i < InformationBroker.Length; i++) {
            InformationBroker[i].interactable = false;
            InformationBroker[i].blocksRaycasts = false;
            Go.to(InformationBroker[i], zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 0f));
        }
    }

    public void ShowBroker(bool show) {
        var gameData = zfMonoBehaviourSingleton<GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>>._.GetCurrentGameData();
        // Player counts other than 2, 3 or 4 change nothing.
        if (gameData.Data.PlayerGuidsSorted.Count == 2) {
            InformationBroker[0].interactable = show;
            InformationBroker[0].blocksRaycasts = show;
            Go.to(InformationBroker[0], zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0));
        }
        else if (gameData.Data.PlayerGuidsSorted.Count == 3) {
            InformationBroker[1].interactable = show;
            InformationBroker[1].blocksRaycasts = show;
            Go.to(InformationBroker[1], zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0));
        }
        else if (gameData.Data.PlayerGuidsSorted.Count == 4) {
            InformationBroker[2].interactable = show;
            InformationBroker[2].blocksRaycasts = show;
            Go.to(InformationBroker[2], zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0));
        }
    }

    public void SetSource(bool select, int index) {
        sourceSelected = select;
        sourceIndex = index;
        if (select) {
            // Choosing a target sets up bidding for the active player and enables the end-turn
            // button for the active local player; clearing it disables that button again.
            zfMonoBehaviourSingleton<StockpileController>._.SetupBidding(zfMonoBehaviourSingleton<MainGameScreenManager>._.ActivePlayer);
            zfMonoBehaviourSingleton<EndTurnButton>._.Activate(zfMonoBehaviourSingleton<MainGameScreenManager>._.ActiveLocalPlayer);
        } else {
            zfMonoBehaviourSingleton<EndTurnButton>._.Deactivate();
        }
    }

    public void ReturnToken() {
        // With nothing selected there is nothing to send back, so the call does nothing.
        if (sourceSelected) {
            Token.GetComponent<MarthaToken>().ReturnCard();
        }
    }

    public bool Confirm() {//returns if sth was selected or the user just backed away
        bool result = sourceSelected;
        if (sourceSelected) {
            var gameData = zfMonoBehaviourSingleton<GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>>._.GetCurrentGameData();
            // Index -1 is sent as Guid.Empty. Any other index is mapped to that player's Guid in
            // sorted order.
            zfMonoBehaviourSingleton<MessageManager>._.RequestMayKnowMartha(zfMonoBehaviourSingleton<MainGameScreenManager>._.ActiveLocalPlayer,
                                                        sourceIndex == -1 ? System.Guid.Empty : gameData.Data.PlayerGuidsSorted[sourceIndex],
                                                        (int)InformationBrokerType.Martha);
        }
        // The panel closes in both cases, which also clears sourceSelected.
        Show(false);
        return result;
    }

}

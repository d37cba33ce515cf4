/*
 * A drop target for the dragged broker token. It accepts or rejects the drop by index and tutorial
 * state, and on acceptance reports its index and tweens the token into place under itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using garvoVo.Logic.SXP.Controller;

public class MarthaDrop : MonoBehaviour, IDropHandler {

    /// <summary>
    /// -1 marks a target tied to no player. Other values are positions in PlayerGuidsSorted.
    /// </summary>
    public int Index;

    public Vector2 TokenPosition;

    public void OnDrop(PointerEventData eventData) {
        if (MarthaToken.draggedObject != null) {
            if (Index != -1) {
                var gameData = zfMonoBehaviourSingleton<GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>>._.GetCurrentGameData();
                // A drop on the active local player's own slot is ignored.
                if (gameData.Data.PlayerGuidsSorted.IndexOf(zfMonoBehaviourSingleton<MainGameScreenManager>._.ActiveLocalPlayer) == Index) return;
            }
            // In tutorial 3 only the target with Index 0 accepts the token.
            if (zfMonoBehaviourSingleton<MainGameScreenManager>._.Tutorial == 3 && Index != 0) {
                return;
            }

            // The index is reported before reparenting. The token then slides over half of
            // GUIMovementDuration to TokenPosition in this target's space.
            MarthaToken.draggedObject.DragSuccess(Index);
            MarthaToken.draggedObject.transform.SetParent(transform);
            Go.to(MarthaToken.draggedObject.GetComponent<RectTransform>(), zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig()
                .vector2Prop("anchoredPosition", TokenPosition)
            );
        }
    }

}

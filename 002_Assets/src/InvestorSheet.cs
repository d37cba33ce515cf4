/*
 * Drives one investor card in the selection list. It shows the investor's cash and approved or
 * dismissed labels, and forwards clicks with its slot index to InvestorSelectController.
 */
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class InvestorSheet : MonoBehaviour {
    [SerializeField]
    private GameObject ApprovedText;
    [SerializeField]
    private GameObject DismissedText;

    [SerializeField]
    public InvestorType InvestorType;

    [SerializeField]
    private Text cashText;

    private int index;

    public void Init(int i) {
        index = i;
        ApprovedText.SetActive(false);
        DismissedText.SetActive(false);
        // The second argument is true only in two-player games. The amount gets a "k" suffix, so
        // 30 shows as "30k".
        cashText.text = GameComponentsController.GetInvestorCash(InvestorType, zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>._.GetCurrentGameData().Data.Players.Count == 2) + "k";
        // Init adds a listener on each call.
        GetComponent<Button>().onClick.AddListener(() => { Clicked(); });
    }

    public void Clicked() {
        // In tutorial 3 only MayknowMartha can be picked, and only while she is not yet approved.
        if (zfMonoBehaviourSingleton<MainGameScreenManager>._.Tutorial == 3) {
            // A click on an already approved card is blocked in this tutorial too.
            if (InvestorType != InvestorType.MayknowMartha || ApprovedText.activeSelf) {
                return;
            }
        }
        zfMonoBehaviourSingleton<InvestorSelectController>._.InvestorClicked(index, InvestorType);
    }

    public void SetTexts(bool approved) {
        ApprovedText.SetActive(approved);
        DismissedText.SetActive(!approved);
        // Both labels are bounced, but only the one that was just activated is visible.
        Assets._GarvoVoSharedScripts.Helpers.AnimationHelper.Bounce(ApprovedText.gameObject, Vector3.one);
        Assets._GarvoVoSharedScripts.Helpers.AnimationHelper.Bounce(DismissedText.gameObject, Vector3.one);
    }

}

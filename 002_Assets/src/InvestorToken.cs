/*
 * Opens the investor glossary at this token's investor type when the token's button is clicked.
 */
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class InvestorToken : MonoBehaviour {

    public InvestorType investorType;

    private void Awake() {
        GetComponent<Button>().onClick.AddListener(() => { ShowInfo(); });
    }

    public void ShowInfo() {
        zfMonoBehaviourSingleton<InvestorGlossar>._.ShowInvestor(investorType);
    }

}

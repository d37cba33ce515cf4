using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class PhaseViewController : zfMonoBehaviourSingleton<PhaseViewController>
{
    [SerializeField] Color activeColor;
    [SerializeField] Color regularColor;
    [SerializeField] Color disabledColor;
    [SerializeField] Image investorCard;
    [SerializeField] Image bondCard;
    [SerializeField] Image informationCard;
    [SerializeField] Image supplyCard;
    [SerializeField] Image demandCard;
    [SerializeField] Image actionCard;
    [SerializeField] Image sellingCard;
    [SerializeField] Image endCard;

    public void Setup(GamePhase phase)
    {
        var currentGame = GameHolderBase<Game, Player, Statistics>._.GetCurrentGameData();

        // The investor card lights up only while investor cards are bought or skipped and optional
        // rule 1 is on; at any other time it stays dimmed, never regular.
        if (currentGame.Data.OptionalRules[1] && (phase == GamePhase.BuyingInvestorCards || phase == GamePhase.SkipBuyingInvestorCards))
        {
            investorCard.GetComponent<CanvasGroup>().alpha = 1f;
            investorCard.color = activeColor;
        }
        else
        {
            investorCard.GetComponent<CanvasGroup>().alpha = 0.5f;
            investorCard.color = disabledColor;
        }

        // Optional rule 3 enables the bond card; when it is off the card is dimmed whatever the
        // phase is.
        if (currentGame.Data.OptionalRules[3])
        {
            bondCard.GetComponent<CanvasGroup>().alpha = 1f;
            bondCard.color = phase == GamePhase.BuyingBond? activeColor : regularColor;
        }
        else
        {
            bondCard.GetComponent<CanvasGroup>().alpha = 0.5f;
            bondCard.color = disabledColor;
        }

        informationCard.color = phase == GamePhase.NewInformation? activeColor : regularColor;
        supplyCard.color = phase == GamePhase.DistributingCommodities? activeColor : regularColor;
        demandCard.color = phase == GamePhase.GetCommodities? activeColor : regularColor;
        actionCard.color = phase == GamePhase.WaitingForAction? activeColor : regularColor;
        sellingCard.color = phase == GamePhase.SellingCommodities? activeColor : regularColor;
        // The end card covers both a new round and game over.
        endCard.color = phase == GamePhase.NewRound || phase == GamePhase.GameOver? activeColor : regularColor;
    }

}

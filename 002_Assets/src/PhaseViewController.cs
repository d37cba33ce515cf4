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

        // The investor card lights up only while investor cards are bought or skipped and the
        // Investors rule is on; at any other time it stays dimmed, never regular.
        if (currentGame.Data.OptionalRules[(int)OptionalRules.Investors] && (phase == GamePhase.InvestorpickingPhase || phase == GamePhase.SetupPhase))
        {
            investorCard.GetComponent<CanvasGroup>().alpha = 1f;
            investorCard.color = activeColor;
        }
        else
        {
            investorCard.GetComponent<CanvasGroup>().alpha = 0.5f;
            investorCard.color = disabledColor;
        }

        // The Bonds rule enables the bond card; when it is off the card is dimmed whatever the
        // phase is.
        if (currentGame.Data.OptionalRules[(int)OptionalRules.Bonds])
        {
            bondCard.GetComponent<CanvasGroup>().alpha = 1f;
            bondCard.color = phase == GamePhase.BondbuyingPhase? activeColor : regularColor;
        }
        else
        {
            bondCard.GetComponent<CanvasGroup>().alpha = 0.5f;
            bondCard.color = disabledColor;
        }

        informationCard.color = phase == GamePhase.InformationPhase? activeColor : regularColor;
        supplyCard.color = phase == GamePhase.SupplyPhase? activeColor : regularColor;
        demandCard.color = phase == GamePhase.DemandPhase? activeColor : regularColor;
        actionCard.color = phase == GamePhase.ActionPhase? activeColor : regularColor;
        sellingCard.color = phase == GamePhase.SellingPhase? activeColor : regularColor;
        // The end card covers both a new round and game over.
        endCard.color = phase == GamePhase.RoundEndPhase || phase == GamePhase.EndPhase? activeColor : regularColor;
    }

}

/*
 * Builds the top menu's button strip from the current game's optional rules and the screen width,
 * then opens and closes the investor, bond and commodity info panels. Setup fills slots from index
 * 0 in a fixed order. The bond and commodity panels are kept mutually exclusive through two flags.
 * While either panel is open, the foreground canvas group is faded out, and the stock market's
 * dark state is saved so it can be restored later.
 */
using Assets._04_Scripts.Specific.History;
using garvoVo.Logic.SXP.Model;
using UnityEngine.UI;
using UnityEngine;


public class TopMenuController : zfMonoBehaviourSingleton<TopMenuController>
{
    /// <summary>
    /// These are set only when Setup assigns the matching slot. Setup does not clear them, so one
    /// left from an earlier call can point to a slot now used by another button.
    /// </summary>
    public Transform historyButton { get; private set; }
    public Transform investorButton { get; private set; }
    public Transform bondButton { get; private set; }
    public Transform commodityButton { get; private set; }

    /// <summary>
    /// expansion and button are parallel arrays: slot i's clickable is button[i], so button needs
    /// at least as many entries as expansion.
    /// </summary>
    public GameObject[] expansion;
    public GameObject InfoOverlayButton;

    [SerializeField]
    private Button[] button;
    [SerializeField]
    private Sprite historySprite;
    [SerializeField]
    private Sprite investorSprite;
    [SerializeField]
    private Sprite commoditySprite;
    [SerializeField]
    private Sprite bondSprite;

    [SerializeField]
    private CanvasGroup hiddableCanvasGroup;

    private bool showBondInfo;
    private bool showCommodityInfo;

    /// <summary>
    /// wasDark holds StockMarketInfoController's dark state at the moment the foreground was
    /// hidden, and it is reapplied on unhide.
    /// </summary>
    private bool wasDark;
    private bool hiddenBackground;

    public CanvasGroup investorWideScreen;
    public CanvasGroup historyWideScreen;

    /// <summary>
    /// All slots are deactivated and their listeners removed first, so repeated calls do not stack
    /// handlers. Slots are then filled in order: history, investors, bonds, commodities. For
    /// example, on a narrow screen with only Bonds and Commodities on, history gets 0, bonds 1 and
    /// commodities 2. On a wide screen, history and investors get no slot.
    /// </summary>
    public void Setup()
    {
        this.showBondInfo = false;
        this.showCommodityInfo = false;

        for (int i = 0; i < expansion.Length; i++)
        {
            expansion[i].SetActive(false);
            button[i].onClick.RemoveAllListeners();
        }
        InfoOverlayButton.SetActive(false);

        int activeExpansions = 0;

        GameData<Game, Player, Statistics> gameData = GameHolderBase<Game, Player, Statistics>.I.GetCurrentGameData();

        if (!WideScreenScaleController.I.IsWideScreen)
        {
            expansion[activeExpansions].SetActive(true);
            button[activeExpansions].onClick.AddListener(() => HistoryManager.I.ToggleView());
            button[activeExpansions].GetComponent<Image>().sprite = historySprite;

            historyButton = expansion[activeExpansions].transform;

            activeExpansions++;
        }

        // investor
        if (gameData.Data.OptionalRules[(int)OptionalRules.Investors] && !WideScreenScaleController.I.IsWideScreen)
        {
            expansion[activeExpansions].SetActive(true);
            button[activeExpansions].onClick.AddListener(() => ToggleInvestors());
            button[activeExpansions].GetComponent<Image>().sprite = investorSprite;

            investorButton = expansion[activeExpansions].transform;

            activeExpansions++;
        }

        // OptionalRules is indexed by the enum value cast to int.
        if (gameData.Data.OptionalRules[(int)OptionalRules.Bonds])
        {
            expansion[activeExpansions].SetActive(true);
            button[activeExpansions].onClick.AddListener(() => ToggleBonds());
            button[activeExpansions].GetComponent<Image>().sprite = bondSprite;
            bondButton = expansion[activeExpansions].transform;
            activeExpansions++;
        }

        if (gameData.Data.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes])
        {
            expansion[activeExpansions].SetActive(true);
            button[activeExpansions].onClick.AddListener(() => ToggleCommodities());
            button[activeExpansions].GetComponent<Image>().sprite = commoditySprite;
            commodityButton = expansion[activeExpansions].transform;

            activeExpansions++;
        }
    }

    public void ToggleInfoOverlay()
    {
        InfoOverlayController.I.ToggleOverlay();
    }

    /// <summary>
    /// Toggles the glossary and closes the bond and commodity panels. Unlike the other two toggles,
    /// it leaves the foreground fade as it is.
    /// </summary>
    public void ToggleInvestors()
    {
        InvestorGlossar.I.ToggleGlossar();

        this.showBondInfo = false;
        this.showCommodityInfo = false;

        StockMarketInfoController.I.ShowBondInfo(this.showBondInfo);
        StockMarketInfoController.I.ShowCommodityInfo(this.showCommodityInfo);
    }

    /// <summary>
    /// Switching from bonds makes showBondInfo still true at the check below, so no hide is
    /// requested and the foreground stays hidden. Closing commodities takes the final branch and
    /// restores the foreground.
    /// </summary>
    public void ToggleCommodities()
    {
        this.showCommodityInfo = !this.showCommodityInfo;

        StockMarketInfoController.I.ShowCommodityInfo(this.showCommodityInfo);

        if(!showBondInfo && showCommodityInfo)
            HideForeground(true);

        this.showBondInfo = false;

        InvestorGlossar.I.Show(false);
        StockMarketInfoController.I.ShowBondInfo(this.showBondInfo);

        if(!showCommodityInfo)
            HideForeground(false);
    }

    public void ToggleBonds()
    {
        this.showBondInfo = !this.showBondInfo;

        StockMarketInfoController.I.ShowBondInfo(this.showBondInfo);

        if (showBondInfo && !showCommodityInfo)
            HideForeground(true);

        this.showCommodityInfo = false;

        InvestorGlossar.I.Show(false);
        StockMarketInfoController.I.ShowCommodityInfo(this.showCommodityInfo);

        if(!showBondInfo)
            HideForeground(false);
    }

    /// <summary>
    /// A call matching the current state returns early, so a second hide cannot overwrite wasDark.
    /// Interaction is switched immediately, while alpha tweens over GUIMovementDuration.
    /// </summary>
    public void HideForeground(bool hide)
    {
        if(hide == hiddenBackground)
        {
            return;
        }

        if (hide)
        {
            wasDark = StockMarketInfoController.I.IsDark;
            StockMarketInfoController.I.Darken(false);
            Go.to(hiddableCanvasGroup, ParameterHolder.I.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 0f));
            hiddableCanvasGroup.interactable = false;
            hiddableCanvasGroup.blocksRaycasts = false;
        }
        else
        {
            Go.to(hiddableCanvasGroup, ParameterHolder.I.GUIMovementDuration, new GoTweenConfig().floatProp("alpha", 1f));
            StockMarketInfoController.I.Darken(wasDark);
            hiddableCanvasGroup.interactable = true;
            hiddableCanvasGroup.blocksRaycasts = true;
        }

        hiddenBackground = hide;
    }

    /// <summary>
    /// Flips the foreground and closes the bond and commodity panels, but it does not touch the
    /// investor glossary.
    /// </summary>
    public void ToggleHidden()
    {
        HideForeground(!hiddenBackground);

        this.showBondInfo = false;
        this.showCommodityInfo = false;

        StockMarketInfoController.I.ShowCommodityInfo(this.showCommodityInfo);
        StockMarketInfoController.I.ShowBondInfo(this.showBondInfo);
    }
}

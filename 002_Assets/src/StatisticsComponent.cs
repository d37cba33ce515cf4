/*
 * The AdditionalStats override writes collected money, commodities, stocks and bonds into four
 * text fields. ClearAdditional does nothing, so those texts keep their last values.
 */
using UnityEngine.UI;
using garvoVo.Logic.SXP.Model;

public class StatisticsComponent : StatisticsManager<Statistics>
{
	public Text Money;
	public Text Commodities;
	public Text Stocks;
	public Text Bonds;

    protected override void AdditionalStats(Statistics statistics)
    {
        Money.text = statistics.MoneyCollected.ToString();
        Commodities.text = statistics.CommoditiesCollected.ToString();
        Stocks.text = statistics.StocksCollected.ToString();
        Bonds.text = statistics.BondsCollected.ToString();
    }

    protected override void ClearAdditional()
    {
    	
    }
}

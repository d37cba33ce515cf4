/*
 * A singleton that holds prefabs and sprites assigned in the inspector and returns them by card,
 * stock, commodity, investor or marker kind. Most getters index an array directly with an int or
 * an enum cast to int, so each array must be ordered to match those values. A value past the end
 * of an array throws IndexOutOfRangeException rather than returning null. GetCard is the general
 * entry point: it dispatches on a stockpile card's CardType to the specific getters.
 */
using garvoVo.Logic.SXP.Model;
using UnityEngine;

public class Prefabholder : zfMonoBehaviourSingleton<Prefabholder>
{
	[SerializeField]
	private GameObject[] StockCards;
	[SerializeField]
	private Sprite[] StockIcons;
	[SerializeField]
	private GameObject[] CramerCards;
	[SerializeField]
	private GameObject[] CommodityCards;
	[SerializeField]
	private GameObject[] ActionCards;
	[SerializeField]
	private GameObject[] FeeCards;
	[SerializeField]
	private GameObject[] InvestorSheets;
	[SerializeField]
	private GameObject[] InvestorToken;
	[SerializeField]
	private GameObject WarrenCard;
	[SerializeField]
	private GameObject DeborahCard;
	[SerializeField]
	private GameObject MarthaCard;
	[SerializeField]
	private GameObject StockMarketTrashMarker;
	[SerializeField]
	private GameObject StockMarketMarker;
	[SerializeField]
	private GameObject StockMarketSplitMarker;
	[SerializeField]
	private GameObject StockSelector;
	[SerializeField]
	private GameObject Meeple;

	public GameObject GetStockMarketMarker(int type = 0)
	{
		// Trash and Split map to their own prefabs; any other value, including values outside
		// IconType, returns the plain marker.
		if (type == (int)global::StockMarketMarker.IconType.Trash) return StockMarketTrashMarker;
		if (type == (int)global::StockMarketMarker.IconType.Split) return StockMarketSplitMarker;
		return StockMarketMarker;
	}

	public GameObject GetCard(StockpileCard card)
	{
		// Card types without a case here fall through to null, so callers must handle a missing
		// prefab.
		switch (card.CardType)
		{
			case CardType.Action:
				return GetActionCard(card.ActionCardType);
			case CardType.Fee:
				return GetFeeCard(card.FeeType);
			case CardType.Stock:
				return GetStockCard((int)card.StockType);
			case CardType.Commodity:
				return GetCommodityCard((int)card.CommodityType);
		}
		return null;
	}
	public GameObject GetCramerCard(bool positive)
	{
		// Index 0 is the positive card and index 1 the negative one, so at least two entries are
		// required.
		return positive ? CramerCards[0] : CramerCards[1];
	}

	public GameObject GetMeeple()
	{
		return Meeple;
	}
	public GameObject GetCommodityCard(int commodityType)
	{
		return CommodityCards[commodityType];
	}
	public GameObject GetStockCard(int stockType)
	{
		return StockCards[stockType];
	}
	public Sprite GetStockIcon(int stockType)
	{
		return StockIcons[stockType];
	}
	public GameObject GetActionCard(ActionCardType cardType)
	{
		return ActionCards[(int)cardType];
	}
	public GameObject GetFeeCard(FeeType cardType)
	{
		return FeeCards[(int)cardType];
	}
	public GameObject GetStockSelector()
	{
		return StockSelector;
	}
	public GameObject GetWarrenCard()
	{
		return WarrenCard;
	}
	public GameObject GetDeborahCard()
	{
		return DeborahCard;
	}
	public GameObject GetMarthaCard()
	{
		return MarthaCard;
	}
	/// <summary>
	/// InvestorSheets and InvestorToken are both indexed by the same InvestorType value and need
	/// matching order.
	/// </summary>
	public GameObject GetInvestorSheet(InvestorType investorType)
	{
		return InvestorSheets[(int)investorType];
	}
	public GameObject GetInvestorToken(InvestorType investorType)
	{
		return InvestorToken[(int)investorType];
	}
}

/*
 * Collects the stocks a player sells into three groups: regular, split and downgrade. Each group
 * has an order list of stock indices and a counter list indexed by stock. Adding or removing a
 * stock moves that group's counters into fixed slots and recomputes the payout, which is shown in
 * thousands of dollars. Setup has to run before AddToSell, RemoveFromSell or ShowDownGrade,
 * because it creates the order lists. ConfirmTransaction switches the portfolio to the player and
 * flies downgraded tokens back into it. It then sends the per-stock counts and ends the turn.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using UnityEngine.UI;
using Promises;

/// <summary>
/// Selling controller.
/// </summary>
public class SellingController : zfMonoBehaviourSingleton<SellingController>, IDropHandler
{
	/// <summary>
	/// The cash drop tween.
	/// </summary>
	[SerializeField] private zfUGUITweener cashDropTween;

	/// <summary>
	/// The stock drop points.
	/// </summary>
	[SerializeField] private List<StockCounter> portfolioCounter;

	/// <summary>
	/// The split stock drop points.
	/// </summary>
	[SerializeField] private List<StockCounter> splitPortfolioCounter;

	/// <summary>
	/// The downgrade counter.
	/// </summary>
	[SerializeField] private List<StockCounter> downGradeCounter;

	/// <summary>
	/// The total cash.
	/// </summary>
	[SerializeField] private Text totalCash;

	/// <summary>
	/// The down grade group.
	/// </summary>
	[SerializeField]
	private CanvasGroup downGradeGroup;


	/// <summary>
	/// The cashDrop order.
	/// </summary>
	private List<int> portfolioOrder;

	/// <summary>
	/// The split portfolio order.
	/// </summary>
	private List<int> splitPortfolioOrder;

	/// <summary>
	/// The downgrade order.
	/// </summary>
	private List<int> downGradeOrder;

	/// <summary>
	/// The payout
	/// </summary>
	public int payout { get; private set; }

	/// <summary>
	/// The selling player.
	/// </summary>
	private Guid sellingPlayer;

	/// <summary>
	/// Sell options
	/// </summary>
	public enum SellOption 
	{
		/// <summary>
		/// Picks which order list and counter list a method uses; in those ternaries any value
		/// other than Regular or Split falls through to the downgrade lists.
		/// </summary>
		Regular,
		Split,
		Downgrade
	};

	/// <summary>
	/// Raises the drop event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnDrop(PointerEventData eventData) 
	{
		// Drops from an undo counter are ignored. Otherwise the stock goes to the split group if
		// its counter is split, or to the regular group, and the drag is then marked successful.
		if (StockCounter.draggedObject.stockCounter.IsUndo)
		{
			return;
		}

		if (StockCounter.draggedObject.stockCounter.IsSplit)
		{
			AddToSell(StockCounter.draggedObject.StockIndex, SellOption.Split);
		}
		else
		{
			AddToSell(StockCounter.draggedObject.StockIndex, SellOption.Regular);
		}

		StockCounter.draggedObject.DragSuccess();
	}

	/// <summary>
	/// Shows the selling.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	/// <param name="PlayerId">Player id.</param>
	public void ShowSelling(bool show, Guid PlayerId)
	{	
		// With the payout back at zero, the next UpdateCash plays the sold sound for any positive
		// total.
		sellingPlayer = PlayerId;
		this.payout = 0;

		SoundManager.Instance.Play("InfoSlides");

		// Animate the drag.
		cashDropTween.StartTransition(show ? "Enter" : "Exit", null);
	}

	/// <summary>
	/// Shows the down grade.
	/// </summary>
	/// <param name="show">If set to <c>true</c> show.</param>
	public void ShowDownGrade(bool show)
	{
		// Showing or hiding works only while no stock is downgraded; once one is, the call does
		// nothing.
		if (this.downGradeOrder.Count == 0)
		{
			this.downGradeGroup.interactable = show;
			this.downGradeGroup.blocksRaycasts = show;
			Go.to(this.downGradeGroup, 0.25f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0));
		}
	}

	/// <summary>
	/// Clear from start.
	/// </summary>
	public void Clear()
	{
		cashDropTween.StartTransition("Exit", null);
		Setup();
	}

	/// <summary>
	/// Setup this instance.
	/// </summary>
	public void Setup()
	{
		downGradeGroup.alpha = 0;
		downGradeGroup.interactable = false;
		downGradeGroup.blocksRaycasts = false;

		this.portfolioOrder = new List<int>();
		this.splitPortfolioOrder = new List<int>();
		this.downGradeOrder = new List<int>();

		// The loop runs to portfolioCounter.Count but also indexes the split and downgrade lists,
		// so those must be at least as long. Regular counters park at x = 70, the others at x =
		// -70.
		for (int i = 0; i < portfolioCounter.Count; i++) 
		{
			this.portfolioCounter[i].Setup(0);
			this.portfolioCounter[i].GetComponent<RectTransform>().anchoredPosition = Vector2.right * 70f;
			this.splitPortfolioCounter[i].Setup(0);
			this.splitPortfolioCounter[i].GetComponent<RectTransform>().anchoredPosition = Vector2.right * -70f;
			this.downGradeCounter[i].Setup(0);
			this.downGradeCounter[i].GetComponent<RectTransform>().anchoredPosition = Vector2.right * -70f;
		}

		// The active player sells until ShowSelling names another.
		this.sellingPlayer = MainGameScreenManager.Instance.ActivePlayer;	
	
		// False keeps the investor popup from showing during a reset.
		UpdateCash(false);
	}

	/// <summary>
	/// Adds to sell.
	/// </summary>
	/// <param name="stockIndex">Stock index.</param>
	public void AddToSell(int stockIndex, SellOption option)
	{
		List<int> order = option == SellOption.Regular ? this.portfolioOrder : option == SellOption.Split ? this.splitPortfolioOrder : this.downGradeOrder;
		List<StockCounter> counter = option == SellOption.Regular ? this.portfolioCounter : option == SellOption.Split ? this.splitPortfolioCounter : this.downGradeCounter;

		// The first unit of a stock is appended and the group is laid out again; repeated units
		// only raise that counter.
		if (!order.Contains(stockIndex))
		{
			order.Add(stockIndex);

			// Get positions.
			var portfolioPositions = GetPortfolioPositions(order.Count, option);

			int j = 0;

			// Walks the order backwards so the newest entry takes slot 0. For order [4, 1],
			// counter 1 goes to slot 0 and counter 4 to slot 1.
			for (int i = order.Count - 1; i >= 0; i--) 
			{
				Go.to(counter[order[i]].GetComponent<RectTransform>(), 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", portfolioPositions[j]));
				j++;
			}

			// Waits 0.125 s, half the 0.25 s move, then shows amount 1 and recalculates;
			// downgrades pass false so the investor popup stays hidden.
			Run.After(0.125f, () => {
				counter[stockIndex].Setup(1, true);
				UpdateCash(option != SellOption.Downgrade);
			});
		}
		else
		{
			counter[stockIndex].Setup(counter[stockIndex].GetAmount() + 1);
			UpdateCash(option != SellOption.Downgrade);
		}
	}

	/// <summary>
	/// Removes from sell.
	/// </summary>
	/// <param name="stockIndex">Stock index.</param>
	public void RemoveFromSell(int stockIndex, SellOption option)
	{
		List<int> order = option == SellOption.Regular ? this.portfolioOrder : option == SellOption.Split ? this.splitPortfolioOrder : this.downGradeOrder;
		List<StockCounter> counter = option == SellOption.Regular ? this.portfolioCounter : option == SellOption.Split ? this.splitPortfolioCounter : this.downGradeCounter;

		// The remaining entries are laid out again, newest first; the removed counter is not moved
		// here.
		order.Remove(stockIndex);

		// Get positions.
		var portfolioPositions = GetPortfolioPositions(order.Count, option);

		int j = 0;

		for (int i = order.Count - 1; i >= 0; i--) 
		{
			Go.to(counter[order[i]].GetComponent<RectTransform>(), 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", portfolioPositions[j]));
			j++;
		}

		UpdateCash(false);
	}

	/// <summary>
	/// Animates the sell.
	/// </summary>
	/// <param name="stockIndex">Stock index.</param>
	public void AnimateSell(int stockIndex, SellOption option)
	{
		// The target is the counter in this sell area. The source is a portfolio stock: the
		// regular one for Regular, the split one for any other option.
		Transform t = option == SellOption.Regular ? this.portfolioCounter[stockIndex].transform : option == SellOption.Split ? this.splitPortfolioCounter[stockIndex].transform : this.downGradeCounter[stockIndex].transform;
		StockCounter counter = option == SellOption.Regular ? PortfolioController.Instance.GetPortfolioStock(stockIndex, true) : PortfolioController.Instance.GetSplitPortfolioStock(stockIndex, false);

		// The source loses a unit before the token flies; AddToSell runs only after it arrives.
		counter.Setup(counter.GetAmount() - 1);
		counter.AnimateTokenTo(t).Done(() => {
			this.AddToSell(stockIndex, option);
		});
	}

	/// <summary>
	/// Puts one unit back on the portfolio counter. If that counter was at zero, the portfolio is
	/// laid out again and selling is reactivated once that finishes. Remove also takes the stock
	/// out of the group order.
	/// </summary>
	public void UndoSell(int stockpileIndex, bool remove, SellOption option)
	{
		StockCounter counter = option == SellOption.Regular ? PortfolioController.Instance.GetPortfolioStock(stockpileIndex) : PortfolioController.Instance.GetSplitPortfolioStock(stockpileIndex);
		int amount = counter.GetAmount();
		counter.Setup(amount + 1, amount == 0);

		PortfolioController.Instance.DataUpdate(MainGameScreenManager.Instance.ActivePlayer);

		if (amount == 0)
		{
			PortfolioController.Instance.UpdatePositions(null, false, false).Done(() => {
				PortfolioController.Instance.ActivateSelling(true, true);
			});
		}

		if (remove)
		{
			this.RemoveFromSell(stockpileIndex, option);
		}

		UpdateCash(false);
	}

	/// <summary>
	/// Updates the cash.
	/// </summary>
	public void UpdateCash(bool sell)
	{
		// Each group adds value × amount, with split amounts doubled. A player with the
		// GoldenGraham investor also gets 1 per unit, 2 per split unit. Value 3, two regular units
		// and one split unit with the investor: 3·2 + 2 + 3·1·2 + 2 = 16, shown as "$ 16000".
		int cash = 0;
		var game = GameHolderBase<Game,Player,Statistics>.Instance.GetCurrentGameData();

		// Some insider trading optional rules goes here.
		if (sell)
		{
			// The sell flag only decides whether the investor popup shows; the sum is the same
			// either way.
			if (game.Data.Players[this.sellingPlayer].Investors.Contains(InvestorType.GoldenGraham))
			{
				InvestorController.Instance.Show(InvestorType.GoldenGraham);
			}
		}

		// Calculate all stockpile values from regular stocks.
		for (int i = 0; i < portfolioCounter.Count; i++) 
		{			
			// Under the advanced board rule, the stored stock value is an index into that stock's
			// row of AdvancedStockValues; otherwise it is the price itself.
			var stockValue = game.Data.OptionalRules[(int)OptionalRules.AdvancedBoard] ? StockMovementController.AdvancedStockValues[i][game.Data.StockValues[i]] : game.Data.StockValues[i];
			cash += stockValue * this.portfolioCounter[i].GetAmount();

			if (game.Data.Players[this.sellingPlayer].Investors.Contains(InvestorType.GoldenGraham))
			{
				cash += this.portfolioCounter[i].GetAmount();
			}
		}

		// Calculate all stockpile values from split stocks.
		for (int i = 0; i < splitPortfolioCounter.Count; i++) 
		{			
			var stockValue = game.Data.OptionalRules[(int)OptionalRules.AdvancedBoard] ? StockMovementController.AdvancedStockValues[i][game.Data.StockValues[i]] : game.Data.StockValues[i];
			cash += stockValue * this.splitPortfolioCounter[i].GetAmount() * 2;

			if (game.Data.Players[this.sellingPlayer].Investors.Contains(InvestorType.GoldenGraham))
			{
				cash += this.splitPortfolioCounter[i].GetAmount() * 2;
			}
		}

		// Calculate all stockpiles values from downgraded stocks.
		for (int i = 0; i < downGradeCounter.Count; i++) 
		{
			var stockValue = game.Data.OptionalRules[(int)OptionalRules.AdvancedBoard] ? StockMovementController.AdvancedStockValues[i][game.Data.StockValues[i]] : game.Data.StockValues[i];
			cash += stockValue * this.downGradeCounter[i].GetAmount();

			if (game.Data.Players[MainGameScreenManager.Instance.ActivePlayer].Investors.Contains(InvestorType.GoldenGraham))
			{
				cash += this.downGradeCounter[i].GetAmount();
			}
		}

		// The sound plays only when the total rises, so payout is overwritten after the
		// comparison.
		if (cash > this.payout)
		{
			SoundManager.Instance.Play("SoldStocks");
		}
		// Zero cash clears the label; anything else shows cash × 1000 after "$ ".
		this.payout = cash;

		// Set the current cash value.
		this.totalCash.text = cash == 0 ? string.Empty : "$ " + (cash * 1000).ToString();
	}

	/// <summary>
	/// Adds the downgrade to portfolio.
	/// </summary>
	/// <param name="playerID">Player id.</param>
	public Promise AddDowngradeToPortfolio(Guid playerID, ref float delay)
	{
		// The ref delay adds up the schedule, so the caller sees when the last step is due.
		Deferred def = new Deferred();

		List<StockType> changed = new List<StockType>();
		// Update portfolio stocks.
		for (int i = 0; i < downGradeCounter.Count; i++) 
		{
			if (downGradeCounter[i].GetAmount() > 0)
			{
				changed.Add((StockType)i);
			}
		}

		// Changed portfolio slots are rearranged first, and half a movement duration passes before
		// any token flies.
		if (changed.Count > 0)
		{
			PortfolioController.Instance.UpdatePositions(changed, false, false);
			delay += ParameterHolder.Instance.GUIMovementDuration * 0.5f;
		}

		// Animate to portfolio.
		for (int i = 0; i < downGradeCounter.Count; i++)
		{
			var dCounter = downGradeCounter[i];
			var amount = dCounter.GetAmount();
			
			if (amount > 0)
			{
				var pCounter = PortfolioController.Instance.GetPortfolioStock(i, false);
				var pAmount = pCounter.GetAmount();

				// Animate way to stock pile.
				for (int k = 0; k < amount; k++) 
				{
					// j is copied for each step so every delayed closure keeps its own number. For
					// amount 3, the downgrade counter shows 2, 1, 0 and the portfolio shows
					// pAmount + 1, + 2, + 3, spaced 0.75 movement durations apart.
					int j = k + 1;

					Run.After(delay, () =>{
						dCounter.Setup(amount - j);
						dCounter.AnimateTokenTo(pCounter.transform).Done(()=>{
							pCounter.Setup(pAmount + j);
						});						
					});
					delay += ParameterHolder.Instance.GUIMovementDuration * 0.75f;
				}
			}
		}

		delay += ParameterHolder.Instance.GUIMovementDuration * 0.5f;

		// Half a duration after the last token, hide the downgrade panel, refresh portfolio data
		// and resolve.
		Run.After(delay, () =>{
			this.ShowDownGrade(false);
			PortfolioController.Instance.DataUpdate(playerID);

			def.Resolve();
		});

		return def.Promise();
	}

	/// <summary>
	/// Confirms the transaction.
	/// </summary>
	public void ConfirmTransaction(Guid currentPlayer)
	{
		// Everything runs after the portfolio has switched to currentPlayer. The return list holds
		// twelve counts: regular plus split for stocks 0–5, then split plus downgrade for stocks
		// 0–5. It needs six counters in each list.
		PortfolioController.Instance.SwitchToPlayer(currentPlayer).Done(()=>{

			// Make sure to setup returmessages after portfolio controller has been updated.
			var retList = new List<int>()
			{
				this.portfolioCounter[0].GetAmount() + this.splitPortfolioCounter[0].GetAmount(),
				this.portfolioCounter[1].GetAmount() + this.splitPortfolioCounter[1].GetAmount(),
				this.portfolioCounter[2].GetAmount() + this.splitPortfolioCounter[2].GetAmount(),
				this.portfolioCounter[3].GetAmount() + this.splitPortfolioCounter[3].GetAmount(),
				this.portfolioCounter[4].GetAmount() + this.splitPortfolioCounter[4].GetAmount(),
				this.portfolioCounter[5].GetAmount() + this.splitPortfolioCounter[5].GetAmount(),
				this.splitPortfolioCounter[0].GetAmount() + this.downGradeCounter[0].GetAmount(),
				this.splitPortfolioCounter[1].GetAmount() + this.downGradeCounter[1].GetAmount(),
				this.splitPortfolioCounter[2].GetAmount() + this.downGradeCounter[2].GetAmount(),
				this.splitPortfolioCounter[3].GetAmount() + this.downGradeCounter[3].GetAmount(),
				this.splitPortfolioCounter[4].GetAmount() + this.downGradeCounter[4].GetAmount(),
				this.splitPortfolioCounter[5].GetAmount() + this.downGradeCounter[5].GetAmount()
			};

			float delay = 0;
			// Selling is turned off before the downgraded tokens fly back.
			PortfolioController.Instance.ActivateSelling(false, true);					
			AddDowngradeToPortfolio(currentPlayer, ref delay).Done(()=>{
				PortfolioController.Instance.UpdatePositions(null, false, false);

				this.cashDropTween.StartTransition("Exit", null);	

				// Update data
				PortfolioController.Instance.DataUpdate(currentPlayer);

				// Return messages.
				Run.After(1f, () =>{
					// Sent one second after the data update: the integer list under the local
					// player, then the end of turn for currentPlayer.
					MessageManager.Instance.RequestCompleteIntegerList(MainGameScreenManager.Instance.ActiveLocalPlayer, retList);
					MessageManager.Instance.RequestEndTurn(currentPlayer);
				});
			});
		});
	}

	/// <summary>
	/// Gets the portfolio positions.
	/// </summary>
	/// <returns>The portfolio positions.</returns>
	/// <param name="count">Count.</param>
	/// <param name="option">Sell option.</param>
	private Vector2[] GetPortfolioPositions(int count, SellOption option)
	{
		Vector2[] positions = new Vector2[count];	
		float deg = 0;
		float radius = 40;

		for (int i = 0; i < count; i++)
		{
			// Slots come from a fixed table of six; index 6 and above keep Vector2.zero. Regular
			// and Split slots mirror each other in x, except for the centre slot.
			if (option == SellOption.Downgrade)
			{
				switch (i) 
				{
					case 0:
						positions[i] = new Vector2(-45f, 40f);
						break;
					case 1:
						positions[i] = new Vector2(-55f, 10f);
						break;
					case 2:
						positions[i] = new Vector2(-25f, -50f);
						break;
					case 3:
						positions[i] = new Vector2(25f, -50f);
						break;
					case 4:
						positions[i] = new Vector2(55f, -10f);
						break;
					case 5:
						positions[i] = new Vector2(45f, 40f);
						break;
				}
			}
			else
			{
				switch (i) 
				{
					case 0:
						positions[i] = new Vector2(option == SellOption.Split ? -20 : 20, 45f);
						break;
					case 1:
						positions[i] = new Vector2(0f, 0f);
						break;
					case 2:
						positions[i] = new Vector2(option == SellOption.Split ? -20 : 20, -45f);
						break;
					case 3:
						positions[i] = new Vector2(option == SellOption.Split ? 25 : -25, 40f);
						break;
					case 4:
						positions[i] = new Vector2(option == SellOption.Split ? 25 : -25, -40f);
						break;
					case 5:
						positions[i] = new Vector2(option == SellOption.Split ? 50 : -50, 0f);
						break;
				}
			}
		}

		return positions;
	}
}

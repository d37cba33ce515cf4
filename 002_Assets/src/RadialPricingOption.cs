using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using garvoVo.Logic.SXP.Model;

/// <summary>
/// Radial pricing option.
/// </summary>
public class RadialPricingOption : MonoBehaviour, IDropHandler, IPointerClickHandler
{
	/// <summary>
	/// The index.
	/// </summary>
	public int Index;


	/// <summary>
	/// The background image component
	/// </summary>
	[SerializeField] private Image background;

	/// <summary>
	/// Stockpile to sell
	/// </summary>
	private IBiddable stockPile;

	/// <summary>
	/// Is option clickable?
	/// </summary>
	private bool clickable;

	/// <summary>
	/// Called when a UI element is dropped on top of this UI element
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnDrop(PointerEventData eventData)
	{
		// In tutorial 2, step 12 only the option at index 2 accepts input, steering the player to
		// that bid.
		if (MainGameScreenManager.Instance.Tutorial == 2 && MainGameScreenManager.Instance.TutorialStep == 12 
			&& this.Index != 2)
		{
			return;
		}

		// Non-interactive options ignore drops; clickable is set only in Setup, so Setup must run
		// before any input.
		if (clickable)
		{
			_GarvoVoLibs.Db.LogWarning("DROP!!! " + Index, null);
			// Bids the option index on the stored pile for the active local player; drop and click
			// behave identically.
			stockPile.BidOnStockpile(Index, true, MainGameScreenManager.Instance.ActiveLocalPlayer);
		}
	}

	/// <summary>
	/// Raises the pointer click event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (MainGameScreenManager.Instance.Tutorial == 2 && MainGameScreenManager.Instance.TutorialStep == 12 
			&& this.Index != 2)
		{
			return;
		}

		if (clickable)
		{
			_GarvoVoLibs.Db.LogWarning("DROP!!! " + Index, null);
			stockPile.BidOnStockpile(Index, true, MainGameScreenManager.Instance.ActiveLocalPlayer);
		}
	}

	/// <summary>
	/// Setup the specified active and stockPile.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	/// <param name="stockPile">Stock pile.</param>
	public void Setup(bool active, IBiddable stockPile, bool animate = false, bool interactive = true)
	{
		this.stockPile = stockPile;

		// Colour priority: active wins, then interactive, otherwise blocked.
		background.color = active ? StockpileController.Instance.activeRadialColor : 
			interactive ? StockpileController.Instance.inactiveRadialColor : 
				StockpileController.Instance.blockedRadialColor;

		this.clickable = interactive;

		if (animate)
		{
			// Starting at zero scale leaves growing the option into view to other code; without
			// that the option stays invisible.
			transform.localScale = Vector3.zero;
		}
	}
}

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One entry of the stock choice radial menu; Index is the stock it selects.
/// </summary>
public class RadialStockOption : MonoBehaviour, IDropHandler, IPointerClickHandler
{
	/// <summary>
	/// The index.
	/// </summary>
	public int Index;

	/// <summary>
	/// The stock selector.
	/// </summary>
	private StockSelector stockSelector;

	/// <summary>
	/// Called when a UI element is dropped on top of this UI element
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnDrop(PointerEventData eventData)
	{
		_GarvoVoLibs.Db.LogWarning("DROP!!! " + Index, null);
		// A drop only selects the stock, while a click also closes the radial menu.
		stockSelector.SelectStock(Index);
	}

	/// <summary>
	/// Raises the pointer click event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerClick(PointerEventData eventData)
	{
		_GarvoVoLibs.Db.LogWarning("DROP!!! " + Index, null);

		stockSelector.SelectStock(Index);
		stockSelector.ShowRadialMenu(false);
	}

	/// <summary>
	/// Setup the specified stock selector.
	/// </summary>
	/// <param name="stockSelector">Stock selector.</param>
	/// <param name="animate">If set to <c>true</c> animate.</param>
	public void Setup(StockSelector stockSelector, bool animate = false)
	{
		this.stockSelector = stockSelector;

		if (animate)
		{
			// Starting at zero scale leaves growing it into view to other code.
			transform.localScale = Vector3.zero;
		}
	}
}

/*
 * Drives a radial picker of stock options for one action card. Dragging or clicking opens a ring
 * of RadialStockOption items, and choosing one moves it into the currentPrice slot and reports its
 * index for the card passed to Setup. The ring is a CanvasGroup faded with Go tweens, and its
 * input flags and showMenu change only when a fade completes. While Tutorial is 0, steps 16 and 17
 * each restrict and highlight one index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using garvoVo.Logic.SXP.Model;

public class StockSelector : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
	#region Components

	[SerializeField] private List<RadialStockOption> stocks = null;
	[SerializeField] private CanvasGroup radialMenu = null;
	[SerializeField] private CanvasGroup currentPrice = null;

	#endregion

	#region Fields

	/// <summary>
	/// Option parented under currentPrice, or null; a new selection or HideStock returns it to the
	/// ring.
	/// </summary>
	private RadialStockOption activeStock = null;

	private CardDragController actionCard = null;

	/// <summary>
	/// Flips only when a fade tween finishes, so OnPointerClick toggles based on the last completed
	/// fade, not on one still running.
	/// </summary>
	private bool showMenu = false;

	#endregion

	public void OnBeginDrag(PointerEventData eventData)
	{
		ShowRadialMenu(true);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		ShowRadialMenu(false);
	}

	public void Setup(CardDragController card)
	{
		showMenu = false;
		actionCard = card;
	}

	public void SelectStock(int index)
	{
		if (MainGameScreenManager.Instance.Tutorial == 0)
		{
			// At step 16 only index 4 is accepted and at step 17 only index 2; any other pick
			// returns without changing the selection or stopping the pulse.
			if (index != 4 && MainGameScreenManager.Instance.TutorialStep == 16)
			{
				return;
			}
			if (index != 2 && MainGameScreenManager.Instance.TutorialStep == 17)
			{
				return;
			}
			TutorialHelper.Instance.StopPulse();
		}
		if (activeStock != null)
		{
			activeStock.transform.SetParent(radialMenu.transform);
			activeStock.Setup(this);
		}
		activeStock = stocks[index];
		activeStock.Setup(this);
		activeStock.transform.SetParent(currentPrice.transform);
		// SetParent keeps world position by default, so tweening anchoredPosition to zero slides
		// the option from the ring into the centre of currentPrice.
		Go.to(activeStock.GetComponent<RectTransform>(), 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", Vector2.zero));
		var gameData = GameHolder.Instance.GetCurrentGameData();

		ActionCardController.Instance.SelectStockForAction(actionCard, index);
	}

	public void HideStock()
	{
		if (activeStock != null)
		{
			Go.to(activeStock.transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(0).onComplete(a =>
			{
				activeStock.transform.SetParent(radialMenu.transform);
				activeStock.Setup(this);
				activeStock = null;
			}));
		}
	}

	public void ShowRadialMenu(bool show)
	{
		var gameData = GameHolder.Instance.GetCurrentGameData();
		if (show)
		{
			List<Vector2> radialPositions = GetRadialPositions(stocks.Count);
			int index = 0;
			float time = 0;
			for (int i = 0; i < stocks.Count; i++)
			{
				RadialStockOption option = stocks[i];
				option.Setup(this, activeStock == null ? true : i != activeStock.Index);
				if (activeStock == null)
				{
					option.GetComponent<RectTransform>().anchoredPosition = radialPositions[index];
				}
				else
				{
					// The chosen option animates back from currentPrice to its slot, while the
					// others are snapped into place.
					if (i == activeStock.Index)
					{
						Vector2 pos = radialPositions[index];
						Go.to(option.GetComponent<RectTransform>(), 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", pos));
					}
					else
					{
						option.GetComponent<RectTransform>().anchoredPosition = radialPositions[index];
					}
				}
				// Each option scales in 0.05 s after the previous one, so with 5 options the last
				// starts at 0.2 s.
				Run.After(time, () =>
				{
					Go.to(option.transform, 0.2f, new GoTweenConfig().scale(1));
				});

				if (MainGameScreenManager.Instance.Tutorial == 0)
				{
					if (MainGameScreenManager.Instance.TutorialStep == 16 && i == 4)
					{
						TutorialHelper.Instance.Highlight(option.transform);
					}
					else if (MainGameScreenManager.Instance.TutorialStep == 17 && i == 2)
					{
						TutorialHelper.Instance.Highlight(option.transform);
					}
				}
				time += 0.05f;
				index++;
			}
			Go.to(radialMenu, 0.25f, new GoTweenConfig().floatProp("alpha", 1).onComplete(a =>
			{
				radialMenu.interactable = true;
				radialMenu.blocksRaycasts = true;
				showMenu = true;
			}));
		}
		else
		{
			currentPrice.interactable = false;
			currentPrice.blocksRaycasts = false;
			Go.to(radialMenu, 0.25f, new GoTweenConfig().floatProp("alpha", 0).onComplete(a =>
			{
				radialMenu.interactable = false;
				radialMenu.blocksRaycasts = false;
				showMenu = false;
			}));
			if (MainGameScreenManager.Instance.Tutorial == 0)
			{
				TutorialHelper.Instance.StopPulse();
			}
			if (activeStock != null)
			{
				Go.to(activeStock.GetComponent<RectTransform>(), 0.25f,
					new GoTweenConfig()
							.vector2Prop("anchoredPosition", Vector2.zero)
							.scale(1.5f));
			}
		}
	}

	private List<Vector2> GetRadialPositions(int count)
	{
		var ret = new List<Vector2>();

		// Slots start straight below the centre at (0, -63) and step by decreasing angle, which is
		// clockwise. Spacing is 2π/count capped at 1.25663705 rad. With 4 options, 1.5708 is
		// capped and the ring stays a partial arc. With 8 options, 0.785 is kept and the ring
		// closes.
		var startAngle = Mathf.PI * 3f / 2f;
		var radius = 63f;
		var spacing = (2f * Mathf.PI) / count;
		spacing = spacing > 1.25663705f ? 1.25663705f : spacing;
		for (int i = 0; i < count; i++)
		{
			float x = radius * Mathf.Cos(startAngle - spacing * i);
			float y = radius * Mathf.Sin(startAngle - spacing * i);
			ret.Add(new Vector2(x, y));
		}
		return ret;
	}

	/// <summary>
	/// Left empty because Unity's event system sends begin and end drag events only to objects that
	/// also implement IDragHandler.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{

	}

	public void OnPointerClick(PointerEventData eventData)
	{
		ShowRadialMenu(!showMenu);
	}
}

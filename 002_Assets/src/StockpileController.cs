/*
 * Singleton that coordinates every Stockpile on the board. Each Setup method switches all piles
 * into one interaction mode, and the confirm methods send the local player's choice as an integer
 * list through MessageManager. Bid state lives in currentPile and currentBid: SetupBid fills it
 * and ConfirmBid sends it. The Add methods spawn pooled objects and move them onto a pile,
 * returning promises that resolve when placement ends.
 */
using System;
using System.Collections.Generic;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using UnityEngine.EventSystems;

public class StockpileController : zfMonoBehaviourSingleton<StockpileController>, IPointerClickHandler
{
	#region Components

	[SerializeField] private List<Stockpile> stockPiles = null;

	[SerializeField] private RectTransform tokenSpawn = null;

	#endregion

	#region Fields

	public Color activeRadialColor;
	public Color inactiveRadialColor;
	public Color blockedRadialColor;

	private int currentPile = 0;
	private int currentBid = 0;

	private CardDragController maverickPick = null;

	/// <summary>
	/// Gates OnPointerClick and is kept in step with this object's Image raycastTarget, so the
	/// click area catches input only while enabled.
	/// </summary>
	private bool allowClick = false;

	#endregion

	private void Start()
	{

	}

	private void Update()
	{

	}

	public void ResetFrames()
	{
		for (int i = 0; i < stockPiles.Count; i++)
		{
			stockPiles[i].ResetFrame();
		}
	}

	public void SetupAdding()
	{
		for (int i = 0; i < stockPiles.Count; i++)
		{
			stockPiles[i].SetupAdding();
		}
	}

	public void SetupWarren()
	{
		for (int i = 0; i < stockPiles.Count; i++)
		{
			// Only piles where the active local player has a secret card accept additions; every
			// other pile refuses drops.
			if (stockPiles[i].GetSecretCount(MainGameScreenManager.Instance.ActiveLocalPlayer) > 0)
			{
				stockPiles[i].SetupAdding();
			}
			else
			{
				stockPiles[i].AcceptDrop = false;
			}
		}
	}

	public void SetupMaverickMark()
	{
		// Cleared so that ConfirmMaverickMark sends the no-pick list unless SelectMaverickMark is
		// called after this setup.
		maverickPick = null;
		for (int i = 0; i < stockPiles.Count; i++)
		{
			stockPiles[i].SetupMaverick();
		}
	}

	public void SelectMaverickMark(CardDragController drag)
	{
		maverickPick = drag;
	}

	public void ConfirmMaverickMark()
	{
		if (maverickPick != null)
		{
			// Sends [startPile, startPileIndex, currentSlot] of the picked card, for example [1,
			// 0, 2]; with no pick the list is [-1, -1, -1].
			MessageManager.Instance.RequestCompleteIntegerList(MainGameScreenManager.Instance.ActiveLocalPlayer, new List<int> { maverickPick.startPile, maverickPick.startPileIndex, maverickPick.currentSlot });
		}
		else
		{
			MessageManager.Instance.RequestCompleteIntegerList(MainGameScreenManager.Instance.ActiveLocalPlayer, new List<int> { -1, -1, -1 });
		}
	}

	public void SetupBidding(Guid PlayerId)
	{
		for (int i = 0; i < stockPiles.Count; i++)
		{
			stockPiles[i].SetupPricing(PlayerId);
		}
		// -1 marks that no bid has been made, so ConfirmBid before any SetupBid sends [-1, -1].
		// The end-turn button stays off until SetupBid activates it.
		currentPile = -1;
		currentBid = -1;
		EndTurnButton.Instance.Deactivate();
	}

	public void ConfirmBid()
	{
		// Sends [currentPile, currentBid] after closing the radial menu of each pile that is
		// active in the hierarchy.
		for (int i = 0; i < stockPiles.Count; i++)
		{
			if (stockPiles[i].gameObject.activeInHierarchy)
			{
				stockPiles[i].ShowRadialMenu(false);
			}
		}
		MessageManager.Instance.RequestCompleteIntegerList(
			MainGameScreenManager.Instance.ActiveLocalPlayer,
			new List<int> { currentPile, currentBid }
		);
	}

	public void ClearPiles()
	{
		for (int i = 0; i < stockPiles.Count; i++)
		{
			stockPiles[i].Clear();
		}
	}

	public void ShowPiles()
	{
		for (int i = 0; i < stockPiles.Count; i++)
		{
			stockPiles[i].ShowPile();
		}
	}

	public void UpdatePiles(bool setup)
	{
		if (setup)
		{
			allowClick = false;
			// During setup the click area is switched off until AllowClick re-enables it.
			GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
		}
		for (int i = 0; i < stockPiles.Count; i++)
		{
			stockPiles[i].UpdatePile(setup);
		}
	}

	public void SetupTutorial()
	{
		var gameData = GameHolder.Instance.GetCurrentGameData();
		// Fixed layout for piles 0 to 2. It indexes PlayerGuidsSorted up to [2], so it needs at
		// least three sorted players. Cards with an empty PlacedBy are known by every player; the
		// others are known either by all players or only by the one who placed them.
		stockPiles[0].ShowPile();
		stockPiles[0].UpdateTutorialPile(new List<StockpileCard>
		{ new StockpileCard() { CardType = CardType.Stock, StockType = StockType.CosmicComputers, PlacedBy = Guid.Empty, KnownBy = gameData.Data.PlayerGuidsSorted },
			new StockpileCard(){ CardType = CardType.Stock, StockType = StockType.BottomlineBank, PlacedBy = gameData.Data.PlayerGuidsSorted[0], KnownBy = gameData.Data.PlayerGuidsSorted },
			new StockpileCard(){ CardType = CardType.Stock, StockType = StockType.BottomlineBank, PlacedBy = gameData.Data.PlayerGuidsSorted[1], KnownBy = new List<Guid>{ gameData.Data.PlayerGuidsSorted[1] } }
		});
		stockPiles[1].ShowPile();
		stockPiles[1].UpdateTutorialPile(new List<StockpileCard>
		{ new StockpileCard(){ CardType = CardType.Action, ActionCardType = ActionCardType.StockBoom, PlacedBy = Guid.Empty, KnownBy = gameData.Data.PlayerGuidsSorted },
			new StockpileCard(){ CardType = CardType.Stock, StockType = StockType.BottomlineBank, PlacedBy = gameData.Data.PlayerGuidsSorted[0], KnownBy = new List<Guid>{ gameData.Data.PlayerGuidsSorted[0] } },
			new StockpileCard(){ CardType = CardType.Stock, StockType = StockType.LeadingLaboratories, PlacedBy = gameData.Data.PlayerGuidsSorted[1], KnownBy = gameData.Data.PlayerGuidsSorted },
			new StockpileCard(){ CardType = CardType.Stock, StockType = StockType.LeadingLaboratories, PlacedBy = gameData.Data.PlayerGuidsSorted[2], KnownBy = new List<Guid>{ gameData.Data.PlayerGuidsSorted[2] } }
		});
		stockPiles[2].ShowPile();
		stockPiles[2].UpdateTutorialPile(new List<StockpileCard>
		{ new StockpileCard(){ CardType = CardType.Stock, StockType = StockType.AmericanAutomotive, PlacedBy = Guid.Empty, KnownBy = gameData.Data.PlayerGuidsSorted },
			new StockpileCard(){ CardType = CardType.Stock, StockType = StockType.StanfordSteel, PlacedBy = gameData.Data.PlayerGuidsSorted[2], KnownBy = gameData.Data.PlayerGuidsSorted }
		});
	}

	public void SetupBid(int pileIndex, int bidIndex)
	{
		currentPile = pileIndex;
		currentBid = bidIndex;
		for (int i = 0; i < stockPiles.Count; i++)
		{
			// Every pile except the chosen one is set up for pricing again for the local player.
			if (i != pileIndex)
			{
				stockPiles[i].SetupPricing(MainGameScreenManager.Instance.ActiveLocalPlayer);
			}
		}
		MarthaController.Instance.ReturnToken();
		EndTurnButton.Instance.Activate(MainGameScreenManager.Instance.ActiveLocalPlayer);
	}

	public Stockpile GetStockpile(int index)
	{
		return stockPiles[index];
	}

	public Promise AddCardToStockpile(StockpileCard card, int stockpileIndex)
	{
		var def = new Deferred();
		GameObject cardObject = TrashMan.spawn(Prefabholder.Instance.GetCard(card), Vector3.zero, default(Quaternion));
		// A card with an empty PlacedBy starts inside the pile at scale 0; otherwise it starts at
		// the placer's supply marker at a fifth of full size.
		cardObject.transform.SetParent(card.PlacedBy == Guid.Empty ? stockPiles[stockpileIndex].transform : PlayerInfoController.Instance.GetPlayerInfo(card.PlacedBy).GetSupplyMarker());
		cardObject.transform.localScale = card.PlacedBy == Guid.Empty ? Vector3.zero : Vector3.one * 0.2f;
		cardObject.transform.localPosition = Vector3.zero;
		var rect = cardObject.GetComponent<RectTransform>();
		rect.anchoredPosition = Vector2.zero;
		cardObject.GetComponent<CardDragController>().SetupToken(card);
		// After a 0.2 s pause the pile's AddCard takes over, and the returned promise resolves
		// only when that call's promise is done.
		Run.After(0.2f, () =>
		{
			stockPiles[stockpileIndex].AddCard(cardObject.GetComponent<CardDragController>(), false, false).Done(() =>
			{
				def.Resolve();
			});
		});
		return def.Promise();
	}

	public Promise AddMeepleToStockPile(Guid playerId, int stockpileIndex)
	{
		var def = new Deferred();
		GameObject meeple = TrashMan.spawn(Prefabholder.Instance.GetMeeple(), Vector3.zero, default(Quaternion));
		// The meeple starts at the player's demand marker. The later SetParent keeps world
		// position by default, so it lands offset from the pile, and tweening anchoredPosition to
		// zero moves it from the marker to the pile centre.
		meeple.transform.SetParent(PlayerInfoController.Instance.GetPlayerInfo(playerId).GetDemandMarker());
		meeple.transform.localScale = Vector3.one;
		meeple.transform.localPosition = Vector3.zero;
		meeple.GetComponent<UnityEngine.UI.Image>().color = PlayerInfoController.Instance.GetPlayerInfo(playerId).GetColor();
		var rect = meeple.GetComponent<RectTransform>();
		rect.anchoredPosition = Vector2.zero;

		meeple.transform.SetParent(stockPiles[stockpileIndex].transform);
		Go.to(rect, 0.7f,
			new GoTweenConfig()
				.vector2Prop("anchoredPosition", Vector2.zero)
				.scale(1.2f)
				.onComplete(a => { TrashMan.despawn(meeple); def.Resolve(); }));
		return def.Promise();
	}

	public int GetStockCount(Guid playerId)
	{
		int count = 0;
		for (int i = 0; i < stockPiles.Count; i++)
		{
			count += stockPiles[i].GetStockCount(playerId);
		}
		return count;
	}

	public int GetBidCount(Guid playerId)
	{
		int count = 0;
		var gameData = GameHolder.Instance.GetCurrentGameData();
		// Counts from the game data's StockPileBids rather than from the piles.
		for (int i = 0; i < gameData.Data.StockPileBids.Length; i++)
		{
			if (gameData.Data.StockPileBids[i].Owner == playerId)
			{
				count++;
			}
		}
		return count;
	}

	public void AllowClick(bool set)
	{
		allowClick = set;
		GetComponent<UnityEngine.UI.Image>().raycastTarget = set;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Works once per enable: the first accepted click turns the area off again and closes the
		// radial menus of active piles, and AllowClick(true) must be called to re-arm it.
		if (allowClick)
		{
			allowClick = false;
			GetComponent<UnityEngine.UI.Image>().raycastTarget = false;
			for (int i = 0; i < stockPiles.Count; i++)
			{
				if (stockPiles[i].gameObject.activeInHierarchy)
				{
					stockPiles[i].ShowRadialMenu(false);
				}
			}
		}
	}
}

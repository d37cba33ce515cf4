/*
 * Lays out, animates and keeps in sync one player's portfolio panel: regular, split, hidden
 * (Unknown) and commodity counters, a bond counter, and boundary markers between groups.
 * SwitchToPlayer and Setup rebuild the panel from DataHolder for a given player. UpdatePositions
 * re-lays the counters out from their current amounts along a shallow arc. The reveal, split,
 * lose, sell and downgrade methods move or discard tokens one by one on Run.After timers spaced by
 * fractions of GUIMovementDuration. Most of them then write every counter back with
 * DataHolder.UpdateSinglePortfolio and call UpdatePositions(null) to close empty slots, resolving
 * their Promise only after that finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using _GarvoVoLibs;
using garvoVo.Logic.SXP.Controller;
using UnityEngine.UI;

using Promises;

/// <summary>
/// Portfolio controller.
/// </summary>
public class PortfolioController : zfMonoBehaviourSingleton<PortfolioController>
{
    /// <summary>
    /// Tinted and given a frame sprite per player in Setup.
    /// </summary>
    [SerializeField]
    private Image background;
    
    public StockCounter BondCounter;
    /// <summary>
    /// Indexed by (int)CommodityType, both when tokens are added and when the layout forces in new
    /// commodities.
    /// </summary>
    [SerializeField]
    private List<StockCounter> commodityCounter;
    /// <summary>
    /// Indexed by (int)StockType, and includes the StockType.Unknown slot that holds another
    /// player's hidden stocks and feeds every reveal, loss and split.
    /// </summary>
    [SerializeField]
    private List<StockCounter> portfolioCounter;
    /// <summary>
    /// Indexed by (int)StockType in the same way as portfolioCounter, so one stock index selects a
    /// regular counter and its split counterpart.
    /// </summary>
    [SerializeField]
    private List<StockCounter> splitPortfolioCounter;
    /// <summary>
    /// Marker i marks the boundary recorded under group type i in the layout code: 0 after the
    /// bond, 1 after the regular shares, 2 after the split shares. Unused markers are parked at y =
    /// -100.
    /// </summary>
    [SerializeField]
    private List<RectTransform> splitMarkers;
    /// <summary>
    /// The counters in the order they were last laid out; positions[i] from GetRadialPositions goes
    /// to shares[i].
    /// </summary>
    private List<StockCounter> shares;
    private List<StockCounter> splitShares;

    /// <summary>
    /// Written only by Setup and read by SwitchToPlayer to decide whether the panel must be
    /// rebuilt.
    /// </summary>
    private Guid currentPlayer;

    /// <summary>
    /// Shown for players other than the active one by Setup, and only on screens wider than 1.4:1
    /// that are not flagged wide-screen.
    /// </summary>
    [SerializeField]
    private zfUGUITweener knowledgeTween;
    [SerializeField]
    private SmallKnowledgeInfo knowledgeInfo;

	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
    {
        // Every counter is set to zero and deactivated. The markers and shares are left alone;
        // Setup repositions them right after calling this.
        BondCounter.Setup(0, false);
        BondCounter.Deactivate();
        for (int i = 0; i < commodityCounter.Count; i++)
        {
            commodityCounter[i].Setup(0, false);
            commodityCounter[i].Deactivate();
        }
        for(int i = 0; i < portfolioCounter.Count; i++)
        {
            portfolioCounter[i].Setup(0, false);
            portfolioCounter[i].Deactivate();
        }
        for(int i = 0; i < splitPortfolioCounter.Count; i++)
        {
            splitPortfolioCounter[i].Setup(0, false);
            splitPortfolioCounter[i].Deactivate();
        }
    }

    /// <summary>
    /// Switchs to player.
    /// </summary>
    /// <param name="playerID">Player I.</param>
    public Promise SwitchToPlayer(Guid playerID)
    {
        // The returned Promise resolves after the panel is back in place, or immediately if it
        // already shows this player.
        Deferred def = new Deferred ();
        if (currentPlayer != playerID)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.Play("InfoSlides");
            // The first GoTweenConfig leg heads for anchoredPosition (0,-80) with SineIn over a
            // quarter of GUIMovementDuration. Its onComplete rebuilds the panel while it is
            // lowered, and a second leg brings it back to zero with SineOut.
            Go.to(GetComponent<RectTransform>(), zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", Vector2.up * -80).setEaseType(GoEaseType.SineIn).onComplete(a=>
            {
                // currentPlayer only changes here, after the first leg completes, so a second call
                // made during that leg still sees the old player.
                Setup(playerID, false);
                Go.to(GetComponent<RectTransform>(), zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", Vector2.zero).setEaseType(GoEaseType.SineOut).onComplete(b=> 
                {
                    def.Resolve();
                }));
            }));
        }else
        {
            def.Resolve();
        }
        return def.Promise();
    }

    /// <summary>
    /// Setup the specified playerId and setup.
    /// </summary>
    /// <param name="playerId">Player identifier.</param>
    /// <param name="setup">If set to <c>true</c> setup.</param>
    public void Setup(Guid playerId, bool setup) {
        // Clear comes first so counters not filled below stay at zero and deactivated.
        Clear();
        currentPlayer = playerId;
        // Only applies when the width/height ratio exceeds 1.4, e.g. 1920/1080 ≈ 1.78, and the
        // wide-screen controller reports false.
        float aRatio = (float)Screen.width / (float)Screen.height;
        if (aRatio > 1.4f && !zfMonoBehaviourSingleton<WideScreenScaleController>.Instance.IsWideScreen)
        {
            if (playerId != zfMonoBehaviourSingleton<MainGameScreenManager>.@_.ActivePlayer)
            {
                knowledgeTween.StartTransition("Enter");
                knowledgeInfo.Setup(playerId);
            }else
            {
                knowledgeTween.StartTransition("Exit");
            }
        }
        background.color = zfMonoBehaviourSingleton<PlayerInfoController>.@_.GetPlayerInfo(playerId).GetColor();
        background.sprite = zfMonoBehaviourSingleton<PlayerInfoController>.@_.GetPlayerInfo(playerId).GetPortfolioFrame();
        GameData<Game, garvoVo.Logic.SXP.Model.Player, Statistics> gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.SXP.Model.Player, Statistics>>.@_.GetCurrentGameData();
        int playerIndex = gameData.Data.PlayerGuidsSorted.IndexOf(playerId);
        // Vector2.up * -100 gives (0,-100), so this also resets each marker's x before the layout
        // below places the ones in use.
        foreach (RectTransform trans in splitMarkers)
        {
            trans.anchoredPosition = Vector2.up * -100;
        }
        // With setup false the counters are rebuilt from DataHolder. With setup true they stay
        // cleared and the panel only drops to -80 and rises again after 0.5 seconds.
        if (!setup)
        {
            // placements[k] is the shares index where the group after boundary mTypes[k] starts.
            // The bond always sits at index 0, so its boundary is 1.
            shares = new List<StockCounter>();
            bool containsSplit = false;
            List<int> placements = new List<int>();
            List<int> mTypes = new List<int>();
            // The bond joins the layout only when the Bonds rule is on and its Setup call returns
            // true. Each counter below is included by the same return value.
            if (gameData.Data.OptionalRules[(int)OptionalRules.Bonds] && BondCounter.Setup(zfMonoBehaviourSingleton<DataHolder>.@_.GetBonds(playerId), false))
            {
                BondCounter.Deactivate();
                shares.Add(BondCounter);
                placements.Add(1);
                mTypes.Add(0);
            }

            // Entry i of GetRegularShares goes to portfolioCounter[i], so that array must not be
            // longer than the counter list.
            for (int i = 0; i < zfMonoBehaviourSingleton<DataHolder>.@_.GetRegularShares(playerId).Length; i++)
            {
                if (portfolioCounter[i].Setup(zfMonoBehaviourSingleton<DataHolder>.@_.GetRegularShares(playerId)[i], false))
                {
                    portfolioCounter[i].Deactivate();
                    shares.Add(portfolioCounter[i]);
                }
            }
            // The regular/split boundary is recorded even if no split shares follow. If nothing
            // follows it at all, it is removed further down.
            placements.Add(shares.Count);
            mTypes.Add(1);
            for (int i = 0; i < zfMonoBehaviourSingleton<DataHolder>.@_.GetSplitShares(playerId).Length; i++)
            {
                if (splitPortfolioCounter[i].Setup(zfMonoBehaviourSingleton<DataHolder>.@_.GetSplitShares(playerId)[i], false))
                {
                    splitPortfolioCounter[i].Deactivate();
                    shares.Add(splitPortfolioCounter[i]);
                    containsSplit = true;
                }
            }
            // The split/commodity boundary exists only when at least one split counter was
            // included.
            if (containsSplit)
            {
                placements.Add(shares.Count);
                mTypes.Add(2);
            }
            if (gameData.Data.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes])
            {
                bool containsCommodity = false;
                for (int i = 0; i < zfMonoBehaviourSingleton<DataHolder>.@_.GetCommodities(playerId).Length; i++)
                {
                    if (commodityCounter[i].Setup(zfMonoBehaviourSingleton<DataHolder>.@_.GetCommodities(playerId)[i], false))
                    {
                        commodityCounter[i].Deactivate();
                        shares.Add(commodityCounter[i]);
                        containsCommodity = true;
                    }
                }
                // With no commodities shown, the last recorded boundary would have nothing after
                // it and is dropped. Example: bonds on, no split, no commodities gives mTypes
                // [0,1], which becomes [0].
                if(!containsCommodity)
                {
                    mTypes.RemoveAt(mTypes.Count - 1);
                    placements.RemoveAt(placements.Count - 1);
                }
            }else
            {
                mTypes.RemoveAt(mTypes.Count - 1);
                placements.RemoveAt(placements.Count - 1);
            }

            Db.LogWarning("Radial Setup: " + shares.Count);
            // One more position than counters is requested, so a boundary index equal to
            // shares.Count still has a position to read.
            List<Vector2> positions = GetRadialPositions(shares.Count + 1);
            for (int i = 0; i < shares.Count; i++)
            {
                shares[i].GetComponent<RectTransform>().anchoredPosition = positions[i];
            }
            // The inner loop finds the entry whose type equals i. Types are added at most once
            // each, so at most one entry matches.
            for (int i = 0; i < splitMarkers.Count; i++)
            {
                if (mTypes.Contains(i))
                {
                    int select = 0;
                    for (int j = 0; j < mTypes.Count; j++)
                    {
                        if (mTypes[j] == i)
                        {
                            select = j;
                        }
                    }
                    int index = placements[select];
                    // The marker goes 30 units left of the first counter of the next group, about
                    // half the roughly 60-unit spacing the arc gives, so it sits between the two
                    // groups.
                    splitMarkers[i].anchoredPosition = new Vector2(positions[index].x - 30, 0);
                }else
                {
                    Vector2 pos = splitMarkers[i].anchoredPosition;
                    pos.y = -100;
                    splitMarkers[i].anchoredPosition = pos;
                }
            }

            // Selling is switched on during the selling phase, or during the action phase for a
            // player holding the CleverChanda investor that has not fired yet. It also requires
            // that this player is both the active local player and the current player.
            if (gameData.Data.Phase == GamePhase.SellingPhase || (gameData.Data.Phase == GamePhase.ActionPhase && gameData.Data.Players[playerId].Investors.Contains(InvestorType.CleverChanda) && !gameData.Data.InvestorsTriggered.Contains(InvestorType.CleverChanda)))
            {
                if (playerId == zfMonoBehaviourSingleton<MainGameScreenManager>.@_.ActiveLocalPlayer && gameData.Data.CurrentPlayer == zfMonoBehaviourSingleton<MainGameScreenManager>.@_.ActiveLocalPlayer)
                {
                    ActivateSelling(true);
                }
            }
        }else
        {
            // Here the panel only hides the knowledge info and drops to -80, then rises to zero
            // after 0.5 seconds. No counters are refilled.
            knowledgeTween.StartTransition("Exit");
            GetComponent<RectTransform>().anchoredPosition = Vector2.up * -80;
            Run.After(0.5f, () => 
            {
                Go.to(GetComponent<RectTransform>(), zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", Vector2.zero).setEaseType(GoEaseType.SineOut));
            });
        }
    }

    /// <summary>
    /// Lays out counters from their current amounts rather than DataHolder. newStocks forces
    /// regular indices in, or split indices when newSplit is true, and bonds and newCommodities
    /// force those counters in, so a slot opens before its first token arrives.
    /// </summary>
    public Promise UpdatePositions(List<StockType> newStocks = null, bool newSplit = false, bool bonds = false, List<CommodityType> newCommodities = null)
    {
        Deferred def = new Deferred();
        GameData<Game, garvoVo.Logic.SXP.Model.Player, Statistics> gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.SXP.Model.Player, Statistics>>.Instance.GetCurrentGameData();
        shares = new List<StockCounter>();
		bool containsSplit = false;
        List<int> placements = new List<int>();
        List<int> mTypes = new List<int>();

        // The grouping and boundary bookkeeping below match Setup, except that inclusion is
        // decided by GetAmount() > 0 or by a forced flag.
        if (gameData.Data.OptionalRules[(int)OptionalRules.Bonds])
        {
            if (BondCounter.GetAmount() > 0 || bonds)
            {
                BondCounter.Deactivate();
                shares.Add(BondCounter);
                placements.Add(1);
                mTypes.Add(0);
            }
        }

        for (int i = 0; i < portfolioCounter.Count; i++)
        {
            bool add = false;
            if (newStocks != null && !newSplit)
            {
                for (int j = 0; j < newStocks.Count; j++)
                {
                    // The enum value is compared with the list index, so StockType values must
                    // match portfolioCounter positions.
                    if ((int)newStocks[j] == i)
                    {
                        add = true;
                    }
                }
            }
            if (portfolioCounter[i].GetAmount() > 0 || add)
            {
                portfolioCounter[i].Deactivate();
                shares.Add(portfolioCounter[i]);
            }
        }
        placements.Add(shares.Count);
        mTypes.Add(1);
        for (int i = 0; i < splitPortfolioCounter.Count; i++)
        {
            bool add = false;
            if (newStocks != null && newSplit)
            {
                for (int j = 0; j < newStocks.Count; j++)
                {
                    if ((int)newStocks[j] == i)
                    {
                        add = true;
                    }
                }
            }
            if (splitPortfolioCounter[i].GetAmount() > 0 || add)
            {
                splitPortfolioCounter[i].Deactivate();
                shares.Add(splitPortfolioCounter[i]);
				containsSplit = true;
            }
        }
		if (containsSplit)
		{
			placements.Add (shares.Count);
			mTypes.Add (2);
		}
        if (gameData.Data.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes])
        {
            bool containsCommodity = false;
            for (int i = 0; i < commodityCounter.Count; i++)
            {
                bool add = false;
                if (newCommodities != null)
                {
                    for (int j = 0; j < newCommodities.Count; j++)
                    {
                        if ((int)newCommodities[j] == i)
                        {
                            add = true;
                        }
                    }
                }
                if (commodityCounter[i].GetAmount() > 0 || add)
                {
                    commodityCounter[i].Deactivate();
                    shares.Add(commodityCounter[i]);
                    containsCommodity = true;
                }
            }
            if (!containsCommodity)
            {
                mTypes.RemoveAt(mTypes.Count - 1);
                placements.RemoveAt(placements.Count - 1);
            }
        }
        else
        {
            mTypes.RemoveAt(mTypes.Count - 1);
            placements.RemoveAt(placements.Count - 1);
        }

        Db.LogWarning("Radial Update: " + shares.Count);
        List<Vector2> positions = GetRadialPositions(shares.Count + 1);
        for (int i = 0; i < shares.Count; i++)
        {
            // Counters slide over half of GUIMovementDuration. Callers that do not wait on this
            // Promise add that same half duration before animating into a newly opened slot.
            Go.to (shares[i].GetComponent<RectTransform> (), zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f, new GoTweenConfig ().vector2Prop ("anchoredPosition", positions [i]));
        }
        for (int i = 0; i < splitMarkers.Count; i++)
        {
            if (mTypes.Contains(i))
            {
                int select = 0;
                for (int j = 0; j < mTypes.Count; j++)
                {
                    if (mTypes[j] == i)
                    {
                        select = j;
                    }
                }
                int index = placements[select];
                Go.to(splitMarkers[i], zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(positions[index].x - 30, 0)));
            }
            else
            {
                Vector2 pos = splitMarkers[i].anchoredPosition;
                pos.y = -100;
                Go.to(splitMarkers[i], zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition", pos));
            }
        }

		// The Promise resolves at a fixed 0.75 × GUIMovementDuration, later than the half-duration
		// counter moves and quarter-duration marker drops started above.
		Run.After (zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.75f, () => {
			def.Resolve();
		});
		return def.Promise ();
    }

	/// <summary>
	/// Adds the token to portfolio.
	/// </summary>
	/// <param name="drag">Drag.</param>
	/// <param name="playerID">Player I.</param>
	public Promise AddTokenToPortfolio (CardDragController drag, Guid playerID) {
		Deferred def = new Deferred ();
        StockCounter counter;
		// Any card type other than Stock is treated as a commodity and indexed by CommodityType.
		if (drag.cardType == CardType.Stock) {
            // Another player's face-down stock goes to the hidden Unknown counter rather than
            // its real stock type.
            if(drag.isSecret && !drag.isActiveSecret && playerID != zfMonoBehaviourSingleton<MainGameScreenManager>.@_.ActiveLocalPlayer)
            {
                counter = portfolioCounter[(int)StockType.Unknown];
            }
            else
            {
                counter = portfolioCounter[(int)drag.stockType];
            }
			
		} else {
			counter = commodityCounter[(int)drag.CommodityType];
		}
		// The sound, the DataHolder write and resolving all wait for the token to land, so
		// DataHolder sees the new count.
		counter.AddToken (drag.transform).Done (() => {
			if (drag.cardType == CardType.Commodity) {
				MonoBehaviourSingleton<SoundManager>.Instance.Play ("PlaceCommodity");
			} else {
				MonoBehaviourSingleton<SoundManager>.Instance.Play ("PlaceCard");
			}
			DataUpdate (playerID);
			def.Resolve ();
		});
		return def.Promise ();
	}

    public Promise RevealStock(Guid playerId, StockType stockType, int count = 1)
    {
        Deferred def = new Deferred();
        // Switching first makes the counters belong to playerId before any amount is read.
        SwitchToPlayer(playerId).Done(() =>
        {
            float revealDelay = 0;
            StockCounter revealCounter = portfolioCounter[(int)stockType];
            // An empty target gets its slot opened first, and the reveal waits half a duration for
            // the slide.
            if (revealCounter.GetAmount() == 0 && count > 0)
            {
                revealDelay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
                UpdatePositions(new List<StockType>() { stockType });
            }
            Run.After(revealDelay, () =>
            {
                // Example: count 3 with 1 already shown and 4 hidden gives revealCount 2. Step 1
                // sets hidden to 3 and revealed to 2, step 2 sets hidden to 2 and revealed to 3,
                // 0.75 duration apart. If count ≤ amount, nothing moves.
                int amount = revealCounter.GetAmount();
                float delay = 0;
                if (count > amount)
                {
                    int revealCount = count - amount;
                    StockCounter hiddenStock = portfolioCounter[(int)StockType.Unknown];
                    // The hidden counter takes the target's DragPrefab before its tokens are
                    // animated toward that target.
                    hiddenStock.DragPrefab = revealCounter.DragPrefab;
                    int hAmount = hiddenStock.GetAmount();
                    for (int i = 0; i < revealCount; i++)
                    {
                        // The loop variable of a C# for loop is shared by all closures, so each
                        // deferred step captures its own copy.
                        int iterator = i + 1;
                        Run.After(delay, () =>
                        {
                            hiddenStock.Setup (hAmount - iterator, false);
							hiddenStock.AnimateTokenTo (revealCounter.transform).Done (() => {
								revealCounter.Setup (amount + iterator, false);
							});
                        });
                        delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.75f;
                    }
                }
				delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
				Run.After (delay, () => {
					// Writes every counter back and then collapses slots that are now empty, such
					// as a drained Unknown counter.
					zfMonoBehaviourSingleton<DataHolder>.@_.UpdateSinglePortfolio(playerId, portfolioCounter, splitPortfolioCounter, BondCounter.GetAmount(), commodityCounter);
					UpdatePositions (null).Done (() => {
						def.Resolve ();
					});
				});
            });
        });
        return def.Promise();
    }

    public Promise RevealAllStocks(Guid playerId, int[] count)
    {
        Deferred def = new Deferred();
        // The local player's own stocks are never hidden, so there is nothing to reveal. This
        // method does not call SwitchToPlayer, so it animates whichever player the panel shows.
        if (playerId == zfMonoBehaviourSingleton<MainGameScreenManager>.@_.ActiveLocalPlayer)
        {
            def.Resolve();
        }
        else
        {
            List<StockType> newStocks = new List<StockType>();
            float delay = 0;
            int revealCount = 0;
            // The first pass only counts. Stocks that are currently empty are collected so one
            // UpdatePositions call opens all their slots before any token moves.
            for(int i = 0; i < count.Length; i++)
            {
                StockCounter sc = portfolioCounter[i];
                if(sc.GetAmount() < count[i])
                {
                    revealCount++;
                    if(sc.GetAmount() == 0)
                    {
                        newStocks.Add((StockType)i);
                    }
                }
            }
            if (revealCount == 0)
            {
                def.Resolve();
                return def.Promise();
            }
            if(newStocks.Count > 0)
            {
                delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
                UpdatePositions(newStocks);
            }
            StockCounter hiddenStock = portfolioCounter[(int)StockType.Unknown];
            int hAmount = hiddenStock.GetAmount();
            // count must not be longer than portfolioCounter. Every missing token comes from the
            // single Unknown counter, one step every 0.75 duration across all stocks.
            for (int i = 0; i < count.Length; i++)
            {
                StockCounter sc = portfolioCounter[i];
                if (sc.GetAmount() < count[i])
                {
                    int stockReveal = count[i] - sc.GetAmount();
                    hiddenStock.DragPrefab = sc.DragPrefab;
                    int stockAmount = sc.GetAmount();
                    for (int j = 0; j < stockReveal; j++)
                    {
                        // hAmount and stockAmount run ahead synchronously. Their per-step copies
                        // give each delayed step the exact values to display. Example: hidden 5
                        // and counts needing 2 of stock 0 then 1 of stock 3 show hidden 4, 3, 2.
                        hAmount--;
                        stockAmount++;
                        int newHAmount = hAmount;
                        int newAmount = stockAmount;
                        Run.After(delay, () =>
                        {
                            hiddenStock.Setup(newHAmount, false);
                            hiddenStock.AnimateTokenTo(sc.transform).Done(() =>
                            {
                                sc.Setup(newAmount, false);
                            });
                        });
                        delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.75f;
                    }
                }
            }
            Run.After(delay, () =>
            {
                zfMonoBehaviourSingleton<DataHolder>.@_.UpdateSinglePortfolio(playerId, portfolioCounter, splitPortfolioCounter, BondCounter.GetAmount(), commodityCounter);
                UpdatePositions(null).Done(() =>
                {
                    def.Resolve();
                });
            });
        }
        return def.Promise();
    }

    public Promise AddAllToSplit(Guid playerId, StockType stockType, int count)
    {
        Deferred def = new Deferred();
        // Returns at once on zero, without switching players or touching DataHolder.
        if (count == 0)
        {
            def.Resolve();
            return def.Promise();
        }
        SwitchToPlayer(playerId).Done(() =>
        {
            float additionDelay = 0;
            StockCounter splitCounter = splitPortfolioCounter[(int)stockType];
            // The split slot is opened before tokens are moved into it when that split counter is
            // empty.
            if (splitCounter.GetAmount() == 0)
            {
                additionDelay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
                UpdatePositions(new List<StockType>() { stockType }, true);
            }
            Run.After(additionDelay, () =>
            {
                StockCounter pCounter = portfolioCounter[(int)stockType];
                int amount = pCounter.GetAmount();
                // Regular tokens are used first, and only the shortfall comes from hidden stock.
                // Example: count 3, regular 1, split 0, hidden 5 gives one move from regular
                // (split 1), then two from hidden (hidden 4, split 2; hidden 3, split 3).
                int pCount = Mathf.Min(count, amount);
                int splitAmount = splitCounter.GetAmount();
                float delay = 0;
                for (int i = 0; i < pCount; i++)
                {
                    int iterator = i + 1;
                    Run.After(delay, () =>
                    {
                        pCounter.Setup(amount - iterator, false);
                        pCounter.AnimateTokenTo(splitCounter.transform).Done(() =>
                        {
                            splitCounter.Setup(splitAmount + iterator, false);
                        });
                    });
                    delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.75f;
                }
                if (count > amount)
                {
                    int hCount = count - amount;
                    StockCounter hiddenStock = portfolioCounter[(int)StockType.Unknown];
                    hiddenStock.DragPrefab = pCounter.DragPrefab;
                    int hAmount = hiddenStock.GetAmount();
                    for (int i = 0; i < hCount; i++)
                    {
                        int iterator = i + 1;
                        Run.After(delay, () =>
                        {
                            hiddenStock.Setup(hAmount - iterator, false);
                            hiddenStock.AnimateTokenTo(splitCounter.transform).Done(() =>
                            {
                                // amount is added because, in this branch, all regular tokens were
                                // already moved into split ahead of these.
                                splitCounter.Setup(splitAmount + amount + iterator, false);
                            });
                        });
                        delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.75f;
                    }
                }
                delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
                Run.After(delay, () =>
                {
                    zfMonoBehaviourSingleton<DataHolder>.@_.UpdateSinglePortfolio(playerId, portfolioCounter, splitPortfolioCounter, BondCounter.GetAmount(), commodityCounter);
                    UpdatePositions(null).Done(() =>
                    {
                        def.Resolve();
                    });
                });
            });
        });
        return def.Promise();
    }

    public Promise LoseStock(Guid playerID, StockType stockType, int regular = 1, int split = 0)
    {
        Deferred def = new Deferred();
        // Returns at once when nothing is to be lost, without switching players.
        if (regular == 0 && split == 0)
        {
            def.Resolve();
            return def.Promise();
        }
        SwitchToPlayer(playerID).Done(() =>
        {
            StockCounter regCounter = portfolioCounter[(int)stockType];
            int regAmount = regCounter.GetAmount();
            // Regular losses beyond what is shown come out of the Unknown counter. Example:
            // regular 3 with 1 shown and 4 hidden discards one from the regular counter, then two
            // hidden, ending at 0 and 2.
            int regCount = Mathf.Min(regAmount, regular);
            int hiddenCount = regular - regCount;
            float delay = 0;
            for (int i = 1; i <= regCount; i++)
            {
                int amnt = regAmount - i;
                Run.After(delay, () =>
                {
                    regCounter.Setup(amnt, false);
                    regCounter.DiscardToken();
                });
                delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
            }
            if (hiddenCount > 0)
            {
                StockCounter hiddenCounter = portfolioCounter[(int)StockType.Unknown];
                int hiddenAmount = hiddenCounter.GetAmount();
                hiddenCounter.DragPrefab = regCounter.DragPrefab;
                for(int i = 1; i <= hiddenCount; i++)
                {
                    int amnt = hiddenAmount - i;
                    Run.After(delay, () =>
                    {
                        hiddenCounter.Setup(amnt, false);
                        hiddenCounter.DiscardToken();
                    });
                    delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
                }
            }
            StockCounter splitCounter = splitPortfolioCounter[(int)stockType];
            int splitAmount = splitCounter.GetAmount();
            // Split losses are capped at the split amount held, and any excess is ignored rather
            // than taken from hidden stock.
            int splitCount = Mathf.Min(splitAmount, split);
            for(int i = 1; i <= splitCount; i++)
            {
                int amnt = splitAmount - i;
                Run.After(delay, () =>
                {
                    splitCounter.Setup(amnt, false);
                    splitCounter.DiscardToken();
                });
                delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
            }
            Run.After(delay, () =>
            {
                zfMonoBehaviourSingleton<DataHolder>.@_.UpdateSinglePortfolio(playerID, portfolioCounter, splitPortfolioCounter, BondCounter.GetAmount(), commodityCounter);
                UpdatePositions(null).Done(()=>{
                    def.Resolve();
                });
            });
        });
        return def.Promise();
    }

	/// <summary>
	/// Sells the bonds.
	/// </summary>
	/// <returns>The bonds.</returns>
	/// <param name="playerId">Player identifier.</param>
	/// <param name="income">Income.</param>
	public Promise SellBonds(Guid playerId, int income) {
		Deferred def = new Deferred ();
        float delay = 0;
        PlayerInfo pInfo = zfMonoBehaviourSingleton<PlayerInfoController>.@_.GetPlayerInfo(playerId);
        int bondCount = BondCounter.GetAmount();
        // Bonds are discarded one every half duration, then income is passed to SetCash once with
        // a 1.5-duration pause. The portfolio is written back and re-laid out even when no bond
        // was held.
        for(int i = 1; i <= bondCount; i++)
        {
            int nAmount = bondCount - i;
            Run.After(delay, () =>
            {
                BondCounter.Setup(nAmount, false);
                BondCounter.DiscardToken();
            });
            delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
        }
        if (bondCount > 0)
        {
            Run.After(delay, () =>
            {
                pInfo.SetCash(income);
            });
            delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 1.5f;
        }
        Run.After(delay, () =>
        {
            zfMonoBehaviourSingleton<DataHolder>.@_.UpdateSinglePortfolio(playerId, portfolioCounter, splitPortfolioCounter, BondCounter.GetAmount(), commodityCounter);
            UpdatePositions(null).Done(() =>
            {
                def.Resolve();
            });
        });
        return def.Promise();
	}

    public Promise SellAllStocks(Guid playerId, int[] regularShares, int[] splitShares)
    {
        Deferred def = new Deferred();
        float delay = 0;
        PlayerInfo pInfo = zfMonoBehaviourSingleton<PlayerInfoController>.@_.GetPlayerInfo(playerId);
        // Indices 0–5 address portfolioCounter and 6–11 address splitPortfolioCounter[i - 6]; for
        // example, i = 8 gives split counter 2 and stock type 2. Both arrays need at least 6
        // entries.
        for(int i = 0; i < 12; i++)
        {
            StockCounter sc = i >= 6 ? splitPortfolioCounter[i - 6] : portfolioCounter[i];
            // This runs synchronously for all twelve counters, so each jumps to the given amount
            // before the first delayed discard plays.
            sc.Setup(i >= 6 ? splitShares[i-6] : regularShares[i], false);
            int regCount = sc.GetAmount();
            int stockType = i % 6;
            bool isSplit = i >= 6;
            for (int j = 1; j <= regCount; j++)
            {
                int nAmount = regCount - j;
                Run.After(delay, () =>
                {
                    sc.Setup(nAmount, false);
                    sc.DiscardToken();
                });
                delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
            }
            if (regCount > 0)
            {
                Run.After(delay, () =>
                {
                    // Cash is paid once per counter, after that counter's last discard, using
                    // GetCash for the whole amount.
                    pInfo.SetCash(GetCash(playerId, regCount, stockType, isSplit));
                });
                delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 1.5f;
            }
        }
        // Unlike the other sequences, this neither writes back to DataHolder nor re-lays out the
        // counters before resolving.
        Run.After(delay, () =>
        {
            def.Resolve();
        });
        return def.Promise();
    }

    /// <summary>
    /// Value per share comes from the advanced table when the AdvancedBoard rule is on, otherwise straight
    /// from the stock value; split shares pay double, and DrasticOptimist adds 1 per share after
    /// doubling. Example: 3 split shares at value 4 with DrasticOptimist give 3*4*2+3 = 27.
    /// </summary>
    private int GetCash(Guid playerId, int amount, int stockIndex, bool isSplit)
    {
        GameData<Game, garvoVo.Logic.SXP.Model.Player, Statistics> gameData = zfMonoBehaviourSingleton<GameHolderBase<Game, garvoVo.Logic.SXP.Model.Player, Statistics>>.@_.GetCurrentGameData();
        int income = 0;
        if (gameData.Data.OptionalRules[(int)OptionalRules.AdvancedBoard])
        {
            // With the AdvancedBoard rule, the StockValues entry is used as an index into that
            // stock's row of AdvancedStockValues. Without it, the entry itself is the per-share
            // value.
            income = amount * StockMovementController.AdvancedStockValues[stockIndex][gameData.Data.StockValues[stockIndex]];
        }
        else
        {
            income = amount * gameData.Data.StockValues[stockIndex];
        }
        if (isSplit)
        {
            income *= 2;
        }
        // A player holding GoldenGraham gets one extra per share, added after split doubling.
        if (gameData.Data.Players[playerId].Investors.Contains(InvestorType.GoldenGraham))
        {
            income += amount;
        }
        return income;
    }

	/// <summary>
	/// Downgrades the stock.
	/// </summary>
	/// <param name="playerID">Player I.</param>
	/// <param name="stockType">Stock type.</param>
	public Promise DowngradeStock (Guid playerID, StockType stockType, ref float delay) {
        // delay is shared with the caller: each call schedules its move at the current value and
        // then advances it by 0.65 duration, plus 0.5 more if a regular slot had to be opened, so
        // repeated calls play one after another.
        Deferred def = new Deferred();
		StockCounter splitStock = splitPortfolioCounter[(int)stockType];
		StockCounter regStock = portfolioCounter[(int)stockType];
		if(regStock.GetAmount() == 0)
		{
            UpdatePositions(new List<StockType>() { stockType });
            delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
        }
        Run.After(delay, () =>
        {
            // Amounts are read when the scheduled action runs, not when the method is called, so
            // earlier scheduled moves are taken into account.
            splitStock.Setup(splitStock.GetAmount() - 1, false);
            splitStock.AnimateTokenTo(regStock.transform).Done(() =>
            {
                regStock.Setup(regStock.GetAmount() + 1, false);
                def.Resolve();
            });
        });
        delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.65f;
        return def.Promise ();
	}

	/// <summary>
	/// Datas the update.
	/// </summary>
	/// <param name="playerID">Player I.</param>
	public void DataUpdate (Guid playerID) {
		// Pushes every counter's current amount for playerID into DataHolder. It must run after
		// the counters are updated, as AddTokenToPortfolio does once a token lands.
		zfMonoBehaviourSingleton<DataHolder>.@_.UpdateSinglePortfolio (playerID, portfolioCounter, splitPortfolioCounter, BondCounter.GetAmount(), commodityCounter);
	}

    public void ActivateSelling(bool activate, bool all = true)
    {
        // Regular counters follow activate directly. Split counters are activated only when all is
        // also true, and are deactivated otherwise.
        for(int i = 0; i < portfolioCounter.Count; i++)
        {
            if (activate)
            {
                portfolioCounter[i].Activate();
            }
            else {
                portfolioCounter[i].Deactivate();
            }
        }
        for (int i = 0; i < splitPortfolioCounter.Count; i++)
        {
            if (activate && all)
            {
                splitPortfolioCounter[i].Activate();
            } else
            {
                splitPortfolioCounter[i].Deactivate();
            }
        }
		// Raises the panel 23 units while selling is on and returns it to zero when it is switched
		// off.
		Go.to (GetComponent<RectTransform> (), zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f, new GoTweenConfig ().vector2Prop ("anchoredPosition", activate ? Vector2.up * 23f : Vector2.zero).setEaseType (GoEaseType.SineIn));
    }

	/// <summary>
	/// Gets the stock counter.
	/// </summary>
	/// <returns>The stock counter.</returns>
	/// <param name="stockIndex">Stock index.</param>
	public StockCounter GetPortfolioStock (int stockIndex, bool onlyFull = false) {
        // With onlyFull set and no shares of that stock held, the Unknown counter is returned
        // instead, carrying the requested stock's DragPrefab.
        if(onlyFull && portfolioCounter[stockIndex].GetAmount() <= 0)
        {
            portfolioCounter[(int)StockType.Unknown].DragPrefab = portfolioCounter[stockIndex].DragPrefab;
            return portfolioCounter[(int)StockType.Unknown];
        }
		return portfolioCounter [stockIndex];
	}

	/// <summary>
	/// Gets the split stock counter.
	/// </summary>
	/// <returns>The split stock counter.</returns>
	/// <param name="stockIndex">Stock index.</param>
	public StockCounter GetSplitPortfolioStock (int stockIndex, bool onlyFull = false) {
        // The same fallback for split shares returns the entry at index 6 of the split list, after
        // giving it the requested counter's DragPrefab.
        if (onlyFull && splitPortfolioCounter[stockIndex].GetAmount() <= 0)
        {
            splitPortfolioCounter[6].DragPrefab = splitPortfolioCounter[stockIndex].DragPrefab;
            return splitPortfolioCounter[6];
        }
		return splitPortfolioCounter [stockIndex];
	}

	/// <summary>
	/// Gets the commodity counter.
	/// </summary>
	/// <returns>The commodity counter.</returns>
	/// <param name="commodityIndex">Commodity index.</param>
	public StockCounter GetCommodityCounter (int commodityIndex) {
		return commodityCounter[commodityIndex];
	}

    private Vector2[] GetPortfolioPositions(int count)
    {
        Vector2[] pos = new Vector2[count];
        // Centres count points 50 units apart at y = -10. Example: count 3 gives perPos -50 and x
        // values -50, 0, 50.
        float perPos = (count - 1) * -25;
        for(int i = 0; i < count; i++)
        {
            pos[i] = new Vector2(perPos + (i * 50), -10);
        }
        return pos;
    }

    /// <summary>
    /// Points on a circle of radius 3990 around (0,-4000), so only a thin top slice is used and y
    /// stays near -10. Angles are in radians and step by the smaller of 0.015 and (1.69 -
    /// 1.452)/count.
    /// </summary>
    private List<Vector2> GetRadialPositions(int count)
    {
        Vector2 radialOrigin = Vector2.up * -4000;
        float radius = 3990;
        float endAngle = 1.452f;
        float startAngle = 1.69f;
        float maxDelta = 0.015f;

        List<Vector2> results = new List<Vector2>();

        if (count > 0)
        {
            // Up to 15 points the step is 0.015, about 60 units apart (3990 × 0.015). From 16
            // points the step shrinks so the arc never spans more than the range from 1.452 to
            // 1.69.
            float delta = Mathf.Min((startAngle - endAngle) / count, maxDelta);
            float center = endAngle + (startAngle - endAngle) * 0.5f;
            // Starts half the spread above the centre and decreases the angle per point, so the
            // points run left to right. Example: count 3 gives angles 1.586, 1.571 and 1.556, with
            // x about -61, -1 and 59.
            float angle = center + ((count - 1) / 2f) * delta;
            for (int i = 0; i < count; i++)
            {
                float x = radialOrigin.x + radius * Mathf.Cos(angle - delta * i);
                float y = radialOrigin.y + radius * Mathf.Sin(angle - delta * i);
                results.Add(new Vector2(x, y));
            }
        }
        return results;
    }
}

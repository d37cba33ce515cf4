/*
 * Drives the stock market panel: for each stock it shows a forecast label, a price readout, up and
 * down arrows and a knowledge marker, plus a row of prediction tiles and full-screen showcase
 * animations for dividends, splits and bankruptcies. Per-stock arrays are read by casting
 * StockType to int or by a shared loop index, so the serialized arrays must be in StockType order
 * and parallel. Setup puts everything into the hidden "??" state. UpdateForeCast rebuilds the
 * labels from the active player's known forecasts and the public forecast, and RevealForecast
 * animates a single stock. Animated methods return a Promise that is resolved from the last tween
 * or timer callback, so callers can chain steps.
 */
using System.Collections.Generic;
using garvoVo.Logic.SXP;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP.Controller;
using Assets._GarvoVoSharedScripts.Helpers;
using _GarvoVoLibs;

using Promises;
using UnityEngine;
using UnityEngine.UI;

public class StockMarketInfoController : zfMonoBehaviourSingleton<StockMarketInfoController>
{
	/// <summary>
	/// bustColor is used for bust labels and the down arrow, growColor for grow and dividend labels
	/// and the up arrow, and secretColor for hidden labels and for both arrows when the direction
	/// is unknown.
	/// </summary>
	[SerializeField] private Color bustColor;
	[SerializeField] private Color secretColor;
	[SerializeField] private Color growColor;
	/// <summary>
	/// foreCasts, positions, upArrows and downArrows are parallel per-stock arrays. Loops run to
	/// foreCasts.Length and use the same index into the others, so those arrays must be at least as
	/// long.
	/// </summary>
	[SerializeField] private Text[] foreCasts;
	[SerializeField] private Text[] positions;
	[SerializeField] private Image[] upArrows;
	[SerializeField] private Image[] downArrows;
	/// <summary>
	/// Some callers index this array by (int)StockType. UpdateForeCast instead matches each entry's
	/// stockType field and reuses its position for the label arrays, so both orders must agree.
	/// </summary>
	[SerializeField] private StockMarketInfo[] stockMarketInfos;
	[SerializeField] private CanvasGroup darken;
    /// <summary>
    /// Each tile is paired by index with game.Data.ForecastTypes, so that list must have at least
    /// predictions.Length entries whenever it is not null.
    /// </summary>
    [SerializeField] private Prediction[] predictions;
    /// <summary>
    /// markerTween and markerContent are per-stock markers. The content shows publicSprite or
    /// marthaSprite and is moved with the "Enter" and "Exit" transitions.
    /// </summary>
    [SerializeField] private zfUGUITweener[] markerTween;
    [SerializeField] private Image[] markerContent;
    [SerializeField] private Sprite publicSprite;
    [SerializeField] private Sprite marthaSprite;
    /// <summary>
    /// One showcase canvas and one big-screen set per stock, both indexed by (int)StockType in
    /// ShowShowCase and the animations.
    /// </summary>
    [SerializeField] private CanvasGroup[] stockShowCase;
    [SerializeField] private StockBigScreen[] stockBigScreens;
    [SerializeField] private CanvasGroup bondShowCase;
    [SerializeField] private CanvasGroup bondInfo;
    [SerializeField] private CanvasGroup commodityInfo;
    [SerializeField] private zfUGUITweener loudLucyTween;

    /// <summary>
    /// Only Darken sets this. It changes at once, before the fade finishes.
    /// </summary>
    public bool IsDark;

    #region Setup
    /// <summary>
    /// Resets every stock and every label to the hidden state, refreshes the prediction tiles and
    /// clears the dark overlay. Call it before the other update methods, because they assume the
    /// markers and showcases start from this state.
    /// </summary>
    public void Setup()
	{
		for (int i = 0; i < stockMarketInfos.Length; i++)
		{
			stockMarketInfos[i].Setup();
		}

        var game = GameHolder.Instance.GetCurrentGameData();
        // The bond and commodity overlays are hidden instantly, with no tween, so nothing fades
        // out at the start of a game.
        bondShowCase.alpha = 0;
        bondInfo.alpha = 0;
        commodityInfo.alpha = 0;

        for (int i = 0; i < foreCasts.Length; i++)
		{
			// "??" is the same text GetForeCastString returns for an unknown type, so hidden and
			// unknown look the same.
			foreCasts[i].text = "??";
            foreCasts[i].color = secretColor;
            // With AdvancedBoard set, the shown price is read from the advanced table, indexed
            // first by stock and then by the stored step. Otherwise the raw step is shown. The
            // stored step must be a valid index into that stock's row.
            positions[i].text = game.Data.OptionalRules[(int)OptionalRules.AdvancedBoard] ? StockMovementController.AdvancedStockValues[i][game.Data.StockValues[i]] + "" : game.Data.StockValues[i] + "";
            // Both arrows visible in secretColor is the "direction unknown" state. ArrowType 0
            // produces the same look.
            upArrows[i].color = secretColor;
            upArrows[i].enabled = true;
            downArrows[i].color = secretColor;
            downArrows[i].enabled = true;
            // Markers are sent out through their exit transition rather than hidden outright.
            markerTween[i].StartTransition("Exit");
            stockShowCase[i].alpha = 0;
		}

        // reset=true clears the dark flag on every tile, so no forecast from an earlier game still
        // counts as used.
        UpdatePredictions(true);
        Darken(false);
    }
    #endregion

    /// <summary>
    /// Returns the label's transform so other code can use it as a position, for example as a
    /// target for a moving object.
    /// </summary>
    public Transform GetForeCastText(StockType stockType)
	{
		return foreCasts[(int)stockType].transform;
	}

    public void UpdateHighlight()
	{
        for (int i = 0; i < stockMarketInfos.Length; i++)
        {
			stockMarketInfos[i].UpdateHighlight();
        }
	}

    public void Darken(bool dark)
	{
        IsDark = dark;
        // Fades the overlay over 0.5 s to alpha 1 or 0.
        Go.to(darken, 0.5f, new GoTweenConfig().floatProp("alpha", dark ? 1 : 0));
	}

	#region UpdatePredictions
	/// <summary>
	/// When ForecastTypes is null nothing changes, and the forecast roll is not updated either.
	/// Without reset, tiles keep their current dark flags and only their forecast type is replaced.
	/// </summary>
	public void UpdatePredictions(bool reset = false)
	{
		var game = GameHolder.Instance.GetCurrentGameData();
		if (game.Data.ForecastTypes != null)
		{
			for (int i = 0; i < predictions.Length; i++)
			{
				predictions[i].SetPrediction(game.Data.ForecastTypes[i]);
				if (reset)
				{
                 	predictions[i].SetDark(false);
				}
			}

            // === Forecastroll ===
            zfMonoBehaviourSingleton<ForeCastRollController>._.SetForeCast(game.Data.ForecastTypes);
		}
	}

    /// <summary>
    /// Same as UpdatePredictions but takes the list from the caller instead of game data, and
    /// always clears the dark flags. The list needs at least predictions.Length entries.
    /// </summary>
    public void TutorialUpdatePredictions(List<ForecastType> forecasts)
    {
        for (int i = 0; i < predictions.Length; i++)
        {
            predictions[i].SetPrediction(forecasts[i]);
            predictions[i].SetDark(false);
        }

        // === Forecastroll ===
        zfMonoBehaviourSingleton<ForeCastRollController>._.SetForeCast(forecasts);
    }
    #endregion

    #region UpdateStocks
    /// <summary>
    /// With AdvancedBoard, stockValue is a step into the advanced table. For example, stockValue 3
    /// shows AdvancedStockValues[stock][3]. Without the rule it shows "3".
    /// </summary>
    public void UpdatePosition(StockType stockType, int stockValue)
    {
        var game = GameHolder.Instance.GetCurrentGameData();
		positions[(int)stockType].text = game.Data.OptionalRules[(int)OptionalRules.AdvancedBoard] ? StockMovementController.AdvancedStockValues[(int)stockType][stockValue] + "" : stockValue + "";
    }

	/// <summary>
	/// Rebuilds the whole panel for the active player. First everything is reset to hidden and all
	/// tiles are cleared. Then each of that player's known forecasts darkens one matching tile and
	/// fills its stock's label. The public forecast is applied last, so for the same stock it
	/// overwrites the player's own text, arrows and marker sprite.
	/// </summary>
	public void UpdateForeCast()
	{
		var game = GameHolder.Instance.GetCurrentGameData();
		// The active player is looked up by MainGameScreenManager.ActivePlayer. The Martha check
		// below compares against ActiveLocalPlayer instead.
		var activePlayer = game.Data.Players[MainGameScreenManager.Instance.ActivePlayer];

		for (int i = 0; i < foreCasts.Length; i++)
		{
			foreCasts[i].text = "??";
            foreCasts[i].color = secretColor;
            positions[i].text = game.Data.OptionalRules[(int)OptionalRules.AdvancedBoard] ? StockMovementController.AdvancedStockValues[i][game.Data.StockValues[i]] + "" : game.Data.StockValues[i] + "";
            upArrows[i].color = secretColor;
            upArrows[i].enabled = true;
            downArrows[i].color = secretColor;
            downArrows[i].enabled = true;
            markerTween[i].StartTransition("Exit");
		}

		for (int i = 0; i < predictions.Length; i++)
		{
			predictions[i].SetDark(false);
		}

		// Each known forecast uses up exactly one tile. The GetDark check and the break ensure
		// that two forecasts of the same type darken two different tiles. For example, two Grow2
		// entries with tiles [Grow2, Bust1, Grow2] darken tiles 0 and 2.
		for (int i = 0; i < activePlayer.KnownForecasts.Count; i++)
		{
			for (int j = 0; j < game.Data.ForecastTypes.Count; j++)
			{
				if (game.Data.ForecastTypes[j] == activePlayer.KnownForecasts[i].ForecastType && !predictions[j].GetDark())
				{
					predictions[j].SetDark(true);
					break;
				}
			}

			// The match is on the entry's stockType field, so j is the position in
			// stockMarketInfos and also the index into the label arrays.
			for (int j = 0; j < stockMarketInfos.Length; j++)
			{
				if (activePlayer.KnownForecasts[i].StockType == stockMarketInfos[j].stockType)
				{
					foreCasts[j].text = GetForeCastString(activePlayer.KnownForecasts[i].ForecastType);
                    foreCasts[j].color = GetForeCastColor(activePlayer.KnownForecasts[i].ForecastType);

                    // ArrowType maps the forecast as follows. 1 (grow) leaves only the up arrow,
                    // in growColor. -1 (bust) leaves only the down arrow, in bustColor. 0
                    // (dividend or unknown) keeps both arrows in secretColor. For example, Bust2
                    // gives -1: the up arrow is disabled and the down arrow is bustColor.
                    int arrowType = ArrowType(activePlayer.KnownForecasts[i].ForecastType);
                    upArrows[j].color = arrowType == 0 ? secretColor : growColor;
                    upArrows[j].enabled = arrowType == -1 ? false : true;
                    downArrows[j].color = arrowType == 0 ? secretColor : bustColor;
                    downArrows[j].enabled = arrowType == 1 ? false : true;

                    // A forecast the player knows with Onlyknowledge set gets the Martha marker.
                    if (activePlayer.KnownForecasts[i].Onlyknowledge)
                    {
                        markerContent[j].sprite = marthaSprite;
                        markerTween[j].StartTransition("Enter");
                    }
                    else
                    {
                        // Otherwise the code checks every other player in PlayerGuidsSorted,
                        // skipping ActiveLocalPlayer. If one holds the MayknowMartha investor and
                        // an Onlyknowledge forecast for the same stock, the Martha marker is
                        // shown. If no one matches, the marker stays in the Exit state set by the
                        // reset above.
                        for (int k = 0; k < game.Data.PlayerGuidsSorted.Count; k++)
                        {
                            if (game.Data.PlayerGuidsSorted[k] != MainGameScreenManager.Instance.ActiveLocalPlayer)
                            {
                                var player = game.Data.Players[game.Data.PlayerGuidsSorted[k]];
                                if (player.Investors.Contains(InvestorType.MayknowMartha))
                                {
                                    for (int l = 0; l < player.KnownForecasts.Count; l++)
                                    {
                                        if (player.KnownForecasts[l].StockType == activePlayer.KnownForecasts[i].StockType && player.KnownForecasts[l].Onlyknowledge)
                                        {
                                            markerContent[j].sprite = marthaSprite;
                                            markerTween[j].StartTransition("Enter");
                                        }
                                    }
                                }
                            }
                        }
                    }
				}
			}
		}

		// The public forecast darkens one more matching tile under the same first-unused rule as
		// the known forecasts.
		if (game.Data.PublicForecast != null)
		{
			for (int i = 0; i < game.Data.ForecastTypes.Count; i++)
			{
				if (game.Data.ForecastTypes[i] == game.Data.PublicForecast.ForecastType && !predictions[i].GetDark())
				{
					predictions[i].SetDark(true);
					break;
				}
			}

			for (int i = 0; i < stockMarketInfos.Length; i++)
			{
				if (game.Data.PublicForecast.StockType == stockMarketInfos[i].stockType)
				{
					foreCasts[i].text = GetForeCastString(game.Data.PublicForecast.ForecastType);
                    foreCasts[i].color = GetForeCastColor(game.Data.PublicForecast.ForecastType);

                    int arrowType = ArrowType(game.Data.PublicForecast.ForecastType);
                    upArrows[i].color = arrowType == 0 ? secretColor : growColor;
                    upArrows[i].enabled = arrowType == -1 ? false : true;
                    downArrows[i].color = arrowType == 0 ? secretColor : bustColor;
                    downArrows[i].enabled = arrowType == 1 ? false : true;

                    // Setting publicSprite here replaces a Martha marker set earlier for the same
                    // stock.
                    markerContent[i].sprite = publicSprite;
                    markerTween[i].StartTransition("Enter");
				}
			}
		}
	}
    #endregion

    #region AddCards
    /// <summary>
    /// Turns the card into a token and reparents it under the label's parent. It then tweens the
    /// card to local zero, which is that parent's origin, despawns it through TrashMan and
    /// resolves. The stock's glow is switched on here and not switched off in this method.
    /// </summary>
    public Promise AddCardToForecast(CardDragController card, StockType stocktype)
	{
		var deferred = new Deferred();

        card.CardToToken(false);
		// SetParent keeps the world position by default, so the card starts where it was on screen
		// and the tween moves it from there.
		card.transform.SetParent(foreCasts[(int)stocktype].transform.parent);

		stockMarketInfos[(int)stocktype].Glow(true);

		Go.to(card.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().localPosition(Vector3.zero).onComplete(goTween =>
		{
			TrashMan.despawn(card.gameObject);
			deferred.Resolve();
		}));

        return deferred.Promise();
	}
    #endregion

    #region Stocks
    public StockMarketInfo GetStockInfo(StockType stockType)
    {
        return stockMarketInfos[(int)stockType];
    }

    /// <summary>
    /// A sound plays only when isAction is set, chosen by moveUp. The movement itself and its
    /// promise come from the stock's info entry.
    /// </summary>
    public Promise MoveStock(StockType stockType, int amount, bool moveUp, bool isAction = false)
    {
        if (isAction)
        {
            SoundManager.Instance.Play(moveUp ? "CardStockUp" : "CardStockDown");
        }

        return stockMarketInfos[(int)stockType].MoveStock(moveUp, amount);
    }

    public Promise FlashStock(StockType stockType, int amount)
    {
        return stockMarketInfos[(int)stockType].FlashStock(amount);
    }

    public void ResetStock(StockType stockType, bool afterSplit = false)
	{
		stockMarketInfos[(int)stockType].ResetStock(afterSplit);
	}
    #endregion

    #region Forecast Labels
    /// <summary>
    /// Returns every label to the hidden state with a 1 s punch-scale tween. The promise is
    /// resolved by a separate 1 s timer, not by the tweens.
    /// </summary>
    public Promise HideForecast()
    {
        var def = new Deferred();

        for (int i = 0; i < stockMarketInfos.Length; i++)
        {
            foreCasts[i].text = "??";
            foreCasts[i].color = secretColor;

            upArrows[i].color = secretColor;
            upArrows[i].enabled = true;
            downArrows[i].color = secretColor;
            downArrows[i].enabled = true;

            markerTween[i].StartTransition("Exit");

            // The local is declared inside the loop, so each completion callback resets its own
            // label's scale.
            var transform = foreCasts[i].transform;

            Go.to(transform, 1, new GoTweenConfig().scale(2).setEaseType(GoEaseType.Punch).onComplete(goTween =>
            {
                transform.localScale = Vector3.one;
            }));
        }

		// The timer matches the 1 s tween duration, so the promise resolves at about the time the
		// punch ends.
		Run.After(1f, () => 
		{
			def.Resolve();
		});

        return def.Promise();
    }

    /// <summary>
    /// Lucy's panel enters, and a timer sends it out after 2.5 GUI durations. Nothing waits on
    /// this, so callers are not blocked.
    /// </summary>
    public void ShowLoudLucy()
    {
        loudLucyTween.StartTransition("Enter");
        SoundManager.Instance.Play("InvestorAnnouncement");
        Run.After(ParameterHolder._.GUIMovementDuration * 2.5f, () =>
        {
            loudLucyTween.StartTransition("Exit");
        });
    }

    /// <summary>
    /// Flashes the stock three times and then shows one forecast with a punch tween of scale 4. The
    /// promise resolves when that tween completes. Unlike UpdateForeCast it does not reset other
    /// stocks. If both martha and isPublic are set, the public sprite wins because it is assigned
    /// second.
    /// </summary>
    public Promise RevealForecast(ForecastPair forecastPair, bool martha = false, bool isPublic = false)
    {
        var def = new Deferred();
        var game = GameHolder._.GetCurrentGameData();
		var index = (int)forecastPair.StockType;
        var stockInfo = stockMarketInfos[(int)forecastPair.StockType];

        // A public reveal plays Lucy's announcement in place of the market sound.
        if (isPublic)
        {
            ShowLoudLucy();
        }
        else
        {
            SoundManager.Instance.Play("StockmarketStarts");
        }

        stockInfo.FlashStock(3).Done(() =>
        {
            // Darkens the first still-light tile of the same type, the same rule UpdateForeCast
            // uses.
            for (int i = 0; i < game.Data.ForecastTypes.Count; i++)
            {
                if (game.Data.ForecastTypes[i] == forecastPair.ForecastType && !predictions[i].GetDark())
                {
                    predictions[i].SetDark(true);
                    break;
                }
            }

            foreCasts[index].text = GetForeCastString(forecastPair.ForecastType);
            foreCasts[index].color = GetForeCastColor(forecastPair.ForecastType);

            var arrowType = ArrowType(forecastPair.ForecastType);
            upArrows[index].color = arrowType == 0 ? secretColor : growColor;
            upArrows[index].enabled = arrowType == -1 ? false : true;
            downArrows[index].color = arrowType == 0 ? secretColor : bustColor;
            downArrows[index].enabled = arrowType == 1 ? false : true;

            Db.LogWarning("Reveal: " + forecastPair.ForecastType.ToString() + " " + forecastPair.StockType.ToString());

            if (martha)
            {
                markerContent[index].sprite = marthaSprite;
                markerTween[index].StartTransition("Enter");
            }

            if (isPublic)
            {
                markerContent[index].sprite = publicSprite;
                markerTween[index].StartTransition("Enter");
            }

            Go.to(foreCasts[index].transform, 1, new GoTweenConfig().scale(4).setEaseType(GoEaseType.Punch).onComplete(goTween =>
            {
                foreCasts[index].transform.localScale = Vector3.one;
                def.Resolve();
            }));

        });
        return def.Promise();
    }

    #endregion

    #region Big Screen
    /// <summary>
    /// Editor context-menu hooks that run each animation on a fixed stock, with dividend amount 2.
    /// The returned promise is ignored.
    /// </summary>
    [ContextMenu("TestDividend") ]
    public void TextDividendt()
    {
        DividendAnimation(StockType.CosmicComputers, 2);
    }

    /// <summary>
    /// Shows the showcase, activates one dividend object chosen by amount and fades in the dividend
    /// canvas over a third of a GUI duration. It then bounces the object to scale 1.5, waits one
    /// duration, hides the showcase and resolves. amount must be 1, 2 or 3, because any other value
    /// leaves actualdiv null when SetActive is called.
    /// </summary>
    public Promise DividendAnimation(StockType stock, int amount)
    {
        var def = new Deferred();

        SoundManager.Instance.Play("EventSharePay");

        ShowShowCase(stock, true).Done(() =>
        {
            var bigscreen = stockBigScreens[(int)stock];

            // All three objects are deactivated first, so only the chosen one is visible.
            bigscreen.Dividend1.SetActive(false);
            bigscreen.Dividend2.SetActive(false);
            bigscreen.Dividend3.SetActive(false);

            GameObject actualdiv = null;

            switch (amount)
            {
                case 1:
                    actualdiv = bigscreen.Dividend1;
                    break;
                case 2:
                    actualdiv = bigscreen.Dividend2;
                    break;
                case 3:
                    actualdiv = bigscreen.Dividend3;
                    break;
            }

            actualdiv.SetActive(true);

            Go.to(bigscreen.DividendCanvas, ParameterHolder._.GUIMovementDuration / 3, new GoTweenConfig().floatProp("alpha", 1).onComplete(tween =>
            {
				Go.to(actualdiv.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(new Vector3(1.5f, 1.5f, 1.5f)).setEaseType(GoEaseType.BounceOut).onComplete(goTween =>
				{
					// Duration / 2 * 2 is one full GUI duration. For example, 0.6 gives 0.6.
					Run.After(ParameterHolder._.GUIMovementDuration / 2 * 2, () =>
					{
                        ShowShowCase(stock, false).Done(() =>
                        {
                            def.Resolve();
                        });
					});
				}));
            }));
        });
        return def.Promise();
    }

    [ContextMenu("TestSplit")]
    public void TextSplit()
    {
        SplitAnimation(StockType.CosmicComputers);
    }

    /// <summary>
    /// After the showcase appears, the central logo is shaken for three GUI durations. Then the
    /// split canvas appears, and the logo and its copy bounce apart to x -170 and x 170 while the
    /// split labels move into place. Two durations later the showcase hides and the promise
    /// resolves.
    /// </summary>
    public Promise SplitAnimation(StockType stock)
    {
        var def = new Deferred();

        ShowShowCase(stock, true).Done(() =>
        {
			SoundManager.Instance.Play("SplitBuildUp");
            var bigscreen = stockBigScreens[(int)stock];

            StartCoroutine(AnimationHelper.Shake(bigscreen.CentralLogo.transform, 5, ParameterHolder._.GUIMovementDuration * 3, () =>
            {
				// The build-up clip is stopped explicitly before the explode clip plays.
				SoundManager.Instance.Stop("SplitBuildUp");
                SoundManager.Instance.Play("SplitExplode");

                bigscreen.SplitCanvas.alpha = 1;
                bigscreen.CentralLogoCopy.SetActive(true);

                Go.to(bigscreen.CentralLogo.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().localPosition(new Vector3(-170, 36.7f, 0)).setEaseType(GoEaseType.BounceOut));
                Go.to(bigscreen.CentralLogoCopy.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().localPosition(new Vector3(170, 36.7f, 0)).setEaseType(GoEaseType.BounceOut));

                Go.to(bigscreen.TopSplit.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().localPosition(new Vector3(-170, 68f, 0)).setEaseType(GoEaseType.BounceOut));
                // All four tweens share one duration, so only the bottom label's completion drives
                // the rest of the chain.
                Go.to(bigscreen.BottomSplit.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().localPosition(new Vector3(180, 3.2f, 0)).setEaseType(GoEaseType.BounceOut).onComplete(goTween =>
                {
					Run.After(ParameterHolder._.GUIMovementDuration * 2, () =>
					{
						ShowShowCase(stock, false).Done(() =>
						{
							def.Resolve();
						});
					});
                }));
            }));
        });
        return def.Promise();
    }

    [ContextMenu("TestBankrupty")]
    public void TextBankrupty()
    {
        BankruptcyAnimation(StockType.CosmicComputers);
    }

    /// <summary>
    /// Opens the bin lid by rotating it -90 over two GUI durations. Half a duration later the
    /// central logo, left logo, right logo and text each fly along a Bezier curve into the bin and
    /// shrink to zero. The text's completion closes the lid, then after half a duration the
    /// showcase hides and the promise resolves.
    /// </summary>
    public Promise BankruptcyAnimation(StockType stock)
    {
        var def = new Deferred();

        ShowShowCase(stock, true).Done(() =>
        {
            var bigscreen = stockBigScreens[(int)stock];

            Go.to(bigscreen.TrashCanvas, ParameterHolder._.GUIMovementDuration / 2, new GoTweenConfig().floatProp("alpha", 1));

            Go.to(bigscreen.TopTrash.transform, ParameterHolder._.GUIMovementDuration * 2, new GoTweenConfig().localRotation(new Vector3(0, 0, -90)).setEaseType(GoEaseType.BounceOut).onComplete(tween =>
            {
                SoundManager.Instance.Play("Bankruptcy");
                Run.After(ParameterHolder._.GUIMovementDuration / 2, () =>
                {
                    // Every curve uses a control point 150 world units above the bin, so each
                    // piece arcs up before dropping in.
                    StartCoroutine(AnimationHelper.AnimateBezier(bigscreen.CentralLogo.transform, bigscreen.CentralLogo.transform.position, bigscreen.BottomTrash.transform.position + new Vector3(0, 150, 0), bigscreen.BottomTrash.transform.position, ParameterHolder._.GUIMovementDuration, null));
                    Go.to(bigscreen.CentralLogo.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(Vector3.zero));

                    // The starts are staggered at 0, 0.2, 0.4 and 0.6 of a GUI duration. With a
                    // duration of 1 s, the text starts at 0.6 s and finishes at 1.6 s.
                    Run.After(ParameterHolder._.GUIMovementDuration / 10 * 2, () =>
                    {
						StartCoroutine(AnimationHelper.AnimateBezier(bigscreen.LeftLogo.transform, bigscreen.LeftLogo.transform.position, bigscreen.BottomTrash.transform.position + new Vector3(0, 150, 0), bigscreen.BottomTrash.transform.position, ParameterHolder._.GUIMovementDuration, null));
						Go.to(bigscreen.LeftLogo.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(Vector3.zero));
                    });

                    Run.After(ParameterHolder._.GUIMovementDuration / 10 * 4, () =>
                    {
						StartCoroutine(AnimationHelper.AnimateBezier(bigscreen.RightLogo.transform, bigscreen.RightLogo.transform.position, bigscreen.BottomTrash.transform.position + new Vector3(0, 150, 0), bigscreen.BottomTrash.transform.position, ParameterHolder._.GUIMovementDuration, null));
						Go.to(bigscreen.RightLogo.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(Vector3.zero));
                    });

                    Run.After(ParameterHolder._.GUIMovementDuration / 10 * 6, () =>
                    {
						StartCoroutine(AnimationHelper.AnimateBezier(bigscreen.TextObject.transform, bigscreen.TextObject.transform.position, bigscreen.BottomTrash.transform.position + new Vector3(0, 150, 0), bigscreen.BottomTrash.transform.position, ParameterHolder._.GUIMovementDuration, null));
                        // Only the text's scale tween has a completion, so it is the last piece
                        // and the one that closes the lid.
                        Go.to(bigscreen.TextObject.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(Vector3.zero).onComplete(goTween =>
                        {
                            SoundManager.Instance.Play("TrashClose");
							Go.to(bigscreen.TopTrash.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().localRotation(Vector3.zero).setEaseType(GoEaseType.BounceOut).onComplete(closeTween => { 
                            
                                Run.After(ParameterHolder._.GUIMovementDuration / 2, () =>
                                {
                                    ShowShowCase(stock, false).Done(() =>
                                    {
                                        def.Resolve();
                                    });
                                });
                            }));
						}));
                    });
                });
            }));
        });
        return def.Promise();
    }

    /// <summary>
    /// The big screen is reset only when showing, which clears the previous animation before the
    /// screen becomes visible again. The fade takes half a GUI duration and resolves on completion.
    /// </summary>
    public Promise ShowShowCase(StockType stock, bool show)
    {
        var def = new Deferred();

        if (show)
        {
            stockBigScreens[(int)stock].ResetState();
        }

        Go.to(stockShowCase[(int)stock], ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0).onComplete(tween =>
        {
            def.Resolve();
        }));

        return def.Promise();
    }

    /// <summary>
    /// ShowBondShowCase, ShowBondInfo and ShowCommodityInfo use the same half-duration alpha fade
    /// as ShowShowCase, without resetting any state.
    /// </summary>
    public Promise ShowBondShowCase(bool show)
    {
        var def = new Deferred();

        Go.to(bondShowCase, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0).onComplete(tween =>
        {
            def.Resolve();
        }));

        return def.Promise();
    }

	public Promise ShowBondInfo(bool show = true)
	{
		var def = new Deferred();

		Go.to(bondInfo, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0).onComplete(tween =>
		{
			def.Resolve();
		}));

		return def.Promise();
	}

    public Promise ShowCommodityInfo(bool show = true)
	{
		var def = new Deferred();

		Go.to(commodityInfo, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", show ? 1 : 0).onComplete(tween =>
		{
			def.Resolve();
		}));

		return def.Promise();
	}

    #endregion

	#region Helper
	/// <summary>
	/// Busts map to negative numbers, grows to positive ones and dividends to one to three "$"
	/// signs. Any other value falls back to the hidden "??" text.
	/// </summary>
	public string GetForeCastString(ForecastType forecast)
	{
		switch (forecast)
		{
			case ForecastType.Bust1:
				return "-1";
			case ForecastType.Bust2:
				return "-2";
			case ForecastType.Bust3:
				return "-3";
			case ForecastType.Bust4:
				return "-4";
			case ForecastType.Dividend1:
                return "$";
			case ForecastType.Dividend2:
                return "$$";
			case ForecastType.Dividend3:
                return "$$$";
			case ForecastType.Grow1:
				return "+1";
			case ForecastType.Grow2:
				return "+2";
			case ForecastType.Grow3:
				return "+3";
			case ForecastType.Grow4:
				return "+4";
			case ForecastType.Grow5:
				return "+5";
			default:
				return "??";
		}
	}

	/// <summary>
	/// Dividends share growColor with grows. Types not listed get secretColor, matching the hidden
	/// look.
	/// </summary>
	public Color GetForeCastColor(ForecastType forecast)
	{
		switch (forecast)
		{
			case ForecastType.Bust1:
            case ForecastType.Bust2:
            case ForecastType.Bust3:
            case ForecastType.Bust4:
				return bustColor;
            case ForecastType.Dividend1:
            case ForecastType.Dividend2:
            case ForecastType.Dividend3:
                return growColor;
			case ForecastType.Grow1:
			case ForecastType.Grow2:
			case ForecastType.Grow3:
			case ForecastType.Grow4:
			case ForecastType.Grow5:
				return growColor;
            default:
                return secretColor;
		}
	}

    /// <summary>
    /// Returns -1 for busts, 1 for grows and 0 for dividends or any other value. Callers read 0 as
    /// both arrows shown in secretColor.
    /// </summary>
    private int ArrowType(ForecastType forecast)
    {
        switch (forecast)
        {
            case ForecastType.Bust1:
            case ForecastType.Bust2:
            case ForecastType.Bust3:
            case ForecastType.Bust4:
                return -1;
            case ForecastType.Dividend1:
            case ForecastType.Dividend2:
            case ForecastType.Dividend3:
                return 0;
            case ForecastType.Grow1:
            case ForecastType.Grow2:
            case ForecastType.Grow3:
            case ForecastType.Grow4:
            case ForecastType.Grow5:
                return 1;
            default:
                return 0;
        }
			
    }
	#endregion
}

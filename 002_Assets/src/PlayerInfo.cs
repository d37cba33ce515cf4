/*
 * Drives one player's panel on the game screen: the name, avatar, a cash readout with a radial
 * gauge, investor tokens, phase markers, forecast icons and an alert bubble. Setup fills the panel
 * from a Player. When called with init true, it stores the player for the portfolio click and
 * zeroes the cash; later calls lay the panel out again and take cash straight from player.Cash.
 * Cash changes go through SetCash, whose coroutine animates the digits, the gauge and a floating
 * delta label. Most animated methods return a Promise that resolves when their tweens end, so
 * callers can chain them. The Show*Marker methods share one pulse coroutine, which the pulsing
 * flag keeps single.
 */
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour
{

	/// <summary>
	/// Counts thousands, as the "k" suffix on the readout and the ×1000 on the delta label show; it
	/// is written only by Setup and at the end of AnimateCash.
	/// </summary>
	public int CurrentCash { get; private set; }

	// The total the cash animations under way end on; CurrentCash reaches it when the last ends.
	private int targetCash;

	[SerializeField]
	private RawImage avatar;

	[SerializeField]
	private Text playerName;

	[SerializeField]
	private Text cash;

	[SerializeField]
	private Transform radialCashMarker;

	[SerializeField]
	private Sprite portfolioFrame;

	[SerializeField]
	private Sprite priceFrame;

	[SerializeField]
	private RectTransform investorSlot_1;

	[SerializeField]
	private RectTransform investorSlot_2;

	[SerializeField]
	private Color activeColor;

	[SerializeField]
	private Color inactiveColor;

	[SerializeField]
	private CanvasGroup feeAlert;
	[SerializeField]
	private Image fee1K;
	[SerializeField]
	private Image fee2K;
	[SerializeField]
	private Image fee3K;

	[SerializeField]
	private Text cashAnim;

	[SerializeField]
	private Transform bankNote;

	[SerializeField]
	private float startY;

	[SerializeField]
	private CanvasGroup infoContainer;

	[SerializeField]
	private SmallPortfolioInfo smallPortfolio;

	[SerializeField]
	private SmallCommoditiesInfo smallCommodities;

	[SerializeField]
	private SmallKnowledgeInfo smallKnowledge;

	[SerializeField]
	private NavigationFX navigation;

	[SerializeField]
	private CanvasGroup supply_1;

	[SerializeField]
	private CanvasGroup supply_2;

	[SerializeField]
	private CanvasGroup demand_1;

	[SerializeField]
	private CanvasGroup action_1;
    
	[SerializeField]
	private CanvasGroup selling_1;

	[SerializeField]
	private Image firstIndicator;

	[SerializeField]
	private RectTransform alertBubble;

	[SerializeField]
	private Image[] alertIcons;

	[SerializeField]
	private Text alertText;

	[SerializeField]
	private CanvasGroup foreCast_1;

	[SerializeField]
	private CanvasGroup foreCast_2;

	/// <summary>
	/// Counts ShowForecast calls since the last ResetForeCasts; it picks which of the two forecast
	/// slots gets filled.
	/// </summary>
	private int shownForeCasts;

	void Awake()
	{
		// Clicking anywhere on the panel opens this player's portfolio. It relies on playerData,
		// so Setup with init true must run before the first click.
		GetComponent<Button>().onClick.AddListener(() =>
		{
			ShowPortfolio();
		});
	}

    public void UpdateSmallPortfolio(Player player)
    {
        smallPortfolio.Setup(player.Id);
    }

	/// <summary>
	/// Lays the panel out and refreshes it from player. With init true, it also resets the alert,
	/// the forecasts, the markers and the pulse, zeroes cash instead of reading player.Cash, and
	/// stores player for ShowPortfolio.
	/// </summary>
	public void Setup(Player player, Vector2 position, bool init)
	{
		float screenRes = (float)Screen.width / (float)Screen.height;
		RectTransform rect = GetComponent<RectTransform>();
		Vector2 targetPos = rect.anchoredPosition;

		if(init)
		{
			alertBubble.localScale = Vector3.zero;
			ResetForeCasts();
		}
        firstIndicator.enabled = GameHolder._.GetCurrentGameData().Data.PlayerOrder[0] == player.Id;
		// The aspect ratio 1.4 splits layouts. For example, 1920/1080 ≈ 1.78 hides the info
		// container and keeps the panel at startY, unless WideScreenScaleController reports wide
		// screen. Otherwise the container shows and the panel sits 175 units higher. Pulse repeats
		// this same test, so it bobs around the same resting height.
		if(screenRes > 1.4f && !WideScreenScaleController._.IsWideScreen)
		{
			infoContainer.alpha = 0;
			infoContainer.blocksRaycasts = false;
			infoContainer.interactable = false;
			infoContainer.GetComponent<ScrollRect>().enabled = false;
			targetPos.y = startY;
		}
		else
		{
			infoContainer.alpha = 1;
			infoContainer.blocksRaycasts = true;
			infoContainer.interactable = true;
			targetPos.y = startY + 175;

			smallPortfolio.Setup(player.Id);
			int smallCount = 0;
			bool commodities = false;
			bool knowledge = false;
            
            if(GameHolder._.GetCurrentGameData().Data.OptionalRules[(int)OptionalRules.CommoditiesAndTaxes])
            {
                smallCommodities.Setup(player.Id);
                commodities = true;
                smallCount++;
            }
            
			if(player.Id != MainGameScreenManager._.ActivePlayer)
            {
                smallKnowledge.Setup(player.Id);
                knowledge = true;
                smallCount++;
			}

			// Extra pages exist only when commodities are on or the player is not the active one.
			// The navigation count adds one for the portfolio page, so with both extras it gets 3.
			if(smallCount > 0)
			{
				infoContainer.GetComponent<ScrollRect>().enabled = true;
				navigation.Setup(smallCount + 1, commodities, knowledge);
				navigation.gameObject.SetActive(true);
				if(init)
				{
					smallPortfolio.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -77.5f);
				}
			}
			else
			{
				infoContainer.GetComponent<ScrollRect>().enabled = false;
				navigation.gameObject.SetActive(false);
				smallPortfolio.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -77.5f);
			}
		}
		rect.anchoredPosition = targetPos;
		playerName.text = player.Name;
		// Both fields are set together, so a later SetCash adds its delta to the shown value
		// rather than to a stale target.
		CurrentCash = targetCash = init ? 0 : player.Cash;
		radialCashMarker.localEulerAngles = Vector3.forward * CashToAngle(CurrentCash);
		cash.text = CurrentCash.ToString() + "k";

		if(init)
		{
			playerData = player;
			ProfilePicsRepo.Instance.GetProfilePic(player.ImageUrl)
				.Done((tuple) => 
			{
				avatar.texture = tuple.Item2;
			});

			supply_1.alpha = 0f;
			supply_2.alpha = 0f;
			demand_1.alpha = 0f;
			action_1.alpha = 0f;
			selling_1.alpha = 0f;
			feeAlert.alpha = 0f;
			cashAnim.GetComponent<CanvasGroup>().alpha = 0f;
			pulsing = false;
		}

		GetComponent<Image>().color = MainGameScreenManager._.ActivePlayer == player.Id ? activeColor : inactiveColor;

		// The children are gathered first, so enumerating the slots finishes before any despawn
		// changes them.
		List<Transform> investorSlots = new List<Transform>();
		foreach(Transform child in investorSlot_1)
		{
			investorSlots.Add(child);
		}
		foreach(Transform child in investorSlot_2)
		{
			investorSlots.Add(child);
		}
		foreach(Transform child in investorSlots)
		{
			TrashMan.despawn(child.gameObject);
		}

		// The first investor goes into slot 1; every later one goes into slot 2.
		for(int i = 0; i < player.Investors.Count; ++i)
		{
			GameObject investor = TrashMan.spawn(Prefabholder._.GetInvestorToken(player.Investors[i]));
			investor.transform.SetParent(i == 0 ? investorSlot_1 : investorSlot_2);
			investor.transform.localScale = Vector3.one;
			investor.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
		
		GameData<Game, Player, Statistics> gameData = GameHolder._.GetCurrentGameData();
		Player activePlayer = gameData.Data.Players[MainGameScreenManager._.ActivePlayer];
	}

	/// <summary>
	/// Shows the fee badge for type, then applies the fee through SetCash. F1K gives −1 and F2K
	/// gives −2; any other type gives −3. With brokerbernie the sign flips, so F2K adds 2. The
	/// promise resolves after the badge pops in, the cash change is started, a 0.75 pause passes
	/// and the badge fades out. It does not wait for the cash animation.
	/// </summary>
	public Promise FeeAlert(FeeType type, bool brokerbernie)
	{
		Deferred def = new Deferred();

		fee1K.enabled = type == FeeType.F1K;
		fee2K.enabled = type == FeeType.F2K;
		fee3K.enabled = type == FeeType.F3K;

		int fee = type == FeeType.F1K ? -1 : type == FeeType.F2K ? -2 : -3;

		if(brokerbernie)
		{
			InvestorController._.Show(InvestorType.BrokerBernie, false);
			fee = Math.Abs(fee);
		}

		feeAlert.transform.localScale = Vector3.zero;
		Go.to(feeAlert, ParameterHolder._.GUIMovementDuration * 0.125f, new GoTweenConfig().floatProp("alpha", 1f));
		Go.to(feeAlert.transform, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(0.45f).setEaseType(GoEaseType.BounceOut).onComplete((a) =>
      	{
			SetCash(fee);
			Run.After(ParameterHolder._.GUIMovementDuration * 0.75f, () => 
			{
				Go.to(feeAlert, ParameterHolder._.GUIMovementDuration * 0.25f, new GoTweenConfig().floatProp("alpha", 0f).onComplete((tween) =>
                {
                    def.Resolve();
                }));
			});
		}));

		return def.Promise();
	}

	private Player playerData;

	/// <summary>
	/// Ignored while MainGameScreenManager forbids interaction.
	/// </summary>
	public void ShowPortfolio()
	{
		if(MainGameScreenManager._.InteractionAllowed)
		{
			PortfolioController._.SwitchToPlayer(playerData.Id);
		}
	}

	public Color GetColor()
	{
		return activeColor;
	}

	public Sprite GetFrame()
	{
		return GetComponent<Image>().sprite;
	}

	public Sprite GetPortfolioFrame()
	{
		return portfolioFrame;
	}

	public Sprite GetPriceFrame()
	{
		return priceFrame;
	}

	public Texture GetAvatar()
	{
		return avatar.texture;
	}

	public string GetName()
	{
		return playerName.text;
	}

	/// <summary>
	/// Hands out the first supply marker while its alpha is exactly 1, and the second one
	/// otherwise. The chosen marker starts a 0.25 s fade, and its transform is returned for the
	/// caller to use.
	/// </summary>
	public Transform GetSupplyMarker()
	{
		if(supply_1.alpha == 1)
		{
			Go.to(supply_1, 0.25f, new GoTweenConfig().floatProp("alpha", 0));
			return supply_1.transform;
		}
		else
		{
			Go.to(supply_2, 0.25f, new GoTweenConfig().floatProp("alpha", 0));
			return supply_2.transform;
		}
	}

	public Transform GetDemandMarker()
	{
		Go.to(demand_1, 0.25f, new GoTweenConfig().floatProp("alpha", 0));
		return demand_1.transform;
	}

	public Transform GetActionMarker()
	{
		Go.to(action_1, 0.25f, new GoTweenConfig().floatProp("alpha", 0));
		return action_1.transform;
	}
	
	/// <summary>
	/// Sets both supply markers and the panel to the active or inactive colour; the child icon
	/// turns white or gray. The panel pulses only when the markers are both shown and active.
	/// </summary>
	public void ShowSupplyMarker(bool show, bool active)
	{
		supply_1.alpha = show ? 1 : 0;
		supply_2.alpha = show ? 1 : 0;

		supply_1.GetComponent<Image>().color = active ? activeColor : inactiveColor;
		supply_1.transform.GetChild(0).GetComponent<Image>().color = active ? Color.white : Color.gray;
		supply_2.GetComponent<Image>().color = active ? activeColor : inactiveColor;
		supply_2.transform.GetChild(0).GetComponent<Image>().color = active ? Color.white : Color.gray;

		GetComponent<Image>().color = active ? activeColor : inactiveColor;

		SetPulse(show && active);
	}

	public void ShowDemandMarker(bool show, bool active)
	{
		demand_1.alpha = show ? 1 : 0;
		demand_1.GetComponent<Image>().color = active ? activeColor : inactiveColor;
		demand_1.transform.GetChild(0).GetComponent<Image>().color = active ? Color.white : Color.gray;

		GetComponent<Image>().color = active ? activeColor : inactiveColor;

		SetPulse(show && active);
	}

	public void ShowActionMarker(bool show, bool active)
	{
		action_1.alpha = show ? 1 : 0;
		action_1.GetComponent<Image>().color = active ? activeColor : inactiveColor;
		action_1.transform.GetChild(0).GetComponent<Image>().color = active ? Color.white : Color.gray;

		GetComponent<Image>().color = active ? activeColor : inactiveColor;

		SetPulse(show && active);
	}

	public void ShowSellingMarker(bool show, bool active)
	{
		selling_1.alpha = show ? 1 : 0;
		selling_1.GetComponent<Image>().color = active ? activeColor : inactiveColor;
		selling_1.transform.GetChild(0).GetComponent<Image>().color = active ? Color.white : Color.gray;

		GetComponent<Image>().color = active ? activeColor : inactiveColor;

		SetPulse(show && active);
	}

	public void ShowFirstIndicator(bool show)
	{
		firstIndicator.enabled = show;
	}

	/// <summary>
	/// newCash is a change, not a total. A zero change resolves at once, with no sound and no
	/// animation; only gains play the coin sound.
	/// </summary>
	public Promise SetCash(int newCash)
	{
		Deferred def = new Deferred();

		if(newCash == 0)
		{
			def.Resolve();
		}
		else
		{
			if (newCash > 0) {
				SoundManager.Instance.Play("MoneyShares");
			}
			// The target total adds to the target of any animation still under way, so
			// overlapping calls add up.
			StartCoroutine(AnimateCash(targetCash += newCash, newCash, def));
		}

		return def.Promise();
	}

	/// <summary>
	/// Over 1.5 × GUIMovementDuration, the digits and gauge move from CurrentCash toward newTotal
	/// while the "+/-" label drifts and fades. A gain moves the label up from y 65 to 85 and
	/// punches the bank note's scale. A loss moves it down and punches its rotation.
	/// </summary>
	IEnumerator AnimateCash(int newTotal, int addCash, Deferred def)
	{
		float timer = 0f;
		int display = CurrentCash;
		float duration = ParameterHolder._.GUIMovementDuration * 1.5f;
		// The label shows whole units. For example, addCash −3 shows "-3000" in red.
		int addCashAnim = addCash * 1000;
		cashAnim.text = (addCash > 0 ? "+" : "-") + Mathf.Abs(addCashAnim);
		cashAnim.color = addCash > 0 ? Color.green : Color.red;

		RectTransform cashRect = cashAnim.GetComponent<RectTransform>();
		CanvasGroup cashGroup = cashAnim.GetComponent<CanvasGroup>();
		Vector2 startPos = addCash > 0 ? new Vector2(20, 65) : new Vector2(20, 85);
		Vector2 endPos = addCash > 0 ? new Vector2(20, 85) : new Vector2(20, 65);

		if(addCash > 0)
		{
			Go.to(bankNote, duration, new GoTweenConfig().scale(3f).setEaseType(GoEaseType.Punch));
		}
		else
		{
			Go.to(bankNote, duration, new GoTweenConfig().localEulerAngles(Vector3.forward * 15).setEaseType(GoEaseType.Punch));
		}

		while(timer < 1f)
		{
			timer += Time.deltaTime * (1f / duration);
			// The lerp runs from CurrentCash, which changes only when an animation ends, so each
			// frame interpolates from that start rather than compounding. The int cast
			// truncates toward zero.
			display = (int)Mathf.Lerp(CurrentCash, newTotal, timer);
			cash.text = display.ToString() + "k";
			cashRect.anchoredPosition = Vector2.Lerp(startPos, endPos, timer);
			cashGroup.alpha = 1f - timer;
			radialCashMarker.localEulerAngles = Vector3.forward * CashToAngle(display);
			yield return 0;
		}

		// When the loop ends, CurrentCash, gauge and text are set to newTotal exactly, so a frame
		// step that carries timer past 1 leaves no rounding behind.
		CurrentCash = newTotal;
		radialCashMarker.localEulerAngles = Vector3.forward * CashToAngle(CurrentCash);
		cash.text = CurrentCash.ToString() + "k";

		def.Resolve();
	}

	/// <summary>
	/// Maps cash onto the gauge in three linear bands that get flatter as cash grows. 75 gives
	/// Lerp(−48, −93, 0.5) = −70.5 degrees, and 550 gives about −112.5. Mathf.Lerp clamps t, so a
	/// negative cash stays at 0 and anything over 999 stays at −132.
	/// </summary>
	private float CashToAngle(int cash)
	{
		// 0 - 50 -> 0 - -48
		// 51 - 100 -> -48 - -93
		// 101 - 999 -> -93 - -132
		if(cash <= 50)
		{
			return Mathf.Lerp(0f, -48f, cash / 50f);
		}
		else if(cash <= 100)
		{
			return Mathf.Lerp(-48f, -93f, (cash - 50) / 50f);
		}
		else
		{
			return Mathf.Lerp(-93f, -132f, (cash - 100) / 899f);
		}
	}

	/// <summary>
	/// Flies the dragged card toward the panel while shrinking it to zero over the same half
	/// duration. When the shrink ends, the card is despawned and the promise resolves. With reveal
	/// true, the card is turned face up first.
	/// </summary>
	public Promise AddToken(CardDragController drag, bool reveal = false)
	{
		Deferred def = new Deferred();

		RectTransform rect = drag.GetComponent<RectTransform>();

		if(reveal)
		{
			drag.SetSecret(false, false, false);
		}

		Vector3 token = drag.transform.position;
		Vector3 dest = transform.position;
		// The control point is 0.75·token + 0.25·dest + half the random offset, so the curve bows
		// up to 250 units off the straight line on each axis.
		Vector3 control = GetMidpoint(token, GetMidpoint(token, dest) + RandomVector(500f));
		StartCoroutine(AnimateBezier(drag.transform, token, control, dest, ParameterHolder._.GUIMovementDuration * 0.5f, 
			() => {})
		);

		Go.to(rect, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(0f).onComplete(
			(a) => {
				TrashMan.despawn(drag.gameObject);
				def.Resolve();
			}));

		return def.Promise();
	}

	/// <summary>
	/// Flies rect into the cash text and shrinks it. amount matters only in that zero skips the
	/// flight and resolves at once. The rect is not despawned here, so the caller keeps it.
	/// </summary>
	public Promise AddTokenToCash(RectTransform rect, int amount)
	{
		Deferred def = new Deferred();

		if(amount == 0)
		{
			def.Resolve();
		}
		else
		{
			// Positions are taken in world space after the reparent, so the flight path does not
			// depend on the rect's old parent.
			rect.SetParent(MovementLayerManager._.transform);
			Vector3 token = rect.position;
			Vector3 dest = cash.transform.position;
			Vector3 control = GetMidpoint(token, GetMidpoint(token, dest) + RandomVector(500f));
			StartCoroutine(AnimateBezier(rect, token, control, dest, ParameterHolder._.GUIMovementDuration * 0.5f, 
				() => {})
			);

			Go.to(rect, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(0f).onComplete(
				(a) => {
					def.Resolve();
				}));
		}

		return def.Promise();
	}
	
	/// <summary>
	/// Replaces the investor tokens with the given list, each bouncing from scale 0 to 1. After one
	/// GUIMovementDuration, the slot scales are reset to one and the promise resolves.
	/// </summary>
	public Promise HighlightInvestors(List<InvestorType> investors)
	{
		Deferred def = new Deferred();

		List<Transform> investorSlots = new List<Transform>();
		foreach(Transform child in investorSlot_1)
		{
			investorSlots.Add(child);
		}
		foreach(Transform child in investorSlot_2)
		{
			investorSlots.Add(child);
		}
		foreach(Transform child in investorSlots)
		{
			TrashMan.despawn(child.gameObject);
		}

		for(int i = 0; i < investors.Count; ++i)
		{
			GameObject investor = TrashMan.spawn(Prefabholder._.GetInvestorToken(investors[i]));
			investor.transform.SetParent(i == 0 ? investorSlot_1 : investorSlot_2);
			investor.transform.localScale = Vector3.zero;
			investor.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

			Go.to(investor.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(1f).setEaseType(GoEaseType.BounceOut));
		}

		Run.After(ParameterHolder._.GUIMovementDuration, () =>
		{
			investorSlot_1.localScale = Vector3.one;
			investorSlot_2.localScale = Vector3.one;

			def.Resolve();
		});

		return def.Promise();
	}

	public void ResetForeCasts()
	{
		shownForeCasts = 0;
		Go.to(foreCast_1, ParameterHolder._.GUIMovementDuration * 0.25f, new GoTweenConfig().floatProp("alpha", 0f));
		Go.to(foreCast_2, ParameterHolder._.GUIMovementDuration * 0.25f, new GoTweenConfig().floatProp("alpha", 0f));
	}

	/// <summary>
	/// The first call after a reset fills slot 1; every later call overwrites slot 2.
	/// </summary>
	public void ShowForecast(int stockIndex)
	{
		if(shownForeCasts == 0)
        {
            foreCast_1.GetComponent<Image>().sprite = Prefabholder._.GetStockIcon(stockIndex);
            Go.to(foreCast_1, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        }
		else
        {
            foreCast_2.GetComponent<Image>().sprite = Prefabholder._.GetStockIcon(stockIndex);
            Go.to(foreCast_2, ParameterHolder._.GUIMovementDuration * 0.5f, new GoTweenConfig().floatProp("alpha", 1));
        }

		shownForeCasts++;
	}

	/// <summary>
	/// Enables only the icon whose index equals the integer value of stockType, and scales the
	/// bubble to 1 or 0 to show or hide it.
	/// </summary>
	public void ShowAlert(bool show, StockType stockType, string message = "")
	{
		for(int i = 0; i < alertIcons.Length; ++i)
		{
			alertIcons[i].enabled = i == (int)stockType;
		}
		alertText.text = message;
		Go.to(alertBubble, ParameterHolder._.GUIMovementDuration * 0.25f, new GoTweenConfig().scale(show ? 1 : 0));
	}

	/// <summary>
	/// Each axis is drawn on its own, uniform over −maxRange to maxRange.
	/// </summary>
	private Vector3 RandomVector(float maxRange)
	{
                                float rand = (UnityEngine.Random.value * 2f) - 1f;
		float x = rand * maxRange;
                                rand = (UnityEngine.Random.value * 2f) - 1f;
		float y = rand * maxRange;

		return new Vector3(x, y, 0);
	}

	private Vector3 GetMidpoint(Vector3 v1, Vector3 v2)
	{
		return new Vector3((v1.x + v2.x) * 0.5f, (v1.y + v2.y) * 0.5f, (v1.z + v2.z) * 0.5f);
	}

	/// <summary>
	/// Computes (1−t)²·start + t(1−t)·control + t·end. It equals start at t 0 and end at t 1, and
	/// control pulls the path in between.
	/// </summary>
	private Vector3 LerpBezier(Vector3 start, Vector3 control, Vector3 end, float t)
	{
		return Vector3.Lerp(Vector3.Lerp(start, control, t), end, t);
	}

	/// <summary>
	/// Passes the raw progress through the shared EaseCurve before placing the transform.
	/// onComplete is queued through Run.After(0) rather than called directly.
	/// </summary>
	private IEnumerator AnimateBezier(Transform counter, Vector3 start, Vector3 control, Vector3 end, float duration, Action onComplete)
	{
		float timer = 0f;

		while(timer < 1f)
		{
			timer += Time.deltaTime * (1f / duration);
			counter.transform.position = LerpBezier(start, control, end, MainGameScreenManager._.EaseCurve.Evaluate(timer));
			yield return 0;
		}

		Run.After(0, onComplete);
	}

	/// <summary>
	/// True while a Pulse coroutine is bobbing. Clearing it lets that coroutine ease back down and
	/// exit.
	/// </summary>
	private bool pulsing = false;

	/// <summary>
	/// StartCoroutine runs Pulse up to its first yield, so pulsing is already true on return and
	/// repeated calls start no second coroutine.
	/// </summary>
	public void SetPulse(bool show)
	{
		if(show)
		{
			if(!pulsing)
			{
				StartCoroutine(Pulse());
			}
		}
		else
		{
			pulsing = false;
		}
	}

	/// <summary>
	/// Bobs the panel 10 units above its base height, with each half swing lasting about one
	/// second. When pulsing is cleared, timer runs back to zero, which returns the panel to its
	/// base.
	/// </summary>
	private IEnumerator Pulse()
	{
		float screenRes = (float)Screen.width / (float)Screen.height;
		float baseY = screenRes > 1.4f && !WideScreenScaleController._.IsWideScreen ? startY : startY + 175f;

		pulsing = true;

		float timer = 0f;
		int direction = 1;

		RectTransform rect = GetComponent<RectTransform>();

		Vector2 start = new Vector2(rect.anchoredPosition.x, baseY);
		Vector2 end = new Vector2(rect.anchoredPosition.x, baseY + 10f);

		while(pulsing)
		{
			timer += Time.deltaTime * direction;

			rect.anchoredPosition = Vector2.Lerp(start, end, MainGameScreenManager._.EaseCurve.Evaluate(timer));

			// Reverses once timer overshoots 1 going up or drops below 0 going down, so the swing
			// stays within 0 to 1 apart from one frame of overshoot.
			if(((timer > 1f) && (direction == 1)) || ((timer < 0f) && (direction == -1)))
			{
				direction *= -1;
			}
			yield return 0;
		}

		direction = -1;
		while(timer > 0f)
		{
			timer += Time.deltaTime * direction;

			rect.anchoredPosition = Vector2.Lerp(start, end, MainGameScreenManager._.EaseCurve.Evaluate(timer));
			yield return 0;
		}
	}
}

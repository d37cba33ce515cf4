/*
 * One selectable pile of bond tokens, whose size is its number of token groups. SetupPricing
 * prices the pile from that size and the player count, and blocks it when the active local player
 * lacks the cash. Clicks then forward the size to BondsController. AnimateBuyBonds charges the
 * player, shrinks the price tag, and flies one token per group into the portfolio's bond counter
 * at staggered times. It then hides the pile and resolves its promise. HidePile restores token
 * alpha and tag scale after its exit transition so the pile can be shown again.
 */
using System;
using Assets.Scripts.Shared;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;

public class Bondspile : MonoBehaviour {
	
	#region privates
	zfUGUITweener tweener;
	Button button;
	bool activatePricing;

	[SerializeField] Color unselectedColor;
	[SerializeField] Color selectedColor;
	[SerializeField] Color blockedColor;
    [SerializeField] Text priceTag;
    [SerializeField] Transform priceTagContainer;
    [SerializeField] CanvasGroup[] bondTokenGroup;
    [SerializeField] GameObject bondTokenPrefab;

    #endregion

    #region Unity
    void Start () {
		tweener = GetComponent<zfUGUITweener>();
		button = GetComponent<Button>();
		button.onClick.AddListener(()=>SelectOption());
    }
    #endregion

    #region Callbacks
    void SelectOption() {
		// activatePricing is set only by SetupPricing, so clicks before pricing, or on a pile the
		// player cannot afford, do nothing.
		if (activatePricing) {
			// In tutorial stage 3, only the two-group pile responds, and only while the end-turn
			// button is inactive. Any other click is ignored.
			if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Tutorial == 3) {
				//if already got enough bonds just progress...
				if (bondTokenGroup.Length == 2 && !zfMonoBehaviourSingleton<EndTurnButton>.Instance.Active) zfMonoBehaviourSingleton<EndTurnButton>.Instance.Activate(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer); else return;
			}
			zfMonoBehaviourSingleton<BondsController>.Instance.SelectBonds(bondTokenGroup.Length);
        }
    }

    public Promises.Promise AnimateBuyBonds(Guid player, int cost) {
		Promises.Deferred def = new Promises.Deferred();
		zfMonoBehaviourSingleton<PortfolioController>.Instance.Setup(player, false);
				
		zfMonoBehaviourSingleton<PlayerInfoController>.Instance.GetPlayerInfo(player).SetCash(cost * -1);

        // All token work runs in the shrink's completion callback, so tokens appear only once the
        // price tag has vanished.
        Go.to(priceTagContainer, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().vector3Prop("localScale", new Vector3(0, 0, 0)).onComplete((a) => {
			float timer = 0;
			// With an empty counter, positions are updated first and the first token waits 0.75 of
			// a movement duration.
			if (zfMonoBehaviourSingleton<PortfolioController>.Instance.BondCounter.GetAmount() == 0) {
				zfMonoBehaviourSingleton<PortfolioController>.Instance.UpdatePositions();
                timer += zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.75f;
			}
			for (int i = 0; i < bondTokenGroup.Length; i++) {
				// cg is declared inside the loop so each delayed closure keeps its own group
				// instead of a shared index.
				CanvasGroup cg = bondTokenGroup[i];
                Run.After(timer, () => {
					Go.to(cg, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.2f, new GoTweenConfig().floatProp("alpha", 0));
					//Instantiate token
					GameObject token = TrashMan.spawn(bondTokenPrefab);
					token.transform.SetParent(zfMonoBehaviourSingleton<MovementLayerManager>.Instance.transform);
					token.transform.position = cg.transform.position;
					token.transform.localScale = Vector3.one;
					Go.to(token.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(0.6f));
					zfMonoBehaviourSingleton<PortfolioController>.Instance.BondCounter.AddToken(token.transform);
				});
                // Each token starts a quarter duration after the previous one. For example, with a
                // duration of 1, three groups and an empty counter, tokens start at 0.75, 1.0 and
                // 1.25, leaving timer at 1.5.
                timer += zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.25f;
            }
            // The pile hides and the promise resolves one second after the last token's slot, at
            // 2.5 in the example above.
            timer += 1;
            Run.After(timer, () => {
				HidePile();
				zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.ShowBondShowCase(false);
				zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.Darken(false);
				def.Resolve();
            });
        }));
		return def.Promise();
    }

    public void SetupPricing() {
        int price = GetPrice(bondTokenGroup.Length);
        priceTag.text = price + "K";
        // Equal cash is enough to make the pile selectable.
        activatePricing = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data.Players[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer].Cash >= price;

		priceTagContainer.GetComponent<Image>().color = activatePricing ? unselectedColor : blockedColor;
        priceTag.color = activatePricing ? unselectedColor : blockedColor;
    }

    /// <summary>
    /// The price is the token count times a multiplier that falls as players increase, from 7 at
    /// two players to 4 at five. For example, 3 tokens with 4 players gives 15, shown as "15K". Any
    /// other player count leaves the multiplier, and so the price, at 0.
    /// </summary>
    int GetPrice(int amount) {
		int count = zfMonoBehaviourSingleton<GameHolderBase<Game, Player, Statistics>>.Instance.GetCurrentGameData().Data.Players.Count;
		int priceMultiplier = 0;
		switch (count) {
			case 2: priceMultiplier = 7; break;
            case 3: priceMultiplier = 6; break;
            case 4: priceMultiplier = 5; break;
			case 5: priceMultiplier = 4; break;
		}
		return amount * priceMultiplier;
	}
    #endregion

    #region Animation
    public void ShowPile() {
		tweener.StartTransition("Enter");
	}

	public void HidePile() {
        tweener.StartTransition("Exit", () => {
			// Restoring alpha and scale only after the exit transition plus 2 seconds keeps the
			// reset out of view.
			Run.After(2, () => {
				for (int i = 0; i < bondTokenGroup.Length; i++) {
					bondTokenGroup[i].alpha = 1;
				}
				priceTagContainer.transform.localScale = Vector3.one;
			});

        });
    }

    /// <summary>
    /// Only swaps between selected and unselected colours, so it also replaces a blocked colour.
    /// </summary>
    public void Activate(bool activate) {
        priceTagContainer.GetComponent<Image>().color = activate ? selectedColor : unselectedColor;
        priceTag.color = activate ? selectedColor : unselectedColor;
    }
    #endregion
}

/*
 * Drives the CleverChanda panel, where the local player drops one stock counter as the discard and
 * then one as the upgrade. OnDrop fills the discard slot first and the upgrade slot next. The
 * choice is sent through MessageManager.RequestCleverChanda from Confirm or AnimateLocalChanda.
 * Undo returns a token to the portfolio, and Show resets both slots. AnimateChanda replays another
 * player's choice on that player's portfolio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;

public class ChandaController : zfMonoBehaviourSingleton<ChandaController>, IDropHandler {
	[SerializeField]
	private zfUGUITweener tweener;
	[SerializeField]
	private List<StockCounter> discardCounter;
	[SerializeField]
	private List<StockCounter> upgradeCounter;

	/// <summary>
	/// True when the next drop should fill the discard slot. Show sets it and Undo of a discard
	/// sets it again.
	/// </summary>
	private bool discardPhase;

	private StockCounter discard;
	private StockCounter upgrade;
	
    public void OnDrop(PointerEventData eventData) {
		
		// A local copy is used, so the discard slot also counts as next when nothing has been
		// discarded yet or the chosen discard counter has been emptied back to 0.
		var discardPhase = this.discardPhase;
		
		if(!discardPhase) {
			if(discard != null) {
				if(discard.GetAmount() == 0) {
					discardPhase = true;
				}
			} else {
				discardPhase = true;
			}
		}
		
		// Both counter lists are indexed by the dragged stock's StockIndex. Show walks them with
		// discardCounter.Count, so upgradeCounter needs at least as many entries.
		var stockCounter = discardPhase ? discardCounter[StockCounter.draggedObject.StockIndex] : upgradeCounter[StockCounter.draggedObject.StockIndex];
		stockCounter.IsSplit = StockCounter.draggedObject.stockCounter.IsSplit;
		StockCounter.draggedObject.DragSuccess();
		
		stockCounter.Setup(1, true);
		
		// After a discard, selling is reactivated with (true, false); after an upgrade, with
		// (false, true).
		if(discardPhase) {
			discard = stockCounter;
			this.discardPhase = false;
			zfMonoBehaviourSingleton<PortfolioController>.@_.ActivateSelling(true, false);
		} else {
			upgrade = stockCounter;
			zfMonoBehaviourSingleton<PortfolioController>.@_.ActivateSelling(false, true);
		}
    }
	
	/// <summary>
	/// The local player resolves at once. Any other player's portfolio is shown first: a split
	/// discard is downgraded, otherwise the stock is lost and half a GUIMovementDuration is added.
	/// After that delay, one upgraded share is revealed and added to the split pile.
	/// </summary>
	public Promise AnimateChanda(Guid PlayerId, StockType toDiscard, StockType toUpgrade, bool discardSplit) {
		var def = new Deferred();
		if(zfMonoBehaviourSingleton<MainGameScreenManager>.@_.ActiveLocalPlayer == PlayerId) {
			def.Resolve();
		} else {
			zfMonoBehaviourSingleton<PortfolioController>.@_.SwitchToPlayer(PlayerId).Done(() => {
				
				var delay = 0f;
				zfMonoBehaviourSingleton<InvestorController>.@_.Show(InvestorType.CleverChanda, false);

				if (discardSplit)
					zfMonoBehaviourSingleton<PortfolioController>.@_.DowngradeStock(PlayerId, toDiscard, ref delay);
				else
				{
					zfMonoBehaviourSingleton<PortfolioController>.@_.LoseStock(PlayerId, toDiscard);
					delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration* 0.5f;
				}


				Run.After(delay, () => {
					
					zfMonoBehaviourSingleton<PortfolioController>.@_.RevealStock(PlayerId, toUpgrade, 1).Done(() => {
						zfMonoBehaviourSingleton<PortfolioController>.@_.AddAllToSplit(PlayerId, toUpgrade, 1).Done(() => {
							def.Resolve();
						});
					});
				});
			});
		}
		
		return def.Promise();
	}
    
    public Promise AnimateLocalChanda() {
		var def = new Deferred();
		// A missing choice is sent as StockType.None. RequestCleverChanda takes the upgrade before
		// the discard.
		var discard = this.discard != null ? this.discard.Index : (int)StockType.None;
		var upgrade = this.upgrade != null ? this.upgrade.Index : (int)StockType.None;
		var discardSplit = this.discard != null && this.discard.IsSplit;
		
		// Without both choices, the request is sent and the panel closes with no animation.
		if(this.discard == null || this.upgrade == null) {
			zfMonoBehaviourSingleton<MessageManager>.@_.RequestCleverChanda(MainGameScreenManager.Instance.ActiveLocalPlayer, (StockType)upgrade, (StockType)discard, discardSplit);
			this.Show(false, () => {
				def.Resolve();
			});
		} else {
			this.discard.Setup(0, true);
			
			Run.After(zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f, () => {
				
				var splitCounter = zfMonoBehaviourSingleton<PortfolioController>.@_.GetSplitPortfolioStock(this.upgrade.Index, false);
				
				var delay = 0f;
				// An empty split counter has its portfolio positions updated first, and half a
				// GUIMovementDuration is added before the token flies to it.
				if(splitCounter.GetAmount() == 0) {
					zfMonoBehaviourSingleton<PortfolioController>.@_.UpdatePositions(new List<StockType>{(StockType)this.upgrade.Index}, true);
					delay += zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.5f;
				}
				
				Run.After(delay, () => {
				this.upgrade.Setup(0, false);
					this.upgrade.AnimateTokenTo(splitCounter.transform).Done(() => {
						splitCounter.Setup(splitCounter.GetAmount() + 1, false);
						zfMonoBehaviourSingleton<MessageManager>.@_.RequestCleverChanda(MainGameScreenManager.Instance.ActiveLocalPlayer, (StockType)upgrade, (StockType)discard, discardSplit);
						this.Show(false, () => {
							def.Resolve();
						});
					});
				});
				
			});
		}
		
		return def.Promise();
    }
	
	public void Confirm() {
		zfMonoBehaviourSingleton<MessageManager>.@_.RequestCleverChanda(MainGameScreenManager.Instance.ActiveLocalPlayer, (StockType)(this.upgrade != null ? this.upgrade.Index : (int)StockType.None), (StockType)(this.discard != null ? this.discard.Index : (int)StockType.None), this.discard != null ? this.discard.IsSplit : false);
	}
    
    /// <summary>
    /// Puts one token back on the split or plain portfolio counter. A counter that was at 0
    /// reappears, so positions are updated before selling is reactivated.
    /// </summary>
    public void Undo(int stockpileIndex, bool isDiscard, bool isSplit) {
        var counter = isSplit ? zfMonoBehaviourSingleton<PortfolioController>.@_.GetSplitPortfolioStock(stockpileIndex) : zfMonoBehaviourSingleton<PortfolioController>.@_.GetPortfolioStock(stockpileIndex);
        var amount = counter.GetAmount();
        counter.Setup(amount + 1, amount == 0);
		
		zfMonoBehaviourSingleton<PortfolioController>.@_.DataUpdate(MainGameScreenManager.Instance.ActivePlayer);
		
        if(amount == 0) {
            zfMonoBehaviourSingleton<PortfolioController>.@_.UpdatePositions(null).Done(() => {
                zfMonoBehaviourSingleton<PortfolioController>.@_.ActivateSelling(true, true);
            });
        }
		
        if (isDiscard)
        {
            this.discardPhase = true;
            this.discard = null;
			
            // Undoing the discard also undoes an upgrade that was already chosen: after three
            // quarters of GUIMovementDuration it clears the upgrade counter and calls Undo for it
            // as a non-discard.
            if (this.upgrade != null)
            {
				Run.After(zfMonoBehaviourSingleton<ParameterHolder>.@_.GUIMovementDuration * 0.75f, () => {
					this.upgrade.Setup(0, true);
					this.Undo(this.upgrade.Index, false, this.upgrade.IsSplit);
				});
            }
            zfMonoBehaviourSingleton<PortfolioController>.@_.ActivateSelling(true, true);
        }
        else
        {
            this.upgrade = null;
            zfMonoBehaviourSingleton<PortfolioController>.@_.ActivateSelling(true, this.discard == null);
        }
    }
	
	public void Show(bool show, Action action = null) {
		tweener.StartTransition(show ? "Enter" : "Exit", action);

		for (var i = 0; i < discardCounter.Count; i++) {
			discardCounter[i].Setup(0, false);
			upgradeCounter[i].Setup(0, false);
		}


		discard = null;
		upgrade = null;
		discardPhase = true;
	}
   
}

/*
 * Drives the bond-bidding step. SetupBidding shows the bond showcase and every pile, clears the
 * bid, prices each pile and re-evaluates the end-turn button. Piles report clicks through
 * SelectBonds, ConfirmBid sends CurrentBid through the message manager, and AnimateBuyBonds hides
 * the other piles and hands the purchase animation to the matching one. CurrentBid is a pile
 * number starting at 1, with 0 meaning nothing is chosen, so the Bondspile array must be ordered
 * so that index i is the pile for bid i+1.
 */
using System;
using Assets.Scripts.Shared;
using UnityEngine;
using UnityEngine.UI;

public class BondsController : zfMonoBehaviourSingleton<BondsController> {
   
    #region Inspector
    [SerializeField] Bondspile[] Bondspile;   
    #endregion

    #region publics
    [HideInInspector] public int CurrentBid;
    #endregion

    #region Callbacks
    public void SetupBidding () {
		zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.ShowBondShowCase(true);
		zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.Darken(true);
		ShowPiles();
        CurrentBid = 0;
        for(int i = 0; i < Bondspile.Length; i++) {
            Bondspile[i].SetupPricing();
        }
        zfMonoBehaviourSingleton<EndTurnButton>.Instance.Activate(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer);
	}

    public Promises.Promise AnimateBuyBonds(Guid playerId, int bondAmount, int totalCost) {
        Bondspile pileWithBonds = null;
		for (int i = 0; i < Bondspile.Length; i++) {
			// Index i matches bid i+1, so a bondAmount of 2 keeps Bondspile[1] and hides every
			// other pile.
			if (i+1 == bondAmount)
				pileWithBonds = Bondspile[i];
            else 
				Bondspile[i].HidePile();
		}
		return pileWithBonds.AnimateBuyBonds(playerId, totalCost);
    }

    public void ConfirmBid() {
		zfMonoBehaviourSingleton<MessageManager>.Instance.RequestCompleteInteger(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer, CurrentBid);
    }

    public void ShowPiles() {
        for (int i = 0; i < Bondspile.Length; i++) {
			Bondspile[i].ShowPile();
        }
    }

    public void HidePiles() {
        zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.ShowBondShowCase(false);
        for (int i = 0; i < Bondspile.Length; i++) {
			Bondspile[i].HidePile();
        }
    }

    public void SelectBonds(int bidIndex) {
		// The previous pick is unhighlighted first. Choosing the same number again toggles the bid
		// back to 0. For example, with CurrentBid 2 and bidIndex 2, pile 1 loses its highlight and
		// the bid becomes 0.
		if (CurrentBid != 0) Bondspile[CurrentBid-1].Activate(false);
        if (bidIndex == CurrentBid) CurrentBid = 0;
        else {
			CurrentBid = bidIndex;
            Bondspile[CurrentBid-1].Activate(true);
        }
        // The end-turn button is re-evaluated after every change, so it can reflect whether a bid
        // is now set.
        zfMonoBehaviourSingleton<EndTurnButton>.Instance.Activate(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer);
    }
    #endregion

}

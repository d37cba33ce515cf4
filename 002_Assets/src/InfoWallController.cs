/*
 * Plays two reward animations on an info wall: tax stamps for a tax payment, and commodity stamps
 * plus a combo stamp for a commodity set. Both calls reset their stamps to hidden and scaled to
 * 1.5, switch the portfolio to the player, and fade the view in. They then stamp one by one while
 * counting the portfolio counters down. Last they refresh the portfolio, animate the cash change
 * and fade the view out. Each returns a promise that resolves only after that final fade, so
 * callers can chain the animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class InfoWallController : zfMonoBehaviourSingleton<InfoWallController> {

    [SerializeField]
    private CanvasGroup taxView;
    [SerializeField]
    private CanvasGroup[] taxStamps;

    [SerializeField]
    private CanvasGroup commodityView;
    [SerializeField]
    private CanvasGroup[] commodityStamps;
    [SerializeField]
    private Sprite[] commodityImage;

    [SerializeField]
    private CanvasGroup comboStamp;
    [SerializeField]
    private Sprite[] comboImage;
    /// <summary>
    /// Hides both views immediately, without tweening, for instance before a fresh screen is set
    /// up.
    /// </summary>
    public void Reset() {
        taxView.alpha = 0f;
        commodityView.alpha = 0f;
    }

    /// <summary>
    /// amount is the cash change and is negative for a tax, so the switch matches on its negation.
    /// </summary>
    public Promise AnimateTaxes(Guid playerId, int amount) {
        Deferred def = new Deferred();
        for (int i = 0; i < taxStamps.Length; i++) {
            taxStamps[i].alpha = 0f;
            taxStamps[i].transform.localScale = Vector3.one * 1.5f;
        }
        // With any amount not listed, stampCount stays 0: no stamps appear, but the fade, cash
        // update and resolve still run.
        int stampCount = 0, startIndex = 3;
        // Example: a tax of -20 gives 4 stamps from index 1.
        switch(-amount) {
            case 56: stampCount = 7; startIndex = 0; break;
            case 42: stampCount = 6; startIndex = 0; break;
            case 30: stampCount = 5; startIndex = 1; break;
            case 20: stampCount = 4; startIndex = 1; break;
            case 12: stampCount = 3; startIndex = 2; break;
            case 6: stampCount = 2; startIndex = 2; break;
            case 2: stampCount = 1; startIndex = 3; break;
        }
        zfMonoBehaviourSingleton<PortfolioController>._.SwitchToPlayer(playerId);
        Go.to(taxView, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, new GoTweenConfig()
                .floatProp("alpha", 1f)
                .onComplete(a => {
                    float time = zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.25f;
                    // Stamps fill outward from the centre slot. An odd count uses a contiguous run
                    // through index 3. An even count skips slot 3 to stay symmetric: 4 stamps use
                    // slots 1, 2, 4, 5 and 6 stamps use 0, 1, 2, 4, 5, 6.
                    int index = startIndex;
                    var taxCounter = zfMonoBehaviourSingleton<PortfolioController>._.GetCommodityCounter((int)CommodityType.Taxes);
                    for (int i = 0; i < stampCount; i++) {
                        if (stampCount % 2 == 0 && index == 3) {
                            index++;
                        }
                        var stamp = taxStamps[index];
                        // The tax counter counts down to zero. With 3 stamps it is set to 2, then
                        // 1, then 0 as each stamp lands.
                        var counterTarget = stampCount - (i + 1);
                        // Stamp i is scheduled at 0.25D + 0.3D·i after the fade-in, where D is
                        // GUIMovementDuration. Stamp and counterTarget are copied into locals so
                        // each delayed lambda keeps its own values.
                        Run.After(time, () => {
                            taxCounter.Setup(counterTarget, false);
                            taxCounter.DiscardToken();
                            Go.to(stamp, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.25f, new GoTweenConfig()
                                .floatProp("alpha", 1f));
                            Go.to(stamp.transform, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig()
                                .scale(1f));
                        });
                        time += zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.3f;
                        index++;
                    }
                    // The refresh starts 0.25D after the slot where one more stamp would have
                    // gone.
                    time += zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.25f;
                    Run.After(time, () => {
                        zfMonoBehaviourSingleton<PortfolioController>._.DataUpdate(playerId);
                        zfMonoBehaviourSingleton<PortfolioController>._.UpdatePositions();
                        // The view stays up for a further D after the cash animation completes,
                        // then fades out; the promise resolves only when that fade ends.
                        zfMonoBehaviourSingleton<PlayerInfoController>._.GetPlayerInfo(playerId).SetCash(amount).Done(() => {
                            Run.After(zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, () => {
                                Go.to(taxView, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, new GoTweenConfig()
                                        .floatProp("alpha", 0f)
                                        .onComplete(b => {
                                            def.Resolve();
                                        }));
                            });
                        });
                    });
                })
            );
        return def.Promise();
    }

    /// <summary>
    /// The set size picks the combo sprite and the stamp layout. The mapping covers sizes 1 to 6
    /// and uses the same centre-out slots as the taxes.
    /// </summary>
    public Promise AnimateCommoditySet(Guid playerId, List<CommodityType> commoditySet, int income) {
        Deferred def = new Deferred();
        for (int i = 0; i < commodityStamps.Length; i++) {
            commodityStamps[i].alpha = 0f;
            commodityStamps[i].transform.localScale = Vector3.one * 1.5f;
        }
        comboStamp.alpha = 0f;
        comboStamp.transform.localScale = Vector3.one * 1.5f;
        int stampCount = commoditySet.Count, startIndex = 3;
        // A set of 3 uses comboImage[2].
        comboStamp.GetComponent<Image>().sprite = comboImage[stampCount - 1];
        switch (stampCount) {
            case 1: startIndex = 3; break;
            case 2: startIndex = 2; break;
            case 3: startIndex = 2; break;
            case 4: startIndex = 1; break;
            case 5: startIndex = 1; break;
            case 6: startIndex = 0; break;
        }
        zfMonoBehaviourSingleton<PortfolioController>._.SwitchToPlayer(playerId);
        Go.to(commodityView, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, new GoTweenConfig()
                .floatProp("alpha", 1f)
                .onComplete(a => {
                    float time = zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.25f;
                    int index = startIndex;
                    for (int i = 0; i < stampCount; i++) {
                        if (stampCount % 2 == 0 && index == 3) {
                            index++;
                        }
                        var stamp = commodityStamps[index];
                        stamp.GetComponent<Image>().sprite = commodityImage[(int)commoditySet[i]];
                        // Each stamp lowers its commodity's counter by one. The target is read
                        // from the counter when the stamp is scheduled, not when it plays.
                        var counter = zfMonoBehaviourSingleton<PortfolioController>._.GetCommodityCounter((int)commoditySet[i]);
                        int counterTarget = counter.GetAmount() - 1;
                        Run.After(time, () =>
                        {
                            counter.Setup(counterTarget, false);
                            counter.DiscardToken();
                            Go.to(stamp, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.25f, new GoTweenConfig()
                                    .floatProp("alpha", 1f));
                            Go.to(stamp.transform, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig()
                                    .scale(1f));
                        });
                        time += zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.3f;
                        index++;
                    }
                    // The combo stamp lands 0.3D after the last commodity stamp. The refresh
                    // follows 0.5D later.
                    Run.After(time, () =>
                    {
                        Go.to(comboStamp, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.25f, new GoTweenConfig()
                                .floatProp("alpha", 1f));
                        Go.to(comboStamp.transform, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f, new GoTweenConfig()
                                .scale(1f));
                    });
                    time += zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration * 0.5f;
                    Run.After(time, () => {
                        zfMonoBehaviourSingleton<PortfolioController>._.DataUpdate(playerId);
                        zfMonoBehaviourSingleton<PortfolioController>._.UpdatePositions();
                        // income is added through SetCash just as the tax amount is, and the
                        // fade-out follows the same D delay.
                        zfMonoBehaviourSingleton<PlayerInfoController>._.GetPlayerInfo(playerId).SetCash(income).Done(() => {
                            Run.After(zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, () => {
                                Go.to(commodityView, zfMonoBehaviourSingleton<ParameterHolder>._.GUIMovementDuration, new GoTweenConfig()
                                        .floatProp("alpha", 0f)
                                        .onComplete(b => {
                                            def.Resolve();
                                        }));
                            });
                        });
                    });
                })
            );
        return def.Promise();
    }

}

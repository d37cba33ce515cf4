/*
 * Runs the tutorial overlay. It shows localized speech bubbles with one of two avatars in any of
 * four corners, animates showcase cards into the portfolio or hand, and pulses UI elements. A
 * full-screen Image on this object blocks clicks when its `raycastTarget` is on. Progress is gated
 * by the `advance` flag. When it is set, `AdvanceTutorial` hides the bubbles and asks
 * `MainGameScreenManager` for the next step. When it is clear, `AdvanceTutorial` instead fires a
 * pending `clickAction`, which a showcase method arms once its cards have scaled in. Showcase
 * methods return promises that resolve when their animation chain ends, and
 * `HoldPromiseForAdvance` parks a caller's deferred until a given tutorial step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using garvoVo.Logic.SXP.Model;
using I2.Loc;
using Promises;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TutorialHelper : zfMonoBehaviourSingleton<TutorialHelper>
{
    public enum Corner
    {
        TopLeft,
        BotLeft,
        TopRight,
        BotRight
    }

    [SerializeField]
    Texture Montgomery;
    [SerializeField]
    Texture Rudolph;
    [SerializeField]
    zfUGUITweener topLeftTween;
    [SerializeField]
    RawImage topLeftAvatar;
    [SerializeField]
    Text topLeftText;

    [SerializeField]
    zfUGUITweener botLeftTween;
    [SerializeField]
    RawImage botLeftAvatar;
    [SerializeField]
    Text botLeftText;

    [SerializeField]
    zfUGUITweener topRightTween;
    [SerializeField]
    RawImage topRightAvatar;
    [SerializeField]
    Text topRightText;

    [SerializeField]
    zfUGUITweener botRightTween;
    [SerializeField]
    RawImage botRightAvatar;
    [SerializeField]
    Text botRightText;

    [SerializeField]
    Transform foreCasts;

    /// <summary>
    /// A single stop flag read by every running Pulse coroutine, so one `StopPulse` call, or an
    /// advancing `AdvanceTutorial`, ends all of them.
    /// </summary>
    private bool pulse;
    private Image blockImage;
    /// <summary>
    /// When true, the next `AdvanceTutorial` moves to the next step. When false, that call runs the
    /// pending `clickAction` if one exists.
    /// </summary>
    private bool advance;
    /// <summary>
    /// `heldPromise` is resolved by `AdvanceTutorial` once `TutorialStep` equals
    /// `resolvePromiseAt`, while `holdingPromise` is true.
    /// </summary>
    private bool holdingPromise;
    private Deferred<Exception> heldPromise;
    private int resolvePromiseAt;

    [SerializeField]
    Button exitButton;
    [SerializeField]
    Button backButton;
    /// <summary>
    /// Set when the player confirms leaving. After that, `HoldPromiseForAdvance` resolves any new
    /// deferred at once.
    /// </summary>
    bool exit;

    /// <summary>
    /// The next stage of a showcase sequence. It is armed when the cards finish scaling in, and it
    /// is taken and cleared by the next `AdvanceTutorial` that finds `advance` false.
    /// </summary>
    System.Action clickAction;

    /// <summary>
    /// Filled by `ShowActionCards`, which lets other code reach the two showcase action cards.
    /// </summary>
    public CardDragController bustCard { get; private set; }
    public CardDragController boomCard { get; private set; }

    /// <summary>
    /// Only `ShowcaseStock` stores its card here, and `Hide` destroys it if it still exists.
    /// </summary>
    GameObject showcasecard;

    void Start()
    {
        // Clicks pass through at start, and `Tutorial` is set to -1, the same value every exit
        // path writes.
        blockImage = GetComponent<Image>();
        blockImage.raycastTarget = false;
        advance = false;
        MainGameScreenManager.instance.Tutorial = -1;
    }

    void Update()
    {

    }

    public void Init()
    {
        // Resets for a new run: both buttons are hidden, `exit` is cleared, and `Hide` closes any
        // bubbles.
        backButton.gameObject.SetActive(false);
        exitButton.gameObject.SetActive(false);
        exit = false;
        Hide();
    }

    public void Hide()
    {
        // All four bubbles play Exit whether or not they were shown. Advancing and click blocking
        // are switched off as well.
        topLeftTween.StartTransition("Exit");
        botLeftTween.StartTransition("Exit");
        topRightTween.StartTransition("Exit");
        botRightTween.StartTransition("Exit");
        advance = false;
        blockImage.raycastTarget = false;
        if (showcasecard != null)
        {
            Destroy(showcasecard);
        }
    }

    public void EndOfTutorial()
    {
        // `TutorialDone` is set before the question appears, so it holds whichever answer is
        // chosen.
        MainGameScreenManager.Instance.TutorialDone = true;
        YesNoActionPanelManager.Instance.Init(ScriptLocalization.Get("ContinueTutorial"),
            () =>
            {
                zfTransitionQueueManager.instance.Play("ToLoadingScreen", () =>
                {
                    // `Tutorial` is read before the next line resets it. Swapping the two lines
                    // would always start tutorial 0 (-1 + 1).
                    MessageManager.Instance.DisplayStartTutorial(MainGameScreenManager.instance.Tutorial + 1);
                    MainGameScreenManager.instance.Tutorial = -1;
                });
            },
            () =>
            {
                zfTransitionQueueManager.instance.Play("ToLoadingScreen", () =>
                {
                    // The No branch records "objective_completed" as the end reason before
                    // returning to the main menu.
                    MainGameScreenManager.Instance.End_Reason = "objective_completed";
                    MainGameScreenManager.Instance.ToMainMenuClicked();
                    MainGameScreenManager.instance.Tutorial = -1;
                });
            });

        exitButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
    }

    public void ExitTutorialClicked()
    {        
        // Only the Yes branch acts; No does nothing.
        YesNoActionPanelManager.Instance.Init(ScriptLocalization.Get("EndTutorialText"),
            () =>
            {
                Hide();
                _GarvoVoLibs.Db.LogWarning("Exit Tutorial");
                MainGameScreenManager.instance.Tutorial = -1;
                exit = true;
                // Resolving the held deferred releases whatever is waiting on it, since
                // `AdvanceTutorial` will not run again for this tutorial.
                if (holdingPromise)
                {
                    heldPromise.Resolve();
                }

                MainGameScreenManager.Instance.ToMainMenuClicked();
            },
            () =>
            {
            });
    }

    /// <summary>
    /// Fills the chosen corner's text and avatar (Montgomery unless `isMontgomery` is false, then
    /// Rudolph) and plays its Enter transition. An unknown Corner value changes no bubble but still
    /// applies the advance and blocking rules.
    /// </summary>
    public void ShowTutorial(Corner position, string textId, bool isMontgomery = true, bool advance = true, bool block = true, float delay = 1f)
    {
        exitButton.gameObject.SetActive(true);
        switch (position)
        {
            case Corner.TopLeft:
                topLeftText.text = ScriptLocalization.Get(textId);
                topLeftAvatar.texture = isMontgomery ? Montgomery : Rudolph;
                topLeftTween.StartTransition("Enter");
                break;
            case Corner.BotLeft:
                botLeftText.text = ScriptLocalization.Get(textId);
                botLeftAvatar.texture = isMontgomery ? Montgomery : Rudolph;
                botLeftTween.StartTransition("Enter");
                break;
            case Corner.TopRight:
                topRightText.text = ScriptLocalization.Get(textId);
                topRightAvatar.texture = isMontgomery ? Montgomery : Rudolph;
                topRightTween.StartTransition("Enter");
                break;
            case Corner.BotRight:
                botRightText.text = ScriptLocalization.Get(textId);
                botRightAvatar.texture = isMontgomery ? Montgomery : Rudolph;
                botRightTween.StartTransition("Enter");
                break;
        }

        // With advance, both the field and click blocking change only after `delay` seconds (1 by
        // default). Until then the field keeps whatever value it had before.
        if (advance)
        {
            Run.After(delay, () => {
                // `this.advance` is the field; the parameter of the same name shadows it inside
                // this method.
                this.advance = true;
                blockImage.raycastTarget = block;
            });
        }
        else
        {
            blockImage.raycastTarget = block;
            // Without advance, the step can only move on through a `clickAction` or an explicit
            // `ActivateAdvance`.
            this.advance = false;
        }
    }

    public void ActivateAdvance()
    {
        advance = true;
    }

    public Promise ShowcaseStock(Corner position, StockType stockType, string tutorialIndex, bool montgomery = true, bool advance = true)
    {
        // The returned promise resolves only after the player clicks and the whole
        // card-to-portfolio chain finishes.
        Deferred def = new Deferred();

        blockImage.raycastTarget = true;
        this.advance = false;

        // The showcase panel opens first. The card is spawned only after that opening finishes, 90
        // units below centre at scale zero.
        StockMarketInfoController.instance.ShowShowCase(stockType, true)
            .Done(() =>
            {
                PortfolioController.instance.UpdatePositions(new List<StockType> { stockType });
                GameObject cardObject = TrashMan.spawn(Prefabholder.Instance.GetStockCard((int)stockType));
                cardObject.transform.SetParent(transform);
                cardObject.transform.localScale = Vector3.zero;
                cardObject.GetComponent<RectTransform>().anchoredPosition = Vector2.up * -90f;
                cardObject.GetComponent<CardDragController>().SetupCard(null);              
                showcasecard = cardObject;

                // The bubble is shown with advance off, so the first click reaches the
                // `clickAction` armed below rather than skipping the step.
                ShowTutorial(position, tutorialIndex, montgomery, false, true);
                Go.to(cardObject.transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(1f)
                .onComplete(_ =>
                {
                    // Armed only after the scale-in completes. A click during the scale-in finds
                    // no action and, with `advance` false, does nothing.
                    clickAction = () =>
                    {
                        cardObject.GetComponent<CardDragController>().CardToToken()
                        .Done(() =>
                            {
                                // Chain order: card becomes a token, the stock flashes, the
                                // showcase closes, and the token is added to the active local
                                // player's portfolio.
                                StockMarketInfoController.instance.FlashStock(stockType, 8);
                                StockMarketInfoController.instance.ShowShowCase(stockType, false)
                                    .Done(() =>
                                    {
                                        PortfolioController.instance.AddTokenToPortfolio(cardObject.GetComponent<CardDragController>(), MainGameScreenManager.instance.ActiveLocalPlayer)
                                            .Done(() =>
                                            {
                                                Run.After(ParameterHolder.Instance.GUIMovementDuration * 2f, () =>
                                                {
                                                    def.Resolve();
                                                    this.advance = advance;
                                                    // By now `clickAction` has been cleared. If the
                                                    // `advance` parameter was false, this call moves
                                                    // nothing, and the step waits for `ActivateAdvance`
                                                    // or a later `ShowTutorial`.
                                                    AdvanceTutorial(false);
                                                });
                                            });                                        

                                       
                                });
                            });
                    };
                }));
            });

        return def.Promise();
    }

    public Promise ShowcaseCommodity(CommodityType comType)
    {
        // Unlike `ShowcaseStock`, this needs no click. Once the card scales in, the chain runs on
        // its own after a further 2 × `GUIMovementDuration`.
        Deferred def = new Deferred();

        blockImage.raycastTarget = true;
        advance = false;

        PortfolioController.instance.UpdatePositions(null, false, false, new List<CommodityType> { comType });
        GameObject cardObject = TrashMan.spawn(Prefabholder.Instance.GetCommodityCard((int)comType));
        cardObject.transform.SetParent(transform);
        cardObject.transform.localScale = Vector3.zero;
        cardObject.GetComponent<RectTransform>().anchoredPosition = Vector2.up * -90f;
        cardObject.GetComponent<CardDragController>().SetupCard(null);

        Go.to(cardObject.transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(1f)
        .onComplete(_ =>
        {
            Run.After(ParameterHolder.Instance.GUIMovementDuration * 2f, () =>
            {
                cardObject.GetComponent<CardDragController>().CardToToken()
                .Done(() =>
                {
                    PortfolioController.instance.AddTokenToPortfolio(cardObject.GetComponent<CardDragController>(), MainGameScreenManager.instance.ActiveLocalPlayer)
                        .Done(() =>
                        {
                            // Here the tutorial advances before the promise resolves;
                            // `ShowcaseStock` resolves first.
                            Run.After(ParameterHolder.Instance.GUIMovementDuration * 0.5f, () =>
                            {
                                advance = true;
                                AdvanceTutorial(false);
                                def.Resolve();
                            });
                        });
                });
            });

            
        }));

        return def.Promise();
    }

    public Promise ShowFees()
    {
        Deferred def = new Deferred();

        blockImage.raycastTarget = true;
        advance = false;

        // Three fee cards are placed left (-130, -90), centre (0, -50) and right (130, -90).
        GameObject fee1kObj = TrashMan.spawn(Prefabholder.Instance.GetFeeCard(FeeType.F1K));
        fee1kObj.transform.SetParent(transform);
        fee1kObj.transform.localScale = Vector3.zero;
        fee1kObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-130, -90);
        fee1kObj.GetComponent<CardDragController>().SetupCard(null);

        GameObject fee2kObj = TrashMan.spawn(Prefabholder.Instance.GetFeeCard(FeeType.F2K));
        fee2kObj.transform.SetParent(transform);
        fee2kObj.transform.localScale = Vector3.zero;
        fee2kObj.GetComponent<RectTransform>().anchoredPosition = Vector2.up * -50f;
        fee2kObj.GetComponent<CardDragController>().SetupCard(null);

        GameObject fee3kObj = TrashMan.spawn(Prefabholder.Instance.GetFeeCard(FeeType.F3K));
        fee3kObj.transform.SetParent(transform);
        fee3kObj.transform.localScale = Vector3.zero;
        fee3kObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(130, -90);
        fee3kObj.GetComponent<CardDragController>().SetupCard(null);

        // The player info is looked up now and captured by the click closure below.
        PlayerInfo pInfo = PlayerInfoController.instance.GetPlayerInfo(MainGameScreenManager.instance.ActiveLocalPlayer);

        // Scale-ins last 0.25, 0.5 and 0.75 of `GUIMovementDuration`, so the cards finish in order
        // left to right. The click action is armed when the third one ends.
        Go.to(fee1kObj.transform, ParameterHolder.Instance.GUIMovementDuration * 0.25f, new GoTweenConfig().scale(1f));
        Go.to(fee2kObj.transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(1f));
        Go.to(fee3kObj.transform, ParameterHolder.Instance.GUIMovementDuration * 0.75f, new GoTweenConfig().scale(1f)
        .onComplete(_ =>
        {
            clickAction = () =>
            {
                fee1kObj.GetComponent<CardDragController>().CardToToken();
                fee2kObj.GetComponent<CardDragController>().CardToToken();
                // Only the third card's conversion is awaited before any token is added to the
                // player.
                fee3kObj.GetComponent<CardDragController>().CardToToken()
                .Done(() =>
                {                  
                    pInfo.AddToken(fee1kObj.GetComponent<CardDragController>(), true)
                        .Done(() =>
                        {
                            pInfo.FeeAlert(FeeType.F1K, false);               
                        });
                    // Tokens are added at 0, 3.5 and 7 durations, and each one clears its own fee
                    // alert when it is added. At 10 durations the promise resolves and the step
                    // advances.
                    Run.After(ParameterHolder.Instance.GUIMovementDuration * 3.5f, () => {
                        pInfo.AddToken(fee2kObj.GetComponent<CardDragController>(), true)
                            .Done(() =>
                            {
                                pInfo.FeeAlert(FeeType.F2K, false);
                            });
                        
                    });

                    Run.After(ParameterHolder.Instance.GUIMovementDuration * 7f, () => {
                        pInfo.AddToken(fee3kObj.GetComponent<CardDragController>(), true)
                            .Done(() =>
                            {
                                pInfo.FeeAlert(FeeType.F3K, false);
                            });
                        
                    });

                    Run.After(ParameterHolder.Instance.GUIMovementDuration * 10f, () => {
                        def.Resolve();
                        advance = true;
                        AdvanceTutorial(false);
                    });
                });
            };
        }));
        
        return def.Promise();
    }

    public Promise ShowActionCards()
    {
        Deferred def = new Deferred();

        blockImage.raycastTarget = true;
        advance = false;

        GameObject boomObj = TrashMan.spawn(Prefabholder.Instance.GetActionCard(ActionCardType.StockBoom));
        boomObj.transform.SetParent(transform);
        boomObj.transform.localScale = Vector3.zero;
        // The boom card sits 65 units left of centre and the bust card 65 units right.
        boomObj.GetComponent<RectTransform>().anchoredPosition = Vector2.right * -65f;

        boomCard = boomObj.GetComponent<CardDragController>();
        boomCard.SetupCard(null);

        GameObject bustObj = TrashMan.spawn(Prefabholder.Instance.GetActionCard(ActionCardType.StockBust));
        bustObj.transform.SetParent(transform);
        bustObj.transform.localScale = Vector3.zero;
        bustObj.GetComponent<RectTransform>().anchoredPosition = Vector2.right * 65f;

        bustCard = bustObj.GetComponent<CardDragController>();
        bustCard.SetupCard(null);

        Go.to(boomObj.transform, ParameterHolder.Instance.GUIMovementDuration * 0.25f, new GoTweenConfig().scale(1f));
        Go.to(bustObj.transform, ParameterHolder.Instance.GUIMovementDuration * 0.5f, new GoTweenConfig().scale(1f)
        .onComplete(_ =>
        {
            clickAction = () =>
            {
                boomCard.CardToToken();
                bustCard.CardToToken()
                .Done(() =>
                {
                // After the bust card's conversion and 3.5 durations, boom goes to the hand. Bust
                // follows half a duration later, just before the promise resolves.
                Run.After(ParameterHolder.Instance.GUIMovementDuration * 3.5f, () => {
                    HandCardController.instance.AddTokenToHand(boomCard);

                    Run.After(ParameterHolder.Instance.GUIMovementDuration * 0.5f, () => {
                        HandCardController.instance.AddTokenToHand(bustCard);
                        def.Resolve();
                        advance = true;
                        AdvanceTutorial(false);
                    });
                });

                });
            };
        }));

        return def.Promise();
    }

    /// <summary>
    /// Only one deferred can be held; a second call replaces the first. After the player has
    /// exited, the deferred resolves at once, but `holdingPromise` stays true.
    /// </summary>
    public void HoldPromiseForAdvance(Deferred<System.Exception> def, int releaseStep)
    {
        holdingPromise = true;
        this.heldPromise = def;
        resolvePromiseAt = releaseStep;
        if (exit)
            def.Resolve();
    }

    public void AdvanceTutorial(bool input = false)
    {   
        // This check runs on every call, even one that does not advance. For example, after
        // `HoldPromiseForAdvance(def, 5)`, `def` resolves on the first call made while
        // `TutorialStep` is 5.
        if (holdingPromise && MainGameScreenManager.Instance.TutorialStep == resolvePromiseAt)
        {
            heldPromise.Resolve();
            holdingPromise = false;
        }

        if (advance)
        {            
            // The flag is cleared before the delayed work, so another call during the wait cannot
            // schedule a second step.
            advance = false;
            if (input)
            {
                // Input calls wait 3 seconds before hiding. Both paths then leave 0.75 seconds
                // between the hide and the next step.
                Run.After(3f, () =>
                {
                    Hide();
                    // Hide turned blocking off, so it is turned back on to keep clicks out during
                    // the gap before the next step.
                    blockImage.raycastTarget = true;
                    Run.After(0.75f, () =>
                    {
                         MainGameScreenManager.Instance.AdvanceTutorial();
                    });    
                });
            }
            else
            {
                Hide();                
                blockImage.raycastTarget = true;
                Run.After(0.75f, () =>
                {
                    MainGameScreenManager.Instance.AdvanceTutorial();
                });
            }
            pulse = false;            
        }
        else if (clickAction != null)
        {
            // The action is scheduled with zero delay and then cleared, so each armed action fires
            // at most once.
            Run.After(0, clickAction);
            clickAction = null;
        }
    }

    public void StopPulse()
    {
        pulse = false;
    }

    public void SetupBackButton(bool activate, UnityEngine.Events.UnityAction action)
    {
        backButton.interactable = activate;
        // Listeners are always cleared, so a button deactivated with `activate` false keeps no old
        // action.
        backButton.onClick.RemoveAllListeners();
        if(activate)
            backButton.onClick.AddListener(action);
    }

    public void Highlight(Transform t)
    {
        // Scales `t` between 1 and 1.6 until pulse is cleared.
        StartCoroutine(Pulse(t, 1.6f));
    }

    public void HighlightForecasts()
    {
        StartCoroutine(Pulse(foreCasts, 1.1f));
    }

    /// <summary>
    /// `timer` moves between 0 and 1 at 1.5 per second and drives a lerp from scale 1 to
    /// `targetScale`; with 1.6, a timer of 0.5 gives 1.3. `Vector3.Lerp` clamps, so overshooting 1
    /// never exceeds `targetScale`.
    /// </summary>
    IEnumerator Pulse(Transform button, float targetScale)
    {
        float timer = 0f;
        int direction = 1;
        float speed = 1.5f;
        // Every pulse writes the same shared flag.
        pulse = true;

        while (pulse)
        {            
            timer += Time.deltaTime * direction * speed;
            button.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            // Direction flips once the timer passes either end. Over- or undershoot is carried
            // into the next frame rather than reset.
            if ((timer <= 0 && direction == -1) || (timer >= 1 && direction == 1))
                direction *= -1;

            yield return 0;
        }

        // After stopping, the timer falls at 1 per second, slower than the 1.5 pulse speed, until
        // the element is back at normal size.
        while(timer > 0)
        {
            timer -= Time.deltaTime;
            button.localScale = Vector3.Lerp(Vector3.one, Vector3.one * targetScale, timer);
            yield return 0;
        }
        
    }

    public void Highlight(CanvasGroup cg)
    {
        // Uses the same timing as the scale pulse, fading alpha between 1 and 0. Here
        // `targetScale` is the alpha reached at the peak.
        StartCoroutine(Pulse(cg, 0f));
    }

    IEnumerator Pulse(CanvasGroup group, float targetScale)
    {
        float timer = 0f;
        int direction = 1;
        float speed = 1.5f;
        pulse = true;

        while (pulse)
        {
            timer += Time.deltaTime * direction * speed;
            group.alpha = Mathf.Lerp(1, targetScale, timer);
            if ((timer <= 0 && direction == -1) || (timer >= 1 && direction == 1))
                direction *= -1;

            yield return 0;
        }

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // The fade-out ends near alpha 1, leaving the group visible.
            group.alpha = Mathf.Lerp(1, targetScale, timer );

            yield return 0;
        }
    }
}

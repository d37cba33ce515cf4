/*
 * Builds and animates one stock's price track on a Unity UI. Setup fills a row of slot transforms
 * with pooled marker objects and picks the layout from the game data's optional rules: either
 * per-stock tables from StockMovementController or a fixed layout with reset points at 5 and 6.
 * Highlight marks the slot for a value and reports it to StockMarketInfoController. currentValue
 * is shared state: UpdateHighlight loads it from game data, and ResetStock and MoveStock overwrite
 * it. Setup has to run before ResetStock, because it is what assigns trashReset and splitReset.
 */
using System.Collections.Generic;
using garvoVo.Logic.SXP.Controller;
using garvoVo.Logic.SXP.Model;
using UnityEngine;
using UnityEngine.UI;
using Promises;

public class StockMarketInfo : MonoBehaviour
{
    public StockType stockType;

    /// <summary>
    /// Highlight indexes blend and frame with the same index, so frame needs at least as many
    /// entries as blend.
    /// </summary>
    [SerializeField] private Transform[] slots;
    [SerializeField] private Image[] blend;
    [SerializeField] private GameObject[] frame;
    [SerializeField] private Image glow;

    public GameObject trashMarker { get; private set; }
    public GameObject trashReset { get; private set; }

    public GameObject splitMarker { get; private set; }
    public GameObject splitReset { get; private set; }

    /// <summary>
    /// Last value shown on this track; it is not clamped, though its highlight is.
    /// </summary>
    private int currentValue;

    private void ClearSlots()
    {
        glow.enabled = false;

        // Children are gathered first and despawned afterwards, so the child enumeration is not
        // changed while it runs.
        var itemsToRemove = new List<Transform>();
        for (var i = 0; i < slots.Length; i++)
            foreach (Transform existing in slots[i])
                itemsToRemove.Add(existing);

        foreach (var existing in itemsToRemove)
            TrashMan.despawn(existing.gameObject);
    }

    public void Setup()
    {
        var gameData = GameHolder.Instance.GetCurrentGameData();

        ClearSlots();

        // Slot 0 always holds the trash end marker.
        trashMarker = TrashMan.spawn(Prefabholder._.GetStockMarketMarker((int)StockMarketMarker.IconType.Trash));
        AddMarkerToSlot(0, trashMarker);

        // Counts the markers placed so far plus one, so the split end marker goes in the next
        // slot. Basic mode fills slots 1 to Length-2 and ends at Length-1. In advanced mode, a
        // value table of length 8 with 12 slots fills slots 1 to 7 and ends at 8.
        var cnt = 1;
        for (int i = 1; i < slots.Length - 1; i++)
        {
            var iconType = StockMarketMarker.IconType.Neutral;

            if (gameData.Data.OptionalRules[(int)OptionalRules.AdvancedBoard]) // Advanced Mode
            {
                if (i < StockMovementController.AdvancedStockValues[(int) stockType].Length)
                {
                    var trashPosition = StockMovementController.AdvancedStockStarts[(int) stockType];
                    var splitPosition = StockMovementController.AdvancedStockSplitStarts[(int) stockType];
                    var effect = StockMovementController.AdvancedStockValues[(int) stockType][i];
                    // Only StanfordSteel gets repair kits, on even slots: two at slot 10, one at
                    // each other even slot.
                    var repairKits = (stockType == StockType.StanfordSteel && i % 2 == 0)
                        ? (i == 10 ? 2 : 1)
                        : 0;

                    var stockMarketSlot = TrashMan.spawn(Prefabholder._.GetStockMarketMarker());
                    AddMarkerToSlot(i, stockMarketSlot);

                    // If the trash and split starts fall on the same slot, it shows the Mix icon
                    // and serves as both reset targets.
                    if (i == trashPosition)
                    {
                        iconType = StockMarketMarker.IconType.Trash;
                        trashReset = stockMarketSlot;
                        if (i == splitPosition)
                        {
                            iconType = StockMarketMarker.IconType.Mix;
                            splitReset = stockMarketSlot;
                        }
                    }
                    else if (i == splitPosition)
                    {
                        iconType = StockMarketMarker.IconType.Split;
                        splitReset = stockMarketSlot;
                    }

                    stockMarketSlot.GetComponent<StockMarketMarker>().Setup(effect, iconType, repairKits);
                    cnt++;
                }
            }
            else // Basic Mode
            {
                var stockMarketSlot = TrashMan.spawn(Prefabholder._.GetStockMarketMarker());
                AddMarkerToSlot(i, stockMarketSlot);

                // In basic mode slot i shows value i, and slots 5 and 6 are the reset points,
                // matching the constants in ResetStock.
                if (i == 5)
                {
                    iconType = StockMarketMarker.IconType.Trash;
                    trashReset = stockMarketSlot;
                }
                if (i == 6)
                {
                    iconType = StockMarketMarker.IconType.Split;
                    splitReset = stockMarketSlot;
                }

                stockMarketSlot.GetComponent<StockMarketMarker>().Setup(i, iconType);
                cnt++;
            }
        }

        splitMarker = TrashMan.spawn(Prefabholder._.GetStockMarketMarker((int)StockMarketMarker.IconType.Split));
        AddMarkerToSlot(cnt, splitMarker);
    }

    public void UpdateHighlight()
    {
        var gameData = GameHolder.Instance.GetCurrentGameData();
        currentValue = gameData.Data.StockValues[(int) stockType];

        Highlight(currentValue);
    }

    private void Highlight(int highlightValue)
    {
        var gameData = GameHolder.Instance.GetCurrentGameData();

        // Out-of-range values stick to the ends; with 12 blend images, 15 shows at slot 11 and -2
        // at slot 0.
        highlightValue = Mathf.Clamp(highlightValue, 0, blend.Length - 1);
        for (int i = 0; i < blend.Length; i++)
        {
            // Every slot except the highlighted one has its blend image enabled, and only the
            // highlighted slot shows its frame.
            blend[i].enabled = i != highlightValue;
            frame[i].SetActive(i == highlightValue);
        }

        StockMarketInfoController._.UpdatePosition(stockType, highlightValue);
    }

    private void AddMarkerToSlot(int slotID, GameObject marker)
    {
        marker.transform.SetParent(slots[slotID]);
        marker.transform.localScale = Vector3.one;
        marker.transform.localPosition = Vector3.zero;
        marker.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void ResetStock(bool afterSplit)
    {
        var gameData = GameHolder._.GetCurrentGameData();

        // A punch-scale tween on the reset slot marks where the stock landed.
        Go.to(afterSplit ? splitReset.transform : trashReset.transform, ParameterHolder._.GUIMovementDuration, new GoTweenConfig().scale(2).setEaseType(GoEaseType.Punch));
        if (gameData.Data.OptionalRules[(int)OptionalRules.AdvancedBoard]) // Advanced Mode
        {
            if (afterSplit) currentValue = StockMovementController.AdvancedStockSplitStarts[(int)stockType];
            else currentValue = StockMovementController.AdvancedStockStarts[(int)stockType];
        }
        else // Basic Mode
        {
            if (afterSplit) currentValue = 6;
            else currentValue = 5;
        }

        Highlight(currentValue);
    }

    public Promise FlashStock(int amount)
    {
        var def = new Deferred();

        float delay = 0.0f;
        // Each flash lights the glow for 0.3 s, and flashes start 0.4 s apart. With amount 3 they
        // start at 0, 0.4 and 0.8 s and the promise resolves at 1.2 s; zero or less resolves after
        // a zero delay.
        for (int i = 0; i < amount; i++)
        {
            Run.After(delay, () =>
            {
                glow.enabled = true;
                Run.After(0.30f, () =>
                {
                    glow.enabled = false;
                });
            });
            delay += 0.40f;
        }

        Run.After(delay, () =>
        {
            def.Resolve();
        });

        return def.Promise();
    }

    public void Glow(bool show)
    {
        glow.enabled = show;
    }

    public Promise MoveStock(bool moveUp, int amount)
    {
        var def = new Deferred();

        float delay = 0;
        var gameData = GameHolder.Instance.GetCurrentGameData();

        glow.enabled = true;

        for (int i = 1; i <= amount; i++)
        {
            // currentValue stays fixed until the final callback, so each step is i away from the
            // start. From 4 moving up 3, slots 5, 6 and 7 light at 0, 0.25 and 0.5 s.
            int newValue = moveUp ? currentValue + i : currentValue - i;
            Run.After(delay, () =>
            {
                SoundManager.Instance.Play(moveUp ? "GoesUp" : "GoesDown");
                Highlight(newValue);
            });
            delay += 0.25f;
        }

        Run.After(delay, () =>
        {
            // Runs at amount × 0.25 s; the promise resolves 0.25 s after that.
            currentValue = moveUp ? currentValue + amount : currentValue - amount;
            glow.enabled = false;
            Run.After(0.25f, () =>
            {
                def.Resolve();
            });
        });

        return def.Promise();
    }
}

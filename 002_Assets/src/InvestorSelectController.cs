using System.Collections.Generic;
using System.Linq;
using garvoVo.Logic.SXP.Model;
using UnityEngine;

/// <summary>
/// The investor pick: shows a sheet for each investor offered and lets the local player approve
/// as many as the rules ask for (approving one more drops the earliest approval). With the pick
/// complete the end-turn button comes on; ConfirmSelection sends the picked investors, as their
/// numbers, to the rules as the answer to the pick.
/// </summary>
public class InvestorSelectController : zfMonoBehaviourSingleton<InvestorSelectController>
{
    [SerializeField]
    private zfUGUITweener tween;

    [SerializeField]
    private RectTransform sheetContainer;

    private readonly List<InvestorSheet> sheets = new List<InvestorSheet>();

    // Sheet index and investor of each approval, earliest first.
    private readonly List<KeyValuePair<int, InvestorType>> picks = new List<KeyValuePair<int, InvestorType>>();

    // Sheets showing as dismissed.
    private readonly HashSet<int> dismissed = new HashSet<int>();

    private int amountToPick;

    public void Init(List<InvestorType> investorChoices, int amountToPick)
    {
        DestroySheets(sheets);
        sheets.Clear();
        picks.Clear();
        dismissed.Clear();
        this.amountToPick = amountToPick;

        for (int i = 0; i < investorChoices.Count; i++)
        {
            // Fresh copies each time rather than pooled ones: InvestorSheet.Init adds its click
            // listener anew, so a reused sheet would report every click twice.
            GameObject sheetObject = Instantiate(Prefabholder.Instance.GetInvestorSheet(investorChoices[i]));
            sheetObject.transform.SetParent(sheetContainer, false);
            sheetObject.transform.localScale = Vector3.one;

            var sheet = sheetObject.GetComponent<InvestorSheet>();
            sheet.Init(i);
            sheets.Add(sheet);
        }

        zfMonoBehaviourSingleton<EndTurnButton>.Instance.Deactivate();
        tween.StartTransition("Enter");
    }

    /// <summary>
    /// A click on the sheet at index approves that investor, or takes the approval back when it
    /// was approved. Once the pick is complete the other sheets show as dismissed.
    /// </summary>
    public void InvestorClicked(int index, InvestorType investor)
    {
        if (index < 0 || index >= sheets.Count)
            return;

        int approvedAt = picks.FindIndex(p => p.Key == index);
        if (approvedAt >= 0)
        {
            picks.RemoveAt(approvedAt);
            Dismiss(index);
        }
        else
        {
            if (picks.Count >= amountToPick && picks.Count > 0)
            {
                Dismiss(picks[0].Key);
                picks.RemoveAt(0);
            }
            picks.Add(new KeyValuePair<int, InvestorType>(index, investor));
            dismissed.Remove(index);
            sheets[index].SetTexts(true);
        }

        if (picks.Count == amountToPick)
        {
            for (int i = 0; i < sheets.Count; i++)
            {
                int sheetIndex = i;
                if (!picks.Any(p => p.Key == sheetIndex) && !dismissed.Contains(sheetIndex))
                    Dismiss(sheetIndex);
            }
            zfMonoBehaviourSingleton<EndTurnButton>.Instance.Activate(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer);
        }
        else
        {
            zfMonoBehaviourSingleton<EndTurnButton>.Instance.Deactivate();
        }
    }

    /// <summary>
    /// Sends the pick for the active local player and closes the selection. The end-turn button
    /// is only on while the pick is complete, so an incomplete pick is not sent.
    /// </summary>
    public void ConfirmSelection()
    {
        if (picks.Count != amountToPick)
        {
            Debug.LogWarning("Investor pick not complete: " + picks.Count + " of " + amountToPick);
            return;
        }

        var picked = picks.Select(p => (int)p.Value).ToList();
        zfMonoBehaviourSingleton<MessageManager>.Instance.RequestCompleteIntegerList(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.ActiveLocalPlayer, picked);

        // The market was darkened for the pick.
        zfMonoBehaviourSingleton<StockMarketInfoController>.Instance.Darken(false);
        Hide();
    }

    public void Hide()
    {
        picks.Clear();
        dismissed.Clear();
        amountToPick = 0;
        // Only the sheets shown now go once the panel is out; an Init meanwhile brings its own.
        var hidden = new List<InvestorSheet>(sheets);
        sheets.Clear();
        tween.StartTransition("Exit", () => DestroySheets(hidden));
    }

    private void Dismiss(int index)
    {
        dismissed.Add(index);
        sheets[index].SetTexts(false);
    }

    private static void DestroySheets(List<InvestorSheet> toDestroy)
    {
        foreach (var sheet in toDestroy)
        {
            if (sheet != null)
                Destroy(sheet.gameObject);
        }
    }
}

/*
 * Fills a Unity UI marker with a number, a row of dollar signs and at most one of three icon
 * images.
 */
using UnityEngine;
using UnityEngine.UI;

public class StockMarketMarker : MonoBehaviour
{
    public enum IconType
    {
        Neutral,
        Trash,
        Split,
        Mix
    }

    [SerializeField]
    private Text Value;
    [SerializeField]
    private Text Cash;
    [SerializeField]
    private Image TrashMarker;
    [SerializeField]
    private Image SplitMarker;
    [SerializeField]
    private Image MixMarker;
    
    public void Setup(int value, IconType type, int cash = 0)
    {
        Value.text = $"{value}";
        
        string cashText = string.Empty;
        // One dollar sign per unit, so a cash of 3 gives "$$$"; zero or negative cash leaves the
        // text empty.
        for (int i = 0; i < cash; i++)
        {
            cashText += "$";
        }
        Cash.text = cashText;

        // Neutral turns off all three icons.
        TrashMarker.enabled = type == IconType.Trash;
        SplitMarker.enabled = type == IconType.Split;
        MixMarker.enabled = type == IconType.Mix;
    }
}

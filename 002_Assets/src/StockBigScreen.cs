/*
 * Holds references to the parts of a large stock display: text, logos, trash, split and dividend
 * pieces, and three overlay canvas groups. ResetState puts them back into a fixed starting layout.
 * It activates every piece except CentralLogoCopy, which it deactivates, and it sets hard-coded
 * local positions and unit scale. It also makes the three canvas groups fully transparent.
 */
using UnityEngine;

public class StockBigScreen : MonoBehaviour
{
    public GameObject TextObject;
    
    public GameObject CentralLogo;
    public GameObject CentralLogoCopy;
    public GameObject LeftLogo;
    public GameObject RightLogo;
    
    public CanvasGroup TrashCanvas;
    public CanvasGroup SplitCanvas;
    public CanvasGroup DividendCanvas;

    public GameObject TopTrash;
    public GameObject BottomTrash;
    public GameObject TopSplit;
    public GameObject BottomSplit;
    
    public GameObject Dividend1;
    public GameObject Dividend2;
    public GameObject Dividend3;

    /// <summary>
    /// Overwrites every piece's state no matter what it was before, so it can be called any number
    /// of times. The positions are local to each piece's parent.
    /// </summary>
    public void ResetState()
    {
        TextObject.SetActive(true);
        TextObject.transform.localPosition = new Vector3(0, -156f, 0);
        TextObject.transform.localScale = Vector3.one;

        CentralLogo.SetActive(true);
        CentralLogo.transform.localPosition = new Vector3(-3f, 36.7f, 0);
        CentralLogo.transform.localScale = Vector3.one;
        
        // The copy sits at exactly the central logo's position but stays inactive until something
        // enables it.
        CentralLogoCopy.SetActive(false);
        CentralLogoCopy.transform.localPosition = new Vector3(-3f, 36.7f, 0);
        CentralLogoCopy.transform.localScale = Vector3.one;
        
        LeftLogo.SetActive(true);
        LeftLogo.transform.localPosition = new Vector3(-400f, 0f, 0);
        LeftLogo.transform.localScale = Vector3.one;

        RightLogo.SetActive(true);
        RightLogo.transform.localPosition = new Vector3(400f, 0f, 0);
        RightLogo.transform.localScale = Vector3.one;

        TopTrash.SetActive(true);
        TopTrash.transform.localPosition = new Vector3(481.4f, -91.292f, 0);
        TopTrash.transform.localScale = Vector3.one;
        // Only TopTrash has its rotation reset, and this sets its world rotation to identity.
        // Every other piece keeps whatever rotation it already has.
        TopTrash.transform.rotation = Quaternion.identity;

        BottomTrash.SetActive(true);
        BottomTrash.transform.localPosition = new Vector3(445f, -137.06f, 0);
        BottomTrash.transform.localScale = Vector3.one;

        TopSplit.SetActive(true);
        TopSplit.transform.localPosition = new Vector3(-4.9f, 67.8f, 0);
        TopSplit.transform.localScale = Vector3.one;

        BottomSplit.SetActive(true);
        BottomSplit.transform.localPosition = new Vector3(-6.5f, 3.2f, 0);
        BottomSplit.transform.localScale = Vector3.one;

        // Alpha 0 hides the three overlays without deactivating them, so their children keep their
        // own active state.
        TrashCanvas.alpha = 0f;
        SplitCanvas.alpha = 0f;
        DividendCanvas.alpha = 0f;

        // All three dividend pieces start at the same point, stacked on top of each other.
        Dividend1.transform.localPosition = new Vector3(0, 36f, 0);
        Dividend1.transform.localScale = Vector3.one;
        Dividend1.SetActive(true);

        Dividend2.transform.localPosition = new Vector3(0, 36f, 0);
        Dividend2.transform.localScale = Vector3.one;
        Dividend2.SetActive(true);

        Dividend3.transform.localPosition = new Vector3(0, 36f, 0);
        Dividend3.transform.localScale = Vector3.one;
        Dividend3.SetActive(true);
    }
}

/*
 * Lays out a horizontal pager of two or three screens with matching dots, then each frame
 * brightens the dot nearest the scroll position. Setup shows or hides the commodity and knowledge
 * screens, sizes the content, spaces the dots and passes the count to the ScrollRectSnap.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationFX : MonoBehaviour
{
    [SerializeField] RectTransform content;
    [SerializeField] Image navPoint1;
    [SerializeField] Image navPoint2;
    [SerializeField] Image navPoint3;
    [SerializeField] RectTransform commodityScreen;
    [SerializeField] RectTransform knowledgeScreen;
    [SerializeField] ScrollRectSnap snap;

    private int navCount;

    public void Setup(int navCount, bool commodity, bool knowledge)
    {
        this.navCount = navCount;
        navPoint3.enabled = navCount == 3;
        commodityScreen.gameObject.SetActive(commodity);
        knowledgeScreen.gameObject.SetActive(knowledge);

        // With only the knowledge screen shown, it takes the commodity screen's slot.
        if (!commodity && knowledge)
        {
            knowledgeScreen.anchoredPosition = commodityScreen.anchoredPosition;
        }
        else
        {
            knowledgeScreen.anchoredPosition = new Vector2(1 * 270f,0);
        }

        if (navCount == 2)
        {
            content.sizeDelta = new Vector2(270f, 100f);
            navPoint1.GetComponent<RectTransform>().anchoredPosition = new Vector2(-4f, 0);
            navPoint2.GetComponent<RectTransform>().anchoredPosition = new Vector2(4f, 0);
        }
        else
        {
            // Three screens use 405 width and dots spaced 8 apart.
            content.sizeDelta = new Vector2(405f, 100f);
            navPoint1.GetComponent<RectTransform>().anchoredPosition = new Vector2(-8f, 0);
            navPoint2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            navPoint3.GetComponent<RectTransform>().anchoredPosition = new Vector2(8f, 0);
        }

        snap.UpdateScreens(navCount);
    }

    private void Update()
    {
        // Each page step is 135 units of content offset. At x = -67.5, scroll is 0.5, so dots one
        // and two get alpha 0.75 and dot three gets 0.5.
        float scroll = content.anchoredPosition.x * -1f / 135f;

        navPoint1.color = new Color(1, 1, 1, Mathf.Lerp(0.5f, 1f, Mathf.Max(0,1f - scroll)));
        navPoint2.color = new Color(1, 1, 1, Mathf.Lerp(0.5f, 1f, 1f - Mathf.Abs(scroll - 1f)));
        navPoint3.color = new Color(1, 1, 1, Mathf.Lerp(0.5f, 1f, Mathf.Max(0,scroll - 1f)));
    }

}

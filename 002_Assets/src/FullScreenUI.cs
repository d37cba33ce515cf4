/*
 * Sizes and scales a RectTransform to the screen aspect, also in edit mode. Update recomputes only
 * when the height/width ratio, floored at 0.5625, changes. The height becomes the width times that
 * ratio, or times 0.75 in wide-screen mode. The local scale is width/height, capped at 1.77,
 * divided by scaleValue. In wide-screen mode the rect is also shifted vertically, and its height
 * plus 200 is reported to the WideScreenScaleController.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FullScreenUI : MonoBehaviour
{
    public bool useWideScreen;
    public WideScreenScaleController wideScreen;
    private float resolution;
    public float scaleValue = 2.8f;

    // Use this for initialization
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {
        // Example: 1920x1080 gives 0.5625, and 1024x768 gives 0.75, so a rect 1000 wide becomes
        // 750 high.
        float a = Mathf.Max(0.5625f, (float)Screen.height / Screen.width);

        if (a != resolution)
        {
            var size = GetComponent<RectTransform>().sizeDelta;
            float scaleMod = a;
            // Taken from the ratio before scaleMod may be replaced by 0.75, so the wide-screen
            // offset compares the aspect-based height with the final one.
            float width = size.x * scaleMod;

            if (wideScreen != null)
            {
                //inverted logic, this aspect ratio should always be in the design
                if (wideScreen.IsWideScreen && useWideScreen)
                {
                    scaleMod = 0.75f; 
                }                
            }
            
            size.y = size.x * scaleMod;
            
            GetComponent<RectTransform>().sizeDelta = size;

            // Example: 1920x1080 gives 1.778, which is capped to 1.77. Divided by the default 2.8,
            // that is a local scale of about 0.632.
            float scale = Mathf.Min(1.77f, (float)Screen.width / Screen.height);

            float unadjustedScale = scale / scaleValue;
            if (wideScreen != null)
            {
                if (wideScreen.IsWideScreen && useWideScreen)
                {
                    // Only the wide-screen branch divides scale by 1.72. unadjustedScale was taken
                    // before this division, and offset1 uses it.
                    scale /= 1.72f;
                    var offset1 = width * (unadjustedScale);
                    var offset2 = size.y * (scale / scaleValue);
                    this.GetComponent<RectTransform>().anchoredPosition = Vector2.up * (offset1 - offset2) * 0.5f;
                    wideScreen.ScreenHeight = size.y + 200f;
                }
                else
                {
                    this.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                }
            }

            this.transform.localScale = Vector3.one * (scale / scaleValue);

            resolution = a;
        }
    }
}

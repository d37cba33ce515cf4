/*
 * Adjusts a canvas for screens wider than 16:9. Every frame it compares the current aspect ratio
 * and canvas size with those last used, and on any change recomputes the CanvasScaler match and
 * the container's side insets.
 */
using UnityEngine;

public class WideScreenHelper : MonoBehaviour
{

    public float match;
	[SerializeField]
	private RectTransform scaleHelperContainer;
	private float resolution;
	public Vector2 canvasSize;

	public float minRes = 1.777f; // This turns the resolution into 16:9 equivalent values
    void Awake()
    {
        UpdateCanvas();
    }

	void Update()
	{
		float newDisplay = (float)Screen.width / (float)Screen.height;
		Vector2 newSize = GetComponent<RectTransform>().sizeDelta;
		if (newDisplay != resolution || newSize != canvasSize )
		{
			UpdateCanvas();
		}
	}

	private void UpdateCanvas()
	{
		resolution = (float)Screen.width / (float)Screen.height;
		// For example, 2560×1080 gives 2.370, so match is 0.593. At 16:9 or narrower, match is 0
		// and scaling follows width alone.
		match = Mathf.Max( 0, resolution - minRes);        

		GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0;

		canvasSize = GetComponent<RectTransform>().sizeDelta;
		if (match > 0)
		{
			// Insets each side by half the extra width beyond the reference width, negated for
			// `offsetMax`. `canvasSize` is read before the new match applies, so if the canvas
			// resizes, `Update` sees the new `sizeDelta` and runs this again.
			float offsetValue = (canvasSize.x - GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution.x) * 0.5f;
			scaleHelperContainer.offsetMin = new Vector2(offsetValue, 0);
			scaleHelperContainer.offsetMax = new Vector2(offsetValue * -1, 0);

			GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = match;
		}
		else
		{
			scaleHelperContainer.offsetMin = Vector2.zero;
			scaleHelperContainer.offsetMax = Vector2.zero;
		}
	}
}

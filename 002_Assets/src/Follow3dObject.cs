using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages following a 3d object.
/// </summary>
public class Follow3dObject : MonoBehaviour
{
    /// <summary>
    /// The object to follow.
    /// </summary>
    public Transform ObjectToFollow;

    /// <summary>
    /// The object canvas.
    /// </summary>
    public Canvas ObjectCanvas;

    /// <summary>
    /// Indicator if we are following.
    /// </summary>
    public bool Follow = true;

    /// <summary>
    /// My own transform.
    /// </summary>
    private RectTransform ownTransform;

    /// <summary>
    /// Is this object currently active.
    /// </summary>
    private bool istactive = true;

    /// <summary>
    /// Distance modifier.
    /// </summary>
    public static float DistanceModifier = 50f;

    /// <summary>
    /// Called on start.
    /// </summary>
    public void Start()
    {
        this.ownTransform = this.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Called on update.
    /// </summary>
    public void Update()
    {
        try
        {
            if (!this.Follow)
            {
                return;
            }
            
            // Throws NullReferenceException when the target, canvas or main camera is missing; the
            // catch below then stops following for good.
            this.ownTransform.anchoredPosition = Follow3dObject.GetScreenPosition(this.ObjectToFollow, this.ObjectCanvas, Camera.main);

            // A normalized vector's components always lie in [-1,1], so this test never holds and
            // the child is never hidden by it.
            if (this.ownTransform.anchoredPosition.normalized.x < -1f || (this.ownTransform.anchoredPosition.normalized.x > 1f
                || (this.ownTransform.anchoredPosition.normalized.y < -1f || this.ownTransform.anchoredPosition.normalized.y > 1f)))
            {
                if (this.istactive)
                {
                    this.istactive = false;
                    // Only the first child is toggled, so this object must have at least one
                    // child.
                    this.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                }
            }
            else
            {
                if (!this.istactive)
                {
                    this.istactive = true;
                    this.gameObject.transform.GetChild(0).gameObject.SetActive(true);
                }
            }

            if (this.istactive)
            {
                // Labels beyond DistanceModifier units shrink in proportion; at 100 units with the
                // default 50, scale is 2 and the label is drawn at half size.
                float scale = Vector3.Distance(this.ObjectToFollow.position, Camera.main.transform.position) / Follow3dObject.DistanceModifier;
                // Clamping at 1 means nearby objects never enlarge the label past its normal size.
                if (scale < 1)
                {
                    scale = 1;
                }

                this.ownTransform.localScale = new Vector3(1 / scale, 1 / scale, 1 / scale);
            }
        } catch (System.NullReferenceException)
        {
            this.Follow = false;
        }
    }

    /// <summary>
    /// Gets the position of a transform on the canvas.
    /// </summary>
    /// <returns>Vector.</returns>
    public static Vector2 GetScreenPosition(Transform transform, Canvas canvas, Camera cam)
    {
        // Uses the canvas size, so the result is in canvas units with the origin at the center;
        // for a 1920-wide canvas and x = 0.5 this gives 0.
        float refX = canvas.GetComponent<RectTransform>().sizeDelta.x;
        float refY = canvas.GetComponent<RectTransform>().sizeDelta.y;
        
        // The cam parameter is ignored; Camera.main is always used.
        float x = Camera.main.WorldToScreenPoint(transform.position).x / Screen.width;
        float y = Camera.main.WorldToScreenPoint(transform.position).y / Screen.height;
        
        return new Vector2((refX * x) - (refX / 2f), (y * refY) - (refY / 2f));
    }
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Auto layout Images in a circular radial manner for unlimited images.
/// The script will sort the images in a way so that the images are
/// evenly distributed around the center.
/// </summary>
[ExecuteInEditMode]
public class PortfolioTest : MonoBehaviour {
    // trigger the auto layout
    public bool updatePositions = false;

    // the center of the circle. If you move the image container, you should also update
    // the center.
    public Vector2 center;

    // the radius of the circle
    public float radius;

    // the minimum angle the items will be laid out. 
    public float minAngle;

    // the maxmimum angle the items will be laid out. 
    public float maxAngle;

    /// <summary>
    /// The minimum angle (span) between images. e.g. the items will have at least
    /// 20 degree angle span between each other
    /// </summary>
    public float minSpan;

    // all the images
    public RectTransform[] images;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
    void Update ()
    {
        if (updatePositions)
        {
            // Runs in edit mode too, so ticking the flag in the inspector lays the images out once
            // and then clears itself.
            var positions = GetRadialPositions(images.Length);
            for (var i = 0; i < images.Length; i++)
            {
                // the final position is relative to the center.
                images[i].anchoredPosition = positions[i] ;

            }
            // Clearing the flag keeps the layout from being reapplied every frame, so manual
            // tweaks after a layout survive.
            updatePositions = false;
        }
    }

    /// <summary>
    /// Gets the radial positions. The items will be positioned from maxAngle to minAngle
    /// and evenly distributed.
    /// </summary>
    /// <returns>The radial positions.</returns>
    /// <param name="count">Count.</param>
    private List<Vector2> GetRadialPositions(int count) {
        var positions = new List<Vector2> ();
        // The step is the smaller of an even share of the arc and minSpan, so minSpan acts as a
        // cap on spacing. Example: 0..180 with 4 items and minSpan 30 gives min(45, 30) = 30
        // degrees.
        var angleSpan = Mathf.Min ((maxAngle - minAngle) / count, minSpan);
        float midAngle = minAngle + (maxAngle - minAngle) * 0.5f;
        // Half of (count - 1) steps centres the fan on the mid angle: with 4 items at 30 degrees
        // from a mid of 90, angles run 135, 105, 75, 45. Zero items would divide by zero in the
        // span but the loop then adds nothing.
        var currentAngle = midAngle + (count - 1) * 0.5f * angleSpan;

        for (var i = 0; i < count; i++) {
            // Angles step downward from the start, so item 0 sits at the highest angle and later
            // items go clockwise.
            var x = center.x + radius * Mathf.Cos ((currentAngle - angleSpan * i) * Mathf.Deg2Rad);
            var y = center.y + radius * Mathf.Sin ((currentAngle - angleSpan * i) * Mathf.Deg2Rad);
            positions.Add (new Vector2 (x, y));
        }
        return positions;
    }
}

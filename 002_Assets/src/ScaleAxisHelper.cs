/*
 * Moves this object's local y and z to suit the screen aspect ratio, and runs in the editor as
 * well because of ExecuteInEditMode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScaleAxisHelper : MonoBehaviour
{
    /// <summary>
    /// Starts at 0, so the first Update always applies a position; after that, work happens only
    /// when the aspect changes.
    /// </summary>
    private float resolution;

    public WideScreenScaleController wideScreen;

    public float baseYPosition = -305;
    public float baseZPosition = -258;

    public float wideScreenValue = 1.92f;

    void Start()
    {
    }

    void Update()
    {
        float currentResolution = (float)Screen.width / (float)Screen.height;

        if (currentResolution != this.resolution)
        {
            // Capped at 1.77; a 1920x1080 screen (1.777) gives 1.77, so y = -305 + 88.5 = -216.5
            // and z = -258 / 1.77, about -145.8.
            float normAspectRatio = Mathf.Min(1.77f, (float)Screen.width / (float)Screen.height);

            Vector3 position = transform.localPosition;

            if (wideScreen != null && wideScreen.IsWideScreen)
            {

                // Widescreen uses the fixed factor instead: -305 + 50 * 1.92 = -209, while z still
                // scales with the capped aspect.
                position.y = this.baseYPosition + 50 * this.wideScreenValue;
                position.z = this.baseZPosition / normAspectRatio;
            }
            else
            {
                position.y = this.baseYPosition + 50 * normAspectRatio;
                position.z = this.baseZPosition / normAspectRatio;
            }


            this.transform.localPosition = position;

            this.resolution = currentResolution;
        }
    }
}

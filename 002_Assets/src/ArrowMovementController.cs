using UnityEngine;

public class ArrowMovementController : MonoBehaviour
{
    /// <summary>
    /// The up and down arrow lists are independent, and each arrow keeps its own speed.
    /// </summary>
    [SerializeField] GameObject[] upArrows;
    [SerializeField] GameObject[] downArrows;

    // Variables to store each arrow's individual speed
    private float[] upSpeeds;
    private float[] downSpeeds;

    // Minimum and maximum speeds for the random variation
    [SerializeField] float minSpeed = 1.0f;
    [SerializeField] float maxSpeed = 2.0f;

    // Multiplier to control the overall speed of arrows
    private float speedMultiplier = 1.0f;

    /// <summary>
    /// Speeds are drawn once at start, in the range minSpeed to maxSpeed in local units per second.
    /// Update reads these arrays, so Start must run first, and the arrow arrays must not change
    /// size afterward.
    /// </summary>
    void Start()
    {
        // Initialize speed arrays
        upSpeeds = new float[upArrows.Length];
        downSpeeds = new float[downArrows.Length];

        // Assign random speeds for up arrows
        for (int i = 0; i < upSpeeds.Length; i++)
        {
            upSpeeds[i] = Random.Range(minSpeed, maxSpeed);
        }

        // Assign random speeds for down arrows
        for (int i = 0; i < downSpeeds.Length; i++)
        {
            downSpeeds[i] = Random.Range(minSpeed, maxSpeed);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Update up arrows
        for(int i = 0; i < upArrows.Length; i++)
        {
            // Use the individual speed for the current arrow
            upArrows[i].transform.localPosition = new Vector3(
                upArrows[i].transform.localPosition.x,
                upArrows[i].transform.localPosition.y + upSpeeds[i] * speedMultiplier * Time.deltaTime,
                upArrows[i].transform.localPosition.z
            );

            // Reset position when it goes off-screen
            if (upArrows[i].transform.localPosition.y > 200)
            {
                // Wrapping to -200 rather than subtracting 400 drops any overshoot, so the loop
                // stays between -200 and 200 whatever the frame time.
                upArrows[i].transform.localPosition = new Vector3(
                    upArrows[i].transform.localPosition.x,
                    -200,
                    upArrows[i].transform.localPosition.z
                );
            }
        }

        // Update down arrows
        for(int i = 0; i < downArrows.Length; i++)
        {
            // Use the individual speed for the current arrow
            downArrows[i].transform.localPosition = new Vector3(
                downArrows[i].transform.localPosition.x,
                downArrows[i].transform.localPosition.y - downSpeeds[i] * speedMultiplier * Time.deltaTime,
                downArrows[i].transform.localPosition.z
            );

            // Reset position when it goes off-screen
            if (downArrows[i].transform.localPosition.y < -200)
            {
                // Down arrows mirror the up ones, reappearing at the top edge of the same 400-unit
                // band.
                downArrows[i].transform.localPosition = new Vector3(
                    downArrows[i].transform.localPosition.x,
                    200,
                    downArrows[i].transform.localPosition.z
                );
            }
        }
    }
}

/*
 * Loops an idle animation for a UI figure by rotating its body, head and both arms about the z
 * axis, all from one coroutine that Start launches once. Each part has its own timer, direction
 * flag and pair of end angles, so each swings back and forth between its two angles at its own
 * speed.
 */
using System.Collections;
using UnityEngine;

public class KingAnimation : MonoBehaviour
{
	[SerializeField]
	private RectTransform body;
	[SerializeField]
	private RectTransform leftArm, head;
	[SerializeField]
	private RectTransform rightArm;

	/// <summary>
	/// Set true when the routine starts and checked on every pass of the loop; the shown code never
	/// clears it.
	/// </summary>
	private bool animating;

    private void Start ()
    {
        StartCoroutine(AnimationRoutine());
	}

    private void Update ()
    {
        
    }

	IEnumerator  AnimationRoutine()
    {
        animating = true;

        float bodyTimer = 0;
        bool bodyIn = false;
        float bodyInAngle = 0;
        float bodyOutAngle = 2;
        float leftArmTimer = 0;
        bool leftArmIn = false;
        float leftArmInAngle = 13;
        float leftArmOutAngle = -13;
        float headTimer = 0;
        bool headIn = false;
        float headInAngle = -8;
        float headOutAngle = 8;
        float rightArmTimer = 0;
        bool rightArmIn = false;
        float rightArmInAngle = -50;
        float rightArmOutAngle = -30;

		while (animating)
        {
            // Each timer rises by deltaTime times a rate, so one sweep lasts 1/rate seconds. For
            // example, the body at 0.3 takes about 3.3 s to go from 0 to 2 degrees, and the same
            // to come back.
            bodyTimer += Time.deltaTime * 0.3f;
            leftArmTimer += Time.deltaTime * 0.1f;
            headTimer += Time.deltaTime * 0.25f;
            rightArmTimer += Time.deltaTime * 0.1f;

			// When the flag is set, 1 - timer runs the same lerp backwards. Mathf.Lerp clamps t,
			// so the frame where the timer passes 1 still lands on the end angle. Multiplying
			// Vector3.forward writes only the z rotation and sets x and y to 0.
			body.localEulerAngles = (Vector3.forward) * Mathf.Lerp(bodyInAngle, bodyOutAngle, bodyIn ? (1 - bodyTimer) : (bodyTimer));

            leftArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftArmInAngle, leftArmOutAngle, leftArmIn ? (1 - leftArmTimer) : (leftArmTimer));

            head.localEulerAngles = (Vector3.forward) * Mathf.Lerp(headInAngle, headOutAngle, headIn ? (1 - headTimer) : (headTimer));

			rightArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightArmInAngle, rightArmOutAngle, rightArmIn ? (1 - rightArmTimer) : (rightArmTimer));

			// Flipping the flag and resetting to 0 starts the return sweep from the angle just
			// reached; any overshoot past 1 is dropped.
			if (bodyTimer > 1)
            {
                bodyIn = !bodyIn;
                bodyTimer = 0;
            }
			if (leftArmTimer > 1)
			{
				leftArmIn = !leftArmIn;
				leftArmTimer = 0;
			}
			if (headTimer > 1)
			{
				headIn = !headIn;
				headTimer = 0;
			}
			if (rightArmTimer > 1)
			{
				rightArmIn = !rightArmIn;
				rightArmTimer = 0;
			}

			// Hands control back to Unity, which resumes the loop on the next frame.
			yield return 0;
        }
    }
}

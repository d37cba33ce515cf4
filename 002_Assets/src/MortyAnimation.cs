/*
 * Loops an animation for a jointed UI figure from one coroutine that Start launches. A warp
 * transform spins through full turns. The body, head, three joints per arm, the eyes and two
 * antennas each move between two end values with a timer, rate and direction flag. The eyes move
 * by anchoredPosition. Both antennas share one timer and flag, so they always move together, while
 * every other part runs on its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MortyAnimation : MonoBehaviour
{
	[SerializeField]
	private RectTransform warp;
	/// <summary>
	/// Each of these must be assigned in the inspector; the coroutine throws on the first one that
	/// is missing.
	/// </summary>
	[SerializeField]
	private RectTransform body, head, eyes, leftArm, leftLowerArm, leftHand, rightArm, rightLowerArm, rightHand, leftAntenna, rightAntenna;

    private bool animating;

    private void Start ()
    {
        StartCoroutine(AnimationRoutine());
	}

    IEnumerator  AnimationRoutine()
    {
        // Set when the loop begins and read each pass; the shown code never clears it.
        animating = true;
		float warpTimer = 0;
		float bodyTimer = 0;
        bool bodyIn = false;
        float bodyInAngle = -2;
        float bodyOutAngle = 6;
		float leftArmTimer = 0;
		bool leftArmIn = false;
        float leftArmInAngle = -4;
        float leftArmOutAngle = 10;
        float leftLowerArmTimer = 0;
        bool leftLowerArmIn = false;
        float leftLowerArmInAngle = 0;
        float leftLowerArmOutAngle = -8;
        float leftHandTimer = 0;
        bool leftHandIn = false;
        float leftHandInAngle = 0;
        float leftHandOutAngle = 6;
		float rightArmTimer = 0;
		bool rightArmIn = false;
        float rightArmInAngle = 4;
        float rightArmOutAngle = -10;
        float rightLowerArmTimer = 0;
        bool rightLowerArmIn = false;
        float rightLowerArmInAngle = 0;
        float rightLowerArmOutAngle = -8;
        float rightHandTimer = 0;
        bool rightHandIn = false;
        float rightHandInAngle = 0;
        float rightHandOutAngle = 6;
        float headTimer = 0;
		bool headIn = false;
        float headInAngle = 4;
        float headOutAngle = -4;
        float eyesTimer = 0;
        bool eyesIn = false;
        Vector2 eyeInPosition = new Vector2(0, -45);
        Vector2 eyeOutPosition = new Vector2(10, -45);
        float antennaTimer = 0;
        bool antennaIn = false;
        float leftAntennaInAngle = 0;
        float leftAntennaOutAngle = -22;
        float rightAntennaInAngle = 0;
        float rightAntennaOutAngle = 22;

		while (animating)
        {
            // At rate r a sweep takes 1/r seconds: 5 s for the body, 10 s for the antennas. The
            // left arm's 0.3 and the right arm's 0.4 differ, so the two arms drift out of step.
            warpTimer += Time.deltaTime * 0.2f;
            bodyTimer += Time.deltaTime * 0.2f;
			leftArmTimer += Time.deltaTime * 0.3f;
			leftLowerArmTimer += Time.deltaTime * 0.3f;
			leftHandTimer += Time.deltaTime * 0.4f;
			rightArmTimer += Time.deltaTime * 0.4f;
			rightLowerArmTimer += Time.deltaTime * 0.4f;
			rightHandTimer += Time.deltaTime * 0.5f;
			headTimer += Time.deltaTime * 0.4f;
			eyesTimer += Time.deltaTime * 0.2f;
			antennaTimer += Time.deltaTime * 0.1f;

			// The warp only rises and is reset at 1. The jump from -360 to 0 degrees keeps the
			// same orientation, so the spin has no visible seam.
			warp.localEulerAngles = (Vector3.forward) * Mathf.Lerp(0, -360, warpTimer);

			// Setting the flag runs the lerp backwards through 1 - timer. Mathf.Lerp clamps t, and
			// Vector3.forward leaves only the z rotation.
			body.localEulerAngles = (Vector3.forward) * Mathf.Lerp(bodyInAngle, bodyOutAngle, bodyIn ? (1 - bodyTimer) : (bodyTimer));

			head.localEulerAngles = (Vector3.forward) * Mathf.Lerp(headInAngle, headOutAngle, headIn ? (1 - headTimer) : (headTimer));

			// The left upper arm goes from -4 to 10 and the right from 4 to -10, mirror ranges; at
			// t = 0.5 they sit at 3 and -3.
			leftArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftArmInAngle, leftArmOutAngle, leftArmIn ? (1 - leftArmTimer) : (leftArmTimer));
			leftLowerArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftLowerArmInAngle, leftLowerArmOutAngle, leftLowerArmIn ? (1 - leftLowerArmTimer) : (leftLowerArmTimer));
			leftHand.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftHandInAngle, leftHandOutAngle, leftHandIn ? (1 - leftHandTimer) : (leftHandTimer));

			rightArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightArmInAngle, rightArmOutAngle, rightArmIn ? (1 - rightArmTimer) : (rightArmTimer));
			rightLowerArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightLowerArmInAngle, rightLowerArmOutAngle, rightLowerArmIn ? (1 - rightLowerArmTimer) : (rightLowerArmTimer));
			rightHand.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightHandInAngle, rightHandOutAngle, rightHandIn ? (1 - rightHandTimer) : (rightHandTimer));

            // The eyes shift sideways from x = 0 to x = 10 at a fixed y of -45.
            eyes.anchoredPosition = Vector2.Lerp(eyeInPosition, eyeOutPosition, eyesIn ? (1 - eyesTimer) : (eyesTimer));

			// One timer and flag drive both antennas with mirrored end angles of -22 and 22. They
			// spread apart and close together symmetrically; at t = 0.5 they are at -11 and 11.
			leftAntenna.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftAntennaInAngle, leftAntennaOutAngle, antennaIn ? (1 - antennaTimer) : (antennaTimer));
			rightAntenna.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightAntennaInAngle, rightAntennaOutAngle, antennaIn ? (1 - antennaTimer) : (antennaTimer));

			// The warp is reset without a flip, unlike the other parts.
			if (warpTimer > 1)
			{
				warpTimer = 0;
			}

			// Flipping and zeroing the timer starts the return sweep from the value just reached;
			// any overshoot is discarded.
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
			if (leftLowerArmTimer > 1)
			{
				leftLowerArmIn = !leftLowerArmIn;
				leftLowerArmTimer = 0;
			}
			if (leftHandTimer > 1)
			{
				leftHandIn = !leftHandIn;
				leftHandTimer = 0;
			}

			if (rightArmTimer > 1)
            {
                rightArmIn = !rightArmIn;
                rightArmTimer = 0;
            }
			if (rightLowerArmTimer > 1)
			{
				rightLowerArmIn = !rightLowerArmIn;
				rightLowerArmTimer = 0;
			}
			if (rightHandTimer > 1)
			{
				rightHandIn = !rightHandIn;
				rightHandTimer = 0;
			}
            
            if (headTimer > 1)
            {
                headIn = !headIn;
                headTimer = 0;
            }

            if (eyesTimer > 1)
            {
                eyesIn = !eyesIn;
                eyesTimer = 0;
            }

            // A single flip reverses both antennas together.
            if (antennaTimer > 1)
            {
                antennaIn = !antennaIn;
                antennaTimer = 0;
            }

			// Resumes on the next frame.
			yield return 0;
        }
    }
}

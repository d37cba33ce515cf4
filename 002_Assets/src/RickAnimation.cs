/*
 * Loops an animation for a jointed UI figure from one coroutine started in Start. A warp transform
 * spins through full turns. The body, head and three joints per arm each swing between two z
 * angles, using their own timer, rate and direction flag. The left and right arm joints share
 * rates, so the two arms reverse on the same frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RickAnimation : MonoBehaviour
{
	[SerializeField]
	private RectTransform warp;
	/// <summary>
	/// Each of these must be set in the inspector; an unassigned one throws once the loop first
	/// writes to it.
	/// </summary>
	[SerializeField]
	private RectTransform body, head, leftArm, leftLowerArm, leftHand, rightArm, rightLowerArm, rightHand;

    private bool animating;

    private void Start ()
    {
        StartCoroutine(AnimationRoutine());
	}

    IEnumerator  AnimationRoutine()
    {
        // Set here and checked on each pass; the shown code never sets it false.
        animating = true;
		float warpTimer = 0;
		float bodyTimer = 0;
        bool bodyIn = false;
        float bodyInAngle = -2;
        float bodyOutAngle = 6;
		float leftArmTimer = 0;
		bool leftArmIn = false;
        float leftArmInAngle = 6;
        float leftArmOutAngle = -4;
        float leftLowerArmTimer = 0;
        bool leftLowerArmIn = false;
        float leftLowerArmInAngle = -10;
        float leftLowerArmOutAngle = 6;
        float leftHandTimer = 0;
        bool leftHandIn = false;
        float leftHandInAngle = 0;
        float leftHandOutAngle = -15;
		float rightArmTimer = 0;
		bool rightArmIn = false;
        float rightArmInAngle = 7;
        float rightArmOutAngle = -7;
        float rightLowerArmTimer = 0;
        bool rightLowerArmIn = false;
        float rightLowerArmInAngle = 4;
        float rightLowerArmOutAngle = -15;
        float rightHandTimer = 0;
        bool rightHandIn = false;
        float rightHandInAngle = -15;
        float rightHandOutAngle = 0;
        float headTimer = 0;
		bool headIn = false;
        float headInAngle = 12;
        float headOutAngle = -12;

		while (animating)
        {
            // Both arms use 0.3, 0.6 and 0.5 for their upper arm, lower arm and hand. Because the
            // timers start together and grow equally, each left joint and its right twin flip on
            // the same frame, apart from float drift.
            warpTimer += Time.deltaTime * 0.2f;
            bodyTimer += Time.deltaTime * 0.2f;
			leftArmTimer += Time.deltaTime * 0.3f;
			leftLowerArmTimer += Time.deltaTime * 0.6f;
			leftHandTimer += Time.deltaTime * 0.5f;
			rightArmTimer += Time.deltaTime * 0.3f;
			rightLowerArmTimer += Time.deltaTime * 0.6f;
			rightHandTimer += Time.deltaTime * 0.5f;
			headTimer += Time.deltaTime * 0.4f;

			// The warp turns toward positive z, one turn per 5 s. Its reset maps 360 back to 0,
			// which is the same orientation, so the turn looks continuous.
			warp.localEulerAngles = (Vector3.forward) * Mathf.Lerp(0, 360, warpTimer);

			// Setting the flag runs the lerp backwards through 1 - timer. Mathf.Lerp clamps t, and
			// Vector3.forward keeps only the z rotation.
			body.localEulerAngles = (Vector3.forward) * Mathf.Lerp(bodyInAngle, bodyOutAngle, bodyIn ? (1 - bodyTimer) : (bodyTimer));

			head.localEulerAngles = (Vector3.forward) * Mathf.Lerp(headInAngle, headOutAngle, headIn ? (1 - headTimer) : (headTimer));

			// The left arm goes from 6 to -4 degrees and the right arm from 7 to -7, so the arms
			// move the same way but not by equal amounts.
			leftArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftArmInAngle, leftArmOutAngle, leftArmIn ? (1 - leftArmTimer) : (leftArmTimer));
			leftLowerArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftLowerArmInAngle, leftLowerArmOutAngle, leftLowerArmIn ? (1 - leftLowerArmTimer) : (leftLowerArmTimer));
			leftHand.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftHandInAngle, leftHandOutAngle, leftHandIn ? (1 - leftHandTimer) : (leftHandTimer));

			rightArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightArmInAngle, rightArmOutAngle, rightArmIn ? (1 - rightArmTimer) : (rightArmTimer));
			// At rate 0.6 the lower arms sweep in about 1.7 s. The right lower arm goes from 4 to
			// -15 degrees, reaching -5.5 at t = 0.5.
			rightLowerArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightLowerArmInAngle, rightLowerArmOutAngle, rightLowerArmIn ? (1 - rightLowerArmTimer) : (rightLowerArmTimer));
			rightHand.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightHandInAngle, rightHandOutAngle, rightHandIn ? (1 - rightHandTimer) : (rightHandTimer));

			// The warp is only reset, never reversed.
			if (warpTimer > 1)
			{
				warpTimer = 0;
			}

			// Flipping and zeroing the timer starts the return sweep from the value just reached;
			// the overshoot is dropped.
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

			// Resumes the loop on the next frame.
			yield return 0;
        }
    }
}

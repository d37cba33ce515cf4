/*
 * Loops an animation for a jointed UI figure from one coroutine started in Start. A warp transform
 * spins continuously through full turns. The body, head, three joints per arm and the eyebrows
 * each swing between two end values, driven by their own timer, rate and direction flag. The
 * eyebrows move by anchoredPosition instead of by rotation. Each part uses separate local
 * variables, so retuning one part leaves the others unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeeseeksAnimation : MonoBehaviour
{
	[SerializeField]
	private RectTransform warp;
	/// <summary>
	/// Each of these must be assigned in the inspector; an unassigned one throws as soon as the
	/// coroutine first sets it.
	/// </summary>
	[SerializeField]
	private RectTransform body, head, eyeBrows, leftArm, leftLowerArm, leftHand, rightArm, rightLowerArm, rightHand;

    private bool animating;

    private void Start ()
    {
        StartCoroutine(AnimationRoutine());
	}

    IEnumerator  AnimationRoutine()
    {
        // Set here and tested by the loop below; the shown code never sets it back to false.
        animating = true;
		float warpTimer = 0;
		float bodyTimer = 0;
        bool bodyIn = false;
        float bodyInAngle = 5;
        float bodyOutAngle = -3;
		float leftArmTimer = 0;
		bool leftArmIn = false;
        float leftArmInAngle = 58;
        float leftArmOutAngle = 20;
        float leftLowerArmTimer = 0;
        bool leftLowerArmIn = false;
        float leftLowerArmInAngle = -105;
        float leftLowerArmOutAngle = -30;
        float leftHandTimer = 0;
        bool leftHandIn = false;
        float leftHandInAngle = 40;
        float leftHandOutAngle = 60;
		float rightArmTimer = 0;
		bool rightArmIn = false;
        float rightArmInAngle = -66;
        float rightArmOutAngle = -30;
        float rightLowerArmTimer = 0;
        bool rightLowerArmIn = false;
        float rightLowerArmInAngle = -102;
        float rightLowerArmOutAngle = -65;
        float rightHandTimer = 0;
        bool rightHandIn = false;
        float rightHandInAngle = 40;
        float rightHandOutAngle = 60;
        float headTimer = 0;
		bool headIn = false;
        float headInAngle = -12;
        float headOutAngle = 12;
        float eyesTimer = 0;
        bool eyesIn = false;
        Vector2 eyeInPosition = new Vector2(-3, 15);
        Vector2 eyeOutPosition = new Vector2(-3, 25);

		while (animating)
        {
            // At 0.2 the warp makes one turn every 5 s. The left upper and lower arm share 0.3, so
            // their flips stay in step, and the right upper and lower arm share 0.4.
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

			// Here the timer has no direction flag and only rises. Its reset jumps from -360 to 0
			// degrees, which is the same orientation, so the spin appears unbroken.
			warp.localEulerAngles = (Vector3.forward) * Mathf.Lerp(0, -360, warpTimer);

			// The flag reverses the lerp through 1 - timer, and Mathf.Lerp clamps t to 0..1.
			// Multiplying Vector3.forward sets only z and zeroes the x and y rotation.
			body.localEulerAngles = (Vector3.forward) * Mathf.Lerp(bodyInAngle, bodyOutAngle, bodyIn ? (1 - bodyTimer) : (bodyTimer));

			head.localEulerAngles = (Vector3.forward) * Mathf.Lerp(headInAngle, headOutAngle, headIn ? (1 - headTimer) : (headTimer));

			leftArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftArmInAngle, leftArmOutAngle, leftArmIn ? (1 - leftArmTimer) : (leftArmTimer));
			// This is the widest swing, from -105 to -30 degrees; at t = 0.5 it sits at -67.5.
			leftLowerArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftLowerArmInAngle, leftLowerArmOutAngle, leftLowerArmIn ? (1 - leftLowerArmTimer) : (leftLowerArmTimer));
			leftHand.localEulerAngles = (Vector3.forward) * Mathf.Lerp(leftHandInAngle, leftHandOutAngle, leftHandIn ? (1 - leftHandTimer) : (leftHandTimer));

			rightArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightArmInAngle, rightArmOutAngle, rightArmIn ? (1 - rightArmTimer) : (rightArmTimer));
			rightLowerArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightLowerArmInAngle, rightLowerArmOutAngle, rightLowerArmIn ? (1 - rightLowerArmTimer) : (rightLowerArmTimer));
			rightHand.localEulerAngles = (Vector3.forward) * Mathf.Lerp(rightHandInAngle, rightHandOutAngle, rightHandIn ? (1 - rightHandTimer) : (rightHandTimer));

            // The eyebrows slide between y = 15 and y = 25 at a fixed x of -3, taking 5 s per
            // sweep.
            eyeBrows.anchoredPosition = Vector2.Lerp(eyeInPosition, eyeOutPosition, eyesIn ? (1 - eyesTimer) : (eyesTimer));

			// The warp is only reset, never reversed, unlike every other part.
			if (warpTimer > 1)
			{
				warpTimer = 0;
			}

			// Flipping and zeroing the timer makes the next sweep start from the value just
			// reached; the overshoot past 1 is lost.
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

			// Resumes the loop on the next frame.
			yield return 0;
        }
    }
}

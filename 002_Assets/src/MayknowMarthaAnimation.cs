/*
 * Loops an animation for a UI figure from one coroutine started in Start. The body, upper arm,
 * lower arm and hand each rock between two z angles at their own speed, and the eyes image is
 * switched on and off. Each part keeps a timer and a direction flag, and the flag flips whenever
 * the timer passes 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MayknowMarthaAnimation : MonoBehaviour
{
	[SerializeField]
	private RectTransform body;
	[SerializeField]
	private RectTransform arm, lowerArm, hand;
	[SerializeField]
	private Image eyes;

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
        float bodyInAngle = -3;
        float bodyOutAngle = 3;
        float armTimer = 0;
        bool armIn = false;
        float armInAngle = 8;
        float armOutAngle = -8;
        float lowerArmTimer = 0;
        bool lowerArmIn = false;
        float lowerArmInAngle = -4;
        float lowerArmOutAngle = 4;
        float handTimer = 0;
        bool handIn = false;
        float handInAngle = -6;
        float handOutAngle = 6;
        float eyeTimer = 0;
        bool eyesOpen = false;

		while (animating)
        {
            // The rates differ per part (0.5, 0.3, 0.25, 0.6), so the joints drift in and out of
            // phase. At 0.5 the body goes from -3 to 3 degrees in 2 s.
            bodyTimer += Time.deltaTime * 0.5f;
            armTimer += Time.deltaTime * 0.3f;
            lowerArmTimer += Time.deltaTime * 0.25f;
            handTimer += Time.deltaTime * 0.6f;
            // The eyes use two speeds. While eyesOpen is true the timer takes 1/0.2 = 5 s to pass
            // 1; while it is false it takes about 1/6 s. The image is therefore shown for about 5
            // s and hidden briefly.
            eyeTimer += eyesOpen ? Time.deltaTime * 0.2f : Time.deltaTime * 6;

			body.localEulerAngles = (Vector3.forward) * Mathf.Lerp(bodyInAngle, bodyOutAngle, bodyIn ? (1 - bodyTimer) : (bodyTimer));

			arm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(armInAngle, armOutAngle, armIn ? (1 - armTimer) : (armTimer));

			lowerArm.localEulerAngles = (Vector3.forward) * Mathf.Lerp(lowerArmInAngle, lowerArmOutAngle, lowerArmIn ? (1 - lowerArmTimer) : (lowerArmTimer));

			hand.localEulerAngles = (Vector3.forward) * Mathf.Lerp(handInAngle, handOutAngle, handIn ? (1 - handTimer) : (handTimer));

			// This uses the state as it was before this frame's flip check, so a toggle becomes
			// visible one frame later.
			eyes.enabled = eyesOpen;

			if (bodyTimer > 1)
            {
                bodyIn = !bodyIn;
                bodyTimer = 0;
            }
			if (armTimer > 1)
			{
				armIn = !armIn;
				armTimer = 0;
			}
			if (lowerArmTimer > 1)
            {
                lowerArmIn = !lowerArmIn;
                lowerArmTimer = 0;
            }
			if (handTimer > 1)
			{
				handIn = !handIn;
				handTimer = 0;
			}
			if (eyeTimer > 1)
			{
				eyesOpen = !eyesOpen;
				eyeTimer = 0;
			}

			yield return 0;
        }
    }
}

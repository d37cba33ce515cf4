/*
 * Loops an animation for a UI figure from one coroutine that Start launches. The body, head and
 * hand each rock between two z angles at their own speed, and the eyes image is toggled on a
 * two-speed timer. Each part flips its direction flag whenever its timer passes 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PrincessAnimation : MonoBehaviour
{
	[SerializeField]
	private RectTransform body;
	[SerializeField]
	private RectTransform head, hand;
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
        float headTimer = 0;
        bool headIn = false;
        float headInAngle = 9;
        float headOutAngle = -6;
        float handTimer = 0;
        bool handIn = false;
        float handInAngle = -7;
        float handOutAngle = 7;
        float eyeTimer = 0;
        bool eyesOpen = false;

		while (animating)
        {
            // The rates 0.4, 0.25 and 0.5 give sweeps of 2.5 s, 4 s and 2 s.
            bodyTimer += Time.deltaTime * 0.4f;
            headTimer += Time.deltaTime * 0.25f;
            handTimer += Time.deltaTime * 0.5f;
            // The eye timer takes 5 s to pass 1 while eyesOpen is true, and about 1/6 s while it
            // is false.
            eyeTimer += eyesOpen ? Time.deltaTime * 0.2f : Time.deltaTime * 6;

			// The flag reverses the lerp through 1 - timer; Mathf.Lerp clamps t so the end angle
			// is hit exactly.
			body.localEulerAngles = (Vector3.forward) * Mathf.Lerp(bodyInAngle, bodyOutAngle, bodyIn ? (1 - bodyTimer) : (bodyTimer));

			head.localEulerAngles = (Vector3.forward) * Mathf.Lerp(headInAngle, headOutAngle, headIn ? (1 - headTimer) : (headTimer));

			hand.localEulerAngles = (Vector3.forward) * Mathf.Lerp(handInAngle, handOutAngle, handIn ? (1 - handTimer) : (handTimer));

            // The image is enabled when eyesOpen is false, which is the short phase of about 1/6
            // s, and disabled for the 5 s phase. It therefore shows only briefly every 5 s or so.
            eyes.enabled = !eyesOpen;

			if (bodyTimer > 1)
            {
                bodyIn = !bodyIn;
                bodyTimer = 0;
            }
			if (headTimer > 1)
            {
                headIn = !headIn;
                headTimer = 0;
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

/*
 * Scrolls a text banner right to left across its row, one pass per message. SetCallToAction stores
 * the next text. If a pass is already running, it speeds that pass up tenfold instead of starting
 * another coroutine, and the new text shows on the next pass. Passes repeat the latest text until
 * an empty string is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using garvoVo.Logic.SXP.Model;
using garvoVo.Logic.SXP;
using System.Collections.Generic;

public class CallToActionController : zfMonoBehaviourSingleton<CallToActionController> {

	#region Inspector
	[SerializeField] Text callToAction;
    #endregion

    #region privates
    string nextCall;
    bool running;
	bool fast;
    #endregion

    #region Callbacks
    /// <summary>
    /// Clearing running ends any active pass at its next loop check.
    /// </summary>
    public void Reset() {
		fast = false;
		callToAction.text = string.Empty;
		running = false;
	}

	public void SetCallToAction(string call) {
		nextCall = call;
		if (!running) StartCoroutine(Animate());
		else fast = true;
	}

	IEnumerator Animate() {
		running = true;

		RectTransform rect = callToAction.GetComponent<RectTransform>();
		float timer = 0;
		callToAction.text = nextCall;
		while (running) {
			// Moves from x 1200 to minus the text's own width, so the text fully leaves on the
			// left. At normal speed a pass lasts about 20 seconds.
			rect.anchoredPosition = Vector2.Lerp(new Vector2(1200,140), new Vector2(rect.sizeDelta.x*-1,140), timer);
			timer += fast ? Time.deltaTime*0.5f : Time.deltaTime*0.05f;	
			
			if (timer > 1) {
				fast = false;
				timer = 0;
				if (nextCall == string.Empty) {
					running = false;
				}
				callToAction.text = nextCall;
			}
			yield return 0;
		}
	}
	#endregion
}

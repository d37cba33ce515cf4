/*
 * Slides a round banner across the screen, then keeps scrolling it in a loop until the next round
 * or a reset. DisplayRound chains tweens through callbacks and returns a promise. The promise
 * resolves when the banner has left the screen, just as the looping Animate coroutine starts. The
 * running flag is shared: Animate sets it, while Reset and DisplayRound clear it, which ends the
 * loop on its next frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Promises;

/// <summary>
/// Round display controller.
/// </summary>
public class RoundDisplayController : zfMonoBehaviourSingleton<RoundDisplayController>
{
	/// <summary>
	/// The container.
	/// </summary>
	[SerializeField] private RectTransform container;

	/// <summary>
	/// The title.
	/// </summary>
	[SerializeField] private Text title;

	/// <summary>
	/// The round.
	/// </summary>
	[SerializeField] private Text round;

	[SerializeField] private Text title2;

	/// <summary>
	/// True only while the Animate loop is scrolling the container.
	/// </summary>
	private bool running;

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		container.anchoredPosition = Vector2.zero;
		this.running = false;
	}

	/// <summary>
	/// Displaies the round.
	/// </summary>
	/// <param name="roundIndex">Round index.</param>
	public Promise DisplayRound(int roundIndex)
	{
		// Resolved after the exit slide finishes, not when the looping animation ends.
		Deferred def = new Deferred();
		float delay = 0;

		// If a loop is running, stop it and slide off to -2048 over a quarter of the movement
		// time; the new display waits that long.
		if (this.running)
		{
			this.running = false;
			Go.to(container, ParameterHolder.Instance.GUIMovementDuration * 0.25f, new GoTweenConfig().vector2Prop("anchoredPosition" , Vector2.right * -2048f));
			delay += ParameterHolder.Instance.GUIMovementDuration * 0.25f;
		}
			
		// Text reads the localized "RoundCounter" label and then, for round 3 with end round 10, "
		// 3/10".
		Run.After(delay, () => {
			// Display round information.
			round.text = I2.Loc.ScriptLocalization.Get("RoundCounter") + " " + roundIndex + "/" + GameHolderBase<garvoVo.Logic.SXP.Model.Game, garvoVo.Logic.SXP.Model.Player, garvoVo.Logic.SXP.Model.Statistics>.Instance.GetCurrentGameData().Data.EndRoundIndex;

			// Move round information.
			container.anchoredPosition = Vector2.zero;

			// Snaps to 0, slides to -1024, holds for one movement duration, then slides to -2048
			// before the loop starts and the promise resolves.
			Go.to(container, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("anchoredPosition" , Vector2.right * -1024f).onComplete(a =>{
				// Trigger animation.
				Run.After(ParameterHolder.Instance.GUIMovementDuration, () => {
					Go.to(container, ParameterHolder.Instance.GUIMovementDuration, new GoTweenConfig().vector2Prop("anchoredPosition" , Vector2.right * -2048f).onComplete(b =>{
						StartCoroutine(Animate());
						def.Resolve();
					}));
				});
			}));
		});

		return def.Promise();
	}

	/// <summary>
	/// Animates this instance.
	/// </summary>
	private IEnumerator Animate()
	{
		// 0.125 per second of frame time makes one pass from 0 to -2048 take 8 seconds.
		float timer = 0;

		running = true;

		while (running)
		{
			timer += Time.deltaTime * 0.125f;
			container.anchoredPosition = Vector2.Lerp(Vector2.zero, Vector2.right * -2048f, timer);

			// The timer can pass 1 for one frame; Lerp clamps, so the container holds at -2048 and
			// then jumps back to 0.
			if (timer > 1f)
			{
				timer = 0;	
			}

			yield return 0;
		}
	}
}

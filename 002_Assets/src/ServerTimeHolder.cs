/*
 * Keeps a clock that returns DateTime.UtcNow until Time is set. After that it returns the stored
 * value, which Update advances by deltaTime each frame.
 */
using System;
using UnityEngine;

public class ServerTimeHolder : zfMonoBehaviourSingleton<ServerTimeHolder> {
	public DateTime Time {
		get { return initialized ? time : DateTime.UtcNow; }
		set { time = value;

			initialized = true; }
	}

	private DateTime time;
	private bool initialized;

	private void Update() {
		if (initialized) {
			time += TimeSpan.FromSeconds(UnityEngine.Time.deltaTime);
		}
	}
}

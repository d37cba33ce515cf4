/*
 * Returns this pooled object to TrashMan lifeTime seconds after it is first started and after each
 * later re-enable.
 */
using UnityEngine;
public class SelfDespawn : MonoBehaviour {

	public float lifeTime = 1;

	private bool started;

	void Start () {
		Run.After(lifeTime, () =>
		{
			TrashMan.despawn(this.gameObject);
		});
		started = true;
	}

	void OnEnable () {
		if (!started) return;
		Run.After(lifeTime, () =>
		{
			TrashMan.despawn(this.gameObject);
		});
	}
}

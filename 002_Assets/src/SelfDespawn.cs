using UnityEngine;
public class SelfDespawn : MonoBehaviour {

	public float lifeTime = 1;

	void Start () {
		// Hands the object back to TrashMan after lifeTime seconds instead of destroying it.
		Run.After(lifeTime, () =>
		{
			TrashMan.despawn(this.gameObject);
		});
	}
}

// Stand-in for the Unity engine's Component and Behaviour: a part attached to a GameObject; Behaviour adds `enabled`.
namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;

        internal void Attach(GameObject gameObject) { owner = gameObject; }

        public GameObject gameObject => owner;
        public Transform transform => ReferenceEquals(owner, null) ? null : owner.transform;

        public override string name
        {
            get { return ReferenceEquals(owner, null) ? base.name : owner.name; }
            set { if (ReferenceEquals(owner, null)) base.name = value; else owner.name = value; }
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { owner.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb) PlayerLoop.EnabledChanged(mb);
            }
        }

        /// <summary>
        /// Internal in this stub, whereas Unity's isActiveAndEnabled is public.
        /// </summary>
        internal bool isActiveAndEnabled => enabledFlag && !destroyed && gameObject != null && gameObject.activeInHierarchy;
    }
}

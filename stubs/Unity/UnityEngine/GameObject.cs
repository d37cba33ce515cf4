// Stand-in for the Unity engine's GameObject: plain object/component model with activation, no rendering.
// Every GameObject carries a RectTransform as its transform (so UI code finds one on any object).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        readonly Transform ownTransform;
        bool activeSelfFlag = true;

        /// <summary>A placeholder asset (from Resources): not in the scene, its scripts get no messages until instantiated.</summary>
        internal readonly bool isAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Every object gets a RectTransform here, unlike Unity, where only UI objects carry
            // one and others get a plain Transform.
            ownTransform = new RectTransform();
            ownTransform.Attach(this);
            ComponentList.Add(ownTransform);
            if (!asset) PlayerLoop.Register(this);
        }

        public Transform transform => ownTransform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfFlag) return false;
                var parent = ownTransform.parent;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            activeSelfFlag = value;
            PlayerLoop.RefreshActivation(this);
        }

        // ---- Components -----------------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ownTransform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in req.Types)
                {
                    if (GetComponent(needed) == null) AddComponent(needed);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            ComponentList.Add(component);
            if (!isAsset) PlayerLoop.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() { return ComponentList.OfType<T>().FirstOrDefault(); }

        internal Component GetComponent(Type type) { return ComponentList.FirstOrDefault(type.IsInstanceOfType); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.ComponentList.OfType<T>());
            foreach (var child in go.ownTransform.Children) CollectInChildren(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = ownTransform; !ReferenceEquals(t, null); t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Calls the method of that name on every script of this object, as the engine's SendMessage does.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            var received = false;
            foreach (var mb in ComponentList.OfType<MonoBehaviour>().ToArray())
            {
                var method = FindReceiver(mb.GetType(), methodName, value);
                if (method == null) continue;
                received = true;
                PlayerLoop.Call(mb, method, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static MethodInfo FindReceiver(Type type, string methodName, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return type.GetMethods(flags).Where(m => m.Name == methodName).FirstOrDefault(m =>
            {
                var ps = m.GetParameters();
                return ps.Length == 0 || (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value)));
            });
        }

        public static GameObject Find(string name)
        {
            // Only whole names are compared, unlike Unity's GameObject.Find, which also accepts
            // paths with '/' through the hierarchy.
            return PlayerLoop.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }

        // ---- Instantiate support ------------------------------------------------------------------------

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false);
            clone.activeSelfFlag = source.activeSelfFlag;
            map[source] = clone;
            map[source.ownTransform] = clone.ownTransform;
            clone.ownTransform.CopyLocalValues(source.ownTransform);
            foreach (var component in source.ComponentList)
            {
                if (component is Transform) continue;
                var copy = (Component)component.CloneShallow();
                copy.AfterClone();
                clone.ComponentList.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source.ownTransform.Children.ToArray())
            {
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.ownTransform.AttachToParent(clone.ownTransform);
            }
            return clone;
        }

        internal static void FinishClone(GameObject root, Dictionary<Object, Object> map)
        {
            foreach (var copy in map.Values.OfType<Component>().Where(c => !(c is Transform)).ToArray())
            {
                RemapFields(copy, map);
                PlayerLoop.ComponentAdded(copy, activate: false);
            }
            PlayerLoop.RefreshActivation(root);
        }
    }
}

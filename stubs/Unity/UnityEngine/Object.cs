// Stand-in for the Unity engine's UnityEngine.Object: names, "destroyed means null", Instantiate, Destroy and the
// scene searches, over the plain object model of this stand-in (no native side, no assets).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;
        int instanceId = nextInstanceId++;
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return instanceId; }

        // As in the engine, an object that was destroyed compares equal to null and converts to false.
        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a)) return !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        internal Object CloneShallow() { return (Object)MemberwiseClone(); }

        /// <summary>Called on a member-wise copy made by Instantiate: gives it its own identity.</summary>
        internal virtual void AfterClone()
        {
            instanceId = nextInstanceId++;
            destroyed = false;
        }

        // ---- Instantiate ------------------------------------------------------------------------------------

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, position, rotation);
        }

        /// <summary>
        /// Copies a GameObject (or a component's GameObject) with its children and components; references that point
        /// into the copied hierarchy are pointed at the copies. Awake/OnEnable run afterwards if the copy is active.
        /// </summary>
        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var component = original as Component;
            var go = component != null ? component.gameObject : original as GameObject;
            if (ReferenceEquals(go, null))
            {
                var copy = original.CloneShallow();
                copy.AfterClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clone = GameObject.CloneHierarchy(go, map);
            clone.name = go.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            GameObject.FinishClone(clone, map);
            return component != null ? map[component] : clone;
        }

        // ---- Destroy ----------------------------------------------------------------------------------------

        /// <summary>Destroys a GameObject (with its children and components) or a component at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!Alive(obj)) return;
            PlayerLoop.ScheduleDestroy(obj);
        }

        // ---- Searches -----------------------------------------------------------------------------------------

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T asGo) { result.Add(asGo); continue; }
                foreach (var c in go.ComponentList)
                {
                    if (c is T t && Alive(c)) result.Add(t);
                }
            }
            return result.ToArray();
        }

        // ---- Clone support: remaps references into the copied hierarchy, copies collections ------------------

        internal static void RemapFields(object target, Dictionary<Object, Object> map)
        {
            for (var type = target.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(target);
                    var copy = CopyValue(value, map);
                    if (!ReferenceEquals(copy, value)) f.SetValue(target, copy);
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Events.UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case Array a when a.GetType().GetElementType().IsValueType: return a.Clone();
                case Array a:
                    var arr = (Array)a.Clone();
                    for (var i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
                case IDictionary when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>):
                    var dictType = typeof(IDictionary<,>).MakeGenericType(value.GetType().GetGenericArguments());
                    return value.GetType().GetConstructor(new[] { dictType }).Invoke(new[] { value });
                default: return value;
            }
        }
    }
}

// Stand-in for the Unity engine's player loop (not an engine API by this name): the start program calls
// PlayerLoop.Tick / RunFrames / RunUntil. Each frame: Start (once, before the first Update), Update, the asset
// systems (GoKit tweens, Run timers), coroutines, end-of-frame coroutines, then the Destroy calls of the frame.
// Awake/OnEnable run when a script is added to (or its object becomes) active, OnDisable/OnDestroy as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Frames run only when the caller ticks them, and each Tick moves the clock by the deltaTime
    /// it is given rather than by real time. Static lists of scene objects, scripts, coroutines and
    /// pending destroys are filled by GameObject and Object, and every engine message is sent by
    /// reflection. Unlike the engine, a frame has no FixedUpdate, LateUpdate, physics or rendering
    /// steps. Reset clears all of this state, so separate runs in one process stay apart.
    /// </summary>
    public static class PlayerLoop
    {
        /// <summary>An asset's per-frame work (tweens, timers), run after the scripts' Update.</summary>
        internal interface ISystem
        {
            void Update();
            void Reset();
        }

        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<ISystem> systems = new List<ISystem>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Set by Application.Quit; RunFrames and RunUntil stop when it is set.</summary>
        public static bool QuitRequested { get; private set; }

        public const float DefaultDeltaTime = 1f / 60f;

        /// <summary>Runs one frame that advances the game time by deltaTime seconds (times Time.timeScale).</summary>
        public static void Tick(float deltaTime = DefaultDeltaTime)
        {
            if (deltaTime < 0) throw new ArgumentOutOfRangeException(nameof(deltaTime));
            Time.BeginFrame(deltaTime);
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    SendMessage(mb, "Start");
                }
            }
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled) SendMessage(mb, "Update");
            }
            foreach (var system in systems.ToArray())
            {
                try { system.Update(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            ResumeCoroutines(false);
            ResumeCoroutines(true);
            ProcessDestroys();
        }

        /// <summary>Runs the given number of frames (fewer if Application.Quit is called).</summary>
        public static void RunFrames(int frames, float deltaTime = DefaultDeltaTime)
        {
            for (var i = 0; i < frames && !QuitRequested; i++) Tick(deltaTime);
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); false if maxFrames ran out or the game quit.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames, float deltaTime = DefaultDeltaTime)
        {
            for (var i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (condition()) return true;
                Tick(deltaTime);
            }
            return condition();
        }

        /// <summary>Destroys every object at once, stops all coroutines, tweens and timers and sets the clock back to 0.</summary>
        public static void Reset()
        {
            foreach (var go in sceneObjects.ToArray())
            {
                if (ReferenceEquals(go.transform.parent, null)) DestroyNow(go);
            }
            sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            foreach (var system in systems) system.Reset();
            Time.Reset();
            QuitRequested = false;
        }

        // ---- Registry --------------------------------------------------------------------------------------

        internal static void Register(GameObject go) { sceneObjects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects() { return sceneObjects.ToArray(); }

        internal static void AddSystem(ISystem system) { systems.Add(system); }

        internal static void ComponentAdded(Component component, bool activate = true)
        {
            if (!(component is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (activate && mb.gameObject.activeInHierarchy) Activate(mb);
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (go.isAsset) return;
            var active = go.activeInHierarchy;
            foreach (var mb in go.ComponentList.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                if (active) Activate(mb);
                else
                {
                    Deactivate(mb);
                    StopCoroutines(mb, null, null);
                }
            }
            foreach (var child in go.transform.Children.ToArray()) RefreshActivation(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Activate(mb);
            else Deactivate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                SendMessage(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                SendMessage(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.live) return;
            mb.live = false;
            SendMessage(mb, "OnDisable");
        }

        // ---- Messages ----------------------------------------------------------------------------------------

        /// <summary>Calls the script's parameterless method of that name (any access, also declared in a base class).</summary>
        static void SendMessage(MonoBehaviour mb, string message)
        {
            var method = FindMessage(mb.GetType(), message);
            if (method == null) return;
            if (Call(mb, method, null) is IEnumerator routine && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine);
            }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messageCache.TryGetValue((type, message), out var cached)) return cached;
            MethodInfo found = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
            }
            messageCache[(type, message)] = found;
            return found;
        }

        /// <summary>Invokes a script method; an exception is logged (as the engine does) and the loop goes on.</summary>
        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void SendToAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.isActiveAndEnabled) SendMessage(mb, message);
            }
        }

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---- Coroutines --------------------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine)
        {
            foreach (var c in coroutines)
            {
                if (!ReferenceEquals(c.Owner, owner)) continue;
                if (routine != null && !ReferenceEquals(c.Routine, routine)) continue;
                if (coroutine != null && !ReferenceEquals(c, coroutine)) continue;
                c.Finished = true;
            }
        }

        static void Step(Coroutine c)
        {
            c.LastStepFrame = Time.frameCount;
            while (!c.Finished)
            {
                if (c.Stack.Count == 0) { c.Finished = true; return; }
                var top = c.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Finished = true;
                    return;
                }
                if (!moved) { c.Stack.Pop(); continue; }
                var yielded = top.Current;
                if (yielded is IEnumerator nested) { c.Stack.Push(nested); continue; }
                if (yielded is Coroutine other && other.Finished) continue;
                c.Waiting = yielded;
                if (yielded is WaitForSeconds wait) c.ResumeAt = Time.time + wait.Seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.Finished) continue;
                if (c.Owner.destroyed || !c.Owner.gameObject.activeInHierarchy) { c.Finished = true; continue; }
                if ((c.Waiting is WaitForEndOfFrame) != endOfFrame) continue;
                if (!endOfFrame && c.LastStepFrame == Time.frameCount) continue;
                // Only null, WaitForSeconds, WaitForEndOfFrame and Coroutine get their own timing
                // here. Any other yielded object resumes on the next frame, unlike Unity, where
                // WaitForFixedUpdate waits for the physics step and AsyncOperation waits until the
                // operation is done.
                if (c.Waiting is WaitForSeconds && Time.time < c.ResumeAt) continue;
                if (c.Waiting is Coroutine other && !other.Finished) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.Finished);
        }

        // ---- Destroy -----------------------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    go.transform.DetachFromParent();
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    component.gameObject.ComponentList.Remove(component);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            foreach (var child in go.transform.Children.ToArray()) DestroyGameObject(child.gameObject);
            foreach (var component in go.ComponentList.ToArray()) DestroyComponent(component);
            go.destroyed = true;
            sceneObjects.Remove(go);
        }

        static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                Deactivate(mb);
                if (mb.awoken) SendMessage(mb, "OnDestroy");
                StopCoroutines(mb, null, null);
                behaviours.Remove(mb);
            }
            component.destroyed = true;
        }
    }
}

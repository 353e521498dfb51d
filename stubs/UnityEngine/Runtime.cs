// Part of the Unity engine stand-in: the scene, lifecycle calls, coroutine scheduling and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<(Object obj, float time)> timedDestroys = new List<(Object, float)>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        internal static string pendingScene;
        internal static bool inFrame, inEndOfFrame;
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (Transform c in root.transform.children.ToArray())
                foreach (GameObject g in Hierarchy(c.go)) yield return g;
        }

        internal static IEnumerable<GameObject> AllObjects() => roots.ToArray().SelectMany(Hierarchy);

        internal static IEnumerable<T> ActiveComponents<T>() =>
            AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

        static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects) =>
            objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        // Magic methods ----------------------------------------------------------------------

        static MethodInfo Find(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
                // Unity also finds magic methods that take parameters, such as
                // OnApplicationFocus(bool) or OnTriggerEnter(Collider); here a match needs no
                // parameters, save OnApplicationPause with one, so such methods are never called.
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (name == "OnApplicationPause" ? 1 : 0));
                methodCache[(type, name)] = m;
                return m;
            }
        }

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, args.Length == 0 ? null : args);
                if (r is IEnumerator e && !mb.destroyed && mb.go.activeInHierarchy) StartRoutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        // Activation ---------------------------------------------------------------------------

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabledValue && !mb.live && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.live = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb, bool objectInactive)
        {
            if (objectInactive) StopAll(mb);
            if (!mb.live) return;
            mb.live = false;
            Call(mb, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            var objects = Hierarchy(go).Where(g => !now || g.activeInHierarchy).ToList();
            foreach (MonoBehaviour mb in Behaviours(objects))
            {
                if (now) Activate(mb);
                else if (!mb.go.activeInHierarchy) Deactivate(mb, true);
            }
        }

        // Destroy ------------------------------------------------------------------------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            if (delay > 0f) timedDestroys.Add((obj, Time.time + delay));
            else if (!pendingDestroys.Contains(obj)) pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var objects = Hierarchy(go).ToList();
                var behaviours = Behaviours(objects);
                foreach (MonoBehaviour mb in behaviours) Deactivate(mb, true);
                foreach (MonoBehaviour mb in behaviours)
                    if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                if (!go.destroyed) go.transform.Detach();
                foreach (GameObject g in objects)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb, true);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void FlushDestroys()
        {
            foreach (var td in timedDestroys.Where(d => d.time <= Time.time).ToList())
            {
                timedDestroys.Remove(td);
                ScheduleDestroy(td.obj, 0f);
            }
            while (pendingDestroys.Count > 0)
            {
                Object o = pendingDestroys[0];
                pendingDestroys.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void UnloadScene()
        {
            foreach (GameObject g in roots.ToArray())
                if (!g.dontDestroyOnLoad) DestroyNow(g);
        }

        // Coroutines ---------------------------------------------------------------------------

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutine(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            coroutines.Remove(c);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, mb)) StopRoutine(c);
        }

        static void Step(Coroutine c)
        {
            c.waitOn = null;
            c.untilTime = 0f;
            c.eofFrame = -1;
            bool moved;
            try { moved = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); StopRoutine(c); return; }
            if (c.done) return;
            if (!moved) { StopRoutine(c); return; }
            object y = c.routine.Current;
            c.yieldFrame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds w: c.untilTime = Time.time + w.seconds; break;
                // Unity resumes these after the frame is rendered; nothing is rendered here, so
                // they run just after the other coroutines and before destroys are flushed.
                case WaitForEndOfFrame _: c.eofFrame = inFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1; break;
                case Coroutine other: c.waitOn = other; break;
                case CustomYieldInstruction cy: c.waitOn = cy; break;
                case IEnumerator nested:
                    if (!c.owner.destroyed && c.owner.go.activeInHierarchy) c.waitOn = StartRoutine(c.owner, nested);
                    break;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.done || c.eofFrame >= 0 || Time.frameCount <= c.yieldFrame) return false;
            if (c.untilTime > 0f && Time.time < c.untilTime) return false;
            switch (c.waitOn)
            {
                case Coroutine other: return other.done;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); StopRoutine(c); return false; }
            }
            return true;
        }

        static void RunCoroutines()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (!Ready(c)) continue;
                    Step(c);
                    progress = true;
                }
            }
        }

        static void RunEndOfFrame()
        {
            inEndOfFrame = true;
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.eofFrame >= 0 && c.eofFrame <= Time.frameCount) Step(c);
            inEndOfFrame = false;
        }

        // Frame --------------------------------------------------------------------------------

        internal static void Frame()
        {
            Time.Advance();
            Input.Latch();
            inFrame = true;
            try
            {
                foreach (Action a in nextFrame.ToArray()) { nextFrame.Remove(a); Invoke(a); }
                var all = Behaviours(AllObjects());
                foreach (MonoBehaviour mb in all)
                    if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
                // Only Start and Update are called each frame; Unity also calls FixedUpdate and
                // LateUpdate, which no behaviour gets here.
                foreach (MonoBehaviour mb in all)
                    if (mb.live && mb.started && !mb.destroyed) Call(mb, "Update");
                RunCoroutines();
                RunEndOfFrame();
                FlushDestroys();
                if (pendingScene != null)
                {
                    string scene = pendingScene;
                    pendingScene = null;
                    EngineHost.LoadScene(scene);
                }
            }
            finally
            {
                inFrame = false;
                Input.Clear();
            }
        }

        static void Invoke(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset()
        {
            for (int round = 0; round < 5 && roots.Count > 0; round++)
                foreach (GameObject g in roots.ToArray()) DestroyNow(g);
            roots.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            timedDestroys.Clear();
            nextFrame.Clear();
            pendingScene = null;
        }
    }
}

// Stand-in for Unity's player loop, MonoBehaviour messages, Invoke, coroutines and Time. One frame:
// fixed steps, Starts, Update, invokes, coroutines, tweens, LateUpdate, then destroys and a scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return cache[(type, name)] = found;
        }

        internal static object Call(Object target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal string methodName;
        internal float resumeAt;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<(string name, float at, float rate)> invokes = new List<(string, float, float)>();

        public void Invoke(string methodName, float time) { invokes.Add((methodName, Time.time + time, -1f)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { invokes.Add((methodName, Time.time + time, repeatRate)); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.name == methodName); }
        public bool IsInvoking(string methodName) { return invokes.Any(i => i.name == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Begin((IEnumerator)Lifecycle.Call(this, methodName, value), methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            var co = new Coroutine { routine = routine, methodName = methodName };
            if (routine == null) return co;
            coroutines.Add(co);
            PlayerLoop.Advance(this, co);
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in coroutines.Where(c => c.methodName == methodName)) co.done = true;
        }

        public void StopAllCoroutines() { foreach (Coroutine co in coroutines) co.done = true; }

        internal void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (destroyed || inv.at > Time.time || !invokes.Contains(inv)) continue;
                invokes.Remove(inv);
                if (inv.rate >= 0) invokes.Add((inv.name, inv.at + Math.Max(inv.rate, 0.0001f), inv.rate));
                Lifecycle.Call(this, inv.name);
            }
        }
    }

    public static class Time
    {
        internal static float frameTime = 0.02f;
        internal static bool inFixedStep;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return frameTime; } }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    // The stand-in's engine loop: the host builds scenes and runs frames through it.
    public static class PlayerLoop
    {
        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<(Object target, float at)> pendingDestroys = new List<(Object, float)>();
        static float fixedAccumulator;
        internal static bool buildingAsset, buildingScene;
        internal static event Action earlyUpdate;
        internal static event Action<float> tweenUpdate;
        internal static event Action reset;

        // Stand-in: clears every object, pending work, time and plug-in state, so a run starts afresh.
        public static void Reset()
        {
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null)) DestroyNow(go);
            pendingDestroys.Clear();
            fixedAccumulator = 0f;
            Time.timeScale = 1f;
            Time.time = Time.timeSinceLevelLoad = 0f;
            Application.hasQuit = false;
            EventSystems.EventSystem.current = null;
            SceneManagement.SceneManager.ResetState();
            reset?.Invoke();
        }

        internal static void Register(GameObject go) { if (!go.isAsset) sceneObjects.Add(go); }
        internal static List<GameObject> SceneObjects() { sceneObjects.RemoveAll(g => g.destroyed); return sceneObjects.ToList(); }

        internal static void ScheduleDestroy(Object target, float delay) { pendingDestroys.Add((target, Time.time + delay)); }

        static IEnumerable<MonoBehaviour> Live()
        {
            return SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
                .Where(b => !b.destroyed && b.awoken).ToList();
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (b.enabled && b.started && !b.destroyed && b.gameObject.activeInHierarchy) Lifecycle.Call(b, message);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Live())
                if (b.enabled && !b.started) { b.started = true; Lifecycle.Call(b, "Start"); }
        }

        // Stand-in: runs one frame of Time.frameTime (0.02 s).
        public static void RunFrame()
        {
            float dt = Time.frameTime * Time.timeScale;
            Time.frameCount++;
            Time.time += dt;
            Time.timeSinceLevelLoad += dt;
            earlyUpdate?.Invoke();
            RunStarts();
            fixedAccumulator += dt;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                // Bodies move before FixedUpdate runs. Unity runs its physics step after
                // FixedUpdate, so a velocity set in FixedUpdate takes effect one step later here
                // than in Unity.
                foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                    body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                Send("FixedUpdate");
                Time.inFixedStep = false;
            }
            RunStarts();
            Send("Update");
            foreach (MonoBehaviour b in Live()) b.RunInvokes();
            // A routine started from Update earlier in this frame gets a second step in this same
            // pass. Unity would first resume it in the next frame.
            foreach (MonoBehaviour b in Live())
                foreach (Coroutine co in b.coroutines.ToList()) Advance(b, co);
            tweenUpdate?.Invoke(dt);
            Send("LateUpdate");
            foreach (var pending in pendingDestroys.ToList())
                if (pending.at <= Time.time + 1e-5f) { pendingDestroys.Remove(pending); DestroyNow(pending.target); }
            SceneManagement.SceneManager.LoadPending();
        }

        internal static void Advance(MonoBehaviour owner, Coroutine co)
        {
            if (co.done || owner.destroyed) { owner.coroutines.Remove(co); return; }
            if (co.resumeAt > Time.time) return;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.done = true; owner.coroutines.Remove(co); return; }
            // Any yield other than WaitForSeconds resumes at the next coroutine pass. That
            // includes WaitForEndOfFrame, a nested Coroutine and an AsyncOperation. Unity resumes
            // these at the frame's end, when the nested routine finishes, or when the operation is
            // done.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                foreach (Transform t in go.transform.Tree().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.components.ToList()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                }
                go.transform.SetParent(null, false);
            }
            else if (target is Component c && !(c is Transform)) DestroyComponent(c);
            else target.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                b.Deactivate();
                if (b.awoken) Lifecycle.Call(b, "OnDestroy");
            }
            c.destroyed = true;
            if (!(c is Transform)) c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
        }

        // Stand-in: builds a scene with the host's builder, then wakes it in creation order.
        internal static void BuildScene(Action builder)
        {
            foreach (GameObject go in SceneObjects().Where(g => !g.transform.root.gameObject.keptAcrossLoads && g.transform.parent == null))
                DestroyNow(go);
            pendingDestroys.RemoveAll(p => p.target.destroyed);
            buildingScene = true;
            try { builder(); } finally { buildingScene = false; }
            Time.timeSinceLevelLoad = 0f;
            var fresh = SceneObjects().Where(g => !g.woken).ToList();
            foreach (GameObject go in fresh) go.woken = true;
            SceneManagement.SceneManager.RaiseBeforeWake();
            foreach (GameObject go in fresh)
                if (go.activeInHierarchy)
                    foreach (Behaviour b in go.components.OfType<Behaviour>().ToList()) b.Activate();
        }

        // Stand-in: builds a prefab asset that is outside every scene and never woken.
        internal static GameObject BuildAsset(Func<GameObject> builder)
        {
            buildingAsset = true;
            try { return builder(); } finally { buildingAsset = false; }
        }
    }
}

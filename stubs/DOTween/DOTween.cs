// Stand-in for DOTween: tweens and sequences that really interpolate over the engine's scaled game
// time. A tween starts on the frame after it is created, reading its start value then; the default
// ease is OutQuad. A tween whose target has been destroyed is killed quietly (safe mode).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// Both enums hold a single value here, whereas DOTween's Ease offers many curves and
    /// LogBehaviour has several levels. Eased treats any ease other than Linear as OutQuad.
    /// </summary>
    public enum Ease { Linear }
    public enum LogBehaviour { ErrorsOnly }

    public struct Color2
    {
        public Color ca, cb;
        public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease? ease;
        internal bool relative, started, killed, paused, nested;
        internal float elapsed;
        internal int createdFrame;
        internal TweenCallback onStart, onComplete;

        internal Tween() { createdFrame = Time.frameCount; }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal virtual void Begin() { started = true; onStart?.Invoke(); }

        // Applies the state at time t of the whole run (loops included).
        internal abstract void Goto(float t);

        // Puts the target back to the value read at the start.
        internal virtual void Rewind() { Goto(0f); }

        internal float LoopPosition(float t)
        {
            if (duration <= 0f) return 1f;
            if (loops >= 0 && t >= FullDuration) return loops % 2 == 0 && loopType == LoopType.Yoyo ? 0f : 1f;
            int loop = (int)(t / duration);
            float local = (t - loop * duration) / duration;
            return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - local : local;
        }

        internal float Eased(float p)
        {
            return ease == Ease.Linear ? p : -p * (p - 2f);
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T startValue, endValue;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration; this.lerp = lerp; this.add = add;
        }

        internal override void Begin()
        {
            startValue = getter();
            if (relative && add != null) endValue = add(startValue, endValue);
            base.Begin();
        }

        internal override void Goto(float t) { setter(lerp(startValue, endValue, Eased(LoopPosition(t)))); }

        internal override void Rewind() { setter(startValue); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        readonly HashSet<int> fired = new HashSet<int>();
        readonly Dictionary<Tween, float> lastLocal = new Dictionary<Tween, float>();
        float lastPosition = -1f;
        internal float lastAddedAt;
        int lastLoop;

        internal Sequence() { }

        internal Sequence Add(float at, Tween tween, TweenCallback callback, float length)
        {
            if (tween != null)
            {
                tween.nested = true;
                TweenManager.tweens.Remove(tween);
            }
            items.Add((at, tween, callback));
            lastAddedAt = at;
            duration = Math.Max(duration, at + length);
            return this;
        }

        internal void Shift(float interval)
        {
            for (int i = 0; i < items.Count; i++) items[i] = (items[i].at + interval, items[i].tween, items[i].callback);
            duration += interval;
        }

        internal override void Goto(float t)
        {
            int loop = duration <= 0f ? 0 : (int)Math.Min(t / duration, loops < 0 ? int.MaxValue : loops - 1);
            float position = duration <= 0f ? 0f : LoopPosition(t) * duration;
            if (loop != lastLoop)
            {
                fired.Clear();
                lastLocal.Clear();
                lastLoop = loop;
                lastPosition = loopType == LoopType.Yoyo && loop % 2 == 1 ? duration + 1f : -1f;
            }
            for (int i = 0; i < items.Count; i++)
            {
                var (at, tween, callback) = items[i];
                if (callback != null)
                {
                    bool crossed = position >= lastPosition ? at <= position && at > lastPosition : at >= position && at < lastPosition;
                    if (crossed && fired.Add(i)) callback();
                    continue;
                }
                if (tween.killed || tween.TargetGone) continue;
                if (!tween.started)
                {
                    if (position < at) continue;
                    tween.Begin();
                }
                // Before its place in this loop a started tween stands at its start value.
                float local = position < at ? -1f : Math.Min(position - at, tween.FullDuration);
                float last = lastLocal.TryGetValue(tween, out float seen) ? seen : float.NaN;
                if (last == local) continue;
                lastLocal[tween] = local;
                if (local < 0f) { tween.Rewind(); continue; }
                tween.Goto(local);
                if (local >= tween.FullDuration && !(last >= tween.FullDuration)) tween.onComplete?.Invoke();
            }
            lastPosition = position;
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            PlayerLoop.tweenUpdate += Update;
            PlayerLoop.reset += () => tweens.Clear();
        }

        internal static T Register<T>(T tween) where T : Tween { tweens.Add(tween); return tween; }

        static void Update(float dt)
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.killed || t.paused || t.createdFrame >= Time.frameCount) continue;
                if (t.TargetGone) { t.killed = true; continue; }
                try
                {
                    if (!t.started) t.Begin();
                    t.elapsed += dt;
                    if (t.killed) continue;
                    t.elapsed = Math.Min(t.elapsed, t.FullDuration);
                    t.Goto(t.elapsed);
                    if (t.elapsed >= t.FullDuration) { t.killed = true; t.onComplete?.Invoke(); }
                }
                catch (NullReferenceException)
                {
                    // Safe mode: a tween that reaches a destroyed object is killed quietly.
                    t.killed = true;
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// The empty body ignores every argument, unlike DOTween, whose Init sets up its tween
        /// engine with these settings.
        /// </summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static Sequence Sequence() { return TweenManager.Register(new Sequence()); }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweens.Make(null, getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }

        /// <summary>
        /// The complete flag is ignored here: matching tweens are only marked killed. DOTween,
        /// given complete set to true, first sends them to their end values.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var matching = TweenManager.tweens.Where(t => ReferenceEquals(t.target, targetOrId) && !t.killed).ToList();
            foreach (Tween t in matching) t.killed = true;
            return matching.Count;
        }

        public static bool IsTweening(object targetOrId)
        {
            // Paused tweens count as not tweening here, whereas DOTween's IsTweening by default
            // returns true for any active tween, paused or not.
            return TweenManager.tweens.Any(t => ReferenceEquals(t.target, targetOrId) && !t.killed && !t.paused);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { return s.Add(s.duration, t, null, t.FullDuration); }
        public static Sequence Join(this Sequence s, Tween t) { return s.Add(s.lastAddedAt, t, null, t.FullDuration); }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { return s.Add(atPosition, t, null, t.FullDuration); }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { s.Shift(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.Add(s.duration, null, callback, 0f); }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { return s.Add(atPosition, null, callback, 0f); }
    }

    public static class TweenExtensions
    {
        public static float Duration(this Tween t, bool includeLoops = true) { return includeLoops ? t.FullDuration : t.duration; }
        public static T Play<T>(this T t) where T : Tween { t.paused = false; return t; }
    }
}

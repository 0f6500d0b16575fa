// Stand-in for DOTween's shortcut methods on Unity components (the ones the scripts call).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    internal static class Tweens
    {
        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add = null)
        {
            return TweenManager.Register(new ValueTweener<T>(getter, setter, end, duration, lerp, add) { target = target });
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration)
        {
            return Make(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        internal static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            return Make(target, getter, setter, end, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }

        internal static Tweener Color(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color end, float duration)
        {
            return Make(target, getter, setter, end, duration, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
        }

        internal static Tweener Alpha(object target, DOGetter<Color> getter, DOSetter<Color> setter, float end, float duration)
        {
            return Float(target, () => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, end, duration);
        }

        static float Angle(float from, float to, float t)
        {
            float delta = ((to - from) % 360f + 540f) % 360f - 180f;
            return from + delta * t;
        }

        internal static Tweener Rotation(Transform target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 end, float duration)
        {
            return Make(target, () => getter().eulerAngles, e => setter(Quaternion.Euler(e)), end, duration,
                (a, b, t) => new Vector3(Angle(a.x, b.x, t), Angle(a.y, b.y, t), Angle(a.z, b.z, t)));
        }

        // Moves around the start value with a strength that fades out, and ends on it.
        internal static Tweener Shake(Transform target, float duration, Vector3 strength, int vibrato, bool fadeOut, DOGetter<Vector3> getter, DOSetter<Vector3> setter)
        {
            int steps = Math.Max(1, (int)(vibrato * duration));
            return Make(target, getter, setter, Vector3.zero, duration, (start, unused, t) =>
            {
                if (t >= 1f || t <= 0f) return start;
                int step = (int)(t * steps);
                // Each step's noise comes from a fixed seed, so every run shakes the same way,
                // unlike DOTween, whose shake offsets are random.
                var rng = new System.Random(step * 7919 + steps);
                float fade = fadeOut ? 1f - t : 1f;
                return start + new Vector3(strength.x * (float)(rng.NextDouble() * 2 - 1), strength.y * (float)(rng.NextDouble() * 2 - 1), 0) * fade;
            }).SetEase(Ease.Linear);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) { return Tweens.Vector(t, () => t.position, v => t.position = v, endValue, duration); }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return Tweens.Float(t, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue, duration);
        }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return Tweens.Float(t, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration);
        }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) { return Tweens.Vector(t, () => t.localPosition, v => t.localPosition = v, endValue, duration); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return Tweens.Float(t, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration);
        }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return Tweens.Float(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration);
        }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) { return Tweens.Rotation(t, () => t.rotation, q => t.rotation = q, endValue, duration); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) { return Tweens.Rotation(t, () => t.localRotation, q => t.localRotation = q, endValue, duration); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return Tweens.Vector(t, () => t.localScale, v => t.localScale = v, endValue, duration); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(Vector3.one * endValue, duration); }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return Tweens.Float(t, () => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z), endValue, duration);
        }
        /// <summary>
        /// The randomness and snapping arguments are ignored here, while DOTween uses them to
        /// spread the shake direction and to round positions to whole numbers.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Tweens.Shake(t, duration, new Vector3(strength, strength, 0), vibrato, fadeOut, () => t.position, v => t.position = v);
        }
        /// <summary>
        /// The elasticity argument is ignored: the punch always swings to both sides with the same
        /// fading sine, while DOTween uses elasticity to set how far it goes past the start value.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Tweens.Make(t, () => t.localScale, v => t.localScale = v, punch, duration, (start, p, k) =>
                k >= 1f ? start : start + p * ((1f - k) * Mathf.Sin(k * vibrato * Mathf.PI))).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this CanvasGroup c, float endValue, float duration) { return Tweens.Float(c, () => c.alpha, a => c.alpha = a, endValue, duration); }
        public static Tweener DOFade(this Graphic g, float endValue, float duration) { return Tweens.Alpha(g, () => g.color, c => g.color = c, endValue, duration); }
        public static Tweener DOColor(this Graphic g, Color endValue, float duration) { return Tweens.Color(g, () => g.color, c => g.color = c, endValue, duration); }
        public static Tweener DOFillAmount(this Image i, float endValue, float duration) { return Tweens.Float(i, () => i.fillAmount, f => i.fillAmount = f, endValue, duration); }
        public static Tweener DOText(this Text t, string endValue, float duration)
        {
            return Tweens.Make(t, () => t.text, s => t.text = s, endValue, duration, (start, end, k) =>
                k >= 1f ? end : end.Substring(0, (int)Math.Round(end.Length * Mathf.Clamp01(k)))).SetEase(Ease.Linear);
        }
        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration) { return Tweens.Alpha(r, () => r.color, c => r.color = c, endValue, duration); }
        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) { return Tweens.Color(r, () => r.color, c => r.color = c, endValue, duration); }
        public static Tweener DOFade(this AudioSource a, float endValue, float duration) { return Tweens.Float(a, () => a.volume, v => a.volume = v, endValue, duration); }
        public static Tweener DOColor(this LineRenderer l, Color2 startValue, Color2 endValue, float duration)
        {
            return Tweens.Make(l, () => startValue, c => { l.startColor = c.ca; l.endColor = c.cb; }, endValue, duration, (a, b, k) =>
                new Color2(Color.Lerp(a.ca, b.ca, k), Color.Lerp(a.cb, b.cb, k)));
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOPause(this Component target)
        {
            int count = 0;
            foreach (Tween t in TweenManager.tweens) if (ReferenceEquals(t.target, target) && !t.paused) { t.paused = true; count++; }
            return count;
        }
    }
}

// Stand-in for the DOTween tweening library (DG.Tweening): tweens advance in the headless frame loop over their
// duration, apply a simple easing, set the end value exactly at the end and then call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InCirc, OutCirc, InOutCirc }

    public interface IDOTweenInit { }

    public abstract class Tween
    {
        internal float Duration, Elapsed;
        internal bool IgnoreTimeScale, Active = true, Started;
        internal Ease EaseType = Ease.OutQuad;
        internal UnityEngine.Object Target;
        internal bool HasTarget;
        internal Action Begin;
        internal Action<float> Apply;
        internal TweenCallback Completed;

        internal bool TargetGone => HasTarget && !Target;

        // Advances by dt; returns true when finished.
        internal bool Step(float dt)
        {
            if (!Started) { Started = true; Begin?.Invoke(); }
            Elapsed += dt;
            if (Elapsed >= Duration) return true;
            Apply?.Invoke(Easing.Evaluate(EaseType, Elapsed / Duration));
            return false;
        }

        internal void Finish()
        {
            if (!Started) { Started = true; Begin?.Invoke(); }
            Apply?.Invoke(1f);
        }
    }

    public class Tweener : Tween { }

    sealed class DelayedCallTween : Tween { }

    static class Easing
    {
        public static float Evaluate(Ease e, float t)
        {
            const float hp = (float)(Math.PI / 2);
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * hp);
                case Ease.OutSine: return (float)Math.Sin(t * hp);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                case Ease.InOutCubic: { if (t < 0.5f) return 4f * t * t * t; float u = -2f * t + 2f; return 1f - u * u * u / 2f; }
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f
                        : ((float)Math.Sqrt(1f - (-2f * t + 2f) * (-2f * t + 2f)) + 1f) / 2f;
                default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> Running = new List<Tween>();

        static DOTween()
        {
            HeadlessPlayer.FrameUpdate += Update;
            HeadlessPlayer.OnReset += () => { lock (Running) { foreach (var t in Running) t.Active = false; Running.Clear(); } };
        }

        /// <summary>
        /// Both arguments are ignored and nothing is configured, whereas DOTween's Init applies the
        /// recycling and safe-mode settings it is given.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null) => new Settings();

        sealed class Settings : IDOTweenInit { }

        public static int KillAll(bool complete = false)
        {
            Tween[] all;
            lock (Running) { all = Running.ToArray(); }
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        internal static void Add(Tween t) { lock (Running) Running.Add(t); }
        internal static void Remove(Tween t) { lock (Running) Running.Remove(t); }

        static void Update()
        {
            Tween[] all;
            lock (Running) { all = Running.ToArray(); }
            foreach (var t in all)
            {
                if (!t.Active) continue;
                if (t.TargetGone) { t.Active = false; Remove(t); continue; }
                bool done;
                try { done = t.Step(t.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); t.Active = false; Remove(t); continue; }
                if (done) Complete(t);
            }
        }

        internal static void Complete(Tween t)
        {
            t.Active = false;
            Remove(t);
            try
            {
                t.Finish();
                t.Completed?.Invoke();
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static T Make<T>(T t, UnityEngine.Object target, float duration) where T : Tween
        {
            t.Target = target;
            t.HasTarget = !ReferenceEquals(target, null);
            t.Duration = Math.Max(0f, duration);
            Add(t);
            return t;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = DOTween.Make(new DelayedCallTween(), null, delay);
            t.IgnoreTimeScale = ignoreTimeScale;
            t.EaseType = Ease.Linear;
            // The callback is stored as the tween's completion callback, so a later OnComplete on
            // the returned tween replaces it; DOTween attaches it as a step-complete callback
            // instead, so OnComplete adds a second callback there.
            t.Completed = callback;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.Active) return;
            if (complete) DOTween.Complete(t);
            else { t.Active = false; DOTween.Remove(t); }
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.EaseType = ease == Ease.Unset ? Ease.OutQuad : ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.Completed = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To<TValue>(UnityEngine.Object target, Func<TValue> get, Action<TValue> set, TValue end, float duration,
            Func<TValue, TValue, float, TValue> lerp)
        {
            var t = new Tweener();
            TValue start = default;
            t.Begin = () => start = get();
            t.Apply = k => set(k >= 1f ? end : lerp(start, end, k));
            return DOTween.Make(t, target, duration);
        }

        static float L(float a, float b, float k) => a + (b - a) * k;
        static Vector2 L2(Vector2 a, Vector2 b, float k) => new Vector2(L(a.x, b.x, k), L(a.y, b.y, k));
        static Vector3 L3(Vector3 a, Vector3 b, float k) => new Vector3(L(a.x, b.x, k), L(a.y, b.y, k), L(a.z, b.z, k));

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, () => target.localScale, v => target.localScale = v, endValue, duration, L3);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            To(target, () => target.localPosition.x, v => { var p = target.localPosition; p.x = v; target.localPosition = p; },
                endValue, duration, L);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            To(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; },
                endValue, duration, L);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, L2);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            To(target, () => target.anchoredPosition.x,
                v => { var p = target.anchoredPosition; p.x = v; target.anchoredPosition = p; }, endValue, duration, L);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            To(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, L2);
    }
}

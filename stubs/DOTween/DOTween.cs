// Stand-in for DOTween (DG.Tweening): tweens driven by the engine stand-in's frames, on scaled or unscaled
// time, with eases, loops, delays and callbacks; the shortcuts and calls the game uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    /// <summary>
    /// Only a handful of DOTween's eases exist in this stub; the library has many more.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        InCubic,
        OutCubic,
        InExpo,
        OutExpo,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, started, killed;
        internal Action begin;
        internal Action<float> apply;
        internal TweenCallback onStart, onUpdate, onComplete;

        internal void Update(float dt)
        {
            if (dt == 0) return;
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started)
            {
                started = true;
                begin?.Invoke();
                onStart?.Invoke();
            }
            float time = elapsed - delay;
            bool complete = loops >= 0 && time >= duration * loops;
            int loop = duration <= 0 ? 0 : complete ? loops - 1 : (int)(time / duration);
            float t = duration <= 0 || complete ? 1 : time / duration - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            apply?.Invoke(Evaluate(t));
            onUpdate?.Invoke();
            if (!complete || killed) return;
            killed = true;
            onComplete?.Invoke();
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.OutBack: return 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1);
                default: return t * (2 - t);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() => Engine.onFrame += Update;

        static void Update()
        {
            foreach (var t in tweens.ToArray().Where(t => !t.killed))
                t.Update(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            tweens.RemoveAll(t => t.killed);
        }

        internal static Tweener Add(object target, float duration, Action begin, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0;
            return Add(null, duration, () => from = getter(), p => setter(from + (endValue - from) * p));
        }

        public static int KillAll(bool complete = false) => Kill(t => true, complete);

        internal static int Kill(Func<Tween, bool> which, bool complete)
        {
            var killed = tweens.Where(t => !t.killed && which(t)).ToList();
            foreach (var t in killed)
            {
                if (complete)
                {
                    t.apply?.Invoke(1);
                    t.onComplete?.Invoke();
                }
                t.killed = true;
            }
            return killed.Count;
        }

        public static bool IsTweening(object target) => tweens.Any(t => !t.killed && t.target == target);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            DOTween.Add(null, 0, null, null).SetDelay(delay).SetUpdate(ignoreTimeScale).OnComplete(callback);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => DOTween.Kill(x => x == t, complete);
    }

    public static class ShortcutExtensions
    {
        static Tweener Move(Transform t, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 mask, float end)
        {
            Vector3 from = default;
            return DOTween.Add(t, duration, () => from = get(), p =>
            {
                var v = get();
                if (mask.x > 0) v.x = from.x + (end - from.x) * p;
                if (mask.y > 0) v.y = from.y + (end - from.y) * p;
                if (mask.z > 0) v.z = from.z + (end - from.z) * p;
                set(v);
            });
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration) => Move(t, duration, () => t.position, v => t.position = v, Vector3.right, endValue);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) => Move(t, duration, () => t.position, v => t.position = v, Vector3.up, endValue);
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration) => Move(t, duration, () => t.position, v => t.position = v, Vector3.forward, endValue);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) => Move(t, duration, () => t.localPosition, v => t.localPosition = v, Vector3.up, endValue);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) => Move(t, duration, () => t.localScale, v => t.localScale = v, Vector3.up, endValue);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.Add(t, duration, () => from = t.localScale, p => t.localScale = from + (endValue - from) * p);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, mode);

        static Tweener Rotate(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, RotateMode mode)
        {
            Vector3 from = default, delta = default;
            Func<float, float> turn = d => mode == RotateMode.Fast ? ((d % 360) + 540) % 360 - 180 : d;
            return DOTween.Add(t, duration, () =>
            {
                from = get();
                delta = new Vector3(turn(end.x - from.x), turn(end.y - from.y), turn(end.z - from.z));
            }, p => set(from + delta * p));
        }

        /// <summary>
        /// This stub ignores vibrato and randomness and jumps to a fresh random offset within
        /// strength on each axis every frame. DOTween uses vibrato for the number of shakes and
        /// randomness for their direction.
        /// </summary>
        public static Tweener DOShakePosition(this Camera camera, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            var t = camera.transform;
            Vector3 from = default;
            return DOTween.Add(camera, duration, () => from = t.position, p =>
            {
                float s = p >= 1 ? 0 : strength * (fadeOut ? 1 - p : 1);
                t.position = from + new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s));
            });
        }

        public static Tweener DOFade(this CanvasGroup group, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(group, duration, () => from = group.alpha, p => group.alpha = from + (endValue - from) * p);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(t => t.target == (object)target, complete);
    }
}

// Stand-in for DOTween (DG.Tweening): tweens, their settings, eases and the runner that ticks them on the host's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();

    /// <summary>
    /// This enum has no InOutElastic and no Flash eases, which DOTween's Ease has, so code naming
    /// them will not build against this stub.
    /// </summary>
    public enum Ease {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InBack, OutBack, InOutBack,
        InElastic, OutElastic, InBounce, OutBounce, InOutBounce
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    /// <summary>
    /// CubicBezier, which DOTween's PathType has, is missing here.
    /// </summary>
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    public class Tween {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f, period;
        internal bool active = true;
        internal Func<Action<float>> begin;   // reads the start value, returns the setter for an eased 0..1
        internal Action<float> apply;
        internal TweenCallback onComplete;

        // Advances by dt; the start value is read when the delay is over; a destroyed target stops it.
        internal void Tick(float dt) {
            if (!active) return;
            if (target == null) { active = false; return; }
            elapsed += dt;
            if (elapsed < delay) return;
            if (apply == null) apply = begin();
            float t = elapsed - delay;
            if (t < duration) apply(EaseCurve.Eval(ease, t, duration, overshoot, period));
            else Complete();
        }

        internal void Complete() {
            if (!active) return;
            if (apply == null) apply = begin();
            apply(1f);
            active = false;
            if (onComplete != null) onComplete();
        }

        public void Kill(bool complete = false) {
            if (complete) Complete();
            active = false;
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            t.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            t.overshoot = 1.70158f;
            t.period = 0f;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween {
            SetEase(t, ease);
            t.overshoot = overshoot;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween {
            SetEase(t, ease, amplitude);
            t.period = period;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            t.onComplete = action;
            return t;
        }
    }

    // The hidden object whose Update moves every live tween by Time.deltaTime.
    public class TweenRunner : MonoBehaviour {
        static TweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T t, UnityEngine.Object target, float duration, Func<Action<float>> begin) where T : Tween {
            t.target = target;
            t.duration = duration;
            t.begin = begin;
            if (instance == null) {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            instance.tweens.Add(t);
            return t;
        }

        internal static int Kill(UnityEngine.Object target, bool complete) {
            if (instance == null) return 0;
            int n = 0;
            foreach (Tween t in instance.tweens.ToArray()) {
                if (t.active && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            }
            return n;
        }

        void Update() {
            int count = tweens.Count;   // tweens made by callbacks start on the next frame
            for (int i = 0; i < count; i++) tweens[i].Tick(Time.deltaTime);
            tweens.RemoveAll(t => !t.active);
        }
    }

    static class EaseCurve {
        public static float Eval(Ease ease, float time, float duration, float s, float period) {
            if (duration <= 0f) return 1f;
            float t = time / duration;
            switch (ease) {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return 0.5f * (1f - (float)Math.Cos(t * Math.PI));
                case Ease.InQuad: return In(t, 2);
                case Ease.OutQuad: return 1f - In(1f - t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return 1f - In(1f - t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return 1f - In(1f - t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return 1f - In(1f - t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t * ((s + 1f) * t - s);
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                case Ease.InElastic: return 1f - OutElastic(1f - t, duration, s, period);
                case Ease.OutElastic: return OutElastic(t, duration, s, period);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                default: return 1f - In(1f - t, 2);
            }
        }

        static float In(float t, int p) { return (float)Math.Pow(t, p); }

        static float InOut(float t, int p) {
            return t < 0.5f ? 0.5f * In(2f * t, p) : 1f - 0.5f * In(2f - 2f * t, p);
        }

        // Amplitude a and period p in seconds (p 0 = 0.3 of the duration); reaches 1 exactly at the end.
        static float OutElastic(float t, float d, float a, float p) {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (p == 0f) p = d * 0.3f;
            float s;
            if (a < 1f) { a = 1f; s = p / 4f; } else s = p / (2f * (float)Math.PI) * (float)Math.Asin(1f / a);
            return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * d - s) * (2 * Math.PI) / p) + 1f;
        }

        static float OutBounce(float t) {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}

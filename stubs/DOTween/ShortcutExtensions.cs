// Stand-in for DOTween (DG.Tweening): the DO... shortcut extension methods the game calls, and DOKill.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public static class ShortcutExtensions {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        static float Length(Vector3 v) { return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z); }

        // A turn of deg degrees about the unit axis.
        static Quaternion Turn(Vector3 axis, float deg) {
            double h = deg * Math.PI / 360.0;
            float s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }

        static Color Lerp(Color a, Color b, float t) {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                Vector3 from = target.localScale;
                return e => target.localScale = Lerp(from, endValue, e);
            });
        }

        /// <summary>
        /// snapping is ignored in this stub, so positions are never rounded; DOTween with snapping
        /// true snaps the values to integers.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                Vector3 from = target.localPosition;
                return e => target.localPosition = Lerp(from, endValue, e);
            });
        }

        // The *AxisAdd modes add, step by step, a turn by the vector's length about its direction; the others go to the Euler angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                if (mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd) {
                    float angle = Length(endValue), done = 0f;
                    Vector3 axis = angle > 0f ? endValue * (1f / angle) : Vector3.up;
                    return e => {
                        Quaternion step = Turn(axis, angle * (e - done));
                        done = e;
                        target.rotation = mode == RotateMode.LocalAxisAdd ? target.rotation * step : step * target.rotation;
                    };
                }
                // FastBeyond360 also ends up here, so it slerps the shortest way like Fast;
                // DOTween's FastBeyond360 turns the full amount even past 360 degrees.
                Quaternion from = target.rotation, to = Quaternion.Euler(endValue);
                return e => target.rotation = Quaternion.Slerp(from, to, e);
            });
        }

        // Goes from the current local position through the waypoints at an even speed.
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration,
                PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10) {
            Vector3[] points = (Vector3[])path.Clone();
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                List<Vector3> p = new List<Vector3> { target.localPosition };
                p.AddRange(points);
                List<Vector3> samples = new List<Vector3> { p[0] };
                int steps = pathType == PathType.CatmullRom ? Math.Max(1, resolution) : 1;
                for (int i = 0; i < p.Count - 1; i++) {
                    Vector3 p0 = p[Math.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Math.Min(i + 2, p.Count - 1)];
                    for (int k = 1; k <= steps; k++) {
                        float u = (float)k / steps;
                        samples.Add(steps == 1 ? p2 : 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
                            + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u)));
                    }
                }
                float[] dist = new float[samples.Count];
                for (int i = 1; i < samples.Count; i++) dist[i] = dist[i - 1] + Length(samples[i] - samples[i - 1]);
                return e => {
                    float d = e * dist[dist.Length - 1];
                    int i = 1;
                    while (i < dist.Length - 1 && dist[i] < d) i++;
                    float seg = dist[i] - dist[i - 1];
                    target.localPosition = Lerp(samples[i - 1], samples[i], seg > 0f ? (d - dist[i - 1]) / seg : 1f);
                };
            });
        }

        // Random offsets (vibrato per second, strength on each axis) that die out (fadeOut) and end at the start.
        static Func<float, Vector3> Shake(float duration, float strength, int vibrato, bool fadeOut) {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            Vector3[] keys = new Vector3[n + 1];
            for (int i = 1; i < n; i++) {
                float s = strength * (fadeOut ? 1f - (float)i / n : 1f);
                keys[i] = new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s));
            }
            return e => {
                float k = Math.Min(Math.Max(e, 0f), 1f) * n;
                int i = Math.Min((int)k, n - 1);
                return Lerp(keys[i], keys[i + 1], k - i);
            };
        }

        /// <summary>
        /// randomness and snapping are ignored in this stub; in DOTween, randomness limits how far
        /// each shake's direction may change, and snapping rounds the positions to integers.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
                float randomness = 90f, bool snapping = false, bool fadeOut = true) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                Vector3 from = target.localPosition;
                Func<float, Vector3> shake = Shake(duration, strength, vibrato, fadeOut);
                return e => target.localPosition = from + shake(e);
            }).SetEase(Ease.Linear);
        }

        /// <summary>
        /// randomness is ignored in this stub, while DOTween uses it to limit how far each shake's
        /// direction may change.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10,
                float randomness = 90f, bool fadeOut = true) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                Quaternion from = target.localRotation;
                Func<float, Vector3> shake = Shake(duration, strength, vibrato, fadeOut);
                return e => target.localRotation = from * Quaternion.Euler(shake(e));
            }).SetEase(Ease.Linear);
        }

        /// <summary>
        /// snapping is ignored in this stub, unlike DOTween, which snaps the anchored position to
        /// integers when it is true.
        /// </summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                Vector2 from = target.anchoredPosition;
                return e => target.anchoredPosition = from + (endValue - from) * e;
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                Color from = target.color;
                return e => target.color = Lerp(from, endValue, e);
            });
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                float from = target.fillAmount;
                return e => target.fillAmount = from + (endValue - from) * e;
            });
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) {
            return TweenRunner.Add(new Tweener(), target, duration, () => {
                float from = target.GetFloat(property);
                return e => target.SetFloat(property, from + (endValue - from) * e);
            });
        }

        // Kills the tweens made on this very object (a component's and its transform's are apart); returns how many.
        public static int DOKill(this Component target, bool complete = false) { return TweenRunner.Kill(target, complete); }

        public static int DOKill(this Material target, bool complete = false) { return TweenRunner.Kill(target, complete); }
    }
}

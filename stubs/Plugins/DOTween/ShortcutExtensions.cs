// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): the Transform tweens the game uses
// (move, scale, rotate, punch, jump, path) and DOKill/DOPause by target.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Make(Transform target, float duration, Func<Action<float>> setup)
        {
            return Make(target, duration, Easing.Default, setup);
        }

        private static Tweener Make(Transform target, float duration, Ease defaultEase, Func<Action<float>> setup)
        {
            Tweener t = new Tweener(target, duration, defaultEase, setup);
            TweenManager.Add(t);
            return t;
        }

        private static float Lerp(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float e)
        {
            return new Vector3(Lerp(a.x, b.x, e), Lerp(a.y, b.y, e), Lerp(a.z, b.z, e));
        }

        private static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.position;
                return e => target.position = Snap(Lerp(from, endValue, e), snapping);
            });
        }

        /// <summary>
        /// Moves to world Y = endValue; x and z stay whatever they are on each frame.
        /// </summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.position.y;
                return e =>
                {
                    Vector3 p = target.position;
                    target.position = new Vector3(p.x, Snap(Lerp(from, endValue, e), snapping), p.z);
                };
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return e => target.localPosition = Snap(Lerp(from, endValue, e), snapping);
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.localPosition.x;
                return e =>
                {
                    Vector3 p = target.localPosition;
                    target.localPosition = new Vector3(Snap(Lerp(from, endValue, e), snapping), p.y, p.z);
                };
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, duration, () =>
            {
                float from = target.localPosition.y;
                return e =>
                {
                    Vector3 p = target.localPosition;
                    target.localPosition = new Vector3(p.x, Snap(Lerp(from, endValue, e), snapping), p.z);
                };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return e => target.localScale = Lerp(from, endValue, e);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// Fast: each Euler axis turns the short way (never more than 180 degrees).
        /// LocalAxisAdd: endValue is added on the local axes, so 360 makes a full turn.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return Make(target, duration, () =>
                {
                    Quaternion from = target.localRotation;
                    return e =>
                    {
                        target.localRotation = from;
                        target.Rotate(endValue * e);
                    };
                });
            }
            // Any mode but LocalAxisAdd takes this short-way path in this stub, whereas DOTween's
            // FastBeyond360 can turn past 360 degrees and its WorldAxisAdd adds the turn on world
            // axes.
            return Make(target, duration, () =>
            {
                Vector3 from = target.localEulerAngles;
                Vector3 delta = new Vector3(ShortAngle(from.x, endValue.x), ShortAngle(from.y, endValue.y), ShortAngle(from.z, endValue.z));
                return e =>
                {
                    if (e >= 1f)
                        target.localRotation = Quaternion.Euler(endValue);
                    else
                        target.localRotation = Quaternion.Euler(from + delta * e);
                };
            });
        }

        // Signed turn from a to b, between -180 and 180 degrees.
        private static float ShortAngle(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f)
                d -= 360f;
            else if (d < -180f)
                d += 360f;
            return d;
        }

        /// <summary>
        /// Scale swings out by punch and back: vibrato + 1 swings, each smaller than the one before;
        /// swings the other way are scaled by elasticity (0 keeps them on one side). Ends on the
        /// start scale.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = Math.Max(1, vibrato + 1);
            float back = Math.Max(0f, Math.Min(1f, elasticity));
            return Make(target, duration, Ease.Linear, () =>
            {
                Vector3 from = target.localScale;
                return e =>
                {
                    if (e >= 1f)
                    {
                        target.localScale = from;
                        return;
                    }
                    float phase = e * swings;
                    int k = (int)Math.Floor(phase);
                    float wave = (float)Math.Sin(Math.PI * (phase - k));
                    float amp = 1f - (float)k / swings;
                    float side = k % 2 == 0 ? 1f : -back;
                    target.localScale = from + punch * (wave * amp * side);
                };
            });
        }

        /// <summary>
        /// Moves in local space to endValue while hopping numJumps times, each hop rising
        /// jumpPower above the straight line. Returned as a sequence (ease it as a whole).
        /// </summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            Tweener hop = new Tweener(target, duration, Ease.Linear, () =>
            {
                Vector3 from = target.localPosition;
                return e =>
                {
                    float p = e * jumps;
                    float f = p - (float)Math.Floor(p);
                    float height = e >= 1f ? 0f : jumpPower * 4f * f * (1f - f);
                    Vector3 pos = Lerp(from, endValue, e);
                    target.localPosition = Snap(new Vector3(pos.x, pos.y + height, pos.z), snapping);
                };
            });
            Sequence s = DOTween.Sequence();
            s.target = target;
            s.Append(hop);
            return s;
        }

        /// <summary>
        /// Follows the waypoints in local space from the current position, in straight lines and
        /// at even speed. Gizmo color and resolution only matter to the editor.
        /// </summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Vector3[] waypoints = (Vector3[])path.Clone();
            // pathType, pathMode and resolution are ignored in this stub, so every path is
            // straight segments; DOTween draws a CatmullRom path as a curve through the waypoints.
            return Make(target, duration, () =>
            {
                Vector3[] points = new Vector3[waypoints.Length + 1];
                points[0] = target.localPosition;
                Array.Copy(waypoints, 0, points, 1, waypoints.Length);
                float[] lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++)
                    lengths[i] = lengths[i - 1] + (points[i] - points[i - 1]).magnitude;
                float total = lengths[points.Length - 1];
                return e =>
                {
                    if (points.Length == 1)
                        return;
                    if (e >= 1f || total <= 0f)
                    {
                        target.localPosition = points[points.Length - 1];
                        return;
                    }
                    float d = Math.Max(0f, e) * total;
                    int seg = 1;
                    while (seg < points.Length - 1 && lengths[seg] < d)
                        seg++;
                    float segLen = lengths[seg] - lengths[seg - 1];
                    float r = segLen > 0f ? (d - lengths[seg - 1]) / segLen : 1f;
                    target.localPosition = Lerp(points[seg - 1], points[seg], r);
                };
            });
        }

        /// <summary>
        /// Stops the tweens of this target (completing them first when asked); returns how many.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        public static int DOPause(this Component target)
        {
            return TweenManager.Pause(target);
        }
    }
}

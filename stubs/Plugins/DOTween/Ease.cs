// Stand-in for DOTween's Ease (DG.Tweening): the ease curves the game picks, each a function
// from linear progress (0..1) to eased progress.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// This stub's Ease has only these ten members, numbered from Linear at 0, while DOTween's Ease
    /// has many more curves and begins with Unset, so the numeric values differ.
    /// </summary>
    public enum Ease
    {
        Linear,
        InBack,
        OutBack,
        OutBounce,
        OutCirc,
        OutCubic,
        OutExpo,
        OutQuart,
        InOutCirc,
        InOutQuint
    }

    internal static class Easing
    {
        private const float BackOvershoot = 1.70158f;

        // Marks "no ease chosen": the quadratic ease-out below.
        internal const Ease Default = (Ease)(-1);

        // A tween given no ease runs on a quadratic ease-out.
        internal static float DefaultOut(float t)
        {
            return 1f - (1f - t) * (1f - t);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
                return 0f;
            if (t >= 1f)
                return 1f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InBack:
                    return t * t * ((BackOvershoot + 1f) * t - BackOvershoot);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((BackOvershoot + 1f) * u + BackOvershoot) + 1f;
                }
                case Ease.OutBounce:
                    return Bounce(t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.OutCubic:
                    return 1f - (float)Math.Pow(1f - t, 3);
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2, -10f * t);
                case Ease.OutQuart:
                    return 1f - (float)Math.Pow(1f - t, 4);
                case Ease.InOutCirc:
                    if (t < 0.5f)
                        return (1f - (float)Math.Sqrt(1f - 4f * t * t)) * 0.5f;
                    return ((float)Math.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) * 0.5f;
                case Ease.InOutQuint:
                    if (t < 0.5f)
                        return 16f * (float)Math.Pow(t, 5);
                    return 1f - (float)Math.Pow(2f - 2f * t, 5) * 0.5f;
                default:
                    return DefaultOut(t);
            }
        }

        // Four falling arcs, each lower than the last, ending at 1.
        private static float Bounce(float t)
        {
            const float k = 7.5625f;
            const float w = 2.75f;
            if (t < 1f / w)
                return k * t * t;
            if (t < 2f / w)
            {
                t -= 1.5f / w;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / w)
            {
                t -= 2.25f / w;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / w;
            return k * t * t + 0.984375f;
        }
    }
}

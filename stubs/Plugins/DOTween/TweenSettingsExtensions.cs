// Stand-in for DOTween's TweenSettingsExtensions (DG.Tweening): building sequences and setting a
// tween's ease and completion callback.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Adds the tween at the end of the sequence; it now plays as part of it.
        /// </summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || t == null)
                return s;
            s.AddLast(t);
            return s;
        }

        /// <summary>
        /// Adds a wait at the start; everything already in the sequence moves later by interval.
        /// </summary>
        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s == null)
                return s;
            s.AddLeadIn(interval);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
                t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
                t.ease = ease;
            return t;
        }
    }
}

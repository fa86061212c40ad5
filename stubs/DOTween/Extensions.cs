// Stand-in for DOTween (Demigiant): the shortcut and settings extension methods the game calls
// (DOMove, DOPunchScale, DOColor, DOFade; SetUpdate, SetEase, SetId, SetTarget, SetDelay,
// OnComplete, SetAutoKill, Append, Join; IsPlaying, Kill), written from the game's callers.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default(Vector3);
            return new Tweener(duration, target,
                () => start = target.position,
                t => target.position = DOTween.LerpVector(start, endValue, t));
        }

        /// <summary>
        /// Shakes the scale around its start value and ends back on it: `vibrato` half-swings
        /// (at least one), the first reaching start + punch and each next one smaller; swings below
        /// the start value are scaled by `elasticity` (0 = only outwards).
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = default(Vector3);
            int halfSwings = Math.Max(1, vibrato);
            float back = Math.Max(0f, Math.Min(1f, elasticity));
            Tweener tweener = new Tweener(duration, target,
                () => start = target.localScale,
                t =>
                {
                    // Swing i of n reaches (n - i) / n of the punch.
                    float x = t * halfSwings;
                    int swing = Math.Min((int)x, halfSwings - 1);
                    float wave = (float)Math.Sin(Math.PI * x);
                    if (wave < 0f) wave *= back;
                    float k = t >= 1f ? 0f : wave * (halfSwings - swing) / halfSwings;
                    target.localScale = new Vector3(start.x + punch.x * k, start.y + punch.y * k, start.z + punch.z * k);
                });
            tweener.ease = Ease.Linear;
            return tweener;
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = default(Color);
            return new Tweener(duration, target,
                () => start = target.color,
                t => target.color = DOTween.LerpColor(start, endValue, t));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(duration, target,
                () => start = target.alpha,
                t => target.alpha = start + (endValue - start) * t);
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>true: the tween runs on unscaled time (keeps going while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T SetId<T>(this T t, string stringId) where T : Tween
        {
            t.id = stringId;
            return t;
        }

        public static T SetId<T>(this T t, int intId) where T : Tween
        {
            t.id = intId;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>Tweens here always kill themselves when they complete.</summary>
        public static T SetAutoKill<T>(this T t) where T : Tween
        {
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Insert(t, false);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Insert(t, true);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t)
        {
            return !t.killed && !t.completed;
        }

        public static void Kill(this Tween t)
        {
            t.KillInternal(false);
        }
    }
}

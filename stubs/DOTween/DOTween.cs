// Stand-in for DOTween (Demigiant, namespace DG.Tweening): the static entry point (To, Sequence,
// Kill, IsTweening, Init) and the per-frame driver, written from the game's callers. Live tweens are
// advanced from the engine stand-in's EngineLoop.AfterUpdate (subscribed when the first tween is made
// or on Init).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>When true, new tweens run on unscaled time (as SetUpdate(true)).</summary>
        public static bool defaultTimeScaleIndependent;

        private static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Takes no settings and returns nothing, unlike DOTween's Init, which accepts recycling,
        /// safe-mode and log options and returns a settings object; here it only subscribes Step.
        /// </summary>
        public static void Init()
        {
            Hook();
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, null,
                (a, b, t) => a + (b - a) * t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, null, LerpVector);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, null, LerpColor);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Kills the live tweens whose id or target is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.killed && Matches(tween, targetOrId))
                {
                    tween.KillInternal(complete);
                    count++;
                }
            }
            return count;
        }

        public static bool IsTweening(object targetOrId)
        {
            foreach (Tween tween in tweens)
            {
                if (!tween.killed && !tween.completed && Matches(tween, targetOrId))
                    return true;
            }
            return false;
        }

        internal static Vector3 LerpVector(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Color LerpColor(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static void Add(Tween tween)
        {
            Hook();
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        private static bool Matches(Tween tween, object targetOrId)
        {
            return targetOrId != null && (Equals(tween.id, targetOrId) || ReferenceEquals(tween.target, targetOrId));
        }

        private static void Hook()
        {
            // Removing first keeps exactly one subscription.
            EngineLoop.AfterUpdate -= Step;
            EngineLoop.AfterUpdate += Step;
        }

        /// <summary>
        /// Tweens advance from EngineLoop.AfterUpdate, not from the component DOTween places on its
        /// own hidden GameObject.
        /// </summary>
        private static void Step()
        {
            float scaled = EngineLoop.FrameStep * Time.timeScale;
            ExceptionDispatchInfo failure = null;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed || tween.owner != null) continue;
                float dt = (tween.unscaled ? EngineLoop.FrameStep : scaled) * tween.timeScale;
                try
                {
                    if (tween.Goto(tween.position + dt))
                        tween.killed = true;
                }
                catch (Exception e)
                {
                    tween.killed = true;
                    // A throwing tween is dropped, and the first exception is rethrown after every
                    // other tween has stepped; DOTween's default safe mode logs such errors
                    // instead.
                    if (failure == null) failure = ExceptionDispatchInfo.Capture(e);
                }
            }
            tweens.RemoveAll(t => t.killed);
            if (failure != null) failure.Throw();
        }
    }
}

// Stand-in for DOTween (Demigiant, namespace DG.Tweening): a small working tween engine written
// from the game's callers. Tweens really run: each frame the engine stand-in's
// EngineLoop.AfterUpdate advances every live tween by EngineLoop.FrameStep (unscaled, SetUpdate(true)
// or DOTween.defaultTimeScaleIndependent) or FrameStep * Time.timeScale (scaled), times the tween's
// own timeScale. A tween takes its start value when it starts (after its delay), moves to the end
// value with its ease, fires OnComplete and is then killed. Tweens whose target object was destroyed
// stop. A tween whose getter, setter or OnComplete throws is killed; the other tweens still advance
// and the first exception is then rethrown to the engine loop (which reports it).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        OutCubic
    }

    public abstract class Tween
    {
        /// <summary>Speed multiplier of this tween (1 = normal).</summary>
        public float timeScale = 1f;

        internal object id;
        internal object target;
        internal bool unscaled;
        internal float delay;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Sequence owner;

        internal bool killed;
        internal bool completed;
        internal bool started;
        internal float position; // time since the tween was created, delay included

        internal Tween()
        {
            unscaled = DOTween.defaultTimeScaleIndependent;
            DOTween.Add(this);
        }

        internal float FullDuration
        {
            get { return delay + duration; }
        }

        /// <summary>Called once when the delay has passed: captures start values.</summary>
        internal abstract void Begin();

        /// <summary>Shows the state at the given time after the delay.</summary>
        internal abstract void Apply(float elapsed);

        /// <summary>Moves the tween to the given position; returns true once it has finished.</summary>
        internal bool Goto(float newPosition)
        {
            if (killed || completed) return true;
            if (TargetDestroyed())
            {
                killed = true;
                return true;
            }
            position = newPosition;
            if (position < delay) return false;

            if (!started)
            {
                started = true;
                Begin();
            }
            Apply(position >= FullDuration ? duration : position - delay);

            if (position < FullDuration) return false;
            completed = true;
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }

        internal void KillInternal(bool complete)
        {
            if (killed) return;
            if (complete && !completed) Goto(FullDuration);
            killed = true;
        }

        internal float Eased(float elapsed)
        {
            float t = duration <= 0f ? 1f : Math.Max(0f, Math.Min(1f, elapsed / duration));
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        private bool TargetDestroyed()
        {
            UnityEngine.Object obj = target as UnityEngine.Object;
            return target != null && obj == null;
        }
    }

    public class Tweener : Tween
    {
        private readonly Action begin;
        private readonly Action<float> apply;

        internal Tweener(float duration, object target, Action begin, Action<float> apply)
        {
            this.duration = duration;
            this.target = target;
            this.begin = begin;
            this.apply = apply;
        }

        internal override void Begin()
        {
            begin();
        }

        internal override void Apply(float elapsed)
        {
            apply(Eased(elapsed));
        }
    }

    /// <summary>Tweens played one after another (Append) or side by side (Join).</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private readonly List<float> starts = new List<float>();
        private float lastStart;

        internal Sequence()
        {
        }

        internal void Insert(Tween tween, bool join)
        {
            DOTween.Remove(tween);
            tween.owner = this;
            float start = join ? lastStart : duration;
            children.Add(tween);
            starts.Add(start);
            lastStart = start;
            duration = Math.Max(duration, start + tween.FullDuration);
        }

        internal override void Begin()
        {
        }

        internal override void Apply(float elapsed)
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (elapsed >= duration)
                    children[i].Goto(children[i].FullDuration);
                else if (elapsed >= starts[i])
                    children[i].Goto(elapsed - starts[i]);
            }
        }
    }
}

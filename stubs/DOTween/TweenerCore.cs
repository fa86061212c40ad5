// Stand-in for DOTween (Demigiant): the typed tweener DOTween.To returns and its plug-in option
// types, written from the game's callers (the game never names them; they are DOTween.To's return type).
using System;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a value of type T1 towards an end value of type T2.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, object target,
            Func<T1, T2, float, T1> lerp)
            : this(new State(), getter, setter, endValue, duration, target, lerp)
        {
        }

        private TweenerCore(State state, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            object target, Func<T1, T2, float, T1> lerp)
            : base(duration, target,
                () => state.start = getter(),
                t => setter(lerp(state.start, endValue, t)))
        {
        }

        private sealed class State
        {
            public T1 start;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }
}

// Stand-in for Unity's engine (UnityEngine): coroutines and what they can wait for, written from the
// game's callers. EngineLoop runs them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_ResumeFrame;
        internal double m_ResumeTime;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSecondsRealtime(float time)
        {
            m_Seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly int m_BuildIndex;
        internal bool m_IsDone;

        internal AsyncOperation(int buildIndex)
        {
            m_BuildIndex = buildIndex;
        }

        /// <summary>
        /// Starts false in this stub, unlike Unity, where it starts true; EngineLoop.RequestLoad
        /// sets it to true on each operation it creates.
        /// </summary>
        public bool allowSceneActivation { get; set; }
        public bool isDone { get { return m_IsDone; } }
    }
}

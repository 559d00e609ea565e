// Stand-in for Unity's MonoBehaviour (UnityEngine): the script base class. The engine finds the
// script's message methods (Awake, Start, Update, ...) by name (see Engine); this class adds
// coroutines and delayed calls, which the player loop in Engine.Step runs.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartRoutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineMessages.FindRoutineMethod(GetType(), methodName, value);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: " + GetType().Name + " has no such method");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            return StartRoutine(routine, methodName);
        }

        private Coroutine StartRoutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine on " + name + ": the routine is null");
                return null;
            }
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_Owner, this))
            {
                CoroutineRunner.Stop(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineRunner.StopWhere(this, c => ReferenceEquals(c.m_Root, routine));
        }

        public void StopCoroutine(string methodName)
        {
            CoroutineRunner.StopWhere(this, c => c.m_MethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopWhere(this, c => true);
        }

        // ---- delayed calls ----

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvokes(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }
    }
}

// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions (UnityEngine), written for
// this game's build; not Unity's code. The player loop (PlayerLoop.cs) drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public bool useGUILayout = true;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        internal Coroutine StartCoroutine(IEnumerator routine, string method_name)
        {
            Coroutine coroutine = new Coroutine(this, routine, method_name);
            PlayerLoop.Start(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        /// <summary>Starts the named method; a void method is simply called.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo[] methods = Messages.Find(GetType(), methodName);
            if (methods.Length == 0)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return new Coroutine(this, null, methodName);
            }
            MethodInfo m = methods[0];
            foreach (MethodInfo candidate in methods)
            {
                if (candidate.GetParameters().Length == (value == null ? 0 : 1))
                {
                    m = candidate;
                }
            }
            object[] args = m.GetParameters().Length == 1 ? new object[] { value } : new object[0];
            object result;
            try
            {
                result = m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return new Coroutine(this, null, methodName);
            }
            IEnumerator routine = result as IEnumerator;
            if (routine == null)
            {
                return new Coroutine(this, null, methodName);
            }
            return StartCoroutine(routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoop.StopCoroutines(this, methodName);
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            PlayerLoop.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoop.CancelInvokes(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return PlayerLoop.IsInvoking(this, methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>A running routine: a stack of nested IEnumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string method_name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int wait_frame;
        internal float wait_until = -1f;
        internal bool wait_end_of_frame;
        internal Coroutine wait_coroutine;
        internal WWW wait_www;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method_name)
        {
            this.owner = owner;
            this.method_name = method_name;
            if (routine == null)
            {
                done = true;
            }
            else
            {
                stack.Push(routine);
            }
        }

        /// <summary>True when what the routine waits for has come, in this frame's pass.</summary>
        internal bool Ready(bool end_of_frame)
        {
            if (done)
            {
                return false;
            }
            if (wait_end_of_frame)
            {
                return end_of_frame;
            }
            if (end_of_frame || Time.frameCount <= wait_frame)
            {
                return false;
            }
            if (wait_coroutine != null)
            {
                return wait_coroutine.done;
            }
            if (wait_www != null)
            {
                return wait_www.isDone;
            }
            return Time.time >= wait_until;
        }

        /// <summary>Runs the routine to its next yield; false once it has finished.</summary>
        internal bool Step()
        {
            wait_end_of_frame = false;
            wait_coroutine = null;
            wait_www = null;
            wait_until = -1f;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return false;
                }
                if (done)
                {
                    return false;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    stack.Push((IEnumerator)yielded);
                    continue;
                }
                wait_frame = Time.frameCount;
                // WaitForFixedUpdate and AsyncOperation have no case here, so a routine that
                // yields either resumes next frame, as it does after a null yield. Unity resumes
                // the first after the next fixed-update step and the second once the operation is
                // done.
                if (yielded is WaitForSeconds)
                {
                    wait_until = Time.time + ((WaitForSeconds)yielded).seconds;
                }
                else if (yielded is WaitForEndOfFrame)
                {
                    wait_end_of_frame = true;
                }
                else if (yielded is Coroutine)
                {
                    wait_coroutine = (Coroutine)yielded;
                }
                else if (yielded is WWW)
                {
                    wait_www = (WWW)yielded;
                }
                return true;
            }
            done = true;
            return false;
        }
    }
}

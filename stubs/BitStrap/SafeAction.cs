// Stand-in for the BitStrap utility library's SafeAction events: handlers run in registration order,
// a throwing handler is logged and the others still run, and handlers of destroyed objects are dropped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BitStrap
{
    public abstract class SafeActionBase<D> where D : class
    {
        private readonly List<D> handlers = new List<D>();

        public void Register(D handler)
        {
            if (handler != null)
            {
                handlers.Add(handler);
            }
        }

        public void Unregister(D handler)
        {
            handlers.Remove(handler);
        }

        protected void Each(Action<D> call)
        {
            foreach (D h in handlers.ToArray())
            {
                var target = (h as Delegate).Target as UnityEngine.Object;
                if (!ReferenceEquals(target, null) && target == null)
                {
                    handlers.Remove(h);
                    continue;
                }
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class SafeAction : SafeActionBase<Action>
    {
        public void Call()
        {
            Each(h => h());
        }
    }

    public class SafeAction<T> : SafeActionBase<Action<T>>
    {
        public void Call(T a)
        {
            Each(h => h(a));
        }
    }

    public class SafeAction<T1, T2> : SafeActionBase<Action<T1, T2>>
    {
        public void Call(T1 a, T2 b)
        {
            Each(h => h(a, b));
        }
    }
}

// Stand-in for Unity's events: listeners added in code, invoked in order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events;

public class UnityEventBase<TAction> where TAction : Delegate
{
    protected readonly List<TAction> calls = new List<TAction>();
    public void AddListener(TAction call) => calls.Add(call);
    public void RemoveAllListeners() => calls.Clear();
}

public class UnityEvent : UnityEventBase<Action>
{
    public void Invoke() => calls.ToList().ForEach(call => call());
}

public class UnityEvent<T0> : UnityEventBase<Action<T0>>
{
    public void Invoke(T0 arg0) => calls.ToList().ForEach(call => call(arg0));
}

public class UnityEvent<T0, T1> : UnityEventBase<Action<T0, T1>>
{
    public void Invoke(T0 arg0, T1 arg1) => calls.ToList().ForEach(call => call(arg0, arg1));
}

// Stand-in for the Unity engine (headless): UnityEvent and UnityAction (runtime and persistent, scene-wired listeners)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Persistent listeners (the ones a scene or prefab wires) run first, by reflection on their target,
    // then the runtime ones added with AddListener. Both lists are copied before a call runs.
    public abstract class UnityEventBase
    {
        sealed class PersistentCall
        {
            public Object target; public MethodInfo method; public bool hasArg; public object arg;
        }
        List<PersistentCall> persistent = new List<PersistentCall>();
        List<Delegate> runtime = new List<Delegate>();

        protected virtual Type[] ArgumentTypes => Type.EmptyTypes;

        protected void AddCall(Delegate d) { if (d != null) runtime.Add(d); }
        protected void RemoveCall(Delegate d) { runtime.RemoveAll(x => x.Equals(d)); }
        public void RemoveAllListeners() => runtime.Clear();

        // Wires target.methodName as scene data would: the method takes the event's arguments or none.
        public void AddPersistentListener(Object target, string methodName)
        {
            var types = ArgumentTypes;
            var m = FindMethod(target, methodName, p => p.Length == types.Length && p.Select((x, i) => x.ParameterType.IsAssignableFrom(types[i])).All(b => b))
                 ?? FindMethod(target, methodName, p => p.Length == 0);
            if (m == null) throw new MissingMethodException(target.GetType().Name, methodName);
            persistent.Add(new PersistentCall { target = target, method = m });
        }

        // Wires target.methodName(constArg) with a fixed argument (int/float/string/bool/Object).
        public void AddPersistentListener(Object target, string methodName, object constArg)
        {
            var m = FindMethod(target, methodName, p => p.Length == 1 && Fits(p[0].ParameterType, constArg));
            if (m == null) throw new MissingMethodException(target.GetType().Name, methodName);
            persistent.Add(new PersistentCall { target = target, method = m, hasArg = true, arg = Convert(m.GetParameters()[0].ParameterType, constArg) });
        }

        static bool Fits(Type t, object v) => v == null ? !t.IsValueType : t.IsInstanceOfType(v) || (v is IConvertible && (t.IsPrimitive || t.IsEnum || t == typeof(string)));
        static object Convert(Type t, object v) => v == null || t.IsInstanceOfType(v) ? v : t.IsEnum ? Enum.ToObject(t, v) : System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);

        static MethodInfo FindMethod(Object target, string name, Func<ParameterInfo[], bool> match)
        {
            if (target is null) throw new ArgumentNullException(nameof(target));
            for (var t = target.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && match(m.GetParameters())) return m;
            return null;
        }

        protected void InvokePersistent(object[] args)
        {
            // Every persistent call runs, unlike Unity, where each one has a call state that can
            // switch it off or limit it to runtime.
            foreach (var c in persistent.ToArray())
            {
                var p = c.hasArg ? new[] { c.arg } : c.method.GetParameters().Length == 0 ? Array.Empty<object>() : args;
                try { c.method.Invoke(c.target, p); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }

        protected Delegate[] RuntimeCalls() => runtime.ToArray();

        // Used by Object.Instantiate: runtime listeners are dropped, persistent targets are remapped.
        internal UnityEventBase CloneRemapped(Func<Object, Object> map)
        {
            var c = (UnityEventBase)MemberwiseClone();
            c.runtime = new List<Delegate>();
            c.persistent = persistent.Select(p => new PersistentCall { target = map(p.target), method = p.method, hasArg = p.hasArg, arg = p.arg is Object o ? map(o) : p.arg }).ToList();
            return c;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke()
        {
            InvokePersistent(Array.Empty<object>());
            foreach (UnityAction d in RuntimeCalls()) d();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0) };
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> d in RuntimeCalls()) d(arg0);
        }
    }
}

// Stand-in for Unity's message dispatch: script methods found by name through reflection, private ones too.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        static bool IsCore(Type t)
        {
            return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object);
        }

        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out found)) return found;
                const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (var t = type; found == null && !IsCore(t); t = t.BaseType)
                    foreach (var m in t.GetMethods(flags))
                        if (m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters) { found = m; break; }
                s_Cache[key] = found;
            }
            return found;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return null;
        }

        internal static bool Send(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return false;
            Call(c, m, args.Length == 0 ? null : args);
            return true;
        }
    }
}

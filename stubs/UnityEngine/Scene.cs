// Part of the stand-in for Unity (UnityEngine), written for this game's build; not Unity's code.
// The live objects of the running scene, type lookup by class name, and message dispatch by
// method name (private methods included), as Unity's native side does them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        private static readonly List<GameObject> objects = new List<GameObject>();

        public static void Register(GameObject go)
        {
            objects.Add(go);
        }

        public static void Unregister(GameObject go)
        {
            objects.Remove(go);
        }

        /// <summary>A snapshot of the scene's live objects (assets left out), in creation order.</summary>
        public static List<GameObject> Objects()
        {
            List<GameObject> live = new List<GameObject>(objects.Count);
            foreach (GameObject go in objects)
            {
                if (!go.is_destroyed && !go.is_asset)
                {
                    live.Add(go);
                }
            }
            return live;
        }

        public static void Clear()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform != null && go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            objects.Clear();
        }
    }

    internal static class TypeFinder
    {
        private static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>();

        public static Type Find(string name)
        {
            Type found;
            if (cache.TryGetValue(name, out found))
            {
                return found;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t))
                    {
                        found = t;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            cache[name] = found;
            return found;
        }
    }

    internal static class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        /// <summary>The methods of this name on the type and its bases, public or not.</summary>
        public static MethodInfo[] Find(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> by_name;
            if (!cache.TryGetValue(type, out by_name))
            {
                by_name = new Dictionary<string, MethodInfo[]>();
                cache[type] = by_name;
            }
            MethodInfo[] methods;
            if (!by_name.TryGetValue(name, out methods))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            list.Add(m);
                        }
                    }
                    if (list.Count > 0)
                    {
                        break;
                    }
                }
                methods = list.ToArray();
                by_name[name] = methods;
            }
            return methods;
        }

        public static bool Has(Component c, string name)
        {
            return Find(c.GetType(), name).Length > 0;
        }

        private static MethodInfo Pick(MethodInfo[] methods, object arg)
        {
            MethodInfo best = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    return m;
                }
                if (best == null || (ps.Length == 0 && arg == null))
                {
                    best = m;
                }
            }
            return best;
        }

        /// <summary>
        /// Calls the named method with the argument, if it takes one; a returned IEnumerator is
        /// started as a coroutine. Exceptions are logged, as Unity does, and answered with true.
        /// </summary>
        public static bool Call(Component c, string name, object arg, bool start_coroutines)
        {
            MethodInfo m = Pick(Find(c.GetType(), name), arg);
            if (m == null)
            {
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            if (ps.Length == 1)
            {
                args[0] = arg;
                if (arg == null && ps[0].ParameterType.IsValueType)
                {
                    args[0] = Activator.CreateInstance(ps[0].ParameterType);
                }
                else if (arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
                {
                    args[0] = Convert.ChangeType(arg, ps[0].ParameterType);
                }
            }
            object result;
            try
            {
                result = m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && start_coroutines && c is MonoBehaviour)
            {
                ((MonoBehaviour)c).StartCoroutine(routine, name);
            }
            return true;
        }
    }

    /// <summary>Awake, OnEnable, OnDisable and OnDestroy at the moments Unity sends them.</summary>
    internal static class Lifecycle
    {
        public static void Added(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null)
            {
                return;
            }
            PlayerLoop.Register(b);
            if (b.go.active_self)
            {
                Activate(b);
            }
        }

        public static void Activate(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.is_destroyed || b.go.is_asset)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Call(b, "Awake", null, false);
            }
            if (b.EnabledRaw && !b.is_destroyed && b.go.active_self)
            {
                Messages.Call(b, "OnEnable", null, false);
            }
        }

        public static void Deactivate(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.awoken && b.EnabledRaw)
            {
                Messages.Call(b, "OnDisable", null, false);
            }
        }

        public static void Enabled(Behaviour c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null)
            {
                return;
            }
            if (!b.awoken)
            {
                Activate(b);
                return;
            }
            Messages.Call(b, "OnEnable", null, false);
        }

        public static void Disabled(Behaviour c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.awoken)
            {
                Messages.Call(b, "OnDisable", null, false);
            }
        }

        public static void Destroyed(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null)
            {
                return;
            }
            PlayerLoop.StopCoroutinesOf(b);
            PlayerLoop.CancelInvokes(b, null);
            if (b.awoken)
            {
                if (b.EnabledRaw && b.go.active_self)
                {
                    Messages.Call(b, "OnDisable", null, false);
                }
                Messages.Call(b, "OnDestroy", null, false);
            }
            PlayerLoop.Unregister(b);
        }
    }
}

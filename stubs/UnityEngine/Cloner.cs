// Part of the stand-in for Unity (UnityEngine), written for this game's build; not Unity's code.
// Instantiate: clones a GameObject with all its children and components, copies the fields Unity
// serializes, and points references inside the clone at the clone's own parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Clone(Object original, Pose? pose)
        {
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null)
            {
                // Objects that are neither a GameObject nor a Component get only a shallow
                // memberwise copy here, so the copy shares its arrays, lists and other reference
                // fields with the original; Unity copies such objects through serialization,
                // giving the clone its own.
                Object copy = (Object)CopyPlain(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go != null ? go : component.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            List<GameObject> created = new List<GameObject>();
            GameObject clone = CloneTree(source, map, created);
            clone.name = source.name + "(Clone)";
            clone.is_asset = false;
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            if (pose.HasValue)
            {
                clone.transform.position = pose.Value.position;
                clone.transform.rotation = pose.Value.rotation;
            }
            foreach (GameObject g in created)
            {
                foreach (Component c in g.components.ToArray())
                {
                    Lifecycle.Added(c);
                }
            }
            return go != null ? (Object)clone : map[component];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.active_self = source.active_self;
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            created.Add(clone);
            foreach (Component c in source.components)
            {
                if (c.is_destroyed)
                {
                    continue;
                }
                Component copy;
                if (c.GetType().Assembly == typeof(Component).Assembly)
                {
                    copy = (Component)CopyPlain(c);
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                copy.is_destroyed = false;
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.gameObject.is_destroyed)
                {
                    continue;
                }
                GameObject child_clone = CloneTree(child.gameObject, map, created);
                child_clone.transform.parent_transform = clone.transform;
                clone.transform.children.Add(child_clone.transform);
            }
            return clone;
        }

        private static object CopyPlain(Object original)
        {
            MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            Object copy = (Object)memberwise.Invoke(original, null);
            FieldInfo id = typeof(Object).GetField("instance_id", BindingFlags.Instance | BindingFlags.NonPublic);
            id.SetValue(copy, new Object().GetInstanceID());
            copy.AfterClone(original);
            return copy;
        }

        /// <summary>Copies the fields Unity would serialize from one script to its clone.</summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour)
            {
                ((Behaviour)to).is_enabled = ((Behaviour)from).is_enabled;
            }
            if (from.GetType().Assembly == typeof(Component).Assembly)
            {
                return;
            }
            for (Type t = from.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            if (!f.IsPublic && !Attribute.IsDefined(f, typeof(SerializeField)))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                return t.IsValueType || t == typeof(AnimationCurve) || t == typeof(GUIStyle);
            }
            return t.IsSerializable && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a serializable plain class type stays null in the clone here;
            // Unity's serializer fills such a field with a new instance when it copies it.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            Object unity_object = value as Object;
            if (unity_object != null)
            {
                Object mapped;
                return map.TryGetValue(unity_object, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            Type type = value.GetType();
            // Engine-defined reference types such as AnimationCurve and GUIStyle are handed back
            // unchanged here, so the clone shares them with the original; in Unity the clone gets
            // its own serialized copy.
            if (type.Assembly == typeof(Object).Assembly || depth > 7)
            {
                return value;
            }
            object result = type.IsValueType ? value : Activator.CreateInstance(type, true);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (IsSerialized(f))
                {
                    f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
                }
            }
            return result;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}

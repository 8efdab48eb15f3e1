// Stand-in for Unity's Object (UnityEngine), written for this game's build; not Unity's code.
// A destroyed object compares equal to null, Destroy is deferred to the end of the frame and
// Instantiate clones a whole hierarchy with its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int next_instance_id = 1;
        private readonly int instance_id = next_instance_id++;
        private string object_name = "";
        internal bool is_destroyed;

        public virtual string name
        {
            get { return object_name; }
            set { object_name = value; }
        }

        public int GetInstanceID()
        {
            return instance_id;
        }

        public override int GetHashCode()
        {
            return instance_id;
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return is_destroyed;
            }
            return ReferenceEquals(this, other);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.is_destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool x_null = IsNull(x);
            bool y_null = IsNull(y);
            if (x_null || y_null)
            {
                return x_null && y_null;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                obj.DestroyNow();
            }
        }

        /// <summary>Really destroys the object; overridden by GameObject and Component.</summary>
        internal virtual void DestroyNow()
        {
            is_destroyed = true;
        }

        /// <summary>Called on a built-in object's copy; deep-copies what must not be shared.</summary>
        internal virtual void AfterClone(Object original)
        {
        }

        /// <summary>The stand-in never unloads a scene, so there is nothing to keep.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The thing you want to instantiate is null.");
            }
            return Cloner.Clone(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The thing you want to instantiate is null.");
            }
            return Cloner.Clone(original, new Pose(position, rotation));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>All live scene objects of the type, as an array of that element type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Scene.Objects())
            {
                if (!go.active_self)
                {
                    continue;
                }
                // When the type is Object itself, or any other base of GameObject, only game
                // objects are collected and their components are skipped. Unity's
                // FindObjectsOfType(typeof(Object)) also returns components and other loaded
                // objects.
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (!c.is_destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return ToTypedArray(found, type);
        }

        /// <summary>Like FindObjectsOfType, but inactive scene objects are found as well.</summary>
        public static Object[] FindSceneObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Scene.Objects())
            {
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (!c.is_destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return ToTypedArray(found, type);
        }

        internal static Object[] ToTypedArray(List<Object> found, Type type)
        {
            Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            Array array = Array.CreateInstance(element, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                array.SetValue(found[i], i);
            }
            return (Object[])array;
        }
    }

    internal struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;

        public Pose(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }
}

// Stand-in for Unity's GameObject (UnityEngine), written for this game's build; not Unity's code.
// Unity 3 semantics: `active` is the object's own state; children keep theirs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active_self = true;
        private bool asset_root;
        private Transform own_transform;
        private string object_tag = "Untagged";

        /// <summary>
        /// A plain field keeps any int, while Unity's layer setter rejects values outside 0 to 31
        /// with an error.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool with_transform)
        {
            this.name = name;
            if (with_transform)
            {
                own_transform = new Transform();
                Attach(own_transform);
            }
            Scene.Register(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>True for a prefab asset and everything under it: out of the scene, no calls.</summary>
        internal bool is_asset
        {
            get
            {
                for (Transform t = own_transform; t != null; t = t.parent_transform)
                {
                    if (t.gameObject.asset_root)
                    {
                        return true;
                    }
                }
                return asset_root;
            }
            set { asset_root = value; }
        }

        public Transform transform
        {
            get { return own_transform; }
        }

        public string tag
        {
            get { return object_tag; }
            // Any string is kept here, while Unity throws for a tag that is not defined in the
            // project's tag list.
            set { object_tag = value; }
        }

        public bool CompareTag(string tag)
        {
            // This is a plain string comparison, while Unity also logs an error when the tag is
            // not defined.
            return object_tag == tag;
        }

        /// <summary>Unity 3: the object's own active state.</summary>
        public bool active
        {
            // A destroyed object reads as inactive here, while Unity throws a missing-reference
            // exception when a destroyed object is used.
            get { return active_self && !is_destroyed; }
            set { SetActive(value); }
        }

        internal void SetActive(bool value)
        {
            // Setting the state of a destroyed object is silently ignored here, unlike Unity,
            // which throws.
            if (active_self == value || is_destroyed)
            {
                return;
            }
            active_self = value;
            if (value)
            {
                foreach (Component c in components.ToArray())
                {
                    Lifecycle.Activate(c);
                }
            }
            else
            {
                PlayerLoop.StopCoroutinesOf(this);
                foreach (Component c in components.ToArray())
                {
                    Lifecycle.Deactivate(c);
                }
            }
        }

        /// <summary>As Unity: the children first, then the object itself, so its OnEnable finds them active.</summary>
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.SetActiveRecursively(state);
            }
            SetActive(state);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform)
            {
                own_transform = (Transform)c;
            }
            components.Add(c);
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Lifecycle.Added(c);
            return c;
        }

        public Component AddComponent(string className)
        {
            Type t = TypeFinder.Find(className);
            if (t == null)
            {
                Debug.LogError("AddComponent asking for invalid class name " + className);
                return null;
            }
            return AddComponent(t);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.is_destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            Type t = TypeFinder.Find(type);
            return t == null ? null : GetComponent(t);
        }

        public T GetComponent<T>() where T : Component
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component[] GetComponents(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (Component c in components)
            {
                if (!c.is_destroyed && type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            return (Component[])ToTypedArray(found, type);
        }

        public T[] GetComponents<T>() where T : Component
        {
            return (T[])GetComponents(typeof(T));
        }

        public Component GetComponentInChildren(Type type)
        {
            if (active_self)
            {
                Component c = GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            foreach (Transform child in transform.children)
            {
                Component c = child.gameObject.GetComponentInChildren(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponentInChildren(typeof(T)) as T;
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            CollectInChildren(type, includeInactive, found);
            return (Component[])ToTypedArray(found, type);
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return (T[])GetComponentsInChildren(typeof(T), false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return (T[])GetComponentsInChildren(typeof(T), includeInactive);
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Object> found)
        {
            if (active_self || includeInactive)
            {
                foreach (Component c in components)
                {
                    if (!c.is_destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (active_self)
            {
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour && !c.is_destroyed)
                    {
                        received |= Messages.Call(c, methodName, value, true);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        private bool Broadcast(string methodName, object parameter)
        {
            bool received = false;
            if (active_self)
            {
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour && !c.is_destroyed)
                    {
                        received |= Messages.Call(c, methodName, parameter, true);
                    }
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                received |= child.gameObject.Broadcast(methodName, parameter);
            }
            return received;
        }

        public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
        public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }
        public Animation animation { get { return GetComponent(typeof(Animation)) as Animation; } }
        public AudioSource audio { get { return GetComponent(typeof(AudioSource)) as AudioSource; } }
        public Camera camera { get { return GetComponent(typeof(Camera)) as Camera; } }
        public Light light { get { return GetComponent(typeof(Light)) as Light; } }
        public Rigidbody rigidbody { get { return GetComponent(typeof(Rigidbody)) as Rigidbody; } }
        public ParticleEmitter particleEmitter { get { return GetComponent(typeof(ParticleEmitter)) as ParticleEmitter; } }
        public GUIText guiText { get { return GetComponent(typeof(GUIText)) as GUIText; } }

        /// <summary>Finds an active object by name, or by path from a root ("/a/b" or "a/b").</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string root_name = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Scene.Objects())
                {
                    if (go.transform.parent != null || go.name != root_name)
                    {
                        continue;
                    }
                    Transform found = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.active_self)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in Scene.Objects())
            {
                if (go.active_self && go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// A tag that no object carries gives an empty array here, whether it is defined or not,
        /// and gives null from the two single-object finders. Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in Scene.Objects())
            {
                if (go.active_self && go.object_tag == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }

        internal override void DestroyNow()
        {
            if (is_destroyed)
            {
                return;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            PlayerLoop.StopCoroutinesOf(this);
            foreach (Component c in components.ToArray())
            {
                c.DestroyNow();
            }
            if (transform.parent != null)
            {
                transform.parent.children.Remove(transform);
            }
            is_destroyed = true;
            Scene.Unregister(this);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}

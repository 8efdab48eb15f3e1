// NOT PART OF UNITY: the one non-Unity piece of this stand-in engine, written for this game's
// build. A small player loop that does the host's part: it advances Time, runs one frame of the
// behaviours (Start, FixedUpdate, OnMouse*, Update, coroutines, Invoke, LateUpdate, OnGUI,
// end-of-frame destroys), and takes each frame's mouse and key input from its caller (the example or a test).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Queue<List<Action>> input_frames = new Queue<List<Action>>();
        private static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static readonly Dictionary<MonoBehaviour, int> gui_depths = new Dictionary<MonoBehaviour, int>();
        private static GameObject mouse_over;
        private static GameObject mouse_down_on;
        private static float fixed_time;

        /// <summary>The seconds one frame lasts when Frame is called without a length.</summary>
        public static float frame_length = 1f / 30f;

        /// <summary>Every line the game wrote through Debug, in order.</summary>
        public static readonly List<string> log = new List<string>();

        /// <summary>When set, each Debug line is also written to the console.</summary>
        public static bool echo_log = true;

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        // ---- the caller's side ----

        /// <summary>Runs frames of the given length until the seconds have passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f)
            {
                Frame();
            }
        }

        /// <summary>Runs one frame of the default length.</summary>
        public static void Frame()
        {
            Frame(frame_length);
        }

        /// <summary>Runs one frame that lasts the given real seconds.</summary>
        public static void Frame(float seconds)
        {
            Time.Advance(seconds);
            Input.BeginFrame();
            if (input_frames.Count > 0)
            {
                foreach (Action a in input_frames.Dequeue())
                {
                    a();
                }
            }
            Event.BeginFrame();

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Messages.Call(b, "Start", null, true);
                }
            }
            FixedSteps();
            MouseEvents();
            CallAll("Update");
            ResumeCoroutines(false);
            RunInvokes();
            CallAll("LateUpdate");
            CallOnGUI();
            ResumeCoroutines(true);
            RunDestroys();
            Application.ProcessQuit();
        }

        /// <summary>Queues input for the frame after those already queued.</summary>
        private static List<Action> InputFrame(int index)
        {
            while (input_frames.Count <= index)
            {
                input_frames.Enqueue(new List<Action>());
            }
            return new List<List<Action>>(input_frames)[index];
        }

        /// <summary>The mouse moves to (x, y), screen pixels from the bottom left, in the next frame.</summary>
        public static void MoveMouse(float x, float y)
        {
            InputFrame(0).Add(() => Input.mouse_position = new Vector3(x, y, 0f));
        }

        /// <summary>The button goes down at (x, y) in the next frame and up in the one after.</summary>
        public static void Click(float x, float y)
        {
            Click(x, y, 0);
        }

        public static void Click(float x, float y, int button)
        {
            InputFrame(0).Add(() => Input.Press(button, new Vector3(x, y, 0f)));
            InputFrame(1).Add(() => Input.Release(button, new Vector3(x, y, 0f)));
        }

        public static void MouseDown(float x, float y, int button)
        {
            InputFrame(0).Add(() => Input.Press(button, new Vector3(x, y, 0f)));
        }

        public static void MouseUp(float x, float y, int button)
        {
            InputFrame(0).Add(() => Input.Release(button, new Vector3(x, y, 0f)));
        }

        /// <summary>The key goes down in the next frame and up in the one after.</summary>
        public static void TapKey(KeyCode key)
        {
            InputFrame(0).Add(() => Input.KeyPress(key));
            InputFrame(1).Add(() => Input.KeyRelease(key));
        }

        /// <summary>The text arrives as Input.inputString in the next frame.</summary>
        public static void Type(string text)
        {
            InputFrame(0).Add(() => Input.input_string = text);
        }

        /// <summary>Makes Resources.Load of the path answer this object, as an asset outside the scene.</summary>
        public static void AddResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null)
            {
                MarkAsset(go);
            }
            resources[path] = asset;
        }

        /// <summary>
        /// Takes a built object (and what is or will be under it) out of the scene as a prefab
        /// asset, as an inspector field of a scene holds one: its scripts get no calls (not even
        /// Awake) and no lookups find it; Instantiate makes scene copies that start as usual.
        /// </summary>
        public static GameObject Prefab(GameObject go)
        {
            MarkAsset(go);
            return go;
        }

        private static void MarkAsset(GameObject go)
        {
            go.is_asset = true;
        }

        internal static Object FindResource(string path)
        {
            Object found;
            return resources.TryGetValue(path, out found) ? found : null;
        }

        /// <summary>Destroys every object and forgets all routines, time and input: a new run.</summary>
        public static void Reset()
        {
            Scene.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            input_frames.Clear();
            resources.Clear();
            gui_depths.Clear();
            mouse_over = null;
            mouse_down_on = null;
            fixed_time = 0f;
            log.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Screen.Reset();
        }

        // ---- the engine's side ----

        internal static void Register(MonoBehaviour b)
        {
            behaviours.Add(b);
        }

        internal static void Unregister(MonoBehaviour b)
        {
            behaviours.Remove(b);
            gui_depths.Remove(b);
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.is_destroyed && b.awoken && b.EnabledRaw && b.go.active_self && !b.go.is_asset;
        }

        private static void CallAll(string method)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started && Runs(b))
                {
                    Messages.Call(b, method, null, false);
                }
            }
        }

        /// <summary>FixedUpdate once for each fixed time step that has passed (0, 1 or more a frame), with deltaTime the step.</summary>
        private static void FixedSteps()
        {
            while (fixed_time + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixed_time += Time.fixedDeltaTime;
                Time.fixed_step = true;
                CallAll("FixedUpdate");
                Time.fixed_step = false;
            }
        }

        /// <summary>OnGUI once a frame with this frame's event; the scripts drawn on top (lower depth) see it first.</summary>
        private static void CallOnGUI()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started && Runs(b) && Messages.Has(b, "OnGUI"))
                {
                    list.Add(b);
                }
            }
            List<MonoBehaviour> ordered = new List<MonoBehaviour>(list);
            ordered.Sort((x, y) =>
            {
                int dx, dy;
                gui_depths.TryGetValue(x, out dx);
                gui_depths.TryGetValue(y, out dy);
                return dx != dy ? dx.CompareTo(dy) : list.IndexOf(x).CompareTo(list.IndexOf(y));
            });
            foreach (MonoBehaviour b in ordered)
            {
                if (!Runs(b))
                {
                    continue;
                }
                GUI.BeginOnGUI(b);
                Messages.Call(b, "OnGUI", null, false);
                gui_depths[b] = GUI.depth;
            }
            GUI.EndOnGUI();
        }

        /// <summary>OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton on the collider under the mouse.</summary>
        private static void MouseEvents()
        {
            GameObject hit = Physics.ObjectUnderMouse(Input.mouse_position);
            if (hit != mouse_over)
            {
                if (mouse_over != null)
                {
                    mouse_over.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
                }
                mouse_over = hit;
                if (hit != null)
                {
                    hit.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
                }
            }
            if (hit != null)
            {
                hit.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.GetMouseButtonDown(0) && hit != null)
            {
                mouse_down_on = hit;
                hit.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
            if (mouse_down_on != null && Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
            {
                mouse_down_on.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
            }
            if (Input.GetMouseButtonUp(0) && mouse_down_on != null)
            {
                GameObject was_down = mouse_down_on;
                mouse_down_on = null;
                was_down.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                if (was_down == hit)
                {
                    was_down.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        // ---- coroutines ----

        internal static void Start(Coroutine coroutine)
        {
            if (coroutine.done)
            {
                return;
            }
            coroutines.Add(coroutine);
            if (!coroutine.Step())
            {
                coroutines.Remove(coroutine);
            }
        }

        private static void ResumeCoroutines(bool end_of_frame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.is_destroyed || !c.owner.go.active_self)
                {
                    c.done = true;
                }
                if (c.done)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (c.Ready(end_of_frame) && !c.Step())
                {
                    coroutines.Remove(c);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string method_name)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner == owner && (method_name == null || c.method_name == method_name))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
            }
        }

        internal static void StopCoroutinesOf(Object target)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, target) || ReferenceEquals(c.owner.go, target))
                {
                    c.done = true;
                    coroutines.Remove(c);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(e => e.owner == owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(e => e.owner == owner && (method == null || e.method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || Time.time < e.time)
                {
                    continue;
                }
                if (e.owner.is_destroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                invokes.Remove(e);
                if (!Messages.Call(e.owner, e.method, null, true))
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object target, float delay)
        {
            destroys.Add(new KeyValuePair<Object, float>(target, Time.time + delay));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (Time.time >= d.Value)
                {
                    destroys.Remove(d);
                    if (!ReferenceEquals(d.Key, null) && !d.Key.is_destroyed)
                    {
                        d.Key.DestroyNow();
                    }
                }
            }
        }

        internal static void WriteLog(string line)
        {
            log.Add(line);
            if (echo_log)
            {
                Console.WriteLine(line);
            }
        }
    }
}

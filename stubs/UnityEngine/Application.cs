// Stand-in for Unity's Application and RuntimePlatform (UnityEngine), written for this game's
// build; not Unity's code. The player is the player of the OS it runs on, playing, not the editor. Quit
// sends OnApplicationQuit at the end of the frame and records the quit; OpenURL and ExternalCall only log;
// CaptureScreenshot writes a real PNG of the (blank) screen.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WiiPlayer = 6,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        PS3 = 9,
        XBOX360 = 10,
        Android = 11,
        NaCl = 12,
        LinuxPlayer = 13,
        FlashPlayer = 15
    }

    public sealed class Application
    {
        private static string data_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        private static string level_name = "_LOADER";
        private static RuntimePlatform runtime_platform = HostPlatform();
        private static bool cancel_asked;
        private static bool quit_pending;

        /// <summary>NOT PART OF UNITY: set once Quit has gone through (not cancelled).</summary>
        public static bool quit_requested;

        /// <summary>NOT PART OF UNITY: the last address given to OpenURL.</summary>
        public static string last_url;

        /// <summary>The game's data folder; the stand-in's caller may set it (Unity's is read-only).</summary>
        public static string dataPath
        {
            get { return data_path; }
            set { data_path = value; }
        }

        /// <summary>The name of the scene loaded last; the stand-in's caller may set it.</summary>
        public static string loadedLevelName
        {
            get { return level_name; }
            set { level_name = value; }
        }

        /// <summary>The player the game believes it runs in; the stand-in's caller may set it.</summary>
        public static RuntimePlatform platform
        {
            get { return runtime_platform; }
            set { runtime_platform = value; }
        }

        /// <summary>The player of the OS the stand-in runs on.</summary>
        private static RuntimePlatform HostPlatform()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return RuntimePlatform.WindowsPlayer;
            }
            return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>Asks to quit; the player quits at the end of the frame (see ProcessQuit).</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            if (!quit_requested)
            {
                quit_pending = true;
            }
        }

        /// <summary>
        /// End of frame: sends OnApplicationQuit to the scripts of active objects; a script that
        /// calls CancelQuit stops the quit, and a Quit it asks for then is the next try. Else the
        /// quit is recorded in quit_requested.
        /// </summary>
        internal static void ProcessQuit()
        {
            while (quit_pending && !quit_requested)
            {
                quit_pending = false;
                cancel_asked = false;
                foreach (GameObject go in Scene.Objects())
                {
                    if (!go.active_self)
                    {
                        continue;
                    }
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour && !c.is_destroyed)
                        {
                            Messages.Call(c, "OnApplicationQuit", null, false);
                        }
                    }
                }
                if (cancel_asked)
                {
                    Debug.Log("Application.Quit cancelled");
                }
                else
                {
                    quit_requested = true;
                }
            }
            quit_pending = false;
        }

        internal static void Reset()
        {
            quit_pending = false;
            quit_requested = false;
            last_url = null;
        }

        public static void CancelQuit()
        {
            cancel_asked = true;
        }

        public static void OpenURL(string url)
        {
            last_url = url;
            Debug.Log("Application.OpenURL " + url);
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
            Debug.Log("Application.ExternalCall " + functionName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
        }

        /// <summary>
        /// Writes a PNG of the screen's size (the stand-in draws nothing, so a blank frame). A
        /// relative name is taken from the current directory, as the player does; Windows
        /// backslashes separate folders.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.DirectorySeparatorChar == '\\' ? filename : filename.Replace('\\', Path.DirectorySeparatorChar);
            try
            {
                File.WriteAllBytes(Path.GetFullPath(path), ImageFile.EncodePng(Screen.width, Screen.height, null, Screen.blank_frame));
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to store screen shot (" + filename + "): " + e.Message);
            }
        }
    }
}

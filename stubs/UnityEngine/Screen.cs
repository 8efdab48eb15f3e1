// Stand-in for Unity's Screen and Resolution (UnityEngine), written for this game's build; not
// Unity's code. The screen is a window of 1024x768 until SetResolution changes it; the desktop
// (currentResolution) and the modes on offer (resolutions) are a plausible fixed monitor.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public sealed class Screen
    {
        private static int screen_width = 1024;
        private static int screen_height = 768;
        private static bool full_screen;

        /// <summary>NOT PART OF UNITY: the desktop the stand-in's caller pretends to run on.</summary>
        public static Resolution desktop_resolution = Make(1920, 1080);

        /// <summary>NOT PART OF UNITY: the colour of every pixel of the (undrawn) screen.</summary>
        internal static readonly Color blank_frame = new Color(0f, 0f, 0f, 1f);

        public static bool showCursor = true;
        public static bool lockCursor;

        private static Resolution Make(int width, int height)
        {
            Resolution r = new Resolution();
            r.width = width;
            r.height = height;
            r.refreshRate = 60;
            return r;
        }

        public static int width
        {
            get { return screen_width; }
        }

        public static int height
        {
            get { return screen_height; }
        }

        public static bool fullScreen
        {
            get { return full_screen; }
        }

        /// <summary>The desktop's resolution (in a window, Unity answers the desktop's).</summary>
        public static Resolution currentResolution
        {
            get { return full_screen ? Make(screen_width, screen_height) : desktop_resolution; }
        }

        /// <summary>The full-screen modes of the monitor, smallest first.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                return new Resolution[]
                {
                    Make(640, 480), Make(800, 600), Make(1024, 768), Make(1152, 864),
                    Make(1280, 720), Make(1280, 800), Make(1280, 1024), Make(1366, 768),
                    Make(1440, 900), Make(1600, 900), Make(1680, 1050), Make(1920, 1080)
                };
            }
        }

        /// <summary>Changes the screen size at once (Unity waits for the end of the frame).</summary>
        /// <summary>The player's starting screen, for a new run of the player loop.</summary>
        internal static void Reset()
        {
            screen_width = 1024;
            screen_height = 768;
            full_screen = false;
            showCursor = true;
            lockCursor = false;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            screen_width = width;
            screen_height = height;
            full_screen = fullscreen;
        }
    }
}

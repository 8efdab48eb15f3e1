// Stand-in for Unity's SystemInfo (UnityEngine), written for this game's build; not Unity's code.
// Describes the machine the stand-in runs on; there is no graphics device.
using System;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static string graphicsDeviceName
        {
            get { return "Stand-in renderer (no graphics device)"; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }
}

// Stand-in for Unity's Gizmos (UnityEngine), written for this game's build; not Unity's code.
// Gizmos are drawn only in Unity's editor; the stand-in draws nothing.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}

// Stand-in for Unity's GUIUtility (UnityEngine), written for this game's build; not Unity's code.
namespace UnityEngine
{
    public class GUIUtility
    {
        /// <summary>The control with the keyboard focus; setting 0 takes the focus away.</summary>
        public static int keyboardControl
        {
            set
            {
                if (value == 0)
                {
                    GUI.focused_control_name = "";
                }
            }
        }

        /// <summary>GUI.matrix = T(pivot) * S(scale) * T(-pivot) * GUI.matrix, the pivot taken in the
        /// current group's coordinates as Unity does.</summary>
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector2 origin = GUI.GroupOrigin;
            Vector3 pivot = new Vector3(pivotPoint.x + origin.x, pivotPoint.y + origin.y, 0f);
            Matrix4x4 m = Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one);
            GUI.matrix = m * GUI.matrix;
        }
    }
}

// Stand-in for Unity's ScriptableObject (UnityEngine), written for this game's build; not Unity's
// code. A data object outside the scene.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}

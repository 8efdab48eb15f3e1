/*
 * Relays this collider's mouse-down, drag, over and exit events to the parent transform by
 * SendMessage, appending FromTransponder to each event name.
 */
using UnityEngine;

public class ColliderTransponder : MonoBehaviour
{
    private void OnMouseDown()
    {
        transform.parent.SendMessage("OnMouseDownFromTransponder");
    }

    private void OnMouseDrag()
    {
        transform.parent.SendMessage("OnMouseDragFromTransponder");
    }

    private void OnMouseOver()
    {
        transform.parent.SendMessage("OnMouseOverFromTransponder");
    }

    private void OnMouseExit()
    {
        transform.parent.SendMessage("OnMouseExitFromTransponder");
    }
}

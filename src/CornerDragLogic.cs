/*
 * Adds nothing to MailMinigameGenericDragLogic; all behaviour comes from the base class.
 */
using UnityEngine;

public class CornerDragLogic : MailMinigameGenericDragLogic
{
}

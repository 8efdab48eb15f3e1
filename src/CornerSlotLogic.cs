/*
 * Adds nothing to MailMinigameGenericSlotLogic; all behaviour comes from the base class.
 */
using UnityEngine;

public class CornerSlotLogic : MailMinigameGenericSlotLogic
{

}

/// <summary>
/// Slot for postcode pieces that behaves exactly like the generic slot.
/// </summary>
public class PostCodeSlotLogic : MailMinigameGenericSlotLogic
{
}

/// <summary>
/// Postcode piece that runs the base setup and, in noIndexMode, deactivates itself and its shadow.
/// </summary>
public class PostCodeDragLogic : MailMinigameGenericDragLogic
{
	private void Start()
	{
		base.Start();
		if (MailManager.I.noIndexMode)
		{
			base.gameObject.SetActiveRecursively(false);
			shadow_controller.shadow_transform.gameObject.SetActiveRecursively(false);
		}
	}
}

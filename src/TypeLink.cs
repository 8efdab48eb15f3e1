using UnityEngine;

/// <summary>
/// Link kinds.
/// </summary>
public enum TypeLink
{
	nLink, waterLink, pointEvent, freeLink, freePointEvent,
	/// <summary>The ground link, drawn with the nLink icon by AISystem.</summary>
	groundLink = nLink
}

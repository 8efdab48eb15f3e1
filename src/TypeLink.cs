using UnityEngine;

/// <summary>
/// Link kinds.
/// </summary>
public enum TypeLink
{
	nLink, waterLink, pointEvent, freeLink, freePointEvent
}

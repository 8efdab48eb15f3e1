/*
 * Plain data record: slot and preview rectangles, slot, transform, visibility.
 */
using UnityEngine;


public class Preview
{
	public Rect slotRect;
	public Rect previewRect;

	public int slotNumber;

	public Transform pr_transform;
	public bool shown=true;
}

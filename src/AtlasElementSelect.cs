/*
 * Reads and writes the main texture offset of the renderer material at index matNumber.
 */
using UnityEngine;

public class AtlasElementSelect : MonoBehaviour
{
	public int matNumber;

	public Vector2 offset
	{
		get
		{
			return base.renderer.materials[matNumber].mainTextureOffset;
		}
		set
		{
			base.renderer.materials[matNumber].mainTextureOffset = value;
		}
	}
}

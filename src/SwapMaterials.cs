/*
 * Swap(true) sets the renderer's material to OnMaterial and Swap(false) to OffMaterial; it does
 * nothing without a renderer.
 */
using UnityEngine;

public class SwapMaterials : MonoBehaviour
{
	public Material OnMaterial;
	public Material OffMaterial;

	void Swap(bool value)
	{
		if(renderer)
		{
			if(value)
				renderer.material = OnMaterial;
			else
				renderer.material = OffMaterial;
		}
	}
}

using UnityEngine;

/// <summary>
/// Bloom image effect of the main camera, switched on by Level in high quality. Restart, called as
/// each level starts, sets the bloom back to its strength: the bloom shader of bloom_material takes
/// intensity as _Intensity.
/// </summary>
public class BloomEffectDreamWood : MonoBehaviour
{
	public Material bloom_material;
	public float intensity = 0.5f;

	public void Restart()
	{
		if (bloom_material != null)
			bloom_material.SetFloat("_Intensity", intensity);
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (bloom_material == null)
		{
			Graphics.Blit(source, destination);
			return;
		}
		Graphics.Blit(source, destination, bloom_material);
	}
}

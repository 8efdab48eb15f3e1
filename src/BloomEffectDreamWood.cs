using UnityEngine;

/// <summary>
/// Bloom image effect of the main camera, switched on by Level in high quality. Restart replays the
/// glow that opens a level: the bloom starts at start_intensity and eases to intensity over
/// fade_time seconds. The bloom shader of bloom_material takes the strength as _Intensity.
/// </summary>
public class BloomEffectDreamWood : MonoBehaviour
{
	public Material bloom_material;
	public float start_intensity = 2.0f;
	public float intensity = 0.5f;
	public float fade_time = 2.0f;

	private float time;
	private float current_intensity;

	public void Restart()
	{
		time = 0.0f;
		current_intensity = start_intensity;
	}

	void Update()
	{
		if (time < fade_time)
		{
			time += Time.deltaTime;
			current_intensity = Mathf.Lerp(start_intensity, intensity, time / fade_time);
		}
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (bloom_material == null)
		{
			Graphics.Blit(source, destination);
			return;
		}
		bloom_material.SetFloat("_Intensity", current_intensity);
		Graphics.Blit(source, destination, bloom_material);
	}
}

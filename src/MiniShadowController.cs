/*
 * Shows and hides a piece's shadow through the alpha of the shadow material. ShowShadow2 restores
 * the alpha read in Awake, HideShadow2 sets it to 0, and shadow_on records which of them ran last.
 * The offset fields are read and written by the drag logic.
 */
using UnityEngine;

public class MiniShadowController : MonoBehaviour
{
	public Transform shadow_transform;

	public Vector3 shadow_base_offset = Vector3.zero;

	public Vector3 shadow_offset = new Vector3(-15f, -5f, 0f);

	public Vector3 current_offset;

	[HideInInspector]
	public float shadow_alpha;

	private bool shadow_on = true;

	private void Awake()
	{
		shadow_alpha = shadow_transform.renderer.material.color.a;
	}

	public void ShowShadow()
	{
	}

	public void HideShadow()
	{
	}

	public void ShowShadow2()
	{
		if (shadow_transform == null)
		{
			return;
		}
		shadow_on = true;
		Color color = shadow_transform.renderer.material.color;
		color.a = shadow_alpha;
		shadow_transform.renderer.material.color = color;
	}

	public bool IsShadowOn()
	{
		return shadow_on;
	}

	public void HideShadow2()
	{
		if (shadow_transform == null)
		{
			return;
		}
		shadow_on = false;
		Color color = shadow_transform.renderer.material.color;
		color.a = 0f;
		shadow_transform.renderer.material.color = color;
	}
}

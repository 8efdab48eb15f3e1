using UnityEngine;

public class AnimationRendererController : MonoBehaviourEx
{
	private AnimatedTexture animated_texture;

	// Use this for initialization
	void Start ()
	{
		animated_texture = GetComponent<AnimatedTexture>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (animated_texture != null)
		{
			// The renderer is hidden on the first and last cells, so a one-way run begins and ends
			// invisible.
			if ((animated_texture.GetIndex() == 0) || (animated_texture.GetIndex() == animated_texture.total_cells - 1))
			{
				renderer.enabled = false;
			}
			else
			{
				renderer.enabled = true;
			}
		}
	}
}

/*
 * Replaces the material texture of the sibling AnimatedTexture's renderer with frames[i]; disables
 * itself when none is attached.
 */
using UnityEngine;

public class AnimatedTextureWatcher : MonoBehaviour {

	private AnimatedTexture anim;
	public Texture[] frames;

	// Use this for initialization
	void Start () {
		anim = gameObject.GetComponent<AnimatedTexture> ();
		if (anim == null)
			enabled = false;
	}
	
	public void UpdateFrame (int i)
	{
		anim.renderer.material.mainTexture = frames [i];
	}
}

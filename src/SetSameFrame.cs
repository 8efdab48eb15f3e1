using UnityEngine;

public class SetSameFrame : MonoBehaviour {

	private Component[] anims;

	private AnimatedTexture at;

	// Use this for initialization
	void Start () {
	
		// The sibling list includes this object's own AnimatedTexture, which the loop skips.
		anims = transform.parent.GetComponentsInChildren<AnimatedTexture>();

		at = GetComponent<AnimatedTexture>();

	}
	
	// Update is called once per frame
	void Update () {
	
		foreach(AnimatedTexture a in anims)
		{
			if(a != at)
			{
				// This copies the frame of the first other sibling found, so all siblings stay in
				// step with it.
				at.Frame = a.Frame;
				break;
			}
		}
	
	}

}

/*
 * Sets this object's animation to loop as soon as it wakes.
 */
using UnityEngine;

public class AnimationWrapModeToggle : MonoBehaviour {
	
	
	
	void Awake ()
	{
		animation.wrapMode = WrapMode.Loop;
	}
}

/*
 * Sets every animation state on the object's Animation component to animation_speed, once, at
 * start.
 */
using UnityEngine;

public class SetAnimSpeed : MonoBehaviour {

	public float animation_speed = 1.0f;

	// Use this for initialization
	void Start () {
	
		if(animation != null)
		{

			foreach (AnimationState state in animation) 
			{       
				state.speed = animation_speed;   
				
				
			}  
		}
	
	}
	

}

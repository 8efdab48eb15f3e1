/*
 * Destroys its game object time_out seconds after it starts.
 */
using UnityEngine;

public class ObjectDestructor : MonoBehaviour {

	public float time_out = 1f;
	
	void Start () {
	
		Destroy(gameObject, time_out);
		
	}
}

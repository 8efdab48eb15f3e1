/*
 * Moves the object along its local negative x axis by speed units per second.
 */
using UnityEngine;

public class MoveMeRight : MonoBehaviour {
	
	public float speed;

	void Update () {
		
		transform.Translate(-speed * Time.deltaTime, 0f, 0f);
		
	}
}

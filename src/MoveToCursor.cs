/*
 * Each frame places the object at GladeLogic.new_position with its height forced to zero.
 */
using UnityEngine;

public class MoveToCursor : MonoBehaviour {
	
	Vector3 new_pos = Vector3.zero;

	void Update () {

		new_pos = GladeLogic.new_position;
		new_pos.y = 0f;
		transform.position = new_pos;
		
	}
}

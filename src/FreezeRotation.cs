/*
 * Resets the world rotation each frame to the one it had at Start.
 */
using UnityEngine;

public class FreezeRotation : MonoBehaviour {
	
  Quaternion base_rotation;

  void Start () {
    base_rotation = transform.rotation;
  }

  void Update () {
    transform.rotation = base_rotation;
	}
}

/*
 * Logs "cube pressed" when the mouse clicks this object's collider.
 */
using UnityEngine;

public class CubeTest : MonoBehaviour 
{
	void OnMouseDown()
	{
		Debug.Log("cube pressed");
	}
	
	void Update () 
	{
	}
}

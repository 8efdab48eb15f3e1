/*
 * Toggles the MeshRenderer found in Start and logs on each call, adding a second message when none
 * was found.
 */
using UnityEngine;

public class MenuWindowColliderLogic : MonoBehaviour {

	private MeshRenderer mr;

	// Use this for initialization
	void Start () {
		mr = gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
	}
	
	public void SetRenderer (bool value) {
		if (mr != null) mr.enabled = value;
		
		Debug.Log("mr"); 
		
		if (mr == null) 
		{
			Debug.Log("mr not found"); 
		}
	}
}

using UnityEngine;

/// <summary>
/// Has no behaviour; it only marks an object by its component.
/// </summary>
public class EmptyBackTile : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{
	}
}

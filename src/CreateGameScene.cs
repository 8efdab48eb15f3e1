/*
 * On Awake, detaches this object's direct children to the scene root, then destroys only this
 * object.
 */
using UnityEngine;

public class CreateGameScene : MonoBehaviour 
{
	void Awake()
	{
		Component[] components = gameObject.GetComponentsInChildren(typeof(Transform));
		foreach (Transform t in components)
		{
			if (t.parent == gameObject.transform)
			{
				t.parent = null;
			}
		}
		
		Destroy(gameObject);
	}
}

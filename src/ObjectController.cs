using UnityEngine;

/// <summary>
/// Caps live instances at max_count by destroying extras in Start.
/// </summary>
public class ObjectController : MonoBehaviour {
	
	public static int max_count = 10;
	
	static int count;

	void Start () {
		++count;
		
		if(count > max_count) {
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Runs on the main thread when the object is destroyed.
	/// </summary>
	void OnDestroy () {
		--count;
	}
}

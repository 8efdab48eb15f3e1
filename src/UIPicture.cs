using UnityEngine;

/// <summary>
/// Unity calls these empty Start and Update instead of UIControl's, so no transitions or key checks
/// run.
/// </summary>
public class UIPicture : UIControl {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

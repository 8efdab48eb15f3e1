/*
 * Finds the sibling objects H, N and P under the parent, keeps their materials, and each frame
 * copies the alpha of each one's _Color into the public fields alphaH, alphaN and alphaP, where
 * the Inspector shows them.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Debug/Debug UIControl3D")]
public class DebugUIControl3D : MonoBehaviour {

	UIControl3D uic;
	Transform control_h, control_p, control_n;
	Material mat_h, mat_p, mat_n;
	public float alphaH, alphaN, alphaP;

	void Start () {
		control_h = transform.parent.Find("H");
		control_n = transform.parent.Find("N");
		control_p = transform.parent.Find("P");
		
		// Reading renderer.material gives each control its own material instance; that instance is
		// the one whose alpha is read each frame.
		mat_h = control_h.renderer.material;
		mat_n = control_n.renderer.material;
		mat_p = control_p.renderer.material;
		
		if (control_h == null)
		{
			Debug.Log(transform.parent.gameObject.name + ": H null");
		}
		if (control_h == null)
		{
			Debug.Log(transform.parent.gameObject.name + ": N null");
		}
		if (control_h == null)
		{
			Debug.Log(transform.parent.gameObject.name + ": P null");
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// Reads only when all three controls and their materials were found.
		if(control_h != null && control_n != null && control_p != null &&
			mat_h != null && mat_n != null &&	mat_p != null)
		{
			alphaH = mat_h.GetColor("_Color").a;
			alphaN = mat_n.GetColor("_Color").a;
			alphaP = mat_p.GetColor("_Color").a;
		}
	}
}

/*
 * Drives a trash target used in drag mode. Static fields shared by all instances hold the drop
 * animation state and the trash hit collider, so DropObjectOnTrash and CheckMouseOnTrash work
 * without an instance. A successful drop starts a short scale bounce that Update plays along
 * drop_curve.
 */
using UnityEngine;

public class TrashLogic : MonoBehaviour {
	ChestEmissionRed cer;
	public AnimationCurve drop_curve;
	
	static bool drop = false;
	static float drop_time = 0;
	static Collider 	s_collider;
	
	Collider 	s_object_size_collider;
	
	public static bool change_size_distance = false;
	// Use this for initialization
	void Start () {
		change_size_distance = false;
		cer = (ChestEmissionRed)GetComponentInChildren(typeof(ChestEmissionRed));
		
		Component[] colliders = GetComponentsInChildren(typeof(Collider));
		
		// The collider on this GameObject itself becomes s_object_size_collider. Any other child
		// collider becomes the static s_collider, and the last one found wins.
		for (int i=0; i<colliders.Length; i++)
		{
			if(collider != colliders[i])
				s_collider = (SphereCollider)colliders[i];
			else
				s_object_size_collider = (SphereCollider)colliders[i];
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (drop) {
			drop_time += Level.game_delta_time;
			float s = drop_curve.Evaluate(drop_time);
			transform.localScale = new Vector3(s,s,s);
			// After 0.6 units of game time the curve stops and the scale snaps back to 1.
			if (drop_time > 0.6f) {
				transform.localScale = new Vector3(1,1,1);
				drop = false;
			}
		}
		
		if (GladeLogic.drag_mode)
		{
			Ray r = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			
			// A mouse ray that hits this object's own collider sets the static
			// change_size_distance flag, and a miss clears it.
			if(s_object_size_collider.Raycast(r, out hit, 100000))
			{
				change_size_distance = true;
			}
			else
			{
				change_size_distance = false;
			}
			
			if (CheckMouseOnTrash()) {
				cer.OnMouseOver();
			} else {
				cer.OnMouseExit();				 
			}
		} else {
			cer.OnMouseExit();
		}
	}
	
	public static bool DropObjectOnTrash() {
		if (CheckMouseOnTrash()) {
			drop = true;
			drop_time = 0;
			GladeLogic.sound_control.PlaySound("glade_to_trash", s_collider.gameObject.transform.position, null);
			return true;
		} else {
			return false;
		}
	}
	
	public static bool CheckMouseOnTrash() {
		Ray r = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		
		if(s_collider.Raycast(r, out hit, 10000))
		{
			return true;
		} else {
			return false;
		}
	}
}

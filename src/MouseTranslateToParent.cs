/*
 * Turns main-camera rays through the mouse position into hover, press and release calls on a
 * GladeObject one or two levels up the hierarchy. Start finds that target and makes this object's
 * colliders triggers. Update raycasts those colliders each frame, and the handlers track
 * mouse_over and mouse_down so that presses and releases go out once per change. CheckObjectCloser
 * blocks hover and press when another trigger lies nearer along the ray, and mouse_reaction is
 * true only during each forwarded call.
 */
using UnityEngine;

public class MouseTranslateToParent : MonoBehaviour {

	GladeObject translate_glade_object;
	Component[] colliders;
	
	bool mouse_over;
	bool mouse_down;
	public bool is_parent_parent = true;
	
	void Start () {

		if(is_parent_parent == true) {
			// With is_parent_parent true the target is the grandparent's GladeObject, otherwise
			// the parent's; if that object has none, the cast gives null and every handler skips
			// forwarding.
			translate_glade_object = (GladeObject)(transform.parent.transform.parent.GetComponent(typeof(GladeObject)));
		}else {
			translate_glade_object = (GladeObject)(transform.parent.GetComponent(typeof(GladeObject)));
		}
		
		colliders = GetComponents(typeof(Collider));
		
		foreach(Collider collider in colliders) {
			// CheckObjectCloser only weighs trigger colliders, so our own colliders must be
			// triggers to count in its comparison.
			collider.isTrigger = true;
		}
		
	}
	
	void Update () {

		Ray mouse_ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit_info;
		
		bool found_ray = false;
		
		foreach(Collider collider in colliders) {
			if(collider.Raycast(mouse_ray, out hit_info, 10000f) == true) {
				found_ray = true;
			}
		}
		
		// found_ray keeps a collider that misses from sending an exit while another
		// collider of this object is under the cursor.
		foreach(Collider collider in colliders) {
			
			if(collider.Raycast(mouse_ray, out hit_info, 10000f) == true) {
				
				if(Input.GetMouseButton(0)) {
					
					if(mouse_down == false) {
						OnMouseDown();
					}
					
				}else{

					if(mouse_down == true) {
						OnMouseUp();
					}
					
				}
				
				// This runs for every hit collider on every frame, so the target gets repeated
				// hover calls while the cursor stays on the object.
				OnMouseOver();
				
			}else{

				if(mouse_over == true && found_ray == false) {
					OnMouseExit();
				}
				
				// A release away from the object still ends the press, so mouse_down cannot stay
				// set after the button is let go.
				if(Input.GetMouseButton(0) == false && mouse_down == true) {
					OnMouseUp();
				}
				
			}
			
		}
		
	}
	
	void OnMouseOver() {
		
		//Raycast all my colliders to find the ones I hit on. If any are closer, dont accept this click
		if(CheckObjectCloser() == false) {
			mouse_over = true;
		}else{
			OnMouseExit();
		}
		
		
		
		if(mouse_over == true && translate_glade_object != null) {
			translate_glade_object.mouse_reaction = true;
			translate_glade_object.OnMouseOver();
			translate_glade_object.mouse_reaction = false;
		}

	}
	
	void OnMouseExit() {
		if(mouse_over == true && translate_glade_object != null) {
			translate_glade_object.mouse_reaction = true;
			translate_glade_object.OnMouseExit();
			translate_glade_object.mouse_reaction = false;
		}
		
		mouse_over = false;
	}
	
	void OnMouseDown() {
		
		if(translate_glade_object != null && CheckObjectCloser() == false) {
			
			translate_glade_object.mouse_reaction = true;
			translate_glade_object.OnMouseDown();
			translate_glade_object.mouse_reaction = false;
			mouse_down = true;
			
		}
		
	}
	
	void OnMouseUp() {
		
		mouse_down = false;
		
		if(translate_glade_object != null) {
			translate_glade_object.mouse_reaction = true;
			translate_glade_object.OnMouseUp();
			translate_glade_object.mouse_reaction = false;
		}
		
	}
	
	bool CheckObjectCloser() {
		
		Ray mouse_ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hit_infos = Physics.RaycastAll(mouse_ray);
		
		float false_distance = 100000f;
		bool earliest_hit = true;
		
		// Example: our trigger hit at distance 4 and another trigger hit at 2 leaves earliest_hit
		// false, so the method returns true and the event is refused; non-trigger hits are skipped
		// entirely.
		for(int q = 0; q < hit_infos.Length; q++) {
			
			if(hit_infos[q].collider.isTrigger == false) {
				continue;
			}
			
			bool is_object = false;
			
			foreach(Collider col in colliders) {
				if(col == hit_infos[q].collider) {
					is_object = true;
				}
			}
			
			// Distance is taken along the ray.
			if(hit_infos[q].distance < false_distance) {
				false_distance = hit_infos[q].distance;
				earliest_hit = is_object;
			}
			
		}
		
		// With no trigger hits at all, earliest_hit stays true and the result is false, so the
		// event is accepted.
		return !earliest_hit;
		
	}
	
}

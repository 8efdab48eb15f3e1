/*
 * When random is set, Update schedules SetRenderer every delay seconds, and each call flips the
 * renderer's active flag after a further delay.
 */
using UnityEngine;

public class OnOffTweaker : MonoBehaviour {

	bool render_enabled = false;
	float time_passed = 0f;
	public float delay = 2f;
	public bool random = true;

	void TweakOnOff(bool value) {
		enabled = value;
	}
	
	void SetRenderer() {
		render_enabled = !render_enabled;
		renderer.active = render_enabled;
	}
	
	public void SetRenderer(bool value) {
		render_enabled = value;
		renderer.active = value;
	}
	
	void Update() {
		
		if(random == true && Time.time - time_passed > delay) {
			
			time_passed = Time.time;
			Invoke("SetRenderer", delay);
			
		}
	}
}

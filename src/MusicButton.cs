/*
 * Drives a button whose sibling objects N, H and P fade in and out by material alpha, and which
 * steps a shared music mode after each completed press. Mouse messages set state_hover and
 * state_pressed. Update eases the three alphas toward the targets for that state, and turns H or P
 * off when it is not active and its alpha is at or below 0.05. The pressed fade runs through a
 * coroutine that raises P's alpha and then lowers it; when it drops back under 0.1, the mode steps
 * down, wrapping from 0 to 2. Each mode swaps materials through SetMaterial and pushes its volume
 * level to MusicControl and InsertHighScore.
 */
using UnityEngine;
using System.Collections;

public class MusicButton : MonoBehaviour {
	
	[SerializeField]
	private Material normal_mat_2;
	[SerializeField]
	private Material normal_mat_1;
	[SerializeField]
	private Material normal_mat_none;
	
	[SerializeField]
	private Material hover_mat_2;
	[SerializeField]
	private Material hover_mat_1;
	[SerializeField]
	private Material hover_mat_none;
	
	[SerializeField]
	private Material pressed_mat_2;
	[SerializeField]
	private Material pressed_mat_1;
	[SerializeField]
	private Material pressed_mat_none;
	
	Transform child_normal;
	Transform child_hover;
	Transform child_pressed;

	/// <summary>
	/// Static, so all instances share it; the setter treats 2 as full volume, 1 as half and 0 as
	/// silent.
	/// </summary>
	static int state_music_mode = 2;
	
	bool state_hover;
	bool state_pressed;
	bool state_pressed_finished;
	float start_time;
	/// <summary>
	/// Set in Start on a 0–100 scale because the volume setters divide by 100, then used as the
	/// full level for modes 2 and 1.
	/// </summary>
	public static float max_volume;
	public static float max_volume_sounds;
	bool pingpong_switch;
	
	float delta_time;
	
	[SerializeField]
	private float hover_speed = 22f;
	[SerializeField]
	private float pressed_speed = 25f;
	
	void Start () {
	
		child_normal = transform.parent.Find("N");
		child_hover = transform.parent.Find("H");
		child_pressed = transform.parent.Find("P");
		
		max_volume = Level.music_control.GetMusicVolume() * 100;
		max_volume_sounds = AudioListener.volume * 100;
		
	}
	
	void Update () {
		
		if(state_pressed == true) {
			
			AdjustAlphaLerp(child_normal, 0f, hover_speed / 3f);
			AdjustAlphaLerp(child_hover, 0f, hover_speed / 3f);
			// Only the pressed child uses the ping-pong path, which starts a new coroutine every
			// frame while pressed; each coroutine takes one lerp step and ends.
			AdjustAlphaLerp(child_pressed, 1f, pressed_speed, true);
			
			if(state_pressed_finished == true) {
				state_pressed_finished = false;
				state_pressed = false;
				// Example: mode 0 stepped down gives -1, which the setter stores as 2.
				--StateMusicMode;
			}
			
		}else if(state_hover == true) {
			
			AdjustAlphaLerp(child_hover, 1f, hover_speed);
			AdjustAlphaLerp(child_normal, 0f, hover_speed / 5f);
			AdjustAlphaLerp(child_pressed, 0f, hover_speed / 5f);
				
		}else{
			
			AdjustAlphaLerp(child_normal, 1f, hover_speed / 5f);
			AdjustAlphaLerp(child_hover, 0f, hover_speed / 5f);
			AdjustAlphaLerp(child_pressed, 0f, hover_speed / 5f);
			
		}
		
		if(state_pressed == false) {
			TweakRenderer(child_pressed);
		}
		
		if(state_hover == false) {
			TweakRenderer(child_hover);
		}
		
	}
	
	void OnMouseOver() {
		
		state_hover = true;
		// The hover renderer is turned on at once so the fade-in shows from the first frame;
		// Update would otherwise turn it off while its alpha is near zero.
		TweakRenderer(child_hover, true);
		
	}
	
	void OnMouseExit() {
		
		state_hover = false;
		state_pressed = false;
		
	}
	
	void OnMouseDown() {
		
		if(state_pressed == false) {
			state_hover = false;
			state_pressed = true;
			
			start_time = Time.time;
			
			TweakRenderer(child_pressed, true);
		}
		
	}
	
	void AdjustAlphaLerp(Transform alpha_target, float alpha_value, float alpha_speed) {
		AdjustAlphaLerp(alpha_target, alpha_value, alpha_speed, false);
	}
	
	void AdjustAlphaLerp(Transform alpha_target, float alpha_value, float alpha_speed, bool pingpong) {
		
		Color temp_color_1 = alpha_target.renderer.material.color;
		Color temp_color_2 = temp_color_1;
		temp_color_2.a = alpha_value;
		
		if(pingpong == true) {
			StartCoroutine(AdjustAlphaPingPongCor(alpha_target, temp_color_1, temp_color_2, alpha_speed, start_time));
		}else{
			if(temp_color_1 != temp_color_2) {
				// Using speed times Level.game_delta_time as the lerp factor moves a fraction of
				// the remaining gap each frame, so the alpha eases toward the target; the check
				// above skips this once the colors match.
				Color result_color = Color.Lerp(temp_color_1, temp_color_2, alpha_speed * Level.game_delta_time);
				alpha_target.renderer.material.color = result_color;
			}
		}
	}
	
	IEnumerator AdjustAlphaPingPongCor(Transform alpha_target, Color a, Color b, float lerp_speed, float start_time) {
		
	    // While the button is held and the alpha is already above 0.9, no step is taken, so
	    // holding the button keeps the pressed child lit.
	    if (Input.GetMouseButton(0) && a.a > 0.9f) {
			yield return 0;
			yield break;
		}

		Color temp = Color.magenta;
		float a1 = a.a;
	    float a2 = b.a;
	    float a_result;
	    // With pingpong_switch false the alpha moves toward b's alpha, which is 1 for the pressed
	    // child; with it true, the alpha moves toward zero.
	    if (!pingpong_switch) a_result = Mathf.Lerp(a1, a2, Time.deltaTime * pressed_speed);
	    else a_result = Mathf.Lerp(a1, 0f, Time.deltaTime * pressed_speed);
		temp = a;
		temp.a = a_result;
	    alpha_target.renderer.material.SetColor("_Color", temp);
		
	    // Rising above 0.9 switches to fading out; falling under 0.1 after that marks the press
	    // finished, which Update turns into one mode step.
	    if (alpha_target == child_pressed) {
	        if (temp.a > 0.9 && !pingpong_switch) {
	            pingpong_switch = true;
	            start_time = Time.time;
	        }
	        if (temp.a < 0.1f && pingpong_switch) {
	            state_pressed_finished = true;
	            pingpong_switch = false;
			}
		}
		
	    yield return 0;
	}
	
	void TweakRenderer(Transform t, bool state) {
		
		if(t != null && t != null) {
			t.renderer.enabled = state;
		}
		
	}
	
	void TweakRenderer(Transform t) {

		if(t != null) {
			// A child whose alpha is at or below 0.05 stops drawing.
			if(t.renderer.material.GetColor("_Color").a <= 0.05f) {
				t.renderer.enabled = false;
			}else{
				t.renderer.enabled = true;
			}
		}
	}
	
	public int StateMusicMode {
		get { return state_music_mode; }
		set {

			// Setting the current value does nothing, so materials and volumes change only on a
			// real change.
			if(state_music_mode == value) return;
			
			state_music_mode = value;
			
			if(state_music_mode == 0) {
				
				SetMaterial child_normal_mat = child_normal.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, normal_mat_none);
				
				child_normal_mat = child_hover.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, hover_mat_none);
				
				child_normal_mat = child_pressed.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, pressed_mat_none);
				
				Level.music_control.SetMusicAndSoundVolume(0f,0f);
				InsertHighScore.SetSoundAndMusicVolume(0f,0f);
				
			}else if(state_music_mode == 1) {
				
				SetMaterial child_normal_mat = child_normal.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, normal_mat_1);
				
				child_normal_mat = child_hover.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, hover_mat_1);
				
				child_normal_mat = child_pressed.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, pressed_mat_1);
				
				// Half of the captured levels; for example, max_volume 80 gives 40, which
				// MusicControl divides down to 0.4.
				Level.music_control.SetMusicAndSoundVolume(max_volume * 0.5f, max_volume_sounds * 0.5f);
				InsertHighScore.SetSoundAndMusicVolume(max_volume * 0.5f, max_volume_sounds * 0.5f);
				
			}else {
				// Any value other than 0 or 1 is stored as 2, which is what wraps a step down from
				// 0 back to full volume.
				state_music_mode = 2;
				
				SetMaterial child_normal_mat = child_normal.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, normal_mat_2);
				
				child_normal_mat = child_hover.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, hover_mat_2);
				
				child_normal_mat = child_pressed.GetComponent<SetMaterial>();
				if(child_normal_mat != null) child_normal_mat.SetNewMaterial(0, pressed_mat_2);
				
				Level.music_control.SetMusicAndSoundVolume(max_volume,max_volume_sounds);
				InsertHighScore.SetSoundAndMusicVolume(max_volume,max_volume_sounds);
			}
		
		}
	}
	
}

/*
 * Shows a hover hint for the object this component sits on. While the pointer stays over the
 * collider, OnMouseOver counts curr_time_for_hint down by Level.game_delta_time. At zero it either
 * instantiates the hint prefab as a child moved by hint_offset, or, with no prefab, asks
 * Level.dialogue_script to show the purpose_in_menu text. OnMouseExit fades out any created hint
 * and rearms the delay. A click on a pressable hint skips the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class HintNew : MonoBehaviour {
	public GameObject hint;
	private GameObject create_hint;
	private bool state_pressed_once;
	public string purpose_in_menu;
	private LanguageManager language_manager = null;
	[SerializeField]
	private Vector3 hint_offset = Vector3.zero;
	private float curr_time_for_hint, start_time;
	private bool state_pressed_finished;
	public bool pressable_hint = true;
	private float delta_time;
	[SerializeField]
	private float	time_for_hint = 2.0f;	// float
	private bool button_enabled = true;
	public float hover_speed = 22.0f;
	public float pressed_speed = 25.0f;
	public float h2_alpha = 0.5f;
	static Dictionary<string, int> hw;
	/// <summary>
	/// Expects a scene object named Language to hold the LanguageManager, and arms the hover
	/// countdown with the full delay.
	/// </summary>
	void Start () {
		GameObject language = GameObject.Find ("Language");
		language_manager = language.GetComponent<LanguageManager>();
		curr_time_for_hint = time_for_hint;
	}
	void Update () {
		if (!button_enabled) {
			return;
		}
	}
	void OnMouseOver () {
		if (!button_enabled) {
			return;
		}
		// The countdown only runs during continuous hover, because exit restores it, so with the
		// default of 2 seconds the pointer must rest for 2 seconds.
		curr_time_for_hint -= Level.game_delta_time;
		if (curr_time_for_hint <= 0.0f) {
			if (hint != null) {
				if (create_hint == null) {
					create_hint = (GameObject)Instantiate (hint, transform.position, Quaternion.identity);
					create_hint.transform.Translate (hint_offset); 
					create_hint.transform.parent = transform;							
					// A huge value keeps the countdown from reaching zero again during this hover,
					// so the block below stops running until exit rearms it.
					curr_time_for_hint = 10000000.0f;
				}
				// For languages other than English, a hint whose clone name matches the known
				// prefab gets its child hint texture replaced from the language manager.
				if (LanguageManager.GetLang () == "English") {
				} else {
					if (language_manager != null) {
						switch (create_hint.name) {
						case "pf_hint_items_left_on_level(Clone)":
							create_hint.transform.FindChild ("hint").renderer.material.mainTexture = language_manager.button_textures [29];
							break;
						}
					} else {
					    Debug.Log ("language manager is null!");
					}
				}
			} else {
				// With no prefab, a text hint is requested once per hover, at the offset position
				// and with a 2 second duration.
				curr_time_for_hint = 10000000.0f;
				Level.dialogue_script.ShowHint (transform.position + hint_offset, purpose_in_menu, 2.0f);
			}
		}
	}
	void OnMouseExit () {
		// Sets the FadeObject in the hint clone to fade from its current alpha down to zero, and
		// flags it to destroy its parent after the fade.
		if (create_hint) {
			FadeObject fo = create_hint.GetComponentInChildren<FadeObject> ();
			if (fo != null) {
				fo.destroy_parent_after_fade = true;
				fo.maximum = fo.CurrentAlpha;
				fo.minimum = 0f;
				fo.Play ();
			}
		}
		// Rearming comes before the enabled check, so leaving always resets the delay even on a
		// disabled button.
		curr_time_for_hint = time_for_hint;
		if (!button_enabled) {
			return;
		}
	}
	void OnMouseDown () {
		if (!button_enabled) {
			return;
		}
		if (pressable_hint) {
			// Zeroing the timer and calling OnMouseOver directly shows the hint on the click frame
			// instead of after the hover delay.
			curr_time_for_hint = 0.0f;
			OnMouseOver ();
		}
	}
	public void TempResetPressedState () {
		state_pressed_once = false;
	}
	/// <summary>
	/// Returns false while disabled. Otherwise it reports state_pressed_once, which
	/// TempResetPressedState clears.
	/// </summary>
	public bool ButtonDown () {
		if (!button_enabled) {
			return false;
		}
		return state_pressed_once;
	}
	/// <summary>
	/// Changes only the alpha of the material's _Color and keeps its RGB values.
	/// </summary>
	void AdjustAlpha (Transform alpha_target, float alpha_value) {
		Color texture_color = alpha_target.renderer.material.GetColor ("_Color");
		texture_color.a = alpha_value;
		alpha_target.renderer.material.SetColor ("_Color", texture_color);
	}
	void AdjustAlphaLerp (Transform alpha_target, float alpha_value, float alpha_speed) {
		AdjustAlphaLerp (alpha_target, alpha_value, alpha_speed, false);
	}
	/// <summary>
	/// Without pingpong, each call moves one Lerp step toward the target alpha, so it must be
	/// called every frame to converge. For example, a speed of 22 at a delta of 0.02 covers 0.44 of
	/// the remaining gap.
	/// </summary>
	void AdjustAlphaLerp (Transform alpha_target, float alpha_value, float alpha_speed, bool pingpong) {
		Color start_color = alpha_target.renderer.material.color;
		Color end_color = start_color;
		end_color.a = alpha_value;
		if (pingpong) {
			StartCoroutine (AdjustAlphaPingPongCor (alpha_target, start_color, end_color, alpha_speed, start_time));			
		} else {
			if (start_color != end_color) {
				Color temp = Color.Lerp (start_color, end_color, alpha_speed * Level.game_delta_time);
				alpha_target.renderer.material.color = temp;
			}
		}
	}
	IEnumerator AdjustAlphaLerpCor (Transform alpha_target, Color a, Color b, float lerp_speed) {
		Color temp = Color.Lerp (a, b, lerp_speed * Time.deltaTime);
		alpha_target.renderer.material.SetColor ("_Color", temp);
		yield return 0;
	}
	IEnumerator AdjustAlphaPingPongCor (Transform alpha_target, Color a, Color b, float lerp_speed, float start_time) {
		yield return 0;
	}
	void TweakRenderer (Transform t) {
		if (t != null) {
			// Turns off renderers whose _Color alpha is 0.05 or less, so almost invisible objects
			// are not drawn.
			if (t.renderer.material.GetColor ("_Color").a <= 0.05f) {
				t.renderer.enabled = false;
			} else {
				t.renderer.enabled = true;
			}
		}
	}
	void TweakRenderer (Transform t, bool state) {
		if (t != null && t != null) {
			t.renderer.enabled = state;
		}
	}
}

/*
 * Shows a life bar whose width and colour follow a value from 0 to 100. Whenever the value
 * changes, the bar briefly pulses its parent's scale along scale_curve.
 */
using UnityEngine;

public class LifeIndicator : MonoBehaviour {

	private float percent = 100.0f;
	private Color emission_red = Color.red;
	private Color emission_green = Color.green;
	private Color curr_emission;
	public AnimationCurve scale_curve;
	public float scale_time = 0.5f;
	private float last_percent;

	private bool indicator_up;
	private float current_scale = 1;
	private float curr_time;

	/// <summary>
	/// last_percent starts at 0, so setting the initial 100 here counts as a change and starts one
	/// pulse. The colour set afterwards uses the plain percent/100 blend.
	/// </summary>
	void Start () {
		LifePercent = percent;
		curr_emission = Color.Lerp(emission_red, emission_green, percent/100.0f);
		renderer.material.SetColor("_Emission", curr_emission);
		renderer.material.SetColor("_Color", curr_emission);
	}
	
	/// <summary>
	/// Clamps the value to 0-100 and sets local x to 1.28 per percent, so full life gives 128. The
	/// red-to-green blend uses (percent*1.4-40)/100 with a floor of 0: 100 gives full green, 50
	/// gives 0.3, and anything up to about 28.6 stays pure red.
	/// </summary>
	public float LifePercent {
		get { return percent; }
		set { 
			if (value < 0) { 
				value = 0;
			}
			if (value > 100) {
				value = 100;
			}
			percent = value;
			if (percent != last_percent) {
				indicator_up = true;
			}
			last_percent = percent;

			transform.localScale = new Vector3(1.28f*percent, transform.localScale.y, transform.localScale.z);
			float _pesent_emis = (percent*1.4f-40)/100.0f;
			if (_pesent_emis < 0.0f) {
				_pesent_emis = 0.0f; 
			}
			curr_emission = Color.Lerp(emission_red, emission_green, _pesent_emis);
			renderer.material.SetColor("_Emission", curr_emission);
			renderer.material.SetColor("_Color", curr_emission);
		}
	}

	/// <summary>
	/// The pulse runs curr_time up to scale_time and then back down to 0, where the parent's scale
	/// is reset to exactly 1. It is timed by Level.game_delta_time rather than Time.deltaTime.
	/// </summary>
	void Update() {
		if (indicator_up) {
			curr_time += Level.game_delta_time;
			if (curr_time > scale_time) {
				curr_time = scale_time;
				indicator_up = false;
			}
			current_scale = scale_curve.Evaluate(curr_time);
			transform.parent.transform.localScale = new Vector3(current_scale, current_scale, current_scale);
		}
		else {
			if (current_scale == 1) { 
				return; 
			}
			curr_time -= Level.game_delta_time;
			if (curr_time < 0) {
				curr_time = 0;
				current_scale = 1;
			}
			else {
				current_scale = scale_curve.Evaluate(curr_time);
			}
			transform.parent.transform.localScale = new Vector3(current_scale, current_scale, current_scale);
		}
	}
}

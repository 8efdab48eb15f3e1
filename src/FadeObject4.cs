/*
 * Fades the alpha of a named shader color between minimum and maximum. After delay_before_start,
 * alpha rises from minimum to maximum. After delay_in_between, it falls back. Unless one_shot is
 * set, the cycle then repeats, with the start delay included. Play restarts the cycle and Pause
 * stops it.
 */
using UnityEngine;

public class FadeObject4 : MonoBehaviour
{
	public string color_name_in_shader = "_Color";
	public float minimum = 0;
	public float maximum = 1;
	public float speed = 100;
	public bool one_shot = true;
	public bool flipflop = true;
	public bool play_automatically = true;
	bool first_iteration_after_delay = true;
	
	public float delay_before_start;
	public float delay_in_between;
	
	Time tim;
	
	Color fade_c;
	/// <summary>
	/// Lerp parameter: it grows by speed per second, and Mathf.Lerp clamps it at 1.
	/// </summary>
	float x1; //Color alpha is going from 0 to 1
	
	float old_time = 0;
	float old_time2 = 0;
	
	bool paused = false;
	bool flipflop_state = false;
	
	public float GetFadeCA ()
	{
		return fade_c.a;
	}

	void Start ()
	{
		fade_c = renderer.material.GetColor(color_name_in_shader);
		old_time = 0;
		if (!play_automatically) {
			Pause();
		} else {
			fade_c.a = minimum;
			flipflop_state = flipflop;
		}

		// Starts at the end the first phase leaves from: minimum when it rises first, maximum when
		// it only falls.
		if (flipflop) {
      fade_c.a = minimum;
    } else {
      fade_c.a = maximum;
    }
		renderer.material.SetColor (color_name_in_shader, fade_c);
	}
	
	public void Play(){
		// Restarts the start delay, but the alpha and old_time2 keep their values.
		x1 = 0;
		flipflop_state = flipflop;
		old_time = 0;
		
		paused = false;
	}
	
	public void Pause(){
		
		paused = true;
	}
	
	public bool IsMinimum()
	{
		return fade_c.a == minimum;
	}
	public bool IsMaximum()
	{
		return fade_c.a == maximum;
	}	
	
	/// <summary>
	/// Only stores settings. play_automatically is read once in Start, so autorun counts only if
	/// this call comes before Start.
	/// </summary>
	public void InitFade(string color_name, float min, float max, float speed, bool one_shot, bool flipflop, float delay_before_start, 
		float delay_in_between, bool autorun)
	{
		color_name_in_shader = color_name;
		minimum = min;
		maximum = max;
		this.speed = speed;
		this.one_shot = one_shot;
		this.flipflop = flipflop;
		
		this.delay_before_start = delay_before_start;
		this.delay_in_between = delay_in_between; 
		
		play_automatically = autorun;
	}
	
	void Fade ()
	{
		// old_time counts the start delay; nothing is written until it passes.
		if (old_time > delay_before_start) {
			if (flipflop_state) {
				fade_c.a = Mathf.Lerp(minimum, maximum, x1);
				if (fade_c.a == maximum)
				{
					flipflop_state = false;
					first_iteration_after_delay = true;
					x1 = 0;
					old_time2 = 0;
				}
			} else {
				if (old_time2 > delay_in_between) {
					// x1 keeps rising while old_time2 counts the wait, so it restarts from 0 once,
					// when the fall begins.
					if (first_iteration_after_delay) {
						x1 = 0;
						first_iteration_after_delay = false;
					} 
					fade_c.a = Mathf.Lerp(maximum, minimum, x1);
					// With one_shot set, the alpha stays at minimum and is written again each
					// frame.
					if (fade_c.a == minimum && !one_shot)
					{
						flipflop_state = true;
						old_time = 0;
						x1 = 0;
					}
				} else {
					old_time2 += Time.deltaTime;
				}
			}

			renderer.material.SetColor (color_name_in_shader, fade_c);
			
			// With speed 2 at 60 fps, x1 gains about 0.033 per frame, so each half lasts half a
			// second. The default 100 reaches 1 in the first frame.
			x1 +=  speed * Time.deltaTime;
		} else {
			old_time += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Changes only the stored alpha; the material sees it at the next write in Fade.
	/// </summary>
	public void ResetToMinimum()
	{
		fade_c.a = minimum;
	}
	
	public void ResetToMaximum()
	{
		fade_c.a = maximum;
	}
	
	//Update is called once per frame
	void Update ()
	{
		if (paused == false) {
			Fade();
		}
	}
}

/*
 * Makes an attached FadeObject play at random intervals: it counts down a random wait, plays the
 * fade once, waits until the fade reports its minimum, then draws a new wait. Update alternates
 * between these two phases.
 */
using UnityEngine;

public class RandomStarFade : MonoBehaviour 
{
	FadeObject fade_obj;
	bool show;
	float curr_time;
	public float max_wait_time = 7f;
	public float min_wait_time = 3f;
	bool set_fade_obj;

	void Start()
	{
		fade_obj = (FadeObject)GetComponent (typeof(FadeObject));
		// Random.Range with floats includes both ends, so the wait is from min_wait_time to
		// max_wait_time + 1 seconds, 3 to 8 with the defaults.
		curr_time = Random.Range (min_wait_time, max_wait_time + 1);
	}

	void Update()
	{
		if (show) 
		{
			if (!set_fade_obj)
			{
				fade_obj.Play();
				set_fade_obj = true;
			}

			else 
			{
				// Checked only from the frame after Play, so the countdown restarts once the fade
				// reaches its minimum.
				if (fade_obj.IsMinimum())
				{
					show = false;
				}
			}
		}

		else
		{
			curr_time -= Time.deltaTime;

			if (curr_time <= 0f)
			{
				curr_time = Random.Range(min_wait_time, max_wait_time + 1);
				show = true;
				set_fade_obj = false;
			}
		}
	}
}

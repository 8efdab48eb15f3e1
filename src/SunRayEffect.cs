/*
 * Scrolls the renderer's main texture offset to animate a ray effect. Update sets the horizontal
 * offset from Time.time every frame, either ping-ponging or scrolling steadily. The vertical
 * offset eases toward 0 during fly-in and toward uv_scroll_length_y during fly-out. Delayed Invoke
 * calls switch the fly modes on, and fly-out advances only once fly-in has finished.
 */
using UnityEngine;
using System.Collections;

public class SunRayEffect : MonoBehaviour
{
    public float uv_speed = 0.05f;
    public float uv_scroll_length_x = 5f;
	public float uv_scroll_length_y = 1f;

	private float uv_x;
	private float uv_y;

	private Vector2 uv_offset;

	public float uv_start_x;
	public float uv_start_y;

	public float fly_speed_out = 0.25f;
	public float fly_speed_in = 0.25f;

	public bool play_automatically;
	public float fly_in_delay;
	public float fly_out_delay;

	private bool fly_in_mode;
	private bool fly_out_mode;
	
	public bool pingpong;

	/// <summary>
	/// Negative, so fly-in ends once within this distance of zero and fly-out once within it of
	/// the scroll length; Lerp alone would approach slowly forever.
	/// </summary>
	private float fly_error = -0.1f; /// extra travel up to the line
    
    void Start()
    {
		uv_y = uv_start_y;
		if (play_automatically)
		{
			StartDelayedFlyIn();
		}
    }

    void StartDelayedFlyIn()
	{
		// Invoke calls the method by name after fly_in_delay seconds.
		Invoke("SetFlyInModeTrue", fly_in_delay);
	}
	
	void StartDelayedFlyOut()
	{
        Invoke("SetFlyOutModeTrue", fly_out_delay);
	}

	void SetFlyInModeTrue()
	{
		fly_in_mode = true;
    }
	
	void SetFlyOutModeTrue()
	{
		fly_out_mode = true;
    }

    void Update()
    {
		if (fly_in_mode)
		{
			// A new FlyIn coroutine starts every frame while the mode is set. Each one does its
			// single Lerp step before yielding, so the easing advances one step per frame.
			StartCoroutine(FlyIn());
		}
		
        if (fly_out_mode && !fly_in_mode)
		{
			StartCoroutine(FlyOut());
		}
		
		if (pingpong)
		{
			// Example with the defaults: PingPong(Time.time, 5) sweeps 0..5 and back, and
			// multiplying by 0.05 gives offsets from uv_start_x to uv_start_x + 0.25.
			uv_x = uv_start_x + uv_speed * Mathf.PingPong(Time.time, uv_scroll_length_x);
		}
		else
        {
			// Otherwise the offset grows without bound at 2 * uv_speed per second, which is 0.1
			// with the default.
			uv_x = uv_start_x + uv_speed * Time.time * 2;
		}
	
        // Apply the offset to the material
        uv_offset = new Vector2(uv_x, uv_y);
		if (renderer) renderer.material.SetTextureOffset("_MainTex", uv_offset);
    }

	private float t;
	private IEnumerator FlyIn()
	{
        // Fraction of the remaining distance to cover this frame. With speed 0.25 at 50 frames per
        // second, t is 0.005, so uv_y moves half a percent of the way.
        t = fly_speed_in * Time.deltaTime;
		
		uv_y = Mathf.Lerp(uv_y, 0, t);
		
		if (uv_y < 0 - fly_error)
		{
			fly_in_mode = false;

			uv_y = 0;
		}

		yield return 0;
	}

	private IEnumerator FlyOut()
	{
		t = fly_speed_out * Time.deltaTime;
		
		uv_y = Mathf.Lerp(uv_y, uv_scroll_length_y, t);
		
		if (uv_y > uv_scroll_length_y + fly_error)
		{
            fly_in_mode = false;
			
			uv_y = uv_scroll_length_y;
		}

		yield return 0;		
	}
}

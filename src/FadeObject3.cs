/*
 * Fades the alpha of a shader color on this object's material after delay_before_start seconds of
 * engine time. Looping mode ping-pongs between maximum and minimum. One-shot mode rises from
 * minimum to maximum, waits delay_in_between seconds, then falls to minimum and holds there. Start
 * sets the working alpha to minimum when playing automatically; Play restarts the delays and
 * progress but not alpha.
 */
using UnityEngine;

public class FadeObject3 : MonoBehaviour
{
    private Color fade_c;
    public float minimum;
    public float maximum = 1f;
    public float speed = 100f;
    /// <summary>
    /// Blend progress, advanced by speed per second once the start delay is over; 0 to 1 covers one
    /// blend.
    /// </summary>
    private float x1;
    public float delay_before_start;
    public float delay_in_between;
    private float old_time;
    private float old_time2;

    private bool paused;

    public bool one_shot = true;
    private bool flipflop_state;
    public bool flipflop = true;
    public bool play_automatically = true;
    private bool first_iteration_after_delay = true;
    public float GetFadeCA()
    {
        return fade_c.a;
    }


    private Time tim;
    // Use this for initialization
    public string color_name_in_shader = "_Color";
    void Start()
    {
        fade_c = renderer.material.GetColor(color_name_in_shader);
        old_time = 0;
        if (play_automatically == false) { Pause(); } else { fade_c.a = minimum; flipflop_state = flipflop; } 
    }

    public void Play()
    {
        x1 = 0;
        flipflop_state = flipflop;
        old_time = 0;
        first_iteration_after_delay = true;
        paused = false;
    }

    public void Pause()
    {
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

    void Fade()
    {
        if (old_time > delay_before_start)
        {
            if (one_shot == false)
            {
                // Looping begins at maximum: x1 = 0 gives maximum, x1 = 0.5 the midpoint, x1 = 1
                // minimum.
                fade_c.a = Mathf.Lerp(maximum, minimum, Mathf.PingPong(x1, 1));
            }

            else if (flipflop_state == true)
            {
                fade_c.a = Mathf.Lerp(minimum, maximum, x1);
                // Exact equality holds once x1 reaches 1, because Lerp clamps t; the wait then
                // starts from zero.
                if (fade_c.a == maximum)
                {
                    flipflop_state = false;
                    x1 = 0;
                    old_time2 = 0;
                }
            }
            else
            {
                if (old_time2 > delay_in_between)
                {
                    // first_iteration_after_delay is set back only by Play, so only the first fall after
                    // each start gets this reset.
                    if (first_iteration_after_delay) { x1 = 0; first_iteration_after_delay = false; }
                    fade_c.a = Mathf.Lerp(maximum, minimum, x1);
                }
                else
                {
                    old_time2 += Time.deltaTime;
                }
            }



            renderer.material.SetColor(color_name_in_shader, fade_c);
            // At the default speed 100, x1 passes 1 within one frame at 60 fps, so each blend is
            // nearly instant.
            x1 = x1 + speed * Time.deltaTime;
        }
        else
        {
            old_time += Time.deltaTime;
        }
    }

    public void ResetToMinimum()
    {
        // Changes only the working alpha; the material gets it on the next Fade write.
        fade_c.a = minimum;
    }

    public void ResetToMaximum()
    {
        fade_c.a = maximum;
    }

    // Update is called once per frame
    void Update()
    {
        if (!paused)
        {
            Fade();
        }
    }
}

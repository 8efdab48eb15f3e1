/*
 * Animates this object's uniform local scale as 1 plus a value that moves between minimum and
 * maximum, after delay_before_start seconds of engine time. Looping mode ping-pongs that value
 * with SmoothStep easing. One-shot mode rises linearly to maximum, waits delay_in_between seconds,
 * then falls linearly to minimum and holds. Play restarts the delays and progress, and Pause stops
 * Update from stepping.
 */
using UnityEngine;

public class FadeScale : MonoBehaviour
{
    public float minimum = 0.1f;
    public float maximum = 1f;
    public float speed = 1f;
    private float x1;
    public float delay_before_start;
    public float delay_in_between;
    private float old_time;
    private float old_time2;

    /// <summary>
    /// The value added to 1 on every axis: with minimum 0.1 and maximum 1 the scale runs from 1.1
    /// to 2.
    /// </summary>
    private float v;

    public bool one_shot = true;
    private bool paused;

    private bool flipflop_state;
    public bool play_automatically = true;
    public bool flipflop = true;
    private bool first_iteration_after_delay = true;

    private Time tim;

    /// <summary>
    /// Never changed, so looping mode always uses SmoothStep.
    /// </summary>
    private int effect_num = 1;

    public readonly string com = "text";

    void Start()
    {

        old_time = 0;
        if (play_automatically == false) { Pause(); } 
        else {  flipflop_state = flipflop; } 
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

    private float InterpolateFunction(float from, float to, float t,int effect)
    {
        // SmoothStep eases in and out: at t = 0.25 it covers 0.15625 of the range where Lerp
        // covers 0.25; both give the midpoint at t = 0.5.
        if (effect == 1) { return Mathf.SmoothStep(from, to, t); } 
        else { return Mathf.Lerp(from, to, t); }
    }

    void Fade()
    {
        if (old_time > delay_before_start)
        {
            if (one_shot == false)
            {

                v = InterpolateFunction(minimum, maximum, Mathf.PingPong(x1, 1), effect_num);
                transform.localScale = new Vector3(1 + v, 1 + v, 1 + v);

            }

            else if (flipflop_state == true)
            {
                v = Mathf.Lerp(minimum, maximum, x1);
                transform.localScale = new Vector3(1 + v, 1 + v, 1 + v);
                // Exact equality holds once x1 reaches 1, since Lerp clamps t; the wait then
                // starts from zero.
                if (v == maximum)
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
                    // x1 kept counting through the wait, so it is cleared once here; only Play
                    // sets the flag back.
                    if (first_iteration_after_delay) { x1 = 0; first_iteration_after_delay = false; }
                    v = Mathf.Lerp(maximum, minimum, x1);
                    transform.localScale = new Vector3(1 + v, 1 + v, 1 + v);
                }
                else
                {
                    old_time2 += Time.deltaTime;
                }
            }


            // At the default speed 1, each one-shot blend takes one second.
            x1 = x1 + speed * Time.deltaTime;
        }
        else
        {
            old_time += Time.deltaTime;
        }
    }

    void Update()
    {
        if (!paused)
        {
            Fade();
        }
    }
}

/*
 * Animates a shader color property on this object's material from its starting color toward set
 * colors, stepped by Update while not paused. After delay_before_start seconds it either
 * ping-pongs between the start color and maximum, or in one-shot mode moves to medium, waits
 * delay_in_between seconds, then goes on from medium to maximum. Play resets the progress and
 * delays, and Pause stops the stepping.
 */
using UnityEngine;

public class FadeColor : MonoBehaviour
{
    public float delay_before_start;
    public float delay_in_between;

    private Time tim;

    public Color medium = Color.yellow;
    public Color maximum = Color.black;
    /// <summary>
    /// Captured from the material in Start; the start point of every blend.
    /// </summary>
    private Color minimum;
    public float speed = 1f;
    private float old_time;
    private float old_time2;

    public bool one_shot = true;
    private bool paused;
    /// <summary>
    /// Blend progress, advanced by speed per second once the start delay has passed; 0 to 1 covers
    /// one blend.
    /// </summary>
    private float x1;
    private bool flipflop_state;
    public bool play_automatically = true;
    public bool flipflop = true;
    private bool first_iteration_after_delay = true;

    public string color_name_in_shader = "_Color";
    private Color v;

    
    // Use this for initialization
    void Start()
    {
        minimum = renderer.material.GetColor(color_name_in_shader);
        old_time = 0;
        if (play_automatically == false) { Pause(); } else { flipflop_state = flipflop; } 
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

    void Fade()
    {
        if(old_time > delay_before_start)
        {
            if (one_shot == false)
            {
                
                // PingPong keeps t in 0..1: x1 = 1.5 gives 0.5, so the color is halfway back
                // toward minimum.
                v = Color.Lerp(minimum, maximum, Mathf.PingPong(x1, 1)); 
            
            }

        else if (flipflop_state==true)
        {
            v = Color.Lerp(minimum, medium, x1);
            // Exact equality holds once x1 reaches 1, since Lerp clamps t; the wait before the
            // second stage then starts from zero.
            if (v == medium)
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
                    // x1 kept growing through the wait, so it restarts at 0 here; only Play sets
                    // the flag back.
                    if (first_iteration_after_delay) { x1 = 0; first_iteration_after_delay = false; }
                v = Color.Lerp(medium, maximum, x1);
                  }
            else
            {
                old_time2 += Time.deltaTime;
            }
                   }
           
            

        // Written every frame after the delay, so during the wait the last v is held.
        renderer.material.SetColor(color_name_in_shader, v);
        x1 = x1 + speed * Time.deltaTime; 
    } else 
    {
    old_time += Time.deltaTime;
    }
    }

    // Update is called once per frame
    void Update()
    {
        if (!paused)
        {
            Fade(); 
        }
        Debug.Log("a "+v + " oldtime2 "+old_time2 +" x1" +x1);
    }
}

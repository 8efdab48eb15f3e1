/*
 * Fades the alpha of a shader color on this object's material, using Level.game_delta_time for
 * both the start delay and the progress. After delay_before_start it either ping-pongs between
 * maximum and minimum or, in one-shot mode, rises to maximum and then falls straight to minimum.
 * At minimum it pauses itself and can destroy the object or its parent. CheckEndAndSetMinMaxSpeed
 * queues new limits and a new speed. Update applies them and pauses the first time alpha sits at
 * minimum.
 */
using UnityEngine;

public class FadeObject : MonoBehaviourEx
{
    private Color fade_c;

    public float minimum;
    public float maximum = 1f;
    public float speed = 100f;
    private float x1;
    public float delay_before_start;
    private float old_time;

    private bool paused;

    public bool one_shot = true;
    public bool destroy_parent_after_fade;
    public bool destroy_object_after_fade;
    private bool flipflop_state;
    public bool flipflop = true;
    public bool play_automatically = true;

    private Time tim;

    public string color_name_in_shader = "_Color";
    private Color color;
    private bool _started;

    private bool check_end_and_set_min_max;
    private float next_min;
    private float next_max;
    private float next_speed;

    // Use this for initialization
    void Start()
    {
        // fade_c is the working color; GetColor and SetColor read and write the same shader
        // property.
        fade_c = GetColor();
        old_time = 0;
        if (play_automatically == false)
        {
            Pause();
        }
        else
        {
            if (flipflop == false)
            {
                // Without flipflop the fade starts at maximum and only falls; with it, it starts
                // at minimum and rises first.
                fade_c.a = maximum;
                SetColor(fade_c);
            }
            else
            {
                fade_c.a = minimum;
                SetColor(fade_c);
            }
            flipflop_state = flipflop;
        }
    }

    void SetColor(Color value)
    {
        renderer.material.SetColor(color_name_in_shader, value);
    }

    Color GetColor()
    {
        return renderer.material.GetColor(color_name_in_shader);
    }

    // Update is called once per frame
    void Update()
    {
        if (!paused)
        {
            Fade();

            // Applied after this frame's Fade, so the fall that just reached minimum used the old
            // limits.
            if (check_end_and_set_min_max && IsMinimum())
            {
                check_end_and_set_min_max = false;
                minimum = next_min;
                maximum = next_max;
                speed = next_speed;
                Pause();
            }
        }
    }

    public void SetFadeToMaximum() 
    {
        // Re-reads the material so the other channels are current, then sets alpha; fade progress
        // is unchanged.
        fade_c = GetColor();
        fade_c.a = maximum;
        SetColor(fade_c);
    }

    public void Play()
    {
        // Alpha is not restored here; the next Fade step sets it from minimum or maximum at x1 =
        // 0.
        x1 = 0;
        flipflop_state = flipflop;
        old_time = 0;
        paused = false;
    }

    public bool IsPlaying()
    {
        return !paused;
    }

    public void Pause()
    {
        paused = true;
    }

    public bool IsMinimum()
    {
        // Exact comparison; the one-shot fall reaches it once x1 reaches 1, because Lerp clamps t.
        return fade_c.a == minimum;
    }

    public bool IsMaximum()
    {
        return fade_c.a == maximum;
    }

    public float CurrentAlpha
    {
        get { return fade_c.a; }
        // Writes straight to the material; while playing, the next Fade step overwrites it.
        set { fade_c = GetColor(); fade_c.a = value; SetColor(fade_c); }
    }

    public bool Started
    {
        get { return _started; }
    }

    void Fade()
    {
        if (old_time > delay_before_start)
        {
            _started = true;
            if (one_shot == false)
            {
                // Ping-pong starts at maximum: x1 = 0 gives maximum, x1 = 1 minimum, x1 = 2
                // maximum again.
                fade_c.a = Mathf.Lerp(maximum, minimum, Mathf.PingPong(x1, 1));
            }

            else if (flipflop_state == true)
            {
                fade_c.a = Mathf.Lerp(minimum, maximum, x1);
                if (fade_c.a == maximum)
                {
                    flipflop_state = false;
                    x1 = 0;
                }
            }
            else
            {
                fade_c.a = Mathf.Lerp(maximum, minimum, x1);

                if (fade_c.a == minimum)
                {
                    // Reaching minimum ends the fade; the color is still written below this frame.
                    paused = true;
                    if (destroy_parent_after_fade && transform.parent != null) { Destroy(transform.parent.gameObject); }
                    if (destroy_object_after_fade) { Destroy(gameObject); }
                }
            }

            SetColor(fade_c); 
            // At the default speed 100 and 60 frames per second, x1 gains about 1.7 per frame, so
            // each blend finishes in a single step.
            x1 = x1 + speed * Level.game_delta_time;
        }
        else
        {
            old_time += Level.game_delta_time;
        }
    }

    public void CheckEndAndSetMinMaxSpeed(float min, float max, float _speed)
    {
        check_end_and_set_min_max = true;
        next_min = min;
        next_max = max;
        next_speed = _speed;
    }
}

/*
 * Keeps a clamped alpha value, gui_alpha, for other code to read. The value rises from minimum to
 * maximum, waits, then falls back. Update starts the Fade coroutine each unpaused frame, and the
 * coroutine runs its step synchronously up to its yield, so each frame advances the fade once.
 * Restart clamps the limits and resets all progress; Start calls it, then pauses unless
 * play_automatically is set.
 */
using UnityEngine;

public class FadeGUI : MonoBehaviour
{
    /// <summary>
    /// Backing store for gui_alpha; the setter clamps it to 0..1.
    /// </summary>
    private float m_gui_alpha = 0.5f;
    public float minimum;
    public float maximum = 1f;
    public float speed_in = 0.6f;
    public float speed_out = 1.2f;
    /// <summary>
    /// Blend progress for GoUp and GoDown, advanced per second by speed_in or speed_out.
    /// </summary>
    private float t = 0f;
    private float time_after_start;
    /// <summary>
    /// Seconds spent waiting between the rise and the fall; Restart sets it to 0.
    /// </summary>
    public float time_in_between;
    public float delay_before_start;
    public float delay_in_between;

    private bool paused;

    public bool flipflop = true;
    private bool flipflop_state;
    public bool isPlaying;
    public bool finished;
    public bool play_automatically = true;

    public float gui_alpha
    {
        get
        {
            return m_gui_alpha;
        }
        set
        {
            m_gui_alpha = value;
            if (value < 0f)
            {
                m_gui_alpha = 0f;
            }
            if (value > 1f)
            {
                m_gui_alpha = 1f;
            }
        }
    }

    public void Play()
    {
        paused = false;
    }

    public void Restart()
    {
        if (minimum > 1.0f) { minimum = 1.0f; }
        if (minimum < 0) { minimum = 0; }
        if (maximum > 1f) { maximum = 1.0f; }
        if (maximum < 0f) { maximum = 0f; }

        t = 0;
        flipflop_state = flipflop;
        // Without flipflop the value starts at maximum and flipflop_state is false, so after the
        // delays it only falls.
        if (flipflop == false) { gui_alpha = maximum; } else { gui_alpha = minimum; }
        time_after_start = 0;
        time_in_between = 0;
        Play();
    }

    private void Start()
    {
        Restart();
        paused = !play_automatically;
    }

    public void Pause()
    {
        paused = true;
    }

    public bool IsMinimum()
    {
        return gui_alpha == minimum;
    }

    public bool IsMaximum()
    {
        return gui_alpha == maximum;
    }

    private void GoUp()
    {
        gui_alpha = Mathf.Lerp(minimum, maximum, t);
        t += speed_in * Time.deltaTime;
        // Lerp clamps t, so equality comes once t reaches 1; at speed_in 0.6 that takes about 1.7
        // s.
        if (gui_alpha == maximum)
        {
            flipflop_state = false;
            t = 0;
        }
    }

    private void GoDown()
    {
        // There is no end check: t keeps growing and Lerp holds gui_alpha at minimum.
        gui_alpha = Mathf.Lerp(maximum, minimum, t);
        t += speed_out * Time.deltaTime;
    }

    private System.Collections.IEnumerator Fade()
    {
        if (!paused)
        {
            isPlaying = true;
            if (time_after_start > delay_before_start)
            {
                if (flipflop_state)
                {
                    GoUp();
                }
                else if (time_in_between > delay_in_between)
                {
                    GoDown();
                }
                else
                {
                    time_in_between += Time.deltaTime;
                }
            }
            else
            {
                time_after_start += Time.deltaTime;
            }
            isPlaying = false;
        }
        yield return 0;
    }

    private void Update()
    {
        if (!paused)
        {
            StartCoroutine(Fade());
        }
        // Needs the wait to have begun and alpha at exactly 0, so with a minimum above 0 finished
        // is never set.
        if (time_in_between > 0f && gui_alpha == 0f)
        {
            finished = true;
        }
    }
}

/*
 * Fades the alpha of a shader color on this object's material up to max_alpha or down to
 * min_alpha. When a fade ends it can destroy this component, the object or its parent. Show and
 * Hide pick the direction and restart the delay. Update waits delay_before_start seconds, then
 * moves alpha by speed times the frame delta, taken from Level.game_delta_time unless
 * time_from_level is off.
 */
using UnityEngine;

public class FadeController : MonoBehaviour
{
    private Color color;
    public float delay_before_start;

    public bool destroy_parent_after_fade;
    public bool destroy_object_after_fade;
    public bool destroy_this_component_after_fade;

    public float max_alpha = 1f;
    public float start_alpha;
    public float min_alpha;

    public float speed_appear = 1f;
    public float speed_disappear = 1f;

    private float time_passed;
    public bool time_from_level = true;

    public string color_name_in_shader = "_Color";

    public bool play_automatically = true;

    private bool showing;
    private bool hiding;

    // Use this for initialization
    void Start()
    {
        // Show runs before alpha is forced to start_alpha, so an automatic show rises from
        // start_alpha.
        color = renderer.material.GetColor(color_name_in_shader); 
        if (play_automatically) { Show(); }

        color.a = start_alpha;
        renderer.material.SetColor(color_name_in_shader, color);
        
    }

    // Update is called once per frame
    void Update()
    {
        float td = Time.deltaTime;
        if (time_from_level) { td = Level.game_delta_time; }
        

        time_passed += td;
        // Once the delay passes, time_passed is pinned just above it, so it stays past the delay
        // without growing.
        if (time_passed < delay_before_start) 
        {
            return;
        }
        else { time_passed = delay_before_start + 1; }
        

       
        

        //hide - show

        if (showing)
        {
            // At speed_appear 1, alpha rises from 0 to a max_alpha of 1 in about one second.
            color.a += speed_appear * td;
            if (color.a > max_alpha)
            {
                color.a = max_alpha;
                
                showing = false;
                // At the end of a show both the parent and the object may be destroyed;
                // destroy_this_component_after_fade is not checked here.
                if (destroy_parent_after_fade && transform.parent != null) { Destroy(transform.parent.gameObject); }
                if (destroy_object_after_fade) { Destroy(gameObject); } 
            }

            renderer.material.SetColor(color_name_in_shader, color);
        }

        if (hiding)
        {
            color.a -= speed_disappear * td;

            if (color.a < min_alpha)
            {
                color.a = min_alpha;

                hiding = false;

                // At the end of a hide only the first matching destroy option applies; destroying
                // this component returns before the color is written.
                if (destroy_parent_after_fade && transform.parent != null) { Destroy(transform.parent.gameObject); }
                else if (destroy_object_after_fade) { Destroy(gameObject); }
                else if (destroy_this_component_after_fade) { Destroy(this); return; }

                if (min_alpha == 0 && destroy_parent_after_fade == false && destroy_object_after_fade)
                {
                    renderer.enabled = false;
                }

            }

            renderer.material.SetColor(color_name_in_shader, color);
        }
    }

    /// <summary>
    /// Exact comparison, true once Update has clamped alpha to min_alpha.
    /// </summary>
    public bool IsHidding()
    {
        return color.a == min_alpha;
    }

    public bool IsShowing()
    {
        return color.a == max_alpha;
    }

    public void Show()
    {
        Show(delay_before_start);
    }

    

    public void Show(float _delay)
    {
        // Re-enables the renderer, which a finished hide may have turned off.
        renderer.enabled = true;

        // The delay is kept as the default for later Show and Hide calls without an argument.
        delay_before_start = _delay;
        showing = true;
        hiding = false;

        time_passed = 0;
    }

    public void Hide()
    {
        Hide(delay_before_start);
    }

    public void Hide(float _delay)
    {
        delay_before_start = _delay;
        showing = false;
        hiding = true;

        time_passed = 0;
    }

    public float CurrentAlpha
    {
        get { return color.a; }
    }
}

/*
 * Scroll button that moves the glade view while held. While pressed, it writes scroll_coeff *
 * game_delta_time into GladeLogic.x_position_offset every frame and sets a rotate flag for its
 * direction. Release only sets GladeLogic.stopping. The button stays pressed until
 * GladeLogic.stop_all is seen, and then all shared flags are cleared. Scale follows the shared
 * scroll_button_scale curve, and the _Emission colour eases toward the highlight colour while
 * hovered.
 */
using UnityEngine;
 
public class GladeScrollButton : MonoBehaviour
{
    public float scroll_coeff = 1f;

    private bool pressed = false;

    public static AnimationCurve scroll_button_scale;

    private float current_scale = 1f;

    public static float time_for_over_scroll_button;

    private Color start_color;
    private Color current_color;
    private Renderer button_renderer;

    private bool wait_one = false;

    private float curr_time = 0f;

    private bool mouse_over = false;

    void Start()
    {
        // Expects a child Renderer whose material has an _Emission colour. That starting colour is
        // what the button eases back to.
        button_renderer = (Renderer)GetComponentInChildren(typeof(Renderer));
        start_color = button_renderer.material.GetColor("_Emission");
        current_color = start_color;
    }

    void Update()
    {
        if (pressed)
        {
            // Assigned fresh each frame rather than added up, so the offset is per-frame movement.
            GladeLogic.x_position_offset = scroll_coeff * Level.game_delta_time;

            if (GladeLogic.stop_all)
            {
                pressed = false;
                GladeLogic.stopping = false;
                GladeLogic.stop_all = false;
                GladeLogic.rotate_left = false;
                GladeLogic.rotate_right = false;
                GladeLogic.x_position_offset = 0f;
            }
        }

        // kostil dlya frog
        if (wait_one || (!mouse_over && !pressed && current_scale != 1f))
        {
            wait_one = true;
            if (current_scale > 1f)
            {
                current_scale -= Level.game_delta_time;
                if (current_scale < 1f) 
                {
                    current_scale = 1f;
                    wait_one = false;
                }
            }
            if (current_scale < 1f)
            {
                current_scale += Level.game_delta_time*2f;
                if (current_scale> 1f) 
                {
                    current_scale = 1f;
                    wait_one = false;
                }
            }
            curr_time = 0f;
            transform.localScale = new Vector3(current_scale, current_scale, current_scale);
            return;
        }

        if (pressed)
        {
            // While pressed, curr_time is not capped, so the curve is evaluated past its last key.
            curr_time += Level.game_delta_time;
            current_scale = scroll_button_scale.Evaluate(curr_time);
            transform.localScale = new Vector3(current_scale, current_scale, current_scale);
        }

        if (!pressed && mouse_over)
        {
            curr_time += Level.game_delta_time;
            // Hover growth stops at time_for_over_scroll_button and holds that scale.
            if (curr_time > time_for_over_scroll_button) {curr_time = time_for_over_scroll_button;}
            current_scale = scroll_button_scale.Evaluate(curr_time);
            transform.localScale = new Vector3(current_scale, current_scale, current_scale);
        }

        if (mouse_over && !pressed)
        {
            // Hover eases toward the highlight at rate 5 and everything else eases back at rate 4,
            // both as fractions of game_delta_time.
            current_color = Color.Lerp(current_color, GladeLogic.s_emission_color, Level.game_delta_time * 5f);
        }
        else
        {
            current_color = Color.Lerp(current_color, start_color, Level.game_delta_time * 4f);
        }

        button_renderer.material.SetColor("_Emission", current_color);
    }

    private void OnMouseOver ()
    {
        mouse_over = true;
    }

    private void OnMouseExit ()
    {
        mouse_over = false;
    }

    void OnMouseDown()
    {
        pressed = true;

        GladeLogic.sound_control.PlaySound ("glade_button_press", transform.position, null);

        // The sign of scroll_coeff picks the direction, and zero counts as right.
        if (scroll_coeff < 0f)
        {
            GladeLogic.rotate_left = true;
        }
        else
        {
            GladeLogic.rotate_right = true;
        }
    }

    void OnMouseUp()
    {
        // Release does not clear pressed. Scrolling continues until GladeLogic.stop_all is seen in
        // Update.
        if (pressed)
        {
            GladeLogic.stopping = true;
        }
    }

    /// <summary>
    /// Show and Hide switch only the renderers. Colliders and this script stay active.
    /// </summary>
    public void Show ()
    {
        Component[] renderers = GetComponentsInChildren(typeof(Renderer));
        foreach (Renderer rend in renderers)
        {
            rend.enabled = true;
        }
    }

    public void Hide ()
    {
        Component[] renderers = GetComponentsInChildren(typeof(Renderer));
        foreach (Renderer rend in renderers)
        {
            rend.enabled = false;
        }
    }
}

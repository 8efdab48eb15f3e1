/*
 * Tints a tile's material _Color toward green, red or orange according to hover and flag state,
 * and fades a disabled-cross child in and out. Each frame Update picks a target color and a cross
 * action, eases current_color toward the target and writes it back. CrossAppear spawns the cross
 * on demand, and CrossDisappear destroys it when its alpha reaches zero. With no hover and no
 * flags the color returns to the value captured in Start, and the component then disables itself.
 */
using UnityEngine;

public class ChangeBackgroundEmission : MonoBehaviourEx
{ 
    private bool mouse_over_reaction = true;

    public float green_speed = 5.0f;
    public float red_speed = 5.0f;
    public float orange_speed = 5.0f;
    public float disappear_speed = 5.0f;
    
    public Color emission_green;
    public Color emission_red;
    public Color emission_orange;

    private Color start_color;
    private Color current_color;

    private bool path_enable = false;
    public bool mouse_over = false;
    public bool set_orange = false;
    public bool set_red = false;

    [SerializeField]
    private GameObject cross_for_disabled;

    private GameObject created_cross_for_disabled;
    float cross_speed_appear = 3.0f;
    float cross_speed_disappear = 3.0f;
    float cross_alpha = 0.0f;
    public bool for_tutorial = false;
    private bool cross_enabled = false;

    // Use this for initialization
    void Start()
    {
        // The original color is captured once and becomes the target of the idle fade.
        start_color = renderer.material.GetColor("_Color");
        current_color = start_color;
    }

    // Update is called once per frame
    void Update()
    {
        // for_tutorial forces the green path regardless of hover or PathEnable.
        if ((MouseOverReaction && mouse_over) || for_tutorial)
        {
            if (PathEnable || for_tutorial)
            {
                // A Lerp with t = delta * speed closes a fixed fraction of the gap each frame:
                // with speed 5 and a 0.02 s frame, that is 10% of the remaining gap.
                current_color = Color.Lerp(current_color, emission_green, Level.game_delta_time * green_speed);
                CrossDisappear();
            }
            else
            {
                current_color = Color.Lerp(current_color, emission_red, Level.game_delta_time * red_speed); 

                if (CrossEnabled)
                {
                    CrossAppear();
                }
                else
                {
                    CrossDisappear();
                }
            }
        }
        else
        {
            // Without hover the cross stays only when set_red and CrossEnabled are both on. For
            // the color, set_orange still takes priority over set_red.
            if (set_red && CrossEnabled)
            {
                CrossAppear();
            }
            else
            {
                CrossDisappear();
            }

            if (set_orange)
            {
                current_color = Color.Lerp(current_color, emission_orange, Level.game_delta_time * orange_speed);
            }
            else
            {
                if (set_red)
                {
                    current_color = Color.Lerp(current_color, emission_red, Level.game_delta_time * red_speed);
                }
                else
                {
                    current_color = Color.Lerp(current_color, start_color, Level.game_delta_time * disappear_speed);
                    // Once the color is back at the start color, Update stops running until
                    // something sets enabled again.
                    if (IsStartColor())
                        enabled = false;
                }
            }
        }

        renderer.material.SetColor("_Color", current_color);
    }

    public bool MouseOverReaction
    {
        get {
            return mouse_over_reaction;
        }
        set {
            mouse_over_reaction = value;
        }
    }

    public bool IsStartColor()
    {
        return (current_color == start_color);
    }

    public bool PathEnable
    {
        get{ return path_enable; }
        set{ path_enable = value; }
    }

    public bool CrossEnabled
    {
        get{ return cross_enabled; }
        set{ cross_enabled = value; }
    }

    private void CrossAppear()
    {
        // The cross is created on demand as a child at this position and starts fully transparent.
        if (created_cross_for_disabled == null)
        {
            created_cross_for_disabled = (GameObject) Instantiate(cross_for_disabled, transform.position, Quaternion.identity);
            created_cross_for_disabled.transform.parent = transform;
            cross_alpha = 0.0f;
        }
        if (cross_alpha < 1.0f)
        {
            // Alpha rises at cross_speed_appear per second, so speed 3 reaches full opacity in
            // about a third of a second. Once it is full, no more writes happen.
            cross_alpha += cross_speed_appear * Level.game_delta_time;
            if (cross_alpha > 1.0f)
                cross_alpha = 1.0f;
            MeshRenderer rend = created_cross_for_disabled.GetComponentInChildren<MeshRenderer>();
            Color col = rend.material.color;
            col.a = cross_alpha;
            rend.material.color = col;
        }
    }

    private void CrossDisappear()
    {
        if (created_cross_for_disabled == null)
            return;

        // The cross object is destroyed once alpha reaches zero, so the next CrossAppear spawns a
        // new one.
        cross_alpha -= cross_speed_disappear * Level.game_delta_time;
        if (cross_alpha <= 0.0f)
        {
            cross_alpha = 0.0f;
            Destroy(created_cross_for_disabled);
        }
        else
        {
            MeshRenderer rend = created_cross_for_disabled.GetComponentInChildren<MeshRenderer>();
            Color col = rend.material.color;
            col.a = cross_alpha;
            rend.material.color = col;
        }
    }
}

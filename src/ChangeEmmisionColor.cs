/*
 * Drives the _Emission color of the main material, and optionally the _Color tint of the second
 * material, through a pulse that rises and then falls. A pulse starts on hover, or by a chance
 * scaled by the shared block_coeff once the mouse has sat still for a random sleep period. Each
 * pulse rises from start_color to emission_color, falls to standart_color, then ends. When no
 * pulse runs, the colors ease back to the standard ones. Visible also gates the idle timer and
 * sets material alphas, and emission_for_explode overrides everything.
 */
using UnityEngine;

public class ChangeEmmisionColor : MonoBehaviourEx {
    public float over_speed = 3.0f;
    private bool mouse_over; //mouse move from over to exit
    private Color start_color;
    private Color current_color;
    private Color standart_color;

    public Color emission_color;
    
    private Color second_current_color;
    private Color second_standart_color;
    private Color second_start_color;

    public Color tint_emission_color;

    //sleep anim --begin
    private bool play_sleep_anim = false;
    private bool sleep_anim_dir = true; //true - current_color -> emission_color, false - emission_color -> standart_color
    public float sleep_anim_speed = 3.0f;

    /// <summary>
    /// sleep_anim_time is the 0 to 1 progress of the current pulse half. sleep_time counts idle
    /// seconds toward the random max_sleep_time.
    /// </summary>
    private float sleep_anim_time = 0.0f;
    private float sleep_time = 0.0f;
    private float max_sleep_time = 0.0f;

    public float sleep_time_range_min = 5.0f;
    public float sleep_time_range_max = 15.0f;
    private Vector3 last_mouse_pos;
    //sleep anim --end

    private bool second_mat_tint = false;

    private bool is_visible = true;
    private bool is_one_path = true;
    /// <summary>
    /// one_path latches after a completed hover pulse when is_one_path is set, and blocks another
    /// pulse until the mouse leaves.
    /// </summary>
    private bool one_path = false;

    private bool emission_now = false;
    public bool mouse_over_reaction = true;

    private bool play_sleep_anim_end = false;


    public bool emission_for_explode = false;

    // Use this for initialization
    void Start()
    {
        // Captures the unlit emission and the second-material tint once. Every pulse and fade
        // returns to these values.
        standart_color = renderer.material.GetColor("_Emission");
        current_color = standart_color;
        start_color = standart_color;

        if (renderer.materials.Length > 1)
        {
            second_standart_color = renderer.materials[1].color;
            second_current_color = second_standart_color;
            second_start_color = second_standart_color;
        }

        last_mouse_pos = Input.mousePosition;

        max_sleep_time = UnityEngine.Random.Range(sleep_time_range_min, sleep_time_range_max);
    }
    /// <summary>
    /// Shared by all instances. At 1 or below the idle pulse never starts.
    /// </summary>
    public static float block_coeff = 1.0f;

    // Update is called once per frame
    void Update()
    {
        // While exploding, the color eases toward the level's explode color at rate 5, and all
        // hover, sleep and pulse logic is skipped.
        if (emission_for_explode)
        {
            current_color = Color.Lerp(current_color, Level.instance.emission_for_explode_color, Level.game_delta_time * 5.0f);
            renderer.material.SetColor("_Emission", current_color);
            return;
        }

        // The idle count grows only while the object is visible, no pulse is playing and the mouse
        // stays put. Any mouse movement resets it.
        if (Visible && !play_sleep_anim && last_mouse_pos == Input.mousePosition)
        {
            sleep_time += Level.game_delta_time;
        }

        if (last_mouse_pos != Input.mousePosition)
            sleep_time = 0.0f;

        last_mouse_pos = Input.mousePosition;

        if (sleep_time > max_sleep_time)
        {
            sleep_time = 0;
            max_sleep_time = UnityEngine.Random.Range(sleep_time_range_min, sleep_time_range_max);
            // This passes with probability sqrt(c)/c = 1/sqrt(c). For example, block_coeff 4 needs
            // a roll below 2 out of 4, a 50% chance, and block_coeff 9 gives one in three.
            if (block_coeff > 1.0f && UnityEngine.Random.Range(0.0f, block_coeff) < Mathf.Sqrt(block_coeff))
            {
                play_sleep_anim = true;
                sleep_anim_dir = true;
            }
        }

        float speed = over_speed;
        if (play_sleep_anim)
            speed = sleep_anim_speed;

        // A hover pulse needs reaction enabled, the mouse over the object and no latched one_path.
        // Idle pulses use sleep_anim_speed, and hover pulses use over_speed.
        if (play_sleep_anim || (mouse_over_reaction && mouse_over && !one_path))
        {
            emission_now = true;

            // Rising half: progress clamps at 1, then the pulse flips to the falling half with
            // progress reset. With over_speed 3, each half takes about a third of a second.
            if (sleep_anim_dir)
            {
                play_sleep_anim_end = false;
                sleep_anim_time += Level.game_delta_time * speed;
                if (sleep_anim_time > 1.0f)
                    sleep_anim_time = 1.0f;
                current_color = Color.Lerp(start_color, emission_color, sleep_anim_time);
                renderer.material.SetColor("_Emission", current_color);

                if (second_mat_tint && renderer.materials.Length > 1)
                {
                    second_current_color = Color.Lerp(second_start_color, tint_emission_color, sleep_anim_time);
                    renderer.materials[1].SetColor("_Color", second_current_color);
                }

                if (sleep_anim_time >= 1.0f)
                {
                    sleep_anim_dir = false;
                    sleep_anim_time = 0.0f;
                }
            }
            else
            {
                sleep_anim_time += Level.game_delta_time * speed;
                if (sleep_anim_time > 1.0f)
                    sleep_anim_time = 1.0f;
                current_color = Color.Lerp(emission_color, standart_color, sleep_anim_time);
                renderer.material.SetColor("_Emission", current_color);

                if (second_mat_tint && renderer.materials.Length > 1)
                {
                    second_current_color = Color.Lerp(tint_emission_color, second_standart_color, sleep_anim_time);
                    renderer.materials[1].SetColor("_Color", second_current_color);
                }

                // At the end of the falling half the pulse flags completion. With OnePath on it
                // also latches one_path, so a held hover gives one pulse instead of looping.
                if (sleep_anim_time >= 1.0f)
                {
                    sleep_anim_dir = true;
                    play_sleep_anim_end = true;
                    play_sleep_anim = false;
                    sleep_anim_time = 0.0f;
                    if (is_one_path)
                        one_path = true;
                }
            }
        }
        else
        {
            emission_now = false;
            // Eases back by a fixed fraction per frame, and emission_now stays true until the
            // color is back at standard.
            if (current_color != standart_color)
            {
                emission_now = true;
                current_color = Color.Lerp(current_color, standart_color, Level.game_delta_time * speed);
                renderer.material.SetColor("_Emission", current_color);

                if (second_mat_tint && renderer.materials.Length > 1)
                {
                    second_current_color = Color.Lerp(second_current_color, second_standart_color, Level.game_delta_time * speed);
                    renderer.materials[1].SetColor("_Color", second_current_color);
                }
            }

            // Starting the next pulse from wherever the fade stopped avoids a jump. Resetting the
            // direction makes an interrupted pulse restart from its rising half.
            start_color = current_color;

            sleep_anim_dir = true;
            sleep_anim_time = 0.0f;
        }
    }

    void OnMouseOver()
    {
        // With reaction off, both enter and exit are ignored, so the stored hover flag keeps its
        // last value.
        if (!mouse_over_reaction)
            return;
        mouse_over = true;
    }

    void OnMouseExit()
    {
        if (!mouse_over_reaction)
            return;
        mouse_over = false;
        one_path = false;
    }

    /// <summary>
    /// Public entry points that run the same handlers as the mouse callbacks, so other code can
    /// forward hover state.
    /// </summary>
    public void OnMouseOverWithoutCollider()
    {
        OnMouseOver();
    }

    public void OnMouseExitWithoutCollider()
    {
        OnMouseExit();
    }

    public void SetCurrentColorToEmission()
    {
        // Jumps straight to emission_color. The next Update without a pulse then fades it back to
        // standard.
        start_color = renderer.material.GetColor("_Emission");
        current_color = emission_color;
        renderer.material.SetColor("_Emission", current_color);
    }

    public Color GetCurrentEmissionColor()
    {
        return current_color;
    }

    public bool IsEmissionMouseOverEnd()
    {
        if (one_path)
            return true;
        return false;
    }

    public bool OnePath
    {
        get { return is_one_path; }
        set{ is_one_path = value; }
    }

    public bool IsEmissionNow()
    {
        return emission_now;
    }

    public bool IsEmissionTrue()
    {
        return play_sleep_anim_end;
    }

    public bool IsStandartTrue()
    {
        return (standart_color == current_color);
    }

    public UnityEngine.Renderer GetRenderer()
    {
        return renderer;
    }

    public bool Visible
    {
        get{ return is_visible; }
        set {
            // Showing restores alpha only on material slots 0, 3 and 4, while hiding zeroes every
            // slot.
            if (value)
            {
                SetAlphaForMaterial(renderer.material, 1.0f);
                if (renderer.materials.Length > 3)
                    SetAlphaForMaterial(renderer.materials[3], 1.0f);
                if (renderer.materials.Length > 4)
                    SetAlphaForMaterial(renderer.materials[4], 1.0f);
            }
            else
                for (int i = 0; i < renderer.materials.Length; ++i)
                    SetAlphaForMaterial(renderer.materials[i], 0.0f);
            is_visible = value; 
        }
    }

    private void SetAlphaForMaterial(Material mat, float alpha)
    {
        Color col = mat.GetColor("_Color");
        col.a = alpha;
        mat.SetColor("_Color", col);
    }

    public void SetAlphaForMaterial(int index, float alpha)
    {
        // Out-of-range indices are ignored.
        if (index >= 0 && index < renderer.materials.Length)
            SetAlphaForMaterial(renderer.materials[index], alpha);
    }

    public void SetSecondMaterialTint(bool value)
    {
        second_mat_tint = value;
    }
}

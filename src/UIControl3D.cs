/*
 * Drives a 3D menu button built from sibling objects under its parent: N, H and P renderers plus
 * optional particle emitters. Unity mouse callbacks on this object's collider set hover and
 * pressed flags. Update fades the three renderers' alpha toward the look of the current state; a
 * press runs a rise-and-fall cycle on P that clears the pressed state when done. A press also
 * latches a flag that ButtonDown reports until TempResetPressedState or FixHover clears it. When
 * purpose_in_menu is "flag", hovering long enough spawns a hint prefab with a level label, which
 * fades out on exit.
 */
using UnityEngine;
using System.Collections;

public class UIControl3D : MonoBehaviour
{
    private bool state_hover = false;
    private bool state_pressed = false;
    /// <summary>
    /// Latched by OnMouseDown and cleared only by TempResetPressedState or FixHoverDelayed. By
    /// contrast, state_pressed is cleared by the ping-pong cycle or by OnMouseExit.
    /// </summary>
    private bool state_pressed_once = false;

    /// <summary>
    /// Makes the hover particle burst and the hover-sound gate fire once per mouse entry; reset on
    /// exit.
    /// </summary>
    private bool hover_once = false;

    public float hover_speed = 1.0f;
    public float pressed_speed = 1.0f;

    public bool mute = false;
    public string sound_name_to_play;

    public bool mute_hover = false;
    public string hover_sound_name_to_play;

    public MessageSender pause_msg;
    
	private bool allow_hover_sound = true;
    
    [UnityEngine.SerializeField]
    private Texture2D texture_disabled;

    [UnityEngine.SerializeField]
    private Texture2D texture_normal;

    //adjust this to make hovering be in the place which you need

    private Vector3 hint_offset = new Vector3(0, 0, 25);
    private GameObject hint;
    private GameObject create_hint;

    /// <summary>
    /// Seconds of hovering before the hint appears; counted down in OnMouseOver and reset to
    /// time_for_hint on exit and on enable.
    /// </summary>
    private float curr_time_for_hint = 0.25f;
    private float time_for_hint = 0.25f;

    private bool use_level_hint;

    private string phrase = "LEVEL ";
    int level_id;

    private float hov_counter = 0;
    /// <summary>
    /// Set when the mouse leaves while a hint exists, so the next hover reverses the hint's
    /// fade-out instead of spawning a new hint.
    /// </summary>
    private bool entered_new = false;

    private float start_time;

    private float hp_fix_timer = 0;

    private bool state_pressed_finished = false;

    public string purpose_in_menu;

    void SetLayerIgnoreRaycast()
    {
        // Layer 2 is Unity's built-in Ignore Raycast layer, so the collider stops receiving mouse
        // events; layer 0 restores Default.
        gameObject.layer = 2;
    }

    void SetLayerDefault()
    {
        gameObject.layer = 0;
    }

    void AllowHoverSound()
    {
        allow_hover_sound = true;
    }

    /// <summary>
    /// Runs as the hint text's write-finished callback. The FadeObject it adds is the one
    /// OnMouseOver and OnMouseExit later fetch with GetComponent and reconfigure.
    /// </summary>
    void UnhideHintPrefab()
    {
        
        if (create_hint != null)
        {
            Renderer hint_renderer = create_hint.GetComponentInChildren<Renderer>();
            if (hint_renderer != null)
            {
                FadeObject fade_object = hint_renderer.gameObject.AddComponent<FadeObject>();

                fade_object.speed = 1;
                fade_object.flipflop = false;
                fade_object.destroy_parent_after_fade = false;
                fade_object.maximum = 0;
                fade_object.minimum = 1;

                fade_object.Play();
            }
        }
    }

    private float set_child_counter = 0;

    /// <summary>
    /// False while the pressed overlay rises toward its target alpha, true while it falls back to
    /// 0.
    /// </summary>
    private bool pingpong_switch = false;

    private Transform child_normal;

    private Transform child_hover;

    private Transform child_pressed;

    private Transform child_fx;

    private Transform child_fx_pressed;

    private Transform child_fx_pressed_global;

    private ParticleEmitter p_emitter_fx;
    private ParticleEmitter p_emitter_fx_pressed;
    private ParticleEmitter p_emitter_fx_pressed_global;

    private float delta_time;

    public GUISkin ui_skin;

    // Use this for initialization
    void Start()
    {
        // Parts are found by name among the parent's direct children, so this object must have a
        // parent. Missing parts stay null, and the alpha helpers skip them.
        child_normal = transform.parent.Find("N");
        child_hover = transform.parent.Find("H");
        child_pressed = transform.parent.Find("P");
        child_fx = transform.parent.Find("button_fx");
        if (child_fx != null)
        {
            p_emitter_fx = child_fx.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
        }
       
        child_fx_pressed = transform.parent.Find("button_fx_pressed");
        if (child_fx_pressed != null)
        {
            p_emitter_fx_pressed = child_fx_pressed.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
        }

        child_fx_pressed_global = transform.parent.Find("button_fx_pressed_global");
        if (child_fx_pressed_global != null)
        {
            p_emitter_fx_pressed_global = child_fx_pressed_global.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
        }

        // AdjustAlpha at 0 also disables the renderers, so the hover and pressed overlays start
        // hidden.
        AdjustAlpha(child_hover, 0);
        AdjustAlpha(child_pressed, 0);

        if (FlagsManagerLogic.I != null)
        {
            hint = FlagsManagerLogic.I.level_hint;
        }
    }

    void UpdateFlag()
    {
        // Without the GUI singleton and its text table nothing is updated, so a fresh button keeps
        // use_level_hint false and shows no hint.
        if (MegaGUI.I == null) return;
        if (MegaGUI.I.gt == null) return;

        if (purpose_in_menu == "flag")
        {
            use_level_hint = true;
            phrase = MegaGUI.I.gt.level_flag_text;

            MapFlagLogic mpl = transform.parent.GetComponent<MapFlagLogic>();

            if (mpl != null)
            {
                //if this not a secret flag
                if (!transform.parent.name.ToLower().Contains("flag_s") && mpl.pack_id < 7)
                {
                    int ppp = mpl.pack_id;
                    int lvl = mpl.level_id;
                    level_id = (ppp - 1) * 10 + lvl;
                }
                else
                {
                    //if this is purchasable level
                    if (mpl.purchasable_level)
                    {
                        phrase = MegaGUI.I.gt.purchasable_flag_text;
                        level_id = mpl.secret_level_id;
                    }
                    else //otherwise, this is secret purposes
                    {
                        phrase = MegaGUI.I.gt.secret_flag_text;
                        level_id = mpl.secret_level_id;
                    }
                }
            }
            else
            {
                Debug.Log("mapflag logic null");
            }
        }
    }

    void OnMouseOver()
    {
        if (!button_enabled) return;
        if (state_pressed) return;
        

        if (child_hover != null)
        {
            child_hover.renderer.enabled = true;
        }

        if (use_level_hint)
        {
            
            // Counts down only while the pointer stays over the button; the hint is created on the
            // first frame the timer reaches zero.
            curr_time_for_hint -= Level.game_delta_time;

            //create hint
            if (hint != null)
            {
                if (create_hint == null)
                {
                    if (curr_time_for_hint <= 0)
                    {
                        create_hint = (GameObject)Instantiate(hint, transform.position, Quaternion.identity);

                        GText gt = create_hint.GetComponentInChildren<GText>();
                        gt.hide_after_combine = true;
                        gt.write_text_finished_callback = UnhideHintPrefab;
                        // String concatenation appends level_id directly, so level 24 yields the
                        // phrase followed by "24".
                        gt.RewriteText(phrase + level_id);

                        // Translate defaults to the hint's local space, which, with its identity
                        // rotation, is 25 units along world z.
                        create_hint.transform.Translate(hint_offset);

                        create_hint.transform.parent = transform.parent.parent;

                        // A huge value keeps the countdown from reaching zero again until
                        // OnMouseExit or OnEnable resets it.
                        curr_time_for_hint = 10000000;
                    }
                }
                else
                {
                    if (entered_new)
                    {
                        entered_new = false;

                        Renderer hint_renderer = create_hint.GetComponentInChildren<Renderer>();
                        if (hint_renderer != null)
                        {
                            // Reverses a fade-out in progress: starting from the current alpha,
                            // the hint heads back to 1 with parent destruction turned off, so the
                            // existing hint is kept.
                            FadeObject fade_object = hint_renderer.gameObject.GetComponent<FadeObject>();
                            fade_object.Pause();
                            fade_object.speed = 1;
                            fade_object.flipflop = false;
                            fade_object.destroy_parent_after_fade = false;
                            fade_object.maximum = fade_object.CurrentAlpha;
                            fade_object.minimum = 1;
                            fade_object.Play();
                        }
                        
                    }
                }
            }
        }
        

		if (!hover_once)
        {
            if (p_emitter_fx != null)
            {
                p_emitter_fx.Emit();
            }
            hover_once = true;
			
            // The hover-sound gate closes on first hover unless hover is muted and the sound name
            // is empty. Update reopens it one second after the last OnMouseEnter.
            if (allow_hover_sound)
            {
                if (!mute_hover)
                {
                    allow_hover_sound = false;
                }
                else
                {
                    if (hover_sound_name_to_play != string.Empty)
                    {
                        allow_hover_sound = false;
                    }
                }
            }
        }
		
        state_hover = true;
        
        
    }
    public void SetHoverState (bool value) {
        state_hover = value;

    }

    private bool button_enabled = true;
    /// <summary>
    /// Changes the flag, and swaps N's texture only when the value actually changes and both
    /// textures are assigned. SetEnabled sets the flag without touching textures.
    /// </summary>
    public void EnableButton(bool value)
    {
        if (button_enabled == value) return;
        button_enabled = value;

        if (texture_normal != null && texture_disabled != null)
        {
            if (button_enabled)
            {
                child_normal.renderer.material.mainTexture = texture_normal;
            }
            else
            {
                child_normal.renderer.material.mainTexture = texture_disabled;
            }
        }
    }

    public void SetEnabled(bool en)
    {
        button_enabled = en;
    }

    void OnMouseExit()
    {
        if (!button_enabled) return;
        hover_once = false;
        state_hover = false;
        state_pressed = false;

        if (use_level_hint)
        {
            // A UnityEngine.Object converts to false once destroyed, so a hint already removed by
            // its fade is skipped.
            if (create_hint) 
            {
                entered_new = true;

                Renderer hint_renderer = create_hint.GetComponentInChildren<Renderer>();
                if (hint_renderer != null)
                {
                    FadeObject fade_object = hint_renderer.gameObject.GetComponent<FadeObject>();
                    fade_object.speed = 1;
                    fade_object.flipflop = false;
                    // Fades from the current alpha toward 0 with destroy_parent_after_fade on;
                    // entered_new lets a quick return reverse it.
                    fade_object.destroy_parent_after_fade = true;
                    fade_object.maximum = fade_object.CurrentAlpha;
                    fade_object.minimum = 0;
                    fade_object.Play();
                }
            }

            curr_time_for_hint = time_for_hint;
        }
        
    }

    void OnMouseEnter()
    {
        hov_counter = 0;
    }

    void OnMouseDown()
    {

        if (!enabled) return;

        if (!button_enabled) return;

        if (child_pressed != null)
        {
            child_pressed.renderer.enabled = true;
        }

        // Only the first down event of a cycle counts. Further clicks while the pressed animation
        // runs emit no particles and do not restart it.
        if (!state_pressed)
        {
            state_pressed = true;
            state_pressed_once = true;
			start_time = Time.time;

            if (p_emitter_fx_pressed != null)
            {
                p_emitter_fx_pressed.Emit();
            }

            if (p_emitter_fx_pressed_global != null)
            {
                p_emitter_fx_pressed_global.Emit();
            }
		}
    }

    public void TempResetPressedState()
    {
        state_pressed_once = false;
    }
    /// <summary>
    /// Reports the latched press, but returns false while disabled; the latch itself is kept.
    /// </summary>
    public bool ButtonDown()
    {
        if (!button_enabled) return false;
        return state_pressed_once;
    }

    void OnEnable()
    {
        // On the first enable this runs before Start, so child_hover is still null and only the
        // timer reset and UpdateFlag happen.
        curr_time_for_hint = time_for_hint;

        if (child_hover != null)
        {
            StopAllCoroutines();

            Color ccc = child_hover.renderer.material.GetColor("_Color");
            ccc.a = 0;
            child_hover.renderer.material.SetColor("_Color", ccc);
        }


        //new level flag hints
        UpdateFlag();
    }

    IEnumerator HPFix()
    {
        hp_fix_timer = 0;
        // Counts hp_fix_timer up to 1 over about a second of frames; until then SetChildRenderer
        // never hides a renderer.
        while (hp_fix_timer < 1)
        {
            hp_fix_timer += Time.deltaTime;
            yield return 0;
        }
        yield break;
    }

    public void FixHover()
    {
        // Invoke with a zero delay runs FixHoverDelayed later from Unity's invoke queue instead of
        // inside the caller.
        Invoke("FixHoverDelayed", 0);
    }

    void FixHoverDelayed()
    {
        // Clears every state flag, including the ButtonDown latch. It zeroes H and P alpha without
        // disabling their renderers; SetChildRenderer may hide them later.
        StopAllCoroutines();

        hover_once = false;
        state_hover = false;
        state_pressed = false;
        state_pressed_once = false;

        Color c = Color.white;
        if (child_hover != null)
        {
            c = child_hover.renderer.material.GetColor("_Color");
            c.a = 0;
            child_hover.renderer.material.SetColor("_Color", c);
        }

        if (child_pressed != null)
        {
            c = child_pressed.renderer.material.GetColor("_Color");
            c.a = 0;
            child_pressed.renderer.material.SetColor("_Color", c);


        }
    }

    void AdjustAlpha(Transform alpha_target, float alpha_value)
    {
        if ((Application.isEditor) && !(Application.isPlaying)) return;

        if (alpha_target == null) return;

        Color cCurrentColour = alpha_target.renderer.material.GetColor("_Color");
        cCurrentColour.a = alpha_value;
        alpha_target.renderer.material.SetColor("_Color", cCurrentColour);
        if (alpha_value == 0)
        {
            alpha_target.renderer.enabled = false;
        }
        else
        {
            alpha_target.renderer.enabled = true;
        }
    }

    void AdjustAlphaLerp(Transform alpha_target, float alpha_value, float alpha_speed)
    {
        AdjustAlphaLerp(alpha_target, alpha_value, alpha_speed, false);


    }
    void AdjustAlphaLerp(Transform alpha_target, float alpha_value, float alpha_speed, bool pingpong)
    {
        if ((Application.isEditor) && !(Application.isPlaying)) return;

        if (alpha_target == null) return;

        Color cCurrentColour = alpha_target.renderer.material.GetColor("_Color");
        Color cNewColour = cCurrentColour;

        cNewColour.a = alpha_value;
        if (pingpong)
        {
            AdjustAlphaPingPongCor(alpha_target, cCurrentColour, cNewColour, alpha_speed, start_time);
        }
        else
        {
            // Steps stop once within 0.05 of the goal, so alpha settles near it, not on it. With
            // speed 1 and a 0.02 s frame, alpha goes from 0 to 0.02, then rises in ever smaller
            // steps until it reaches 0.95 or more.
            if (!(Mathf.Abs(cCurrentColour.a - cNewColour.a) < 0.05f))
            {
                Color temp_lerp = Color.Lerp(cCurrentColour, cNewColour, alpha_speed * Time.deltaTime);
                alpha_target.renderer.material.SetColor("_Color", temp_lerp);
            }
            else
            {
                return;
            }
        } 
    }

    IEnumerator AdjustAlphaLerpCor(Transform alpha_target, Color a, Color b, float lerp_speed)
    {
        Color temp_lerp = Color.Lerp(a, b, lerp_speed * Time.deltaTime);
        alpha_target.renderer.material.SetColor("_Color", temp_lerp);
        yield return 0;
    }

    /// <summary>
    /// Applies one step per call at a rate of pressed_speed per second; Update drives it every
    /// frame while pressed.
    /// </summary>
    void AdjustAlphaPingPongCor(Transform alpha_target, Color a, Color b, float lerp_speed, float start_time)
    {
        if (!enabled) return;

        Color temp = Color.magenta;

        float from = a.a;
        float to = b.a;

        float pinged;

        // Phase one lerps toward the target alpha and phase two toward 0, both starting from the
        // current alpha. With pressed_speed 1 and 0.02 s frames, rising from 0 past 0.9 takes
        // about 115 frames.
        if (!pingpong_switch)
        {
            pinged = Mathf.Lerp(from, to, Time.deltaTime * pressed_speed);        
        }
        else 
        {
            pinged = Mathf.Lerp(from, 0, Time.deltaTime * pressed_speed);
        }

        temp = a;
        temp.a = pinged;

        alpha_target.renderer.material.SetColor("_Color", temp);
        
        //if have pingponged from 0 to 1 - restart to ping pong
        if (alpha_target == child_pressed)
        {
            // Only the pressed overlay flips phases, at 0.9 on the way up and 0.1 on the way down.
            // Reaching 0.1 raises state_pressed_finished, which Update turns into clearing
            // state_pressed.
            if (temp.a > 0.9 && !pingpong_switch)
            {
                pingpong_switch = true;
                start_time = Time.time;
            }    
        }
        

        //if have pingponged da full cycle (0->1 and 1->0)
        
        if (alpha_target == child_pressed)
        {
            if (temp.a < 0.1f && pingpong_switch)
            {
                state_pressed_finished = true;
                pingpong_switch = false;
            } 
        }
    }

    void Update()
    {
        if (!button_enabled) state_hover = false;

        if (!allow_hover_sound)
        {
            hov_counter += Time.deltaTime;
            if (hov_counter > (1.0f))
            {
                AllowHoverSound();
            }
        }
        
        // Pressed wins over hover, and hover over normal. Each branch sets the goal alpha of N, H
        // and P; the divisors make the losing parts fade slower than the leading one.
        if (state_pressed)
        {
            AdjustAlphaLerp(child_hover, 1, (pressed_speed) / 3);
			AdjustAlphaLerp(child_normal, 0, (pressed_speed) / 5);
            AdjustAlphaLerp(child_pressed, 1, pressed_speed, true);

            
            if (state_pressed_finished)
            {
                state_pressed_finished = false;
                state_pressed = false;
            }
            
        }
        else if (state_hover)
        {
            AdjustAlphaLerp(child_hover, 1, (hover_speed));
            AdjustAlphaLerp(child_normal, 0, (hover_speed) / 5);
            AdjustAlphaLerp(child_pressed, 0, (hover_speed) / 5);
        }
        else
        {
            AdjustAlphaLerp(child_normal, 1, (hover_speed));
            AdjustAlphaLerp(child_hover, 0, (hover_speed) / 5);
            AdjustAlphaLerp(child_pressed, 0, (hover_speed) / 5);
        }
            
        set_child_counter += Time.deltaTime;
        // Every half second, renderers whose alpha is at most 0.03 are hidden (once hp_fix_timer
        // has reached 1) and all others are shown, because the fades above change only alpha.
        if (set_child_counter > 0.5f)
        {
            SetChildRenderer(child_normal);
            SetChildRenderer(child_hover);
            SetChildRenderer(child_pressed);
            set_child_counter = 0;
        }

        
    }

    void SetChildRenderer(Transform _child)
    {
        if (_child == null) return;
        if (_child.renderer.material.color.a <= 0.03f)
        {
            if (hp_fix_timer < 1) return;
            _child.renderer.enabled = false;
            return;
        }
        _child.renderer.enabled = true; 
    }
}

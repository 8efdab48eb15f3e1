/*
 * Runs a clickable magic button that stores mana and shows its state through layered overlays.
 * Start finds the sibling children under this object's parent (normal, hover, second hover,
 * pressed and oil layers, particle effects, mana bar and light), tints them and hides the
 * overlays; Update then relies on those cached fields. Each frame Update auto-fills mana, fades
 * overlays toward the state that OnMouseOver, OnMouseDown and OnMouseExit set, animates the mana
 * bar and light, and, once mana reaches the current cost, enables the button, plays timed sounds
 * and shakes it. All mana changes pass through ManaCount, which clamps to 0..max_mana_count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MagicButton : MonoBehaviour {
    public float hover_speed = 22.0f;
    /// <summary>
    /// pressed_speed is also read directly inside AdjustAlphaPingPongCor with Time.deltaTime, so
    /// the rate passed as lerp_speed does not change the ping-pong step.
    /// </summary>
    public float pressed_speed = 25.0f;

    private bool state_hover = false;
    private bool state_pressed = false;
    /// <summary>
    /// Latched true by a click and read by ButtonDown; unlike state_pressed it is not cleared when
    /// the press animation ends, only by TempResetPressedState.
    /// </summary>
    private bool state_pressed_once = false;

    /// <summary>
    /// Target alpha of the H2 layer while hovered or pressed; the H layer always goes to 1.
    /// </summary>
    public float h2_alpha = 0.5f;

	// Use this for initialization
	void Start () {
        // The scene must contain an object named "Language", otherwise lang is null and
        // GetComponent throws.
        GameObject lang = GameObject.Find ("Language");
				language_manager = lang.GetComponent<LanguageManager> ();

        // Layers are looked up under the parent, so the N, H, H2, P and oil objects must be
        // siblings of this object.
        child_normal = base.transform.parent.Find("N");
        child_hover = base.transform.parent.Find("H");
        child_hover_2 = base.transform.parent.Find("H2");
        // H2 takes tint_color here, but its alpha is zeroed below, so only the colour survives
        // until hover.
        child_hover_2.renderer.material.SetColor("_Color", tint_color);

        child_pressed = base.transform.parent.Find("P");
        child_oil = base.transform.parent.Find("oil");

        Transform tf = base.transform.parent.Find("button_fx_magic_up");
        button_fx_magic_up = (ParticleEmitter)tf.GetComponent( typeof(ParticleEmitter));
        // Each effect is cached for later Emit calls and has its colour animation retinted to its
        // own colour field.
        SetTintColorForEffect(tf, fx_magic_up_color);
        
        tf = base.transform.parent.Find("button_fx_pressed_magic");
        button_fx_pressed_magic = (ParticleEmitter)tf.GetComponent(typeof(ParticleEmitter));
        SetTintColorForEffect(tf, fx_pressed_magic_color);

        tf = base.transform.parent.Find("button_fx_magic_in");
        button_fx_magic_in = (ParticleEmitter)tf.GetComponent(typeof(ParticleEmitter));
        SetTintColorForEffect(tf, fx_magic_in_color);

        Transform tf_mana = base.transform.parent.Find("mana");
        Transform tf_mana_tx = tf_mana.Find("mana_tx");
        // The mana bar texture and the light share tint_color, so one colour drives the whole
        // button.
        tf_mana_tx.renderer.material.SetColor("_Color", tint_color);

        Transform tf_light = tf_mana.Find("light");
        Transform tf_light_tx = tf_light.Find("light");
        light_mat = tf_light_tx.renderer.material;
        Color col = tint_color;
        // The light starts fully transparent and only brightens as Update raises its alpha with
        // the fill level.
        col.a = 0.0f;
        light_mat.SetColor("_Color", col);

        SetOil();

        AdjustAlpha(child_hover, 0.0f);
        AdjustAlpha(child_hover_2, 0.0f);
        AdjustAlpha(child_pressed, 0.0f);

        // mana_count starts at -1, so this assignment always counts as a change; with
        // last_mana_count at -10, Update animates the bar up from -10 to 0 on the first frames.
        ManaCount = 0;
        TweakRenderer(child_pressed, false);
        TweakRenderer(child_hover, false);
        TweakRenderer(child_hover_2, false);

        curr_time_for_hint = time_for_hint;

        // Random delay before the first "magic_button_full" sound once the button becomes
        // affordable.
        full_fill_button_time = Random.Range(min_full_fill_button_time, max_full_fill_button_time);

        SetCurrentMagicCost(false);
	}

	void Update () {
        // A disabled button skips all animation, filling and shaking.
        if(!button_enabled) return;

        // Auto-fill is paused while Level.magic_mode is set and stops at max_mana_count.
        if (auto_fill && !Level.magic_mode)
        {
            if (ManaCount < max_mana_count)
            {
                // fill_time grows by auto_fill_speed per second of game time and yields one mana
                // each time it passes 10; with auto_fill_speed 10 that is about one mana per
                // second, so 0 to 30 takes about 30 seconds.
                fill_time += Level.game_delta_time * auto_fill_speed;
                if (fill_time > 10.0f)
                {
                    fill_time = 0.0f;
                    AddMana(1, false);
                }
            }
        }

	    if (state_pressed)
        {
            // While pressed, the hover layers rise at a third of pressed_speed and the pressed
            // layer runs the ping-pong fade.
            AdjustAlphaLerp(child_hover, 1.0f, pressed_speed / 3);
            AdjustAlphaLerp(child_hover_2, h2_alpha, pressed_speed / 3);
            // StartCoroutine runs the coroutine synchronously up to its first yield, so each frame
            // performs one ping-pong step.
            AdjustAlphaLerp(child_pressed, 1.0f, pressed_speed, true);

            // The ping-pong coroutine sets state_pressed_finished when the pressed layer has faded
            // back out; clearing state_pressed returns control to the hover or idle branch next
            // frame.
            if (state_pressed_finished)
            {
                state_pressed_finished = false;
                state_pressed = false;
            }
        }
        else
        {
            if (state_hover)
            {
                AdjustAlphaLerp(child_hover, 1.0f, hover_speed);
                AdjustAlphaLerp(child_hover_2, h2_alpha, hover_speed);
                // Fading out uses a fifth of hover_speed, so layers disappear more slowly than
                // they appear.
                AdjustAlphaLerp(child_pressed, 0.0f, hover_speed / 5);
            }
            else
            {
                {
                    AdjustAlphaLerp(child_hover, 0.0f, hover_speed / 5);
                    AdjustAlphaLerp(child_hover_2, 0.0f, hover_speed / 5);
                    AdjustAlphaLerp(child_pressed, 0.0f, hover_speed / 5);
                }
            }
        }


        //light
        if (last_mana_count != mana_count)
        {
            // mana_change_time is used as the Lerp factor and grows with real time, so the bar
            // moves faster over time; since Mathf.Lerp clamps its factor, after one second
            // last_mana_count equals mana_count exactly and this branch stops.
            mana_change_time += Time.deltaTime;
            last_mana_count = Mathf.Lerp(last_mana_count, mana_count, mana_change_time);
            // The AnimatedTexture is searched among the parent's children each frame; a missing
            // one only skips the bar offset.
            AnimatedTexture mana_anim = (AnimatedTexture)base.transform.parent.GetComponentInChildren(typeof(AnimatedTexture));
            float perc = last_mana_count * 100.0f / max_mana_count;
            if (mana_anim != null)
                mana_anim.y_offset = (int)((perc / 100 * 54) - 22);

            Color col = tint_color;
            if (enable_magic)
            {
                // Light alpha scales with fill; at 50 percent it is 0.5 * 0.75 = 0.375 when
                // enabled, or 0.5 * 0.3 = 0.15 when disabled.
                col.a = perc / 100 * light_mat_alpha;
                light_mat.SetColor("_Color", col);
            }
            else
            {
                col.a = perc / 100 * light_mat_alpha_disabled;
                light_mat.SetColor("_Color", col);
            }

            if (button_fx_magic_up != null && last_mana_count == mana_count)
            {
            }
        }
        else
        {
            // Reset so the next mana change starts its Lerp from factor zero.
            mana_change_time = 0;
        }

        // The button is affordable once mana reaches curr_magic_cost, which SetCurrentMagicCost
        // may have halved.
        if (mana_count >= curr_magic_cost)
        {
            // Repeating random timer: every min_full_fill_button_time..max_full_fill_button_time
            // seconds of game time the "full" sound plays, unless the button is oiled.
            full_fill_button_time -= Level.game_delta_time;
            if (full_fill_button_time < 0.0f)
            {
                if (!is_oil)
                {
                    Level.sound_control.PlaySound("magic_button_full", transform.position, null);
                }

                full_fill_button_time = Random.Range(min_full_fill_button_time, max_full_fill_button_time);
            }

            // enable_magic acts as an edge flag, so the rise effect and enable sound fire once per
            // transition into the affordable state.
            if (enable_magic == false && !is_oil)
            {
                button_fx_magic_up.Emit();

                Level.sound_control.PlaySound("magic_button_enable", base.transform.parent.transform.position, null);

                enable_magic = true;
            }

            // The second timer only counts while not shaking and not oiled; when it expires it
            // plays its sound, rearms, and starts a shake from the saved local position.
            if (!button_shake && !is_oil)
            {
                full_fill_button_time_2 -= Level.game_delta_time;
            }

            if (full_fill_button_time_2 < 0)
            {
                if (!is_oil)
                {
                    Level.sound_control.PlaySound("magic_button_full_2", transform.position, null);
                }

                full_fill_button_time_2 = Random.Range(min_full_fill_button_time_2, max_full_fill_button_time_2);

                button_shake = true;
                curr_shake_time = shake_time;
                save_transform_position = base.transform.parent.transform.localPosition;
            }

        }
        else
        {
            // Dropping below the cost rearms the second timer, so the shake countdown restarts
            // each time the button becomes affordable again.
            full_fill_button_time_2 = Random.Range(min_full_fill_button_time_2, max_full_fill_button_time_2);
            enable_magic = false;
        }

        if (is_oil)
        {
            // Oil overrides the enabled or disabled texture.
            child_normal.renderer.material.mainTexture = oil_texture;
        }
        else
        {
            if (enable_magic)
                child_normal.renderer.material.mainTexture = normal_texture;
            else
                child_normal.renderer.material.mainTexture = disabled_texture;
        }

        // Layers not currently wanted are hidden once their alpha has faded to 0.05 or below, so
        // invisible quads stop drawing.
        if(!state_pressed)
            TweakRenderer(child_pressed);
        if (!state_hover)
        {
            TweakRenderer(child_hover);
            TweakRenderer(child_hover_2);
        }

        if (button_shake)
        {
            curr_shake_time -= Time.deltaTime;
            if (curr_shake_time < 0.0f) curr_shake_time = 0.0f;
            // The shake amplitude follows a sine over the shake, peaking halfway; with shake_time
            // 0.5 and 0.25 seconds left, a is 1 and each axis offset is drawn from -3..6 with the
            // defaults.
            float a = Mathf.Sin(Mathf.PI * curr_shake_time / shake_time);
            // Floor of 0.05 keeps a small jitter at the very start and end of the shake.
            if (a <= 0.05f) a = 0.05f;
            float min_shake_enh = min_shake * a;
            float max_shake_enh = max_shake * a;

            // Swapping keeps the Random.Range bounds ordered when min_shake is larger than
            // max_shake.
            if (min_shake_enh > max_shake_enh)
            {
                float temp = max_shake_enh;
                max_shake_enh = min_shake_enh;
                min_shake_enh = temp;
            }
            base.transform.parent.transform.localPosition = save_transform_position + new Vector3(Random.Range(-min_shake_enh, max_shake_enh), 0, Random.Range(-min_shake_enh, max_shake_enh));

            if (curr_shake_time <= 0.0f)
            {
                // Restores the exact saved position so random offsets never accumulate.
                base.transform.parent.transform.localPosition = save_transform_position;
                button_shake = false;
            }
        }
	}

    void OnMouseOver()
    {
        // The cursor change here runs even for a disabled or pressed button when GameLoop reports
        // this as the magic button.
        if(GameLoop.IsThisMagicButton(this))
            Level.mouse_cursor.CursorID = 4;

        if (!button_enabled || state_pressed) return;
             
        if (enable_magic && !is_oil)
            Level.mouse_cursor.CursorID = 4;

        // Hover visuals and hints only appear on an affordable, non-oiled button.
        if (!enable_magic || is_oil)
            return;

        GameLoop.cursor_on_magic_colb = true;

        // The hint delay counts down only while the cursor stays over the button; OnMouseExit
        // resets it.
        curr_time_for_hint -= Level.game_delta_time;
        if (curr_time_for_hint <= 0.0f)
        {
            if (hint != null)
            {
                if (create_hint == null)
                {
                    create_hint = (GameObject)Instantiate(hint, this.transform.position + hint_offset, Quaternion.identity);
                    // Pushing the timer far out keeps the hint from being created again until
                    // OnMouseExit resets it.
                    curr_time_for_hint = 10000000.0f;
                }
                //use special label for magicbutton hints 
                if (LanguageManager.GetLang() == "English")
                {

                }
                else
                {
                    if (language_manager != null)
                    {

                        // Instantiated objects carry a "(Clone)" suffix, so the prefab's name
                        // selects which localized texture replaces the hint's "hint" child
                        // texture.
                        switch	(create_hint.name) {
                            case	"pf_hint_chain(Clone)":
                                create_hint.transform.Find ("hint").renderer.material.mainTexture = language_manager.button_textures [29];
                                break;
                            case	"pf_hint_bomb(Clone)":
                                create_hint.transform.Find ("hint").renderer.material.mainTexture = language_manager.button_textures [30];
                                break;
                            case	"pf_hint_clone(Clone)":
                                create_hint.transform.Find ("hint").renderer.material.mainTexture = language_manager.button_textures [31];
                                break;
                            case	"pf_hint_gift(Clone)":
                                create_hint.transform.Find ("hint").renderer.material.mainTexture = language_manager.button_textures [32];
                                break;
                            case	"pf_hint_impuls(Clone)":
                                create_hint.transform.Find ("hint").renderer.material.mainTexture = language_manager.button_textures [33];
                                break;
                            case	"pf_hint_teleport(Clone)":
                                create_hint.transform.Find ("hint").renderer.material.mainTexture = language_manager.button_textures [34];
                                break;
                            case	"pf_hint_earth(Clone)":
                                create_hint.transform.Find ("hint").renderer.material.mainTexture = language_manager.button_textures [35];
                                break;
                            case	"pf_hint_tile(Clone)":
                                create_hint.transform.Find ("hint").renderer.material.mainTexture = language_manager.button_textures [36];
                                break;
                        }
                    } else {
                            Debug.Log ("language manager is null!");
                    }
                }
            }
            else
            {
                curr_time_for_hint = 10000000.0f;

                // With no hint prefab, the dialogue hint is shown only when Level reports a
                // positive number for this button's purpose, and that number minus one is passed
                // on.
                int need_magic_for_hint = Level.GetMagicBlockNumber(purpose_in_menu);
                if (need_magic_for_hint > 0)
                    Level.dialogue_script.ShowHint(this.transform.position + hint_offset, purpose_in_menu, 2.0f, need_magic_for_hint - 1);
            }
        }

        state_hover = true;
        // Renderers are shown at once so Update's fade-in is visible.
        TweakRenderer(child_hover, true);
        TweakRenderer(child_hover_2, true);
    }

    public void EnableButton(bool _enabled)
    {
        button_enabled = _enabled;

        // Every MeshRenderer under the parent is toggled, which shows or hides the whole button,
        // including the oil layer.
        MeshRenderer[] fl = gameObject.transform.parent.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer p in fl)
        {
            p.enabled = _enabled;
        }

        if (_enabled)
        {
            this.enabled = true;
            // Reapplies the oil layer, since enabling every renderer above would otherwise show it
            // regardless of is_oil.
            SetOil();
        }
        else
        {
            this.enabled = false;
        }
    }

    void SetOil()
    {
        // Buttons without an oil child or renderer are left untouched.
        if (child_oil == null || child_oil.renderer == null)
            return;


        if (is_oil)
        {
            AdjustAlpha(child_oil, 1.0f);
            child_oil.renderer.enabled = true;

        }
        else
        {
            AdjustAlpha(child_oil, 0.0f);
            child_oil.renderer.enabled = false;
        }
    }

    public bool IsEnableMagic()
    {
        // With auto_fill on, an enabled button reports true whatever its mana.
        return (enable_magic || (auto_fill && button_enabled));
    }

    void OnMouseExit()
    {
        if (create_hint)
        {
            // The hint fades from its current alpha to zero and then destroys its parent object.
            FadeObject fo = create_hint.GetComponentInChildren<FadeObject>();
            fo.destroy_parent_after_fade = true;
            fo.maximum = fo.CurrentAlpha;
            fo.minimum = 0.0f;
            fo.Play();
        }
        // The hint delay depends on the level read in ResetMana: below 30 uses time_for_hint,
        // 30..44 uses time_for_hint_2, 45 and above time_for_hint_3; level 40 gives 1.5 seconds.
        if (current_level < 30)
            curr_time_for_hint = time_for_hint;
        else if (current_level < 45)
            curr_time_for_hint = time_for_hint_2;
        else
            curr_time_for_hint = time_for_hint_3;

        // A disabled or oiled button keeps its hover and press flags on exit.
        if (!button_enabled || is_oil) return;

        state_hover = false;
        state_pressed = false;
    }

    /// <summary>
    /// Set by every click on the button, before any of OnMouseDown's checks can return.
    /// </summary>
    public bool hit_in_button = false;
    int save_mana_count = 0;
    public void ResetMana()
    {
        // Snapshots the current mana so SetSaveManaCount can restore it later.
        save_mana_count = ManaCount;
        enable_in_tutorial = true;

        current_level = InsertHighScore.GetLastLevelEasy();
    }

    public void SetSaveManaCount()
    {
        ManaCount = save_mana_count;
    }

    void OnMouseDown()
    {
        hit_in_button = true;

        // Clicks count only when the level is not waiting for a right click and the button is
        // enabled, affordable, not oiled and allowed in the tutorial.
        if (Level.wait_right_click || !button_enabled || !enable_magic || is_oil || !enable_in_tutorial)
            return;

        // A click during an ongoing press is ignored, so the press animation cannot restart.
        if (!state_pressed)
        {
            state_hover = false;
            state_pressed = true;
		    state_pressed_once = true;
            // Recorded as the start of this press and passed to the ping-pong coroutine.
            start_time = Time.time;
            Level.mouse_cursor.CursorID = 1;
            if (button_fx_pressed_magic != null)
                button_fx_pressed_magic.Emit();
            TweakRenderer(child_pressed, true);
        }
    }

    public void TempResetPressedState()
    {
		state_pressed_once = false;
    }

    public bool ButtonDown()
    {
        if (!button_enabled) return false;
        // A disabled button never reports a press, even if state_pressed_once is still latched.
        return state_pressed_once;
    }

    public float min_full_fill_button_time = 10.0f;
    public float max_full_fill_button_time = 20.0f;

    public float min_full_fill_button_time_2 = 45.0f;
    public float max_full_fill_button_time_2 = 60.0f;

    public float shake_time = 0.5f;
    public float min_shake = 3.0f;
    public float max_shake = 6.0f;

    /// <summary>
    /// Both timers count down in Level.game_delta_time seconds and are rearmed with Random.Range
    /// over their min and max fields.
    /// </summary>
    float full_fill_button_time;
    float full_fill_button_time_2;

    bool button_shake;
    float curr_shake_time;
    Vector3 save_transform_position;

    public bool enable_magic;
    public Color tint_color;
    public Texture2D normal_texture;
    public Texture2D disabled_texture;
    public Texture2D oil_texture;
    public string purpose_in_menu;
    bool is_oil;

    public bool IsOil
    {
        get
        {
            return is_oil;
        }
        set
        {
            // A disabled button can never become oiled; any assignment is forced to false.
            if (!button_enabled)
                value = false;

            // Unchanged values return early so SetOil runs only on real transitions.
            if (is_oil == value)
                return;

            is_oil = value;
            SetOil();
        }
    }

    Transform child_normal;
    Transform child_hover;
    Transform child_hover_2;
    Transform child_pressed;
    Transform child_oil;
    Transform child_fx;
    Transform child_fx_pressed;
    Transform child_fx_pressed_global;

    ParticleEmitter button_fx_magic_up;
    ParticleEmitter button_fx_pressed_magic;
    ParticleEmitter button_fx_magic_in;

    public GameObject hint;
    GameObject create_hint;

    public Color fx_magic_get_color;
    public Color fx_magic_up_color;
    public Color fx_pressed_magic_color;
    public Color fx_magic_in_color;

    void SetTintColorForEffect(Transform _effect, Color _color)
    {
        // Only the RGB of the five colour keys is replaced, keeping each key's alpha so the
        // particle fade profile stays; writing the array back through the property gives the
        // animator the change.
        ParticleAnimator pa = (ParticleAnimator)_effect.GetComponent(typeof(ParticleAnimator));
        if (pa != null)
        {
            Color[] cs = pa.colorAnimation;

            cs[0].r = _color.r;
            cs[0].g = _color.g;
            cs[0].b = _color.b;
            cs[1].r = _color.r;
            cs[1].g = _color.g;
            cs[1].b = _color.b;
            cs[2].r = _color.r;
            cs[2].g = _color.g;
            cs[2].b = _color.b;
            cs[3].r = _color.r;
            cs[3].g = _color.g;
            cs[3].b = _color.b;
            cs[4].r = _color.r;
            cs[4].g = _color.g;
            cs[4].b = _color.b;

            pa.colorAnimation = cs;
        }
    }

    void AdjustAlpha(Transform alpha_target, float alpha_value)
    {
        // Only alpha changes; the material's RGB tint is kept.
        Color col = alpha_target.renderer.material.GetColor("_Color");
        col.a = alpha_value;
        alpha_target.renderer.material.SetColor("_Color", col);
    }

    float start_time;
    bool pingpong_switch = false;

    void AdjustAlphaLerp(Transform alpha_target, float alpha_value, float alpha_speed)
    {
        AdjustAlphaLerp(alpha_target, alpha_value, alpha_speed, false);
    }

    void AdjustAlphaLerp(Transform alpha_target, float alpha_value, float alpha_speed, bool pingpong)
    {
        // Reads the material colour, so the layer's current alpha is the Lerp start.
        Color a = alpha_target.renderer.material.color;
        Color b = a;
        b.a = alpha_value;

        if (pingpong)
        {
            StartCoroutine(AdjustAlphaPingPongCor(alpha_target, a, b, alpha_speed, start_time));
        }
        else
        {      
            if(a != b)
            {
                // Each frame closes the fraction alpha_speed * game_delta_time of the remaining
                // gap; with speed 22 at 0.02 seconds per frame that is 44 percent, an ease-out
                // toward the target.
                Color temp = Color.Lerp(a, b, alpha_speed * Level.game_delta_time);
                alpha_target.renderer.material.color = temp;
            }
        }
    }

    IEnumerator AdjustAlphaLerpCor(Transform alpha_target, Color a, Color b, float lerp_speed)
    {
        Color temp = Color.Lerp(a, b, lerp_speed * Time.deltaTime);
        alpha_target.renderer.material.SetColor("_Color", temp);
        yield return 0;
    }

    IEnumerator AdjustAlphaPingPongCor(Transform alpha_target, Color a, Color b, float lerp_speed, float start_time)
    {
        // While the left button is held and the layer is already above 0.9 alpha, the step does
        // nothing, holding the pressed layer lit.
        if (Input.GetMouseButton(0) && a.a > 0.9f)
        {
        }
        else
        {
            Color temp = Color.magenta;
            float a1 = a.a;
            float a2 = b.a;

            float a_result;
            if (!pingpong_switch)
            {
                // pingpong_switch chooses the phase: rising toward the target, then, after passing
                // 0.9, falling toward zero.
                a_result = Mathf.Lerp(a1, a2, Time.deltaTime * pressed_speed);
            }
            else
            {
                a_result = Mathf.Lerp(a1, 0.0f, Time.deltaTime * pressed_speed);
            }
            temp = a;
            temp.a = a_result;
            alpha_target.renderer.material.SetColor("_Color", temp);

            // Only the pressed layer drives the phase switch and the finish signal that Update
            // consumes.
            if (alpha_target == child_pressed)
            {
                if (temp.a > 0.9 && pingpong_switch == false)
                {
                    pingpong_switch = true;
                    start_time = Time.time;
                }

                if (temp.a < 0.1f && pingpong_switch == true)
                {
                    state_pressed_finished = true;
                    pingpong_switch = false;
                }
            }
        }
		yield return 0;
    }


    void TweakRenderer(Transform t)
    {
        if (t != null)
        {
            // Alpha of 0.05 or less counts as invisible and disables the renderer.
            if (t.renderer.material.GetColor("_Color").a <= 0.05f)
            {
                t.renderer.enabled = false;
            }
            else
            {
                t.renderer.enabled = true;
            }
        }
    }

    void TweakRenderer(Transform t, bool state)
    {
        if (t != null && t != null)
            t.renderer.enabled = state;
    }

    int curr_magic_cost;
    public int magic_cost = 10;

    public void SetCurrentMagicCost(bool is_artefact)
    {
        // Integer division rounds down, so a cost of 10 becomes 5 and 11 also becomes 5.
        if (is_artefact)
            curr_magic_cost = magic_cost / 2;
        else
            curr_magic_cost = magic_cost;
    }

	  bool state_pressed_finished = false;

    #region Mana
    private int mana_count = -1;
    public int max_mana_count = 30;
    public bool auto_fill = true;
    public float auto_fill_speed = 10.0f;

    // Add mana
    public int ManaCount
    {
        get {
            return mana_count;
        }
        set
        {
            // Values clamp to 0..max_mana_count; with max 30, setting 35 stores 30 and setting -4
            // stores 0.
            if (value < 0)
                value = 0;
            if (value > max_mana_count)
                value = max_mana_count;

            // A real change resets mana_change_time so Update's bar and light Lerp starts again.
            if (value != mana_count)
            {
                mana_change_time = 0;
                mana_count = value;
            }
        }
    }

    public void AddMana(int _count, bool _play_sound)
    {
        // Extra mana beyond max_mana_count is dropped by the setter; the intake effect still
        // emits.
        ManaCount = mana_count + _count;
        if (button_fx_magic_in != null)
            button_fx_magic_in.Emit();

        if (_play_sound)
        {
            Level.sound_control.PlaySound("magic_button_add_mana1", this.transform.parent.transform.position, null);
            Level.sound_control.PlaySound("magic_button_add_mana2", this.transform.parent.transform.position, null);
        }
    }

    public bool GetMana(int _count)
    {
        // All or nothing: without enough mana nothing is taken and false is returned.
        if (mana_count < _count)
            return false;

        ManaCount = mana_count - _count;
        return true;
    }

    public bool GetManaForMagic()
    {
        // Takes the current cost, halved or not according to the last SetCurrentMagicCost call.
        return GetMana(curr_magic_cost);
    }

    public void ReturnMana()
    {
        // Refunds whatever the cost is now, through AddMana, without sound.
        AddMana(curr_magic_cost, false);
    }


    private Material light_mat;
    private float mana_change_time = 0.0f;
    #endregion

    #region other
    private LanguageManager language_manager;

    public bool enable_in_tutorial = true;

    float fill_time = 0.0f;

    /// <summary>
    /// Starts below any valid count so the first Update always animates the bar.
    /// </summary>
    private float last_mana_count = -10f;

    [SerializeField]
    private Vector3 hint_offset = Vector3.zero;
    [SerializeField]
    private float time_for_hint = 1.0f;
    [SerializeField]
    private float time_for_hint_2 = 1.5f;
    [SerializeField]
    private float time_for_hint_3 = 2.0f;

    private float curr_time_for_hint = 0.0f;

    private bool button_enabled = true;
    private int current_level = 0;

    static	private	Dictionary<string, int>	hz = new Dictionary<string, int>();

    #endregion


    [SerializeField]
    float light_mat_alpha = 0.75f;
    [SerializeField]
    float light_mat_alpha_disabled = 0.3f;
    #region NotUsed
    float delta_time = 0;

    #endregion
}

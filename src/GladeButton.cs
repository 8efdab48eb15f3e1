/*
 * Drives one button in a scrolling row of buyable glade objects: its position along the row, its
 * fading, its scaling and its buy or sell toggle. UpdatePosition moves the button with
 * button_index 1 by GladeLogic.x_position_offset and publishes its position in the static
 * first_button_position. Every other button places itself at 40-unit steps from that value, so the
 * lead button must be updated first in a frame to keep the row in step. Update animates alpha,
 * scale, emission colour and the two particle effects from the flags that the mouse handlers set.
 * OnMouseDown moves the price between the button and GladeLogic.money_count, then
 * GladeLogic.ButtonTexturesUpdate lets TexturesUpdate swap in a grayscale texture when the price
 * is not affordable.
 */
using System;
using UnityEngine;

public class GladeButton : MonoBehaviour, IComparable<GladeButton> {

    /// <summary>
    /// Offset along the row, where 0 is GladeLogic.center_point; ConvertToScreenPosition turns it
    /// into a diagonal world offset.
    /// </summary>
    public float current_position;
	/// <summary>
	/// Upper limit for curr_time while hovering, so the hover scale settles at
	/// scale_curve.Evaluate(time_for_over_button).
	/// </summary>
	public static float time_for_over_button;
	/// <summary>
	/// Time fed into scale_curve while hovering or pressed; it is reset to 0 on every frame that
	/// the scale eases back toward 1.
	/// </summary>
	private float curr_time;
    /// <summary>
    /// Opacity that SetAlpha keeps within [0,1]; the effect tints also follow it while they emit.
    /// </summary>
    private float alpha;
    
	/// <summary>
	/// Set by Show and Hide from the visibility test in UpdatePosition; while it is false, alpha
	/// fades to 0 and input is ignored.
	/// </summary>
	public bool button_enabled;
		
	public GladeObject glade_object;
	/// <summary>
	/// Stays true until current_scale is back at exactly 1, keeping the ease-back branch of Update
	/// running and blocking hover scaling.
	/// </summary>
	private bool wait_one;
	
	/// <summary>
	/// Price, subtracted from GladeLogic.money_count on buying and added back on selling;
	/// TexturesUpdate compares it with the balance.
	/// </summary>
	public int get_money_count = 3000;
		
	/// <summary>
	/// Shared curve from time to scale; it must be assigned before any button updates, hovers or
	/// shows its pressed effect, since all of these evaluate it.
	/// </summary>
	public static AnimationCurve scale_curve = null;
	
    /// <summary>
    /// Per-button pixel copies of the main texture, with the disabled copy in grayscale, swapped in
    /// by TexturesUpdate.
    /// </summary>
    Texture2D enabled_texture;
    Texture2D disabled_texture;
    
    /// <summary>
    /// True when TexturesUpdate found the price unaffordable; alpha then moves to
    /// GladeLogic.s_disabled_button_transparency and clicks and hover are ignored.
    /// </summary>
    bool is_disabled;

    /// <summary>
    /// Keeps the new-button effect alive until the button is bought, when OnMouseDown clears it.
    /// </summary>
    public bool new_button;
    /// <summary>
    /// Game time to wait before the new-button effect first appears; NewButtonEffectLogic counts it
    /// down.
    /// </summary>
    public float new_button_start_pause;
    
    GameObject new_button_effect;
    ParticleRenderer new_button_effect_particle_renderer;
    ParticleEmitter new_button_effect_particle_emitter;
    MeshRenderer new_button_effect_mesh_renderer;
    GameObject pressed_button_effect;
    ParticleRenderer pressed_button_effect_particle_renderer;
    ParticleEmitter pressed_button_effect_particle_emitter;
    
    /// <summary>
    /// Emission colour read in Start; the hover glow lerps away from it and back to it.
    /// </summary>
    Color start_color;
    Color current_color;
    Renderer button_renderer;
    
    //new button
    bool new_button_first_start = true;
                    
    //it is button position priority in array (at start, when fields aren't sorted)
    public int button_index;
    
	/// <summary>
	/// Alpha change per second of game time; the effects fade at half and a quarter of this rate.
	/// </summary>
	public static float button_alpha_speed;
    /// <summary>
    /// Growth rate used only when current_scale is below 1 and returning to 1.
    /// </summary>
    public static float button_scale_from_pressed_speed;
	/// <summary>
	/// Position of the lead button from its latest UpdatePosition, read by every other button.
	/// </summary>
	public static float first_button_position = 0.0f;
    
    private float current_scale = 1.0f;
			
    /// <summary>
    /// Price label made in Start and parented to the button so it moves with it.
    /// </summary>
    GameObject price;
    
    /// <summary>
    /// Sort key used by CompareTo.
    /// </summary>
    public int name_int;
    
    /// <summary>
    /// Snap target for the lead button, computed once per stop.
    /// </summary>
    float stop_pos;    
    /// <summary>
    /// Static, so the value set by the lead button is what every button's UpdatePosition returns.
    /// </summary>
    static bool stop = false;
    bool set_stop_pos = false;    
    /// <summary>
    /// Set when the snap target wrapped to the other end of the row; snapping waits until the
    /// position has wrapped too.
    /// </summary>
    bool wait_100 = false;
    
    /// <summary>
    /// Caches the first child renderer and its emission colour; these must exist before Update
    /// writes current_color back.
    /// </summary>
    void Start () {
    
        CreateTextures();
        
        button_renderer = (Renderer)GetComponentInChildren(typeof(Renderer));
        
        start_color = button_renderer.material.GetColor("_Emission");
        current_color = start_color;
        
        price = GladeLogic.CreatePricePrefab(transform.position, get_money_count);
        if(price != null)
            price.transform.parent = transform;
    }
    
    /// <summary>
    /// Returns at once when both copies exist, which keeps the per-frame calls made through Show
    /// cheap. Otherwise it rebuilds both, first destroying a lone leftover copy.
    /// </summary>
    public void CreateTextures() {
        if(disabled_texture!=null && enabled_texture!=null)
            return;
            
        DestroyTextures();
        
        Renderer render = (Renderer)GetComponentInChildren(typeof(Renderer));
        
        disabled_texture = new Texture2D(render.material.GetTexture("_MainTex").width,render.material.GetTexture("_MainTex").height);
        
        Color[] colors = ((Texture2D)render.material.mainTexture).GetPixels();
        
        enabled_texture = new Texture2D(render.material.GetTexture("_MainTex").width,render.material.GetTexture("_MainTex").height);
        enabled_texture.SetPixels(colors);
        enabled_texture.Apply();
        
        // Each pixel becomes its own luminance in all three channels, with alpha kept; pure red
        // (1,0,0) becomes roughly (0.3,0.3,0.3).
        for (int rgbIndex = 0; rgbIndex < colors.Length; rgbIndex++) {
            Color col = colors[rgbIndex];
            col.r = col.b = col.g = col.grayscale;
            
            colors[rgbIndex] = col;
        }
        
        disabled_texture.SetPixels(colors);
        disabled_texture.Apply();
    }
    
    /// <summary>
    /// Clears the fields after destroying the textures so the null checks in CreateTextures and
    /// TexturesUpdate rebuild them.
    /// </summary>
    public void DestroyTextures() {
        if(enabled_texture!=null) {
            Destroy(enabled_texture);
            enabled_texture=null;
        }
        
        if(disabled_texture!=null) {            
            Destroy(disabled_texture);
            disabled_texture=null;
        }
    }
    
    /// <summary>
    /// On its first run for a new button, this does nothing until new_button_start_pause runs out.
    /// After that, an unpressed new button spawns the effect once it is enabled. In every other
    /// case an existing effect stops emitting and fades, with particles at half and the mesh at a
    /// quarter of button_alpha_speed, and it is destroyed when both reach 0.
    /// </summary>
    private void NewButtonEffectLogic() {
        if(new_button && new_button_first_start) {
            new_button_start_pause -= Level.game_delta_time;
            
            if(new_button_start_pause<0) {
                new_button_first_start = false;
            }else {
                return;
            }
        }
        // Nothing to spawn and nothing to fade out.
        if(!new_button && new_button_effect==null)
            return;
            
        if(!pressed && new_button) {
            if(new_button_effect==null && button_enabled) {
                new_button_effect = (GameObject)Instantiate(GladeLogic.s_new_button_effect,transform.position,Quaternion.identity);
                new_button_effect_particle_renderer = (ParticleRenderer)new_button_effect.GetComponentInChildren(typeof(ParticleRenderer));
                new_button_effect_particle_emitter = (ParticleEmitter)new_button_effect.GetComponentInChildren(typeof(ParticleEmitter));
                new_button_effect_mesh_renderer = (MeshRenderer)new_button_effect.GetComponentInChildren(typeof(MeshRenderer));
            }
        }else {
            if(new_button_effect!=null) {
            
                // Turning emission off also keeps the block at the end of this method from
                // resetting the tint to the button alpha, which would undo this fade.
                new_button_effect_particle_emitter.emit = false;
                
                Color pr_col = new_button_effect_particle_renderer.material.GetColor("_TintColor");
                pr_col.a -= Level.game_delta_time*button_alpha_speed*0.5f;
                if(pr_col.a<0) pr_col.a = 0;
                new_button_effect_particle_renderer.material.SetColor("_TintColor",pr_col);
                
                Color mr_col = new_button_effect_mesh_renderer.material.color;
                mr_col.a -= Level.game_delta_time*button_alpha_speed*0.25f;
                if(mr_col.a<0) mr_col.a = 0;
                new_button_effect_mesh_renderer.material.color = mr_col;
                
                // Unity defers Destroy to the end of the frame, so the block below still moves the
                // object this frame; from the next frame the field compares equal to null.
                if(pr_col.a == 0 && mr_col.a == 0) {
                    Destroy(new_button_effect);
                }
            }
        }
        
        if(new_button_effect!=null) {
            if(new_button_effect_particle_emitter.emit) {
                Color pr_col = new_button_effect_particle_renderer.material.GetColor("_TintColor");
                pr_col.a = alpha*0.5f;
                new_button_effect_particle_renderer.material.SetColor("_TintColor",pr_col);
                
                Color mr_col = new_button_effect_mesh_renderer.material.color;
                mr_col.a = alpha*0.25f;
                new_button_effect_mesh_renderer.material.color = mr_col;
            }
            
            new_button_effect.transform.position = transform.position;
            new_button_effect.transform.localScale = new Vector3(current_scale,current_scale,current_scale);
        }
    }

    /// <summary>
    /// Sorts ascending by name_int, with a null argument placed before every button.
    /// </summary>
    public int CompareTo(GladeButton _gb) {
        // A null value means that this object is greater.
        
        if (_gb == null)
            return 1;
            
        if (name_int < _gb.name_int)
            return -1;
        if (name_int == _gb.name_int)
            return 0;

        return 1;
    }
    
    /// <summary>
    /// Works like NewButtonEffectLogic for the bought state: the effect exists while the button is
    /// pressed and enabled, and fades out at half of button_alpha_speed otherwise.
    /// </summary>
    private void PressedButtonEffectLogic() {
    
        if(pressed && button_enabled) {
            if(pressed_button_effect==null) {
                pressed_button_effect = (GameObject)Instantiate(GladeLogic.s_pressed_button_effect,transform.position,Quaternion.identity);
                pressed_button_effect_particle_renderer = (ParticleRenderer)pressed_button_effect.GetComponentInChildren(typeof(ParticleRenderer));
                // The emitter is found by the type name "MeshParticleEmitter" on the same object
                // as the particle renderer.
                pressed_button_effect_particle_emitter = pressed_button_effect_particle_renderer.gameObject.GetComponent("MeshParticleEmitter") as ParticleEmitter;
            }
        }else {
            if(pressed_button_effect!=null) {
            
                pressed_button_effect_particle_emitter.emit = false;
                
                Color pr_col = pressed_button_effect_particle_renderer.material.GetColor("_TintColor");
                pr_col.a -= Level.game_delta_time*button_alpha_speed*0.5f;
                if(pr_col.a<0) pr_col.a = 0;
                pressed_button_effect_particle_renderer.material.SetColor("_TintColor",pr_col);
                
                if(pr_col.a == 0) {
                    Destroy(pressed_button_effect);
                }
            }
        }
        
        if(pressed_button_effect!=null) {
            if(pressed_button_effect_particle_emitter.emit) {
                Color pr_col = pressed_button_effect_particle_renderer.material.GetColor("_TintColor");
                pr_col.a = alpha/2;
                pressed_button_effect_particle_renderer.material.SetColor("_TintColor",pr_col);
            }
            
            pressed_button_effect.transform.position = transform.position;
            
            // The effect is enlarged by how far the curve dips below 1 at time 0.45. If the curve
            // gives 0.9 there and current_scale is 1, sc is 1.1.
            float sc = current_scale+(1-scale_curve.Evaluate(0.45f));
            
            pressed_button_effect.transform.localScale = new Vector3(sc,sc,sc);
        }
    }
    
    void Update () {
        
        NewButtonEffectLogic();
        
        PressedButtonEffectLogic();
                            
        if(glade_object.pressed_false) {
            if(pressed)
                OnMouseDown();
                
            glade_object.pressed_false = false;
            pressed = false;
        }
                
        // Hidden button: alpha falls every frame, and SetAlpha turns the renderers off once it
        // reaches 0.05 or less.
        if(!button_enabled) {
            alpha -= Level.game_delta_time * button_alpha_speed;
            
            alpha=SetAlpha(alpha);
            
        }else {
        
            if(is_disabled) {
                // Alpha approaches the disabled transparency from either side and is clamped so it
                // lands exactly on it; after that this branch stops touching the renderers.
                if(alpha!=GladeLogic.s_disabled_button_transparency) {
                    if(alpha > GladeLogic.s_disabled_button_transparency) {
                        alpha -= Level.game_delta_time*button_alpha_speed;
                        
                        if(alpha < GladeLogic.s_disabled_button_transparency)
                            alpha = GladeLogic.s_disabled_button_transparency;
                    }else if(alpha < GladeLogic.s_disabled_button_transparency) {
                        alpha += Level.game_delta_time*button_alpha_speed;
                        if(alpha > GladeLogic.s_disabled_button_transparency)
                            alpha = GladeLogic.s_disabled_button_transparency;
                    }
                    
                    alpha=SetAlpha(alpha);
                }
            }else { //enabled
                // SetAlpha clamps the overshoot, so alpha ends at exactly 1 and the branch then
                // stops running.
                if(alpha<1) {
                    alpha += Level.game_delta_time*button_alpha_speed;
                
                    alpha=SetAlpha(alpha);
                }
            }
        }
				
        // Reads as wait_one || (!button_over && !pressed && current_scale != 1). A scale above 1
        // shrinks by game_delta_time per second; with 1.2 and a delta of 0.1, it becomes 1.1.
        if(wait_one || !button_over && !pressed && current_scale != 1) {
            wait_one = true;
            
            if(current_scale > 1) {
                current_scale -= Level.game_delta_time;
                if(current_scale < 1) {
                    current_scale = 1;
                    wait_one = false;
                }
            }
            if(current_scale < 1)  {
                current_scale += (Level.game_delta_time)*button_scale_from_pressed_speed;
                if(current_scale > 1) {
                    current_scale = 1;
                    wait_one = false;
                }
            }
            
            if(current_scale == 1)
                wait_one = false;
            
            // Restarting at 0 makes the next hover or press run the curve from its start.
            curr_time = 0;
            
            transform.localScale = new Vector3(current_scale,current_scale,current_scale);
        }else {
            // Pressed scale follows the curve, with time continuing from any hover time already
            // gathered.
            if(pressed) {
                curr_time += Level.game_delta_time;

                current_scale = scale_curve.Evaluate(curr_time);

                transform.localScale = new Vector3(current_scale,current_scale,current_scale);
            }		
            if(button_over && !pressed) {
                
                // On the first hover frames the colour lerps toward s_emission_color with a factor
                // that grows by game time; once it matches, the glow starts easing back.
                if(show_emission) {
                    emission_time += Level.game_delta_time;
                    if(emission_time>1) emission_time = 1;
                    
                    current_color = Color.Lerp(current_color,GladeLogic.s_emission_color,emission_time);
                
                    if(current_color == GladeLogic.s_emission_color) {
                        show_emission = false;
                        emission_time = 1;
                    }
                    
                }else {
                    emission_time -= Level.game_delta_time;
                if(emission_time<0) emission_time = 0;
                
                    // With emission_time falling to 0, this lerp moves current_color back until it
                    // equals start_color.
                    current_color = Color.Lerp(start_color,current_color,emission_time);
                }
                
            }else {
                emission_time -= Level.game_delta_time;
                if(emission_time<0) emission_time = 0;
                
                current_color = Color.Lerp(start_color,current_color,emission_time);
                
            }
            
            button_renderer.material.SetColor("_Emission",current_color);
        }
    }

    bool was_pressed;
    bool show_emission;
    float emission_time;
    
    /// <summary>
    /// Returns true once the lead button has snapped to its stop position during
    /// GladeLogic.stopping; every button returns the same shared flag.
    /// </summary>
    public bool UpdatePosition() {
               
        if(button_index == 1) { //first
                        
            current_position+=GladeLogic.x_position_offset;
            
            if(button_index == 1) { //first
            
            if(GladeLogic.stopping) {
                
                // Rightward motion increases the position, so the target rounds up to a multiple
                // of 40, with C# integer division truncating toward zero. For example, 57 becomes
                // (97/40)*40 = 80 and -57 becomes -40. A target above 100 wraps to
                // -(button_count-3)*40, which is -200 for 8 buttons.
                if(GladeLogic.rotate_right) {
                    if(!set_stop_pos) {
                        wait_100 = false;
                        
                        if(current_position > 0)
                            stop_pos = (((int)current_position+40)/40)*40;
                        else
                            stop_pos = (((int)current_position)/40)*40;
                            
                        if(stop_pos > 100) {
                            wait_100 = true;
                            stop_pos = -(GladeLogic.button_count-3)*40;
                        }
                        
                        set_stop_pos = true;
                    }
                    
                    if(wait_100 && current_position<0)  wait_100 = false;
                    
                    if(!wait_100) {
                        if(current_position > stop_pos) {
                        
                            stop = true;
                            
                            current_position = stop_pos;
                        }
                    }
                }
                // Mirrors the rightward case by rounding down: 57 becomes 40 and -57 becomes
                // (-97/40)*40 = -80. A target below -100 wraps to (button_count-3)*40.
                if(GladeLogic.rotate_left) {
                    if(!set_stop_pos) {
                    
                        wait_100 = false;
                        
                        if(current_position > 0)
                            stop_pos = ((((int)current_position)/40)*40);
                        else
                            stop_pos = (((int)current_position-40)/40)*40;
                        
                        if(stop_pos < -100) {
                            stop_pos = (GladeLogic.button_count-3)*40; //обе половины должны остаться
                            wait_100 = true;
                        }
                        
                        set_stop_pos = true;
                    }
                    
                    if(wait_100 && current_position>0)  wait_100 = false;
                    
                    if(!wait_100) {
                        if(current_position < stop_pos) {
                            stop = true;
                            
                            current_position = stop_pos;
                        }
                    }
                }
                        
            }
            
            // Clearing these lets the next stop compute a fresh target.
            if(!GladeLogic.stopping) {
                stop = false;
                set_stop_pos = false;
            }
            
            first_button_position = current_position;
        
        }
        }else { //not first position            
            // Places followers at 40-unit spacing from the lead. For rotate_right with
            // first_button_position 10, button_index 3 goes to 90. For rotate_left with 8 buttons,
            // it goes to 10-240 = -230, which the wrap below turns into 90, the same slot.
            if(GladeLogic.rotate_right)
                current_position = first_button_position +
                                    (button_index-1)*40;
            if(GladeLogic.rotate_left)
                current_position = first_button_position -
                                    ((GladeLogic.button_count-button_index+1))*40;
        }
        
        // Wraps a position that has left the right end to the far left: with 8 buttons, 130
        // becomes -(320-130) = -190.
        if(GladeLogic.rotate_right)
        if(current_position >= 20*6) {
            current_position = -(GladeLogic.button_count*40-current_position);

        }
        if(GladeLogic.rotate_left)
        if(current_position <= -20*6) {
            current_position = GladeLogic.button_count*40+current_position;
        }
        
        // With 5 or fewer buttons every button stays shown. Otherwise only positions inside the
        // window are shown, and the window is skewed toward the side the row moves to.
        if(GladeLogic.button_count <= 5 || 
        (GladeLogic.rotate_right && current_position>-100 && current_position<81) ||
        (GladeLogic.rotate_left && current_position<100 && current_position>-81)) {
            Show();
        }else {
            Hide();
        }
        
        transform.position = ConvertToScreenPosition();
        
        return stop;
    }   

    /// <summary>
    /// One unit of position moves the button one unit toward -x and one unit toward +z from the
    /// centre point.
    /// </summary>
    Vector3 ConvertToScreenPosition() {
        return new Vector3(
                GladeLogic.center_point.x - current_position,
                GladeLogic.center_point.y,
                GladeLogic.center_point.z + current_position
                );
    }

    void OnMouseOver () {
        
        // was_pressed latches while the button is pressed or dragging happens, blocking hover
        // effects until OnMouseExit clears it.
        if(pressed || GladeLogic.drag_mode) was_pressed = true;
        
        if(GladeLogic.drag_mode || was_pressed || !button_enabled || pressed || wait_one || is_disabled) {
			return;
		}
				
		// Hover time grows to time_for_over_button, so the scale rises along the curve and then
		// holds.
		curr_time += Level.game_delta_time;

		if(curr_time > time_for_over_button)
			curr_time = time_for_over_button;
		
		current_scale = scale_curve.Evaluate(curr_time);
		
		transform.localScale = new Vector3(current_scale,current_scale,current_scale);
		
        glade_object.ShowFutureObject();
		
        // Starts the glow only on the first hover frame, since button_over stays true afterwards.
        if(!button_over) show_emission = true;
		
		button_over = true;
	}
	
	void OnMouseExit () {
        
        was_pressed = false;
        
		// When exiting during a drag or while unavailable, button_over stays true and the preview
		// is not hidden.
		if(GladeLogic.drag_mode || !button_enabled || is_disabled) {
			return;
        }
		
		button_over = false;
		
        glade_object.HideFutureObject();
	}
	
	public bool button_over;
	
    bool pressed;
    
	/// <summary>
	/// Toggles bought state. Buying subtracts the price and clears new_button. Selling adds the
	/// price back unless it was forced by pressed_false, and sets wait_one so the scale eases back.
	/// </summary>
	void OnMouseDown () {
	
        if(!button_enabled || is_disabled) return;
        
		if(!pressed)
			glade_object.Show();
		else
			glade_object.Hidding();
		
		pressed = !pressed;
		
		if(!pressed) {
		
			if(!glade_object.pressed_false)
				GladeLogic.money_count += get_money_count;
			
			wait_one = true;
			
			if(GladeLogic.s_sold_button_effect!=null)
                Instantiate(GladeLogic.s_sold_button_effect,transform.position,Quaternion.identity);
			GladeLogic.sound_control.PlaySound("glade_button_deselect",transform.position,null);
		}else {
		
			GladeLogic.money_count -= get_money_count;
			if(GladeLogic.s_buy_button_effect!=null)
                Instantiate(GladeLogic.s_buy_button_effect,transform.position,Quaternion.identity);
            
            new_button = false;
            
			GladeLogic.sound_control.PlaySound("glade_button_select",transform.position,null);
		}
		
		// Money changed, so the affordability textures are refreshed through GladeLogic.
		GladeLogic.ButtonTexturesUpdate();
	}
    
    /// <summary>
    /// Runs only for unpressed buttons, so a bought button keeps its texture and is_disabled value.
    /// The texture is swapped on the child named "object". With a price of 3000, a balance of 2999
    /// gives the grayscale texture and disables the button.
    /// </summary>
    public void TexturesUpdate() {
        
        if(!pressed) {
            
            if(disabled_texture==null||enabled_texture==null) { //small hack
                CreateTextures();
            }
            
            if(disabled_texture==null) {
                return;
            }
            
            Transform obj = transform.FindChild("object");
            
            if(obj==null)
                return;
                
            Renderer mb = ((Renderer)obj.renderer);
            
            if(GladeLogic.money_count>=get_money_count) {
                
                mb.material.SetTexture("_MainTex",enabled_texture);
                
                is_disabled = false;
            }else {
                
                is_disabled = true;
                mb.material.SetTexture("_MainTex",disabled_texture);
            }
        }
    }

	public void Show() {
        button_enabled = true;        
        
        CreateTextures();
    }
	
	public void Hide() {
        button_enabled = false;   
    }
	
    /// <summary>
    /// A zero price passes every affordability test and refunds nothing on selling; the label fades
    /// and then removes itself.
    /// </summary>
    public void SetButtonPriceToZero() {
        get_money_count = 0;
        
        if(price!=null) {
            FadeController fc = (FadeController)price.GetComponentInChildren(typeof(FadeController));
        
            fc.destroy_parent_after_fade = true;
            fc.Hide();
        }
    }
    
    /// <summary>
    /// Applies the clamped alpha to every child renderer's material colour and returns it so
    /// callers store the clamped value. Renderers at or below 0.05 are turned off.
    /// </summary>
    public float SetAlpha(float _alpha) {
        if(_alpha<0f) _alpha = 0f;
        if(_alpha>1f) _alpha = 1f;
        
        Component[] ren = GetComponentsInChildren(typeof(Renderer));
        
        foreach(Renderer r in ren) {
            Color col = r.material.color;
            col.a = _alpha;
            
            r.material.color = col;
            
            if(_alpha<=0.05f) r.enabled = false; else  r.enabled = true;
        }
        
        return _alpha;
    }
}

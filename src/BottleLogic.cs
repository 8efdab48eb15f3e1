/*
 * Drives one pickable artefact, either a bottle hanging on a rope or a bonus item, that the player
 * can drag into one of three slots. A click lifts the item, and Update then moves it under the
 * cursor each frame. It snaps into the nearest slot within slot_insert_range, measured on X and Z,
 * and saves the choice to InsertHighScore and ArtefactsManager. A right click, or on the Mac build
 * a left click with Ctrl, Alt or Space held, sends it back through a fade-out and a delayed Push.
 * The static hang_state_global and hanging_go fields are shared by every instance, so only one
 * item is carried at a time. Awake caches the bonus child, Start resolves the child transforms and
 * slots, and the _OnEnable message later restores saved slot placements.
 */
using UnityEngine;
using System.Collections;

public class BottleLogic : MonoBehaviour {
	public Texture tx_empty_slot_bottle;
	Texture tx_original_bottle;
	
	public Texture2D tx_empty_slot_rope;
	Texture tx_original_rope;
	
	/// <summary>
	/// Full alpha of the glow renderer. Fades scale it by bonus_alpha, so bonus_alpha 0.5 gives a
	/// glow alpha of 0.076.
	/// </summary>
	float glow_base = 0.152f;
	
	/// <summary>
	/// True while this item sits in a slot. OnMouseDown and OnMouseOver then ignore it.
	/// </summary>
	bool slot_state = false;
	/// <summary>
	/// 1 while the item follows the mouse and 0 otherwise. Update drags only in state 1, and a
	/// second click is ignored in that state.
	/// </summary>
	int hang_state = 0;
	float distance;
	/// <summary>
	/// Static, so it is shared by every item. When another item is picked up, it sends hanging_go
	/// back first.
	/// </summary>
	static bool hang_state_global = false;
	static GameObject hanging_go;
	
	/// <summary>
	/// Position the item returns to. It is captured before the item is lifted or restored into a
	/// slot, and Push and FixPosition write it back.
	/// </summary>
	Vector3 original_bottle_position;
	public bool is_enabled=true;
	
	public bool is_bonus;
	/// <summary>
	/// Current fade alpha. It rises until it reaches at least 1 and falls until it reaches at most
	/// 0. It is never clamped, so the last step may overshoot.
	/// </summary>
	float bonus_alpha = 0f;
	
	Transform t2;
	public Transform hide_target;
	Transform hide_target_sh;
	
	public int artefact_id;
	
	/// <summary>
	/// The transform that is actually moved: the dummy child for bottles and the bottle (the root)
	/// for bonus items.
	/// </summary>
	Transform t;
	Vector3 delta_original;
	
	/// <summary>
	/// Hover time in seconds. A hint appears once it passes over_counter_limit.
	/// </summary>
	float over_counter;
	float over_counter_limit = 0.3f;
	public bool show_hint = true;
	
	/// <summary>
	/// Offset from the item to the cursor's world point at pick-up, so the item keeps its grip
	/// point instead of jumping under the cursor.
	/// </summary>
	private Vector3 click_position;
	
	GameObject cam_go;
	Camera cam;
	
	public Animation anim;

	SoundControl sound_control;
	
	float original_scale;
	float speed_scale = 0.9f;
	float scale_k = 0.1f;
	/// <summary>
	/// Hints exist only for ids below this count, which guards the index into artefact_hints.
	/// </summary>
	public static int artefact_hints_count = 15;

	/// <summary>
	/// One-shot static flag. StartScaleDisco runs the appear sequence only while it is set, then
	/// clears it.
	/// </summary>
	public static bool art_flag = false;
	#region Lox
	    void OnEnable()
    {	    
    	// Restarts the hover timing after the object is re-enabled.
    	over_counter = 0.0f;
    }

    /// <summary>
    /// One fade-in step adds speed*deltaTime to alpha and applies it to the colours, the glow and
    /// the hide targets. It then waits for the end of the frame and starts a new coroutine for the
    /// next step. Example: speed 2 at 60 fps adds about 0.033 per frame, so reaching 1 from 0 takes
    /// about 30 frames.
    /// </summary>
    IEnumerator BonusShowing(float speed)
    {
        bonus_alpha += speed * Time.deltaTime;
        bonus_color.a = bonus_alpha;
		bonus_color_sh.a = bonus_alpha;
		
		// BonusHiding disables the bottle renderers when it ends, so a non-bonus item must be made
		// visible again before it fades in.
		if(!is_bonus)
		{
			hide_target.renderer.enabled = true;
		}
			
        if (glow != null)
        {
            Color ccc = glow.material.color;
            ccc.a = bonus_alpha*glow_base;
            glow.material.color = ccc;
        }

		if(hide_target.renderer!=null)
		{
			hide_target.renderer.material.SetColor("_Color",bonus_color);
		}
		else
		{
			// A bonus item whose hide_target has no renderer looks up its child "B" again before
			// colouring it.
			if(is_bonus)
			{
				hide_target = transform.Find("B");
			}
			hide_target.renderer.material.SetColor("_Color",bonus_color);
		}
		
		hide_target_sh.renderer.material.SetColor("_Color",bonus_color_sh);
        // Each step is a separate coroutine chained after the end of the frame, not a loop inside
        // one coroutine.
        yield return new WaitForEndOfFrame();
        if (bonus_alpha < 1.0f)
        {
            StartCoroutine(BonusShowing(speed));
        }
    }

    /// <summary>
    /// First fade-in step with explicit targets. A null target leaves only the shadow coloured.
    /// Later steps continue through BonusShowing, which colours hide_target and hide_target_sh.
    /// </summary>
    IEnumerator BonusShowing2(float speed, Transform target, Transform target_sh)
    {
        bonus_alpha += speed * Time.deltaTime;
        bonus_color.a = bonus_alpha;
		bonus_color_sh.a = bonus_alpha;
        if (glow != null)
        {
            Color ccc = glow.material.color;
            ccc.a = bonus_alpha*glow_base;
            glow.material.color = ccc;
        }

		if(target!=null)
		target.renderer.material.SetColor("_Color",bonus_color);
		target_sh.renderer.material.SetColor("_Color",bonus_color_sh);
        yield return new WaitForEndOfFrame();
        if (bonus_alpha < 1.0f)
        {
            StartCoroutine(BonusShowing(speed));
        }
    }

    /// <summary>
    /// Mirror of BonusShowing that lowers alpha each frame. At zero or below, a bonus item starts
    /// fading back in at bonus_show_speed, and a bottle hides its glass and shadow renderers.
    /// </summary>
    IEnumerator BonusHiding(float speed)
    {
        bonus_alpha -= speed * Time.deltaTime;
        bonus_color.a = bonus_alpha;
		bonus_color_sh.a = bonus_alpha;
        if (glow != null)
        {
            Color ccc = glow.material.color;
            ccc.a = bonus_alpha*glow_base;
            glow.material.color = ccc;
        }
        
		if(hide_target.renderer!=null)
		{
			hide_target.renderer.material.SetColor("_Color",bonus_color);
		}
		else
		{
			if(is_bonus)
			{
				hide_target = transform.Find("B");
			}
			hide_target.renderer.material.SetColor("_Color",bonus_color);
		}
		
		hide_target_sh.renderer.material.SetColor("_Color",bonus_color_sh);
        yield return new WaitForEndOfFrame();
        if (bonus_alpha > 0.0f)
        {
            StartCoroutine(BonusHiding(speed));
        }
        else
        {
            if (is_bonus)
            {
                StartCoroutine(BonusShowing(ArtefactsManager.bonus_show_speed));
            }
            else
            {
                 bottle.renderer.enabled = false;
				 bottle_sh.renderer.enabled = false;
            }
        }
    }

    public void ShowBonus(float speed)
    {
        StartCoroutine(BonusShowing(speed));
    }
    public void HideBonus(float speed)
    {
        StartCoroutine(BonusHiding(speed));
    }

    /// <summary>
    /// Acts only on an item that is currently carried. Items that are resting or slotted are left
    /// as they are.
    /// </summary>
    void CheckReturnPosition()
    {
        if (hang_state == 1)
        {
            ReturnToOriginalPosition();
        }
    }

    void CheckReturnPositionFast()
    {
        if (hang_state == 1)
        {
            ReturnToOriginalPositionFast();
        }
    }

    /// <summary>
    /// After 0.15 s, reads the saved artefact ids. For each saved index that matches artefact_id,
    /// the item is placed into that slot and registered. Indices 0, 1 and 2 map to slot_1, slot_2
    /// and slot_3, and -1 marks an empty entry.
    /// </summary>
    IEnumerator InstantlyPutArtefactsIntoSlot()
    {
        yield return new WaitForSeconds(0.15f);
        if (!is_bonus)
        {
            t = dummy;
        }
        else
        {
            t = bottle;
        }
        // Captured before any snap, so a later Push returns the item to its rest position and not
        // to the slot.
        original_bottle_position = t.position;
        if(!is_bonus) bottle_on_tip_sh.renderer.enabled = false;
        int[] m;
        InsertHighScore.GetArtefacts(out m);
        // Cleared before the scan, so the item is treated as unslotted when no saved id matches.
        slot_state = false;
        for (int i = 0; i < m.Length; i++)
        {
            if (m[i] != -1)
            {
                if (artefact_id == m[i])
                {
                    SetGlow(false);
                    SetGlowSlot(true);
                    if (!is_bonus)
                    {
                        bottle.renderer.enabled = true;
                        bottle.renderer.enabled = true;
                        bottle_on_tip.renderer.enabled = false;
						bottle_on_tip_sh.renderer.enabled = false;
                        rope.renderer.enabled = false;
                        Color c = bottle.renderer.material.GetColor("_Color");
						c.a = 1f;
                        bottle.renderer.material.SetColor("_Color", c);
						Color c_sh = bottle_sh.renderer.material.GetColor("_Color");
                        c_sh.a = 1f;
                        bottle_sh.renderer.material.SetColor("_Color", c_sh);
                    }
                    else
                    {
                        // Layer 2 is Unity's built-in Ignore Raycast layer, so the bonus item
                        // stops receiving mouse events while it is slotted.
                        gameObject.layer = 2;
                    }
                    if (!is_bonus)
                    {
                        t = dummy;
                    }
                    else
                    {
                        t = bottle;
                    }
                    hang_state = 0;
                    hang_state_global = false;
                    Transform slot_transform = null;
                    if (i == 0)
                    {
                        slot_transform = slot_1;
                    }
                    if (i == 1)
                    {
                        slot_transform = slot_2;
                    }
                    if (i == 2)
                    {
                        slot_transform = slot_3;
                    }
                    if (slot_transform != null)
                    {
                        t2 = t;
						if(t2 != null)
						{
                        	// Only X and Z come from the slot. Y is taken from this component's
                        	// own transform.
                        	t2.position = new Vector3(slot_transform.position.x, transform.position.y, slot_transform.position.z);
						}
                    }
                    slot_state = true;
					if(manager==null)
					{
						Debug.Log("karrambva!");
					}
                    // Logs when manager is null but still dereferences it on the next line.
                    manager.bottles[i] = gameObject;
                    ArtefactsManager.player_artefacts[i] = artefact_id;
                    // After a further 0.15 s, the rope of a bottle is hidden again.
                    yield return new WaitForSeconds(0.15f);
                    if (!is_bonus)
                    {
                        rope.renderer.enabled = false;
                    }
                }
            }
        }
        yield return 0;
    }

    void DisableRope()
    {
        if (!is_bonus)
        {
            rope.renderer.enabled = false;
        }
    }
    /// <summary>
    /// Marks the item as carried and sends the message "OnSecondDialogueMessageSkip" to MegaGUI.
    /// </summary>
    void SetHangStateOne()
    {
        hang_state = 1;
		MegaGUI.I.SendMessage("OnSecondDialogueMessageSkip");
    }

    /// <summary>
    /// Pick-up. It is ignored while the item is carried, disabled or slotted. Otherwise it swaps
    /// the glows, hides the hint, returns any other carried item, and lifts this one.
    /// </summary>
    void OnMouseDown()
    {
        if (hang_state == 1)
        {
            return;
        }
        if (!is_enabled)
        {
            return;
        }
                
        if (!slot_state)
        {
           
			if(fx_pressed!=null)
			{
            	fx_pressed.Emit();
			}
            
            SetGlowSlot(true);
			
            SetGlow(false);
			
			manager.DialogueScript.HideHint(0.5f);
			
            // Keeps a single carried item: the previous one gets the message
            // ReturnToOriginalPosition before this item claims the static fields.
            if (hang_state_global && hanging_go!=null)
            {
                hanging_go.SendMessage("ReturnToOriginalPosition");
                Debug.Log("ReturnToOriginalPosition");
            }
            SetHangStateOne();
            hang_state_global = true;
            hanging_go = gameObject;

            
            // A bottle plays its push animation and shows the loose glass and shadow at full alpha
            // instead of the glass on the rope tip.
            if (!is_bonus)
            {
                sound_control.PlaySound("artefacts_bottle_take", Vector3.zero, transform);
                anim.wrapMode = WrapMode.Once;
                anim.Play("push");

                rope.renderer.enabled = true;
                bottle.renderer.enabled = true;
                Color c = bottle.renderer.material.GetColor("_Color");
                c.a = 1f;
                bottle.renderer.material.SetColor("_Color", c);
				
				bottle_sh.renderer.enabled = true;
                Color c_sh = bottle_sh.renderer.material.GetColor("_Color");
                c_sh.a = 1f;
                bottle_sh.renderer.material.SetColor("_Color", c_sh);
				
				bottle_on_tip.renderer.enabled = false;
				bottle_on_tip_sh.renderer.enabled = false;
            }
            else
            {
				gameObject.layer = 2;
				sound_control.PlaySound("artefacts_bonus_take", Vector3.zero, transform);
            }
			
            if (!is_bonus)
            {
                t = dummy;
            }
            else
            {
                t = bottle;
            }
            // The rest position is saved first, then the item is raised by 100 on Y. The Y gap to
            // the camera serves as the depth for ScreenToWorldPoint. Example: camera at y 1000 and
            // the lifted item at y 300 give a distance of 700.
            original_bottle_position = t.position;
            t.position = new Vector3(t.position.x, t.position.y + 100f, t.position.z);
            distance = Mathf.Abs(cam.transform.position.y - t.position.y);
            click_position = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance)); 
            // Turns the cursor's world point into an offset from the item. Update subtracts it
            // again every frame.
            click_position -= t.position;
        }
    }
    void FixPosition()
    {
        t.position = original_bottle_position;
        slot_state = false;
    }
    void ReturnToOriginalPosition()
    {
        ReturnToOriginalPosition(0f);
    }

    void ReturnToOriginalPositionFast()
    {
        ReturnToOriginalPositionFast(0.0f);
    }
	void SetGlowSlot_false()
	{
		SetGlowSlot(false);
	}
	void SetGlow_true()
	{
		SetGlow(true);
	}

    /// <summary>
    /// Return path. The glow swap is scheduled after delay, the item fades out, and Push resets its
    /// position after manager.pushDelay. A bottle's glow reappears 0.1 s after Push. The carried
    /// flags are cleared at once, so another item can be picked up during the animation.
    /// </summary>
    void ReturnToOriginalPosition(float delay)
    {
		Invoke("SetGlowSlot_false",delay);
		Invoke("SetGlow_true",delay);
        if (!is_bonus)
		{
            HideBonus(ArtefactsManager.bottle_hide_speed);
		}
        else
        {
            // Layer 1 is not Ignore Raycast, so the bonus item becomes clickable again.
            gameObject.layer = 1;
            HideBonus(ArtefactsManager.bonus_hide_speed - 1.0f);
        }
        Invoke("Push", manager.pushDelay);
        if (!is_bonus)
            Invoke("ShowBottleGlowUponReturn", manager.pushDelay + 0.1f);
        hang_state = 0;
        hang_state_global = false;
    }

    void ShowBottleGlowUponReturn()
    {
        if (glow != null)
        {
            Color ccc = glow.material.color;
            ccc.a = glow_base;
            glow.material.color = ccc;
        }
    }

    /// <summary>
    /// Like ReturnToOriginalPosition, but a bottle fades ten times faster and Push is invoked with
    /// no delay.
    /// </summary>
    void ReturnToOriginalPositionFast(float delay)
    {
		Invoke("SetGlowSlot_false",delay);
		Invoke("SetGlow_true",delay);
		
        if (!is_bonus)
        {
            HideBonus(ArtefactsManager.bottle_hide_speed * 10f);
        }
        else
        {
            gameObject.layer = 1;
        }
        Invoke("Push", 0.0f);
        hang_state = 0;
        hang_state_global = false;
    }

    /// <summary>
    /// Wraps the work in a coroutine so it can wait for anim, which Start assigns.
    /// </summary>
    void _OnEnable(bool value)
    {      
        StartCoroutine(_OnEnableCor(value));
	}

    IEnumerator _OnEnableCor(bool value)
    {
		if (value) 
		{
			is_enabled = true;
		}
		else
		{
			is_enabled = false;
			SetGlow(false);
			SetGlowSlot(false);
		}
		
        if (!is_bonus)
        {
            while (anim == null) yield return null;
            // A random sign gives the looping "static" animation a speed of -1 or 1. With a random
            // start time between 0 and 3 s, the bottles sway out of step with each other.
            float direction = Random.Range(-1f, 1f);
            if (direction < 0) direction = -1f;
            else direction = 1f;
            anim["static"].speed = direction;
            anim["static"].time = Random.Range(0f, 3f);
            // A bottle swaps its rope and tip textures between the cached originals and the
            // empty-slot textures, depending on is_enabled.
            if (tx_empty_slot_rope != null)
            {
                if (is_enabled)
                {
                    rope.renderer.material.mainTexture = tx_original_rope;
                }
                else
                {
                    rope.renderer.material.mainTexture = tx_empty_slot_rope;
                }
            }
            if (tx_empty_slot_bottle != null)
            {
                if (is_enabled)
                {
                    bottle_on_tip.renderer.material.mainTexture = tx_original_bottle;
                }
                else
                {
                    bottle_on_tip.renderer.material.mainTexture = tx_empty_slot_bottle;
                }

            }
            else
            {
                Debug.Log("empty slot bottle null!");
            }
        }
        else
        {
            if (is_enabled)
            {
                if (tx_original_bottle != null)
                {
                    bonus_child.renderer.material.mainTexture = tx_original_bottle;
                }
            }
            else
            {
                if (tx_empty_slot_bottle != null)
                {
                    if(bonus_child!=null)
					{
						if(bonus_child.renderer!=null)
						{
							bonus_child.renderer.material.mainTexture = tx_empty_slot_bottle;
						}
					}
                }
            }
        }
        // An item already stored in any player slot hides its rope before the delayed placement
        // runs.
        if (ArtefactsManager.player_artefacts[0] == artefact_id ||
            ArtefactsManager.player_artefacts[1] == artefact_id ||
            ArtefactsManager.player_artefacts[2] == artefact_id)
        {
            DisableRope();
        }
        StartCoroutine(InstantlyPutArtefactsIntoSlot());
	}

	/// <summary>
	/// Restores a bottle's hide targets to full alpha and puts the moved transform back at its rest
	/// position. For a bottle it then plays the "start" animation once and queues the looping
	/// "static" animation.
	/// </summary>
	void Push () 
    {
        if (!is_bonus)
        {
            bonus_alpha = 1f;
            bonus_color.a = bonus_alpha;
            bonus_color.a = bonus_alpha;

            hide_target.renderer.material.SetColor("_Color", bonus_color);
			hide_target_sh.renderer.material.SetColor("_Color", bonus_color_sh);
        }
        t.position = original_bottle_position;
        slot_state = false;
        if (!is_bonus)
        {
            sound_control.PlaySound("artefacts_bonus_fall", Vector3.zero, transform);
            anim.wrapMode = WrapMode.Once;
            anim["start"].time = 0f;
            rope.renderer.enabled = true;
            bottle_on_tip.renderer.enabled = true;
			bottle_on_tip_sh.renderer.enabled = true;
            anim.Play("start");
            anim["static"].wrapMode = WrapMode.Loop;
            anim.Play("static", AnimationPlayMode.Queue);
        }
	}

    /// <summary>
    /// Counts hover time. The hint is shown once per hover, because hinted_id is set to this id, at
    /// a point 100 units along +Z from the item, using the text at artefact_hints[artefact_id].
    /// </summary>
    void OnMouseOver()
    {
        if (!is_enabled)
        {
            return;
        }
        if (slot_state)
        {
            return;
        }
		over_counter+=Time.deltaTime;
		if(over_counter>over_counter_limit && show_hint && ArtefactsManager.hinted_id!=artefact_id && artefact_id<artefact_hints_count)
		{
			ArtefactsManager.hinted_id = artefact_id;
			manager.DialogueScript.ChangeHintStyle(manager.DialogueScript.HintStyleMedium);
			manager.DialogueScript.ShowHint(transform.position + new Vector3(0f, 0f, 100f), manager.DialogueScript.gt.artefact_hints[artefact_id],2f);
		}
    }

    /// <summary>
    /// Resetting hinted_id and the counter lets the hint appear again on the next hover. The hint
    /// is hidden with argument 3f.
    /// </summary>
    void OnMouseExit()
    {
		ArtefactsManager.hinted_id = -1;
        over_counter = 0;
		manager.DialogueScript.HideHint(3f);
    }

	/// <summary>
	/// Runs before Start and any coroutine, so bonus_child and its original texture are ready for
	/// _OnEnableCor.
	/// </summary>
	void Awake()
	{
        if (is_bonus)
        {
			bonus_child = transform.FindChild("B");
			tx_original_bottle = bonus_child.renderer.materials[0].mainTexture;
        }
	}

    /// <summary>
    /// Pulses the scale between original_scale and original_scale*(1+scale_k) with PingPong.
    /// Example: t advances 0.9 per second, so one 0 to 0.1 to 0 cycle takes about 0.22 s. The loop
    /// ends once c exceeds 2, after about 2.2 s.
    /// </summary>
    IEnumerator ScaleDisco()
    {
		float t = 0f;
		float c = 0f;
		
		while(true)
		{
			float ff = Mathf.PingPong(t,scale_k);
			transform.localScale = new Vector3(original_scale * (1f+ff),original_scale * (1f+ff),original_scale * (1f+ff));
			if(c>2f)
			break;
			yield return 0;
			t+= speed_scale*Time.deltaTime;			
			c+= speed_scale*Time.deltaTime;						
		}
    }

    void MakeAppearSound()
    {
        sound_control.PlaySound("artefacts_new_art_appear", Vector3.zero, transform);
    }

    /// <summary>
    /// Fades the item in from alpha 0. A bottle fades its rope-tip glass, and a bonus item fades
    /// the "B" and "sh" children of hide_target. Then ArtefactsManager._SalutNewArtefact is called
    /// with this transform.
    /// </summary>
    void StartToAppear()
    {
        bonus_alpha = 0f;
        if (!is_bonus)
        {
            hide_target = bottle_on_tip;
            StartCoroutine(BonusShowing(ArtefactsManager.new_artefact_appear_speed_));
        }
        else
        {
			Transform t1 = hide_target.Find("B").transform; 
			Transform t2 = hide_target.Find("sh").transform;
			
            StartCoroutine(BonusShowing2(ArtefactsManager.new_artefact_appear_speed_, t1, t2));
        }
		
        ArtefactsManager._SalutNewArtefact(transform);
    }

    /// <summary>
    /// Only the item whose artefact_id matches id responds. Its position, offset by (0, 230, 40),
    /// is stored in MegaGUI.last_art_pos. When the player came from the game and art_flag is set,
    /// the item is made transparent, fades in after 2 s, and plays its sound after 3 s.
    /// </summary>
    void StartScaleDisco(int id)
    {
        if (artefact_id == id)
        {
			MegaGUI.last_art_pos = transform.position + new Vector3(0f, 230f, 40f);
			
            if ((MegaGUI.entered_from_game_into_artefacts) && (art_flag))
            {
                bonus_color.a = 0f;
                bonus_color_sh.a = 0f;
                if (glow != null)
                {
                    Color ccc = glow.material.color;
                    ccc.a = 0f;
                    glow.material.color = ccc;
                }
                if (is_bonus)
                {
                    bonus_child.renderer.material.SetColor("_Color", bonus_color);
					// The shadow child is found here if bottle_sh has not been cached yet.
					if(bottle_sh == null)
					{
						if (!is_bonus)
						{
							dummy = transform.Find("dummy");
							if (dummy != null)
							{
								bottle = dummy.Find("bottle_glass");
							}
							if (bottle != null)
							{
								bottle_sh = bottle.Find("sh");
							}
						}
						else
						{
							bottle = transform;
							if(bottle!=null)
							{
								bottle_sh = bottle.Find("sh");
							}
						}
					}
					bottle_sh.renderer.material.SetColor("_Color", bonus_color);
                }
                else
                {
					bottle_on_tip.renderer.material.SetColor("_Color", bonus_color);
					if(bottle_on_tip_sh!=null)
					{
                    	bottle_on_tip_sh.renderer.material.SetColor("_Color", bonus_color_sh);
					}
					else
					{
						dummy = transform.Find("dummy");
						bottle = dummy.Find("bottle_glass");
						bottle_sh = bottle.Find("sh");
						bottle_on_tip_sh = bottle_on_tip.Find("sh");
						Debug.Log("bottle_on_tip_sh==null");
					}
                }
                // Cleared here so later calls skip the appear sequence.
                art_flag = false;
                if (is_bonus)
                {
                    hide_target = bottle;
					hide_target_sh = bottle_sh;
                }
                else
                {
                    hide_target = bottle_on_tip;
					hide_target_sh = bottle_on_tip_sh;
                }
                Invoke("MakeAppearSound",3f);
                Invoke("StartToAppear",2f);
            }
        }
    }
	#endregion
    #region CreateCommands

    /// <summary>
    /// Null-safe, since glow is optional in the inspector.
    /// </summary>
    void SetGlow(bool value)
    {
        if (glow != null)
        {
            glow.enabled = value;
        }
    }

    void SetGlowSlot(bool value)
    {
        if (glow_slot != null)
        {
            glow_slot.enabled = value;
        }
    }

    #endregion
    #region Source

        /// <summary>
        /// Resolves all references. A bottle moves its dummy child, with bottle_glass and its "sh"
        /// shadow inside. A bonus item moves its own root. Slots are children of
        /// ArtefactsManager.I.
        /// </summary>
        void Start()
        {
			original_scale = transform.localScale.x;
			SetGlowSlot(false);
			
			GameObject obj = GameObject.Find("Music");
            sound_control = (SoundControl)obj.GetComponent(typeof(SoundControl));
			
			cam_go = GameObject.FindGameObjectWithTag("MainCamera");
			cam = cam_go.camera;
			
            if (!is_bonus)
            {
                anim = transform.Find("rope_anim").animation;
                anim.wrapMode = WrapMode.Loop;
            }
			
			slot_1 = ArtefactsManager.I.transform.Find("artefact_slot_1");
			slot_2 = ArtefactsManager.I.transform.Find("artefact_slot_2");
			slot_3 = ArtefactsManager.I.transform.Find("artefact_slot_3");
			
			if(!is_bonus)
         	{
                rope = transform.Find("rope_anim").Find("rope");
                dummy = transform.Find("dummy");
				bottle = dummy.Find("bottle_glass");
				bottle_sh = bottle.Find("sh");
				bottle_on_tip_sh = bottle_on_tip.Find("sh");
				bottle_on_tip_sh.renderer.enabled = false;
                if ((bottle_on_tip == null) || (bottle == null))
                {
                    Debug.Log("ARTEFACTS: bottle not found!");
                }
                hide_target = bottle;
				hide_target_sh = bottle_sh;
				
                this.t = dummy;
                delta_original = transform.position - this.t.position;
                // Fades keep this material's RGB and change only its alpha, starting from the
                // current value.
                bonus_color = bottle_on_tip.renderer.material.GetColor("_Color");
                bonus_alpha = bonus_color.a;
                tx_original_rope = rope.renderer.material.mainTexture;
                tx_original_bottle = bottle_on_tip.renderer.material.mainTexture;
            }

            if (is_bonus)
            {
                dummy = transform;
				bottle = transform;
				bottle_sh = bottle.Find("sh");
                hide_target = bonus_child;
				hide_target_sh = bottle_sh;
                bonus_color = bonus_child.renderer.material.GetColor("_Color");
                bonus_alpha = bonus_color.a;
				bonus_color_sh = bottle_sh.renderer.material.GetColor("_Color");
            }
			// Applies to both kinds, so hide_target ends as bottle and hide_target_sh as
			// bottle_sh.
			hide_target = bottle;
			hide_target_sh = bottle_sh;
			// A bottle's particle effects live under the glass, and a bonus item's under its root.
			// Either effect may be absent.
			Transform t = transform;
			if(!is_bonus)
			{
				t = bottle;
			}
			
			Transform fx_pressed_t = t.Find("fx_pressed");
			if(fx_pressed_t!=null)
			fx_pressed = fx_pressed_t.particleEmitter;
			
			Transform fx_sloted_t = t.Find("fx_sloted");
			if(fx_sloted_t!=null)
			fx_sloted = fx_sloted_t.particleEmitter;
        }
		Transform slot_1;
		Transform slot_2;
		Transform slot_3;
	
    /// <summary>
    /// Recomputed every frame while the item is carried.
    /// </summary>
    float range_to_slot_1;
    float range_to_slot_2;
    float range_to_slot_3;
    float min;
	
	
	Transform dummy;
	public Transform bottle_on_tip;
	public Transform bottle;
	Transform bottle_sh;
	Transform bottle_on_tip_sh;
	Transform rope;
	
	public Renderer glow;
	public Renderer glow_slot;
	
	Transform bonus_child;
	
	ParticleEmitter fx_pressed;
	ParticleEmitter fx_sloted;
	Color bonus_color;
	Color bonus_color_sh;
	
	public static ArtefactsManager manager;
	/// <summary>
	/// Snap radius on the XZ plane. Example: an item at (10, _, 30) and a slot at (0, _, 0) are
	/// about 31.6 apart, which is under 40, so the item snaps.
	/// </summary>
	public float slot_insert_range = 40.0f;
	
	
	
    /// <summary>
    /// While an item is carried, it follows the cursor and is tested against the three slots each
    /// frame.
    /// </summary>
    void Update()
    {
        if (hang_state == 1)
        {
			// On the Mac build, a left click while Ctrl, Alt or Space is held counts as a right
			// click.
			if(SceneManager.s_mac_version)
			{
				if (Input.GetKey(KeyCode.LeftControl)||
					Input.GetKey(KeyCode.RightControl)||
					Input.GetKey(KeyCode.LeftAlt)||
					Input.GetKey(KeyCode.RightAlt)||
					Input.GetKey(KeyCode.Space))
				{
					wait_right_click = true;
				}
				else
				{
					wait_right_click = false;
				}
				if (wait_right_click && Input.GetMouseButtonDown(0))
				{
					right_click = true;
				}
				else
				{
					right_click = false;
				}
			}
			
            if (right_click||
				Input.GetMouseButtonDown(1))
            {
                ReturnToOriginalPosition();
            }
            // The cursor's world point at the stored depth, minus the grip offset, keeps the item
            // under the cursor.
            t.position = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance)) - click_position;

            Vector3 bottle_position = t.position;

			
			
            // Height is ignored, because the item is lifted 100 units above the slots.
            range_to_slot_1 = Vector2.Distance(new Vector2(slot_1.position.x, slot_1.position.z), new Vector2(bottle_position.x, bottle_position.z));
            range_to_slot_2 = Vector2.Distance(new Vector2(slot_2.position.x, slot_2.position.z), new Vector2(bottle_position.x, bottle_position.z));
            range_to_slot_3 = Vector2.Distance(new Vector2(slot_3.position.x, slot_3.position.z), new Vector2(bottle_position.x, bottle_position.z));

            min = Mathf.Min(range_to_slot_1, range_to_slot_2);
            min = Mathf.Min(min, range_to_slot_3);

            // Snaps into slot 1 only if it is the nearest slot and lies within range.
            if ((min == range_to_slot_1) && (min < slot_insert_range))
            {
				MegaGUI.I.SendMessage("RemoveSkipArrow2");

                t.position = new Vector3(slot_1.position.x, transform.position.y, slot_1.position.z);
                dummy.position = new Vector3(slot_1.position.x, transform.position.y, slot_1.position.z);
                hang_state = 0;
                int[] artefacts = new int[1];
                InsertHighScore.GetArtefacts(out artefacts);
                // Writes this id into the first saved entry and keeps the other two.
                InsertHighScore.SetArtefacts(artefact_id, artefacts[1], artefacts[2]);
                hang_state_global = false;
                slot_state = true;
                sound_control.PlaySound("artefacts_slot_drop", Vector3.zero, slot_1);
				if(fx_sloted!=null)
				{
                	fx_sloted.Emit();
				}
                // An item already in this slot is sent back with a 1 s delay before its glow swap,
                // then replaced in the manager's records.
                if (manager.bottles[0] != null)
                {
                    manager.bottles[0].BroadcastMessage("ReturnToOriginalPosition",1.0f);
                }
                manager.bottles[0] = gameObject;
                ArtefactsManager.player_artefacts[0] = artefact_id;
            }

            if ((min == range_to_slot_2) && (min < slot_insert_range))
            {
				MegaGUI.I.SendMessage("RemoveSkipArrow2");
				
                t.position = new Vector3(slot_2.position.x, transform.position.y, slot_2.position.z);
                dummy.position = new Vector3(slot_2.position.x, transform.position.y, slot_2.position.z);

                slot_state = true;
                hang_state = 0;
                int[] artefacts = new int[1];
                InsertHighScore.GetArtefacts(out artefacts);
                // Writes this id into the second saved entry and keeps the other two.
                InsertHighScore.SetArtefacts(artefacts[0], artefact_id, artefacts[2]);
				sound_control.PlaySound("artefacts_slot_drop", Vector3.zero, slot_1);

                hang_state_global = false;
				if(fx_sloted!=null)
				{
                	fx_sloted.Emit();
				}

                if (manager.bottles[1] != null)
                {
                    manager.bottles[1].BroadcastMessage("ReturnToOriginalPosition",1.0f);
                }
                manager.bottles[1] = gameObject;
                ArtefactsManager.player_artefacts[1] = artefact_id;
            }

            if ((min == range_to_slot_3) && (min < slot_insert_range))
            {
				MegaGUI.I.SendMessage("RemoveSkipArrow2");
				
                t.position = new Vector3(slot_3.position.x, transform.position.y, slot_3.position.z);
                dummy.position = new Vector3(slot_3.position.x, transform.position.y, slot_3.position.z);
                hang_state = 0;
                int[] artefacts = new int[1];
                InsertHighScore.GetArtefacts(out artefacts);
                // Writes this id into the third saved entry and keeps the other two.
                InsertHighScore.SetArtefacts(artefacts[0], artefacts[1], artefact_id);
				sound_control.PlaySound("artefacts_slot_drop", Vector3.zero, slot_1);
                
                hang_state_global = false;
                slot_state = true;
				if(fx_sloted!=null)
				{
                	fx_sloted.Emit();
				}
                if (manager.bottles[2] != null)
                {
                    manager.bottles[2].BroadcastMessage("ReturnToOriginalPosition",1.0f);
                }
                manager.bottles[2] = gameObject;
                ArtefactsManager.player_artefacts[2] = artefact_id;
            }
        }
    }

    #endregion

    /// <summary>
    /// Static input flags, shared by every item and set only on the Mac build path.
    /// </summary>
    static bool wait_right_click = false;
    static bool right_click = false;
	
}

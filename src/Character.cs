/*
 * Runs one character on the level grid (it uses BaseObj's column and row) as a small animation
 * state machine. Each state makes a prefab a child of the character, collects its AnimatedTexture
 * parts, and lets WaitEndAndChangeState move to next_state after enough finished loops. Update
 * also handles hover selection through the hero, the super hare's fly and landing motion, speech
 * and gem-counter bubbles, and the pause before a nexus dialog. A nexus that is not a spawn also
 * keeps a life pool, and emptying it starts the fight-win dialog. State is shared through
 * Level.instance, Level's static flags and nexus__singleton.
 */
using UnityEngine;
using System.Collections;

public class Character : BaseObj {
	/// <summary>
	/// Compared against (int)Level.CharacterType values to choose sounds, shadow toggling and the
	/// nexus-only behaviour.
	/// </summary>
	public int character_type;
	public GameObject life_indicator;
	
	/// <summary>
	/// Divisor when curr_life is turned into the percentage shown on the life indicator.
	/// </summary>
	public float max_life = 100;
	
	
	/// <summary>
	/// Reset to max_life in Start only for a nexus that is not a spawn, and clamped at 0 by
	/// TakePartOfLife. Once it reaches 0, later hits are ignored.
	/// </summary>
	private float curr_life = 100;
	

	/// <summary>
	/// Created only for a nexus that is not a spawn, and TakePartOfLife subtracts life only while
	/// it exists.
	/// </summary>
	private GameObject create_life_indicator;
	
	/// <summary>
	/// Each state prefab is instantiated as a child when its state is entered, and ReleasePrefabs
	/// destroys that instance on the next state change.
	/// </summary>
	[SerializeField]
	private GameObject character_static_1;
	[SerializeField]
	private GameObject character_static_2;
	[SerializeField]
	private GameObject character_magic;
	[SerializeField]
	private GameObject character_appear;
	[SerializeField]
	private GameObject character_disappear;
	
	/// <summary>
	/// APPEAR and DISAPPEAR return early without their door prefab, so those states then show
	/// nothing.
	/// </summary>
	public GameObject door_in;
	public GameObject door_out;
	
	private GameObject create_door_in;
	private GameObject create_door_out;
	
	public GameObject magic_effect;
	
	/// <summary>
	/// Made after a delay by WaitAndStartBubblesEffect and not parented. Release destroys it, or
	/// DISAPPEAR stops its emission.
	/// </summary>
	[SerializeField]
	private GameObject nexus_bubbles;
	private GameObject create_nexus_bubbles;
	[SerializeField]
	private GameObject nexus_violet_particles;
	private GameObject create_nexus_violet_particles;
	
	[SerializeField]
	private GameObject nexus_particles;
	private GameObject create_nexus_particles;

	public float sleep_nexus_bubbles_time = 0.3f;
	public float sleep_effect_time = 0.3f;
	
	/// <summary>
	/// A spawned nexus runs APPEAR, then MAGIC, then DISAPPEAR and is then destroyed. It is also
	/// skipped by the hover selection in Update.
	/// </summary>
	public bool is_nexus_spawn;
	
	/// <summary>
	/// In MAGIC a super hare does not wait for its animation to end. It flies away instead once
	/// need_fly is set.
	/// </summary>
	public bool is_super_hare;
	

	private GameObject create_character_static_1;
	private GameObject create_character_static_2;
	private GameObject create_character_magic;
	private GameObject create_character_appear;
	private GameObject create_character_disappear;
	
	public GameObject note;
	public GameObject all_gems_found;
	
	/// <summary>
	/// Chance out of 100 for STATIC_2 to play its idle sound. It is compared with
	/// Random.Range(0,100), so 50 plays on about half the entries that are on screen vertically.
	/// </summary>
	[SerializeField] private int percent_sound_play = 50;
	
	
	/// <summary>
	/// Set by DISAPPEAR for spawns, so the end of the door animation destroys the object instead of
	/// changing state.
	/// </summary>
	private bool destroy_after_play;
	
	/// <summary>
	/// While true, MAGIC keeps its animations held until pause_time runs out in Update, which then
	/// starts the START_NEXUS dialog.
	/// </summary>
	private bool have_dialog;
	
	public float pause_before_dialog = 1.0f;
	
	/// <summary>
	/// Set when the START_NEXUS dialog starts. Once no dialog is running, Update plays the magic
	/// sound and effect and clears it.
	/// </summary>
	private bool check_dialog;
	
	private float pause_time;
	
	/// <summary>
	/// Set in Start when a dialog belongs to this cell and the note bubble is shown. Cleared once
	/// dialog_started is seen.
	/// </summary>
	private bool wait_dialog;
	/// <summary>
	/// This class only reads and clears this flag.
	/// </summary>
	public bool dialog_started;
	
	
	/// <summary>
	/// Waits for the running dialog to finish after the note bubble was removed.
	/// </summary>
	private bool wait_end_dialog;
	private bool wait_last_dialog;
	
	/// <summary>
	/// Filled by Level.IsDialogExist in Start. The value 3 turns on the gem-counter bubble logic in
	/// Update.
	/// </summary>
	private int dialog_logic_num = -1;
	
	/// <summary>
	/// Stays -1 until a logic-3 dialog ends, then holds the count shown in the bubble. At 0 the
	/// all-gems-found bubble replaces it.
	/// </summary>
	private int last_item_count = -1;
	
	private Level level;
	
	public GameObject shield;
	private GameObject created_shield;
	
	public GameObject fly_effect;
	
	/// <summary>
	/// Base speed of the fly away. The character rises until y passes 100, then moves along -x and
	/// -z together.
	/// </summary>
	public float fly_speed = 350;
	public float fly_acceleration = 0.0111f;
	private bool fly_y = true;
	
	/// <summary>
	/// Both curves are evaluated at the elapsed landing time. The x value is added to the grid
	/// column's x, while the y value is used as is.
	/// </summary>
	public AnimationCurve landing_curve_x;
	public AnimationCurve landing_curve_y;
	
	public float landing_time = 1;
	
	private enum CharacterStates {
		NONE,
		STATIC,
		STATIC_2,
		MAGIC,
		APPEAR,
		DISAPPEAR,
	}
	
	/// <summary>
	/// Starts as NONE, so the first ChangeState in Start is never skipped by the same-state check.
	/// </summary>
	private CharacterStates current_state;
	
	/// <summary>
	/// The state WaitEndAndChangeState enters once the current animation has looped
	/// anim_cicles_count times.
	/// </summary>
	private CharacterStates next_state;
	/// <summary>
	/// How many times the MAGIC animation loops. Start sets it to 3 in pack 7 level 6.
	/// </summary>
	public int magic_cycles_count = 1;
	/// <summary>
	/// Loops left before moving to next_state. Each state sets it on entry.
	/// </summary>
	private int anim_cicles_count = 1;
	
	
	/// <summary>
	/// Set in Start by each nexus that is not a spawn, so the last such nexus to start is the one
	/// kept.
	/// </summary>
	public static Character nexus__singleton;
	
	public static float add_time_for_block = 0;
	
	/// <summary>
	/// Makes sure the all-gems-found bubble is removed only once after a dialog starts.
	/// </summary>
	private bool destroy_bubble;
	
	/// <summary>
	/// True while the cursor is on this cell and the hero accepted the selection. Cleared, with the
	/// hero deselected, when the cursor moves away.
	/// </summary>
	private bool select_girl;
	
	
	/// <summary>
	/// Distance covered in both fly phases. It feeds the acceleration and ends the flight past
	/// 2000.
	/// </summary>
	private float fly_dist;
	
	private float cur_landing_time;
	
	public GameObject nexus_hint;
	public GameObject nexus_hint_solve;
	public bool solve_hint;
	private GameObject created_nexus_hint;
	
	/// <summary>
	/// Counts entries into MAGIC, so a nexus looks for the START_NEXUS dialog only on its first
	/// one.
	/// </summary>
	private int magic_count;
	/// <summary>
	/// AnimatedTexture parts of the current state's prefab. Only element 0 is checked for the end
	/// of a loop.
	/// </summary>
	private Component[] current_animations;
	private bool wait_end_and_next_state;
	private bool fly;
	private bool landing;
	/// <summary>
	/// Set when landing ends, so the super hare's next MAGIC entry calls Fly.
	/// </summary>
	private bool need_fly;
	
	void Start () {
		
		level = Level.instance;
		// landing is true here only if Landing was called before Start ran, and such a character
		// gets no shield.
		if(shield != null && !landing) {
			created_shield = Instantiate(shield, transform.position, Quaternion.identity) as GameObject;
		}
		
		
		// Only a nexus that is not a spawn gets the life indicator, a full life pool and the
		// singleton slot.
		if(character_type == (int)Level.CharacterType.NEXUS && !is_nexus_spawn) {
			nexus__singleton = this;
			create_life_indicator = Instantiate(life_indicator, transform.position, Quaternion.identity) as GameObject;
			curr_life = max_life;
			create_life_indicator.transform.parent = transform;
		}
		
		if(is_nexus_spawn || character_type == (int)Level.CharacterType.NEXUS) {
			StartCoroutine( WaitAndStartBubblesEffect(sleep_nexus_bubbles_time) );
			
			// In pack 7 level 6 the nexus shows the solve hint, loops its magic three times and
			// goes straight to MAGIC, skipping the door entrance.
			if(level.pack_num == 7 && level.level_num == 6) {
				magic_cycles_count = 3;
				created_nexus_hint = Instantiate(nexus_hint_solve, transform.position, Quaternion.identity) as GameObject;
				Renderer rend = created_nexus_hint.GetComponentInChildren<Renderer>();
				// Outside English, the hint texture is swapped for localized texture 40.
				if(rend != null) if(LanguageManager.I != null) if(LanguageManager.GetLang() != "English") rend.material.mainTexture = LanguageManager.I.button_textures[40];
				
				ChangeState(CharacterStates.MAGIC);
				
			} else {
				ChangeState(CharacterStates.APPEAR);
			}	
			
			
		} else {
			ChangeState(CharacterStates.STATIC);
		}
		
		
		// When a dialog belongs to this cell, a note bubble is placed 70 units above and Update
		// waits for the dialog to start.
		if( level.IsDialogExist(column, row, out dialog_logic_num) ) {
			Level.dialogue_script.CreateMiniBubble(transform, new Vector3(0, 70, 0), note, -1, 0, Vector3.one, Vector3.zero, Vector3.zero);
			wait_dialog = true;
		}
		
	}
	
	//=== mouse over function on the block ===
	private void OnMouseOver() {
		// Records this cell as the hovered one, which the hover logic in Update compares against.
		Level.cursor_on_selected_block = true;
		
		level.mouse_point.column = column;
		level.mouse_point.row = row;
		
	}
	
	//=== when mouse cursor moves off the block ===
	private void OnMouseExit() {
		
	}
	//=== when mouse button down on block ===
	private void OnMouseDown() {
		
		Level.cursor_on_selected_block = true;
		
		
		level.mouse_point.column = column;
		level.mouse_point.row = row;
		
		
		// Records this cell first, so level.bp sees it as the clicked cell.
		level.bp.OnMouseDown();
	}
	
	void Update () {
		// Hover selection lets the hero walk toward this character when the mouse is over its cell
		// and no mode or selection blocks it.
		if(level.mouse_point.column == column && level.mouse_point.row == row) {
			
			if(!Level.magic_mode && !Level.disable_mouse_reaction && !Level.paused && level.selected_object == null && !is_nexus_spawn) {

				
				// Both maps are set to 0 only for the CalcPath call and put back to 1 after it.
				// The search therefore runs with this cell open, while the stored maps keep it
				// blocked.
				level.pathfinding_map[column,row] = 0;
				level.pathfinding_map_for_hero[column,row] = 0;
				// Because of short-circuit evaluation, the hero's MouseDown runs only after a path
				// was found and nothing is selected.
				if( level.CalcPath(out level.path_final_vector, out level.path_final, Level.hero_script.column,Level.hero_script.row,column,row) && 
					level.selected_object == null && Level.hero_script.MouseDown()) {
					select_girl = true;
				}
				level.pathfinding_map[column,row] = 1;
				level.pathfinding_map_for_hero[column,row] = 1;
			}


		} else if(select_girl) {
			Level.hero_script.SetSelectedFalse();
			select_girl = false;
		}
		
		if(fly) {
			// Acceleration grows with distance. At fly_dist 0 it is 0.02, so with a frame time of
			// 0.016 one step is 0.016*350*0.02 ≈ 0.11; at fly_dist 100 it is 100*0.0111+0.02 =
			// 1.13.
			float accel = fly_dist*fly_acceleration + 0.02f;
		
			if(fly_y) {
				float dist = Level.game_delta_time*fly_speed * accel;
				fly_dist += dist;
				Extender.Y(transform, transform.position.y+dist);
				// Once above y 100 the flight switches for good to the horizontal phase.
				if(transform.position.y > 100) fly_y = false;
			} else {
				float dist = Level.game_delta_time*fly_speed*0.5f * accel;
				fly_dist += dist;
				Extender.X(transform, transform.position.x-dist);
				Extender.Z(transform, transform.position.z-dist);
				
				// The 2000 limit counts the rise too. The return keeps the rest of Update from
				// running on the destroyed object.
				if(fly_dist > 2000) {
					fly = false;
					Destroy(gameObject);
					return;
				}
			}
			
			
		}
		
		
		if(landing) {
			
			cur_landing_time += Level.game_delta_time;
			// When the time is up, the character is snapped to its grid x and y 0 so the curves'
			// end values do not matter.
			if(cur_landing_time > landing_time) {
				cur_landing_time = 0;
				Extender.X(transform, CalcPosX(column));
				Extender.Y(transform, 0);
				
				// STATIC_2 falls back to STATIC when no static_2 prefab exists, and need_fly makes
				// the later MAGIC entry fly away.
				need_fly = true;
				ChangeState(CharacterStates.STATIC_2);
				
				landing = false;
				
				if(fly_effect != null) {
					// Stops the child emitters added by the fly effect in MAGIC.
					Component[] magic_particle = GetComponentsInChildren(typeof(ParticleEmitter));
					foreach(ParticleEmitter item in magic_particle) {
						item.emit = false;
					}
				}
				

				level.CreateSuperHareMagic();
				
			} else {
				Extender.X(transform, CalcPosX(column)+landing_curve_x.Evaluate(cur_landing_time));
				Extender.Y(transform, landing_curve_y.Evaluate(cur_landing_time));
			}
			
			
			
		}
		
		
		
		// These shadow flags are static and shared, so whichever character updates last in a frame
		// decides them. They are on when a back tile exists one column to the left.
		if(character_type == (int)Level.CharacterType.NEXUS || character_type == (int)Level.CharacterType.HARE_MAGE) {

			if( level.FindBackTile(column-1, row) == null ) {
				FadeShadowNexus.ShadowEnable = false;
			} else {
				FadeShadowNexus.ShadowEnable = true;
			}
		}
		
		if(character_type == (int)Level.CharacterType.GOBLIN_MAGORRHOEA) {

			if( level.FindBackTile(column-1, row) == null ) {
				FadeShadowGoblinMag.ShadowEnable = false;
			} else {
				FadeShadowGoblinMag.ShadowEnable = true;
			}
		}
		
		// When the dialog starts, the note bubble is removed and the end of the dialog is awaited.
		if(dialog_started && wait_dialog) {
			Level.dialogue_script.DestroyBubble(transform);
			wait_end_dialog = true;
			wait_dialog = false;
		}
		
		// A CheckStartedDialogue result of 0 is taken to mean no dialog is running. For logic 3 a
		// bubble then shows the locked block's image, resource block_num-18, with the count of
		// gems left.
		if(dialog_started && wait_end_dialog && Level.dialogue_script.CheckStartedDialogue() == 0) {
			dialog_started = false;
			wait_end_dialog = false;
			if(dialog_logic_num == 3) {
				int block_num;
				int count = level.OpenGemsLock(true, out block_num);
				if(count > 0) {
					Level.dialogue_script.CreateMiniBubble(transform, new Vector3(0, 70, 0), 
						ResLoader.GetResource(ResLoader.ResourceType.BLOCK,block_num-18), 
						(int)Level.MessageType.IMAGE_AND_TEXT, 0,
						Vector3.one/1.5f, new Vector3(3,-10,-3), new Vector3(-3,0,3), count.ToString());
				}
				last_item_count = count;
			}
			
		}
		
		// Runs every frame after the first count. The bubble is rebuilt only when the count
		// changes, and at 0 the all-gems-found bubble is shown instead.
		if(dialog_logic_num == 3) {
			if(last_item_count > 0) {
				
				int block_num;
				int count = level.OpenGemsLock(true, out block_num);
				if(count != last_item_count) {
					Level.dialogue_script.DestroyBubble(transform);
					if(count > 0) {
						Level.dialogue_script.CreateMiniBubble(transform, new Vector3(0, 70, 0), 
							ResLoader.GetResource(ResLoader.ResourceType.BLOCK,block_num-18), 
							(int)Level.MessageType.IMAGE_AND_TEXT, 0, 
							Vector3.one/1.5f, new Vector3(3,-10,-3), new Vector3(-3,0,3), count.ToString());
					} else {
						Level.dialogue_script.CreateMiniBubble(transform, new Vector3(0, 70, 0), all_gems_found, -1, 0, 
							Vector3.one, new Vector3(0,0,0), new Vector3(0,0,0));
						wait_last_dialog = true;
						destroy_bubble = false;						
					}
					
					last_item_count = count;
				}
			}
			
			// After the all-gems-found bubble, the next started dialog removes it once.
			if(!destroy_bubble && last_item_count == 0 && wait_last_dialog && dialog_started) {
					Level.dialogue_script.DestroyBubble(transform);
					destroy_bubble = true;
			}
		}
		
		// State changes run before the dialog checks below, which may restart the held animations.
		WaitEndAndChangeState();
		
		// Runs once after the START_NEXUS dialog ends. The goblin's sound is delayed to match the
		// effect delay.
		if(check_dialog && Level.dialogue_script.CheckStartedDialogue() == 0) {
			if(character_type == (int)Level.CharacterType.SCARECROW) { 
				Level.sound_control.PlaySound("scarecrow_magic", transform.position, null);
			}
			if(character_type == (int)Level.CharacterType.GOBLIN_MAGORRHOEA) { 
				StartCoroutine( BaseObj.WaitAndPlaySound(sleep_effect_time, "goblin_mag_magic", transform.position, null)  );
			}
			if(character_type == (int)Level.CharacterType.NEXUS || character_type == (int)Level.CharacterType.HARE_MAGE ) { 
				Level.sound_control.PlaySound("nexus_magic", transform.position, null);
			}
			
			
			if(magic_effect != null) StartCoroutine( WaitAndStartEffect(sleep_effect_time) );
			check_dialog = false;
		}

		// Counts down the pause held by MAGIC. When it ends, the frozen animations start together
		// with the START_NEXUS dialog.
		if(have_dialog) {
			pause_time -= Level.game_delta_time;
			if(pause_time <= 0) {
				have_dialog = false;
				for(int i = 0; i < current_animations.Length; i++) {
					
					((AnimatedTexture)current_animations[i]).play_automatically = true; 
					((AnimatedTexture)current_animations[i]).Play();
					
				}
				level.StartDialog(Level.DilaogLogic.START_NEXUS);
				
				// check_dialog makes the magic sound and effect wait until this dialog is over.
				Level.can_show_tips = true;
				
				check_dialog = true;
			}
		}
	}
	
	
	private void ChangeState(CharacterStates _state) {
		// Entering the current state again does nothing, so a state can only be replayed by
		// passing through another one.
		if(current_state == _state) return;
		
		current_state = _state;
		// Each case overwrites this. On an early return it stays equal to the current state and
		// wait_end_and_next_state keeps its old value.
		next_state    = _state; //flag
		switch(_state) {
			case CharacterStates.STATIC :
				ReleasePrefabs();
				
				if(character_static_1 != null) { create_character_static_1 = Instantiate(character_static_1, transform.position, Quaternion.identity) as GameObject; } else { return; }
				
				create_character_static_1.transform.parent = transform;
				
				//this has been added in order to not have static_2 after one super hare flight (no fly animation)
				if(is_super_hare && level.level_num == 7) {
					next_state = CharacterStates.MAGIC;
				} else {
					next_state = CharacterStates.STATIC_2;
				}
				
				
				current_animations = create_character_static_1.GetComponentsInChildren<AnimatedTexture>();
				wait_end_and_next_state = true;
				// Idle loops 2 to 5 times, since the upper bound of the int Random.Range is
				// excluded.
				anim_cicles_count= Random.Range(2,6);
				break;
				
			case CharacterStates.STATIC_2 :
				if(character_static_2 == null) { ChangeState(CharacterStates.STATIC); return;/* NEED FOR SUPER-HARE static-2 can be empty*/ }
				ReleasePrefabs();

				if(character_static_2 != null) create_character_static_2 = Instantiate(character_static_2, transform.position, Quaternion.identity) as GameObject;
						
				create_character_static_2.transform.parent = transform;
				
				
				next_state = CharacterStates.STATIC;
				
				current_animations = create_character_static_2.GetComponentsInChildren<AnimatedTexture>();
				wait_end_and_next_state = true;
				anim_cicles_count= 1;
				
				//play static sound
				Vector3 view_pos = Camera.mainCamera.WorldToViewportPoint(transform.position);
				// A viewport y between 0 and 1 means the character is on screen vertically.
				if(view_pos.y >= 0 && view_pos.y <= 1 && Random.Range(0,100) < percent_sound_play) { //if character do statics_2 anim than it can play static sound with probability 
					switch(character_type) {
						case (int)Level.CharacterType.GOBLIN :
							Level.sound_control.PlaySound("goblin_static", transform.position, null); break;
						
						case (int)Level.CharacterType.GOBLIN_MAGORRHOEA :
							Level.sound_control.PlaySound("goblin_mag_static", transform.position, null); break;
						
						case (int)Level.CharacterType.HARE :
							Level.sound_control.PlaySound("hare_static", transform.position, null); break;
						
						case (int)Level.CharacterType.HARE_POSTMAN :
							Level.sound_control.PlaySound("hare_postman_static", transform.position, null); break;
							
						case (int)Level.CharacterType.NEXUS :
							Level.sound_control.PlaySound("nexus_static", transform.position, null); break;
						
						case (int)Level.CharacterType.SCARECROW :
							Level.sound_control.PlaySound("scarecrow_static", transform.position, null); break;
					}
				}
				
				break;
				
				
			case CharacterStates.MAGIC :
				
				ReleasePrefabs();
				
				// Entering magic starts the shield's fade controllers and hides the shield.
				if(character_magic != null) { create_character_magic = Instantiate(character_magic, transform.position, Quaternion.identity) as GameObject;
					
					if(created_shield != null) {
						Component[] fade_controllers = created_shield.GetComponentsInChildren(typeof(FadeController));
						foreach(FadeController fc in fade_controllers) {
							fc.enabled = true;
							fc.Hide();
						}
					}

				} else { return; }
				
				if(fly_effect != null) {
					GameObject fly_effect_back = Instantiate(fly_effect, transform.position, Quaternion.identity) as GameObject;
					fly_effect_back.transform.parent = transform;
				}
				
				// A super hare that is landing shows a hint, with localized texture 38 outside
				// English.
				if(landing && is_super_hare) {
					created_nexus_hint = Instantiate(nexus_hint, transform.position, Quaternion.identity) as GameObject;
					created_nexus_hint.transform.parent = transform;
					Renderer rend = created_nexus_hint.GetComponentInChildren<Renderer>();
					if(rend != null) if(LanguageManager.I != null) if(LanguageManager.GetLang() != "English") {
						if(LanguageManager.I.button_textures[38] != null) {
							rend.material.mainTexture = LanguageManager.I.button_textures[38];
						} else Debug.Log("localization texture null 40");
					}
				}
				
				
				create_character_magic.transform.parent = transform;
				
				if(is_nexus_spawn) {
					next_state = CharacterStates.DISAPPEAR;
				} else {
					next_state = CharacterStates.STATIC;
				}
				
				current_animations = create_character_magic.GetComponentsInChildren<AnimatedTexture>();
				
				// && binds tighter than ||, so a HARE_MAGE checks for the dialog on every MAGIC
				// entry, while a NEXUS checks only on the first.
				if(magic_count == 0 && character_type == (int)Level.CharacterType.NEXUS || character_type == (int)Level.CharacterType.HARE_MAGE) {
					have_dialog = level.IsDialogExist(Level.DilaogLogic.START_NEXUS);
				} else {
					have_dialog = false;
				}
				
				magic_count++;
				
				// Pack 1 level 1 uses no pause, so Update starts the dialog on the next frame.
				if(Level.instance.level_num == 1 && Level.instance.pack_num == 1) {
					pause_time = 0;
				} else {
					pause_time  = pause_before_dialog;
				}
				
				// With no dialog pending, the animations, sounds and effect start at once.
				// Otherwise Update and check_dialog start them later.
				if(!have_dialog) {
				
					for(int i = 0; i < current_animations.Length; i++) {
						
						((AnimatedTexture)current_animations[i]).play_automatically = true; 
						((AnimatedTexture)current_animations[i]).Play();
						
					}
					
					if(character_type == (int)Level.CharacterType.SCARECROW && Random.Range(0,100) < 50) { 
						Level.sound_control.PlaySound("scarecrow_magic", transform.position, null);
					}
					
					if(character_type == (int)Level.CharacterType.GOBLIN_MAGORRHOEA) { 
						Level.sound_control.PlaySound("goblin_mag_magic", transform.position, null);
					}
					
					if(character_type == (int)Level.CharacterType.NEXUS || character_type == (int)Level.CharacterType.HARE_MAGE ) { 
						Level.sound_control.PlaySound("nexus_magic", transform.position, null);
					}
					
					
					if(magic_effect != null) StartCoroutine( WaitAndStartEffect(sleep_effect_time) );
				}
				
				// Fly calls SetMagicAnim, which does nothing here because current_state is already
				// MAGIC.
				if(!is_super_hare) {
					wait_end_and_next_state = true;
				} else {
					wait_end_and_next_state = false;
					if(need_fly) Fly();
				}
				
				anim_cicles_count = magic_cycles_count;
				
				
				break;
				
			case CharacterStates.APPEAR :
				ReleasePrefabs();
				
				// The door animation plays first, and without a door prefab the state stops here.
				if(door_in != null) {  create_door_in = Instantiate(door_in, transform.position, Quaternion.identity) as GameObject; create_door_in.transform.parent = transform;
					
					Component[] anims_out_door = create_door_in.GetComponentsInChildren<AnimatedTexture>();
					foreach(AnimatedTexture item in anims_out_door) {
						item.Play();
					}
				
				} else { return; }
				
				if(character_appear != null) { create_character_appear = Instantiate(character_appear, transform.position, Quaternion.identity) as GameObject; } else { return; }
				create_character_appear.transform.parent = transform;
				
				// The appear sound is delayed by 0.7 seconds.
				StartCoroutine( BaseObj.WaitAndPlaySound(0.7f, "nexus_appear", transform.position, null) );
				
				next_state = CharacterStates.MAGIC;
				
				current_animations = create_character_appear.GetComponentsInChildren<AnimatedTexture>();
				
				foreach(AnimatedTexture item in current_animations) {
						item.Play();
				}
				
				wait_end_and_next_state = true;
				
				// A spawn shows the solve hint, with texture 40, when solve_hint is set.
				// Otherwise, with more than one magic loop, it shows the plain hint with texture
				// 39.
				if(is_nexus_spawn) {
					if(magic_cycles_count > 1 || solve_hint) {
						if(solve_hint) {
							created_nexus_hint = Instantiate(nexus_hint_solve, transform.position, Quaternion.identity) as GameObject;
							Renderer rend = created_nexus_hint.GetComponentInChildren<Renderer>();
							if(rend != null) if(LanguageManager.I != null) if(LanguageManager.GetLang() != "English"){
								if(LanguageManager.I.button_textures[40] != null) {
									rend.material.mainTexture = LanguageManager.I.button_textures[40];
								} else Debug.Log("localization texture null 40");
							}
						} else {
							created_nexus_hint = Instantiate(nexus_hint, transform.position, Quaternion.identity) as GameObject;
							Renderer rend = created_nexus_hint.GetComponentInChildren<Renderer>();
							if(rend != null) if(LanguageManager.I != null) if(LanguageManager.GetLang() != "English"){
								if(LanguageManager.I.button_textures[39] != null) {
									rend.material.mainTexture = LanguageManager.I.button_textures[39];
								} else Debug.Log("localization texture null 39");
							}
						
						}
					}
				}
				
				break;
			case CharacterStates.DISAPPEAR :
				// The state ends when the door_out animation finishes, since its parts, not the
				// disappear prefab's, are waited on.
				ReleasePrefabs();
				if(door_out != null) { create_door_out = Instantiate(door_out, transform.position, Quaternion.identity) as GameObject; create_door_out.transform.parent = transform;
					
				} else { return; }
				
				if(character_disappear != null) { create_character_disappear = Instantiate(character_disappear, transform.position, Quaternion.identity) as GameObject; } else { return; }
				
				Level.sound_control.PlaySound("nexus_exit", transform.position, null);
				
				create_character_disappear.transform.parent = transform;
				
				current_animations = create_door_out.GetComponentsInChildren<AnimatedTexture>();
				
				wait_end_and_next_state = true;
				
				if(is_nexus_spawn) destroy_after_play = true;
				
				// The life indicator is hidden at once, with a zero delay.
				if(create_life_indicator != null) {
					Component[] fades = create_life_indicator.GetComponentsInChildren<FadeController>();
					foreach(FadeController item in fades) {
					item.Hide(0);
					}
				}
				
				// Each leftover particle object stops emitting, gets autodestruct and gets an
				// ObjectDestructor with time_out 3.
				if(create_nexus_bubbles != null) {
					ParticleAnimator anim = create_nexus_bubbles.GetComponentInChildren<ParticleAnimator>();
					anim.gameObject.particleEmitter.emit = false;
					anim.autodestruct = true;
					ObjectDestructor obj = create_nexus_bubbles.AddComponent("ObjectDestructor") as ObjectDestructor;obj.time_out = 3;
				}
				
				if(create_nexus_particles != null) {
					ParticleAnimator anim = create_nexus_particles.GetComponentInChildren<ParticleAnimator>();
					anim.gameObject.particleEmitter.emit = false;
					anim.autodestruct = true;
					ObjectDestructor obj = create_nexus_particles.AddComponent("ObjectDestructor") as ObjectDestructor;obj.time_out = 3;
				}
				
				if(create_nexus_violet_particles != null) {
					ParticleAnimator anim = create_nexus_violet_particles.GetComponentInChildren<ParticleAnimator>();
					anim.gameObject.particleEmitter.emit = false;
					anim.autodestruct = true;
					ObjectDestructor obj = create_nexus_violet_particles.AddComponent("ObjectDestructor") as ObjectDestructor; obj.time_out = 3;
				}
				
				// The hint fades out with no delay and destroys its parent when the fade ends.
				if(created_nexus_hint != null) {
					FadeController fade_control = created_nexus_hint.GetComponentInChildren(typeof(FadeController)) as FadeController;
					fade_control.destroy_parent_after_fade = true;
					fade_control.delay_before_start = 0;
					fade_control.Hide();
				}
				
				
				break;
		}
	}
	
	//----
	IEnumerator WaitAndStartEffect (float _time, bool _start_anim = false)
	{
		yield return new WaitForSeconds(_time);
	    
		GameObject.Instantiate(magic_effect, transform.position, Quaternion.identity);
		if(_start_anim) {
			for(int i = 0; i < current_animations.Length; i++) {
				((AnimatedTexture)current_animations[i]).play_automatically = true; 
				((AnimatedTexture)current_animations[i]).Play();
			}
		}
	}
	
	/// <summary>
	/// Creates the three nexus particle objects unparented at the position the character has after
	/// the delay.
	/// </summary>
	IEnumerator WaitAndStartBubblesEffect (float _time)
	{
		yield return new WaitForSeconds(_time);
	    
		create_nexus_bubbles = GameObject.Instantiate( nexus_bubbles, transform.position, Quaternion.identity ) as GameObject;
		create_nexus_particles = GameObject.Instantiate( nexus_particles, transform.position, Quaternion.identity ) as GameObject;
		create_nexus_violet_particles = GameObject.Instantiate( nexus_violet_particles, transform.position, Quaternion.identity ) as GameObject;
	}
	
	
	/// <summary>
	/// Called every frame from Update. Example: with anim_cicles_count 3, the first two finishes
	/// replay all parts, and the third moves to next_state.
	/// </summary>
	private void WaitEndAndChangeState() {
		if(current_animations == null || current_animations.Length == 0 || !wait_end_and_next_state) {			
			return;
		}
		
		if(((AnimatedTexture)current_animations[0]).IsFinished()) {
			anim_cicles_count--;
			
			if(anim_cicles_count <= 0) {
				// Reset to 1 so a leftover count cannot carry into a state that does not set one.
				anim_cicles_count = 1;
				wait_end_and_next_state = false;
				// A finished spawn starts the START_FAIRY dialog before destroying itself.
				if(destroy_after_play) {
					if(is_nexus_spawn) {
						level.StartDialog(Level.DilaogLogic.START_FAIRY);
						Level.can_show_tips = true;
					}
					Destroy(gameObject);
				} else {
					ChangeState(next_state);
				}
			} else {
				for(int i = 0; i < current_animations.Length; i++) {
					((AnimatedTexture)current_animations[i]).Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Subject to the same-state check in ChangeState, so it does nothing while already in MAGIC.
	/// </summary>
	public void SetMagicAnim() {
		ChangeState(CharacterStates.MAGIC);
	}
	
	//----
	public void Release() {
		StopCoroutine ("WaitAndStartBubblesEffect");
		StopCoroutine ("block_transparency");
		
		if(create_nexus_bubbles != null) Destroy(create_nexus_bubbles);
		if(create_nexus_particles != null) Destroy(create_nexus_particles);
		if(create_nexus_violet_particles != null) Destroy(create_nexus_violet_particles);
		if(created_shield != null) Destroy(created_shield);
		if(created_nexus_hint != null) Destroy(created_nexus_hint);
		
		ReleasePrefabs();
		
		
	}
	
	/// <summary>
	/// Fields are not nulled, but destroyed Unity objects compare equal to null, so the checks here
	/// and elsewhere still hold.
	/// </summary>
	private void ReleasePrefabs() {
		if(create_character_static_1 != null) Destroy(create_character_static_1);
		if(create_character_static_2 != null) Destroy(create_character_static_2);
		if(create_character_magic != null) Destroy(create_character_magic);
		if(create_character_appear != null) Destroy(create_character_appear);
		if(create_character_disappear != null) Destroy(create_character_disappear);
		if(create_door_in != null)  Destroy(create_door_in);
		if(create_door_out != null) Destroy(create_door_out);
		
		
	}
	
	//-----
	public void TakePartOfLife(float part) {
		if(curr_life <= 0) return;
		
		if( level.pack_num == 6 && level.level_num == 10) {
			part *= 0.65f; // for last pack we took off 35% of each hit
		}
		
		if(create_life_indicator != null) {
			curr_life -= part;
			if(curr_life <= 0) curr_life = 0;
			LifeIndicator life_script = create_life_indicator.GetComponentInChildren(typeof(LifeIndicator)) as LifeIndicator;
			if(life_script != null) {
				life_script.LifePercent = curr_life*100f/max_life;
			}
			if(curr_life <= 0) {
				StartCoroutine( BaseObj.WaitAndPlaySound(0.5f, "nexus_luser", transform.position, null) );
				// one_dialog_show ensures the win dialog is scheduled only once, even though
				// curr_life stays 0.
				if(!one_dialog_show) {
					one_dialog_show = true;
					
					Level.need_stop_fly = true;
					
					// Invoked by name, so the method name must match.
					Invoke("StartFightWinDialog", 0.5f);
				}
				
				StartCoroutine( BaseObj.WaitAndPlaySound(1f, "hero_win", transform.position, null) );
			} else {
				Level.sound_control.PlaySound("nexus_injury", transform.position, null);
			}
		}
		
	}
	
	/// <summary>
	/// True once life is 0, even for characters that never took damage, when max_life is not
	/// positive.
	/// </summary>
	public bool IsLifeZero() {
		if(curr_life <= 0) return true; else return false;
	}
	
	private bool one_dialog_show;
	
	/// <summary>
	/// In pack 4 level 10 the character also leaves through DISAPPEAR, and pack 6 level 10 ends
	/// with end_game_wait_dialog instead of end_level.
	/// </summary>
	private void StartFightWinDialog() {
		Debug.Log("start fight dialogue " + Time.time);
		level.StartDialog(Level.DilaogLogic.FIGHT_WIN);
		if(level.pack_num == 4 && level.level_num == 10 ) { //disappear character in last nexus level after fight win dialogue
			ChangeState(CharacterStates.DISAPPEAR); 
		}
		if( level.pack_num == 6 && level.level_num == 10 ) { //NEED FOR CREDITS
			Level.end_game_wait_dialog = true;
		} else {
			Level.end_level = true;
		}
	}
	
	//-----
	public void Fly() {
		
		SetMagicAnim();
		
		fly = true;
		level.RemoveCharacter(gameObject);
	}
	
	//-----
	public void Landing() {
		
		landing = true;
		
		SetMagicAnim();
		
		
		Extender.X(transform, CalcPosX(column) + landing_curve_x.Evaluate(0));
		Extender.Y(transform, landing_curve_y.Evaluate(0));

		
	}
	
	
}

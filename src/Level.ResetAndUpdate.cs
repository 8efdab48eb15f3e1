/*
 * Clears and rebuilds the state of a grid-based level, then runs its logic each frame. ResetLevel
 * clears flags, destroys the spawned objects held in the level's lists and parent objects, and
 * reallocates the pathfinding grids at level_size_x by level_size_y. It unloads resources and, on
 * request, reloads them and builds the level again. Update computes game_delta_time, which is zero
 * while paused and which the nexus, earthquake and logic-check timers consume. It removes deleted
 * blocks, keeps pathfinding_map and pathfinding_map_for_hero in step with the grid, spawns new
 * blocks, searches for an exit and hands off to AI and hole logic. Dialogue callbacks only set
 * flags that Update later turns into GameLoop requests.
 */
using UnityEngine;

public partial class Level : BaseObj {
    /// <summary>
    /// Leaves the level empty when init_new is false; when true, it also reloads resources and
    /// calls InitLevel. level_size_x and level_size_y must already hold the new size, because every
    /// grid allocated here uses them.
    /// </summary>
    public void ResetLevel(bool init_new) {
        need_stop_fly = false;
        dont_generate_new = false;
		was_magic = false;
		Block.cant_exit = false;
	    run_level_7_6 = false;
		restart_dialog_started = false;
		add_coins_count = 0;
		add_gems1_count = 0;
		add_gems2_count = 0;
		add_gems3_count = 0;
		add_gems4_count = 0;
		hero_in_exit_door = false;
		hole_up = false;
		hole_down = false;
		nexus_magic = false;
		start_nexus_chain = false;
		start_nexus_spawn = false;
		tutorial_gift = false;
		can_show_tips = false;  
		nexus_additional_chest_spawn.Clear();
		nexus_can_additional_chest_spawn.Clear();
		// Update raycasts against this collider every frame, so the camera must have a child named
		// "Background" that has a collider.
		back_collider = Camera.mainCamera.transform.Find("Background").collider;
		bp = back_collider.gameObject.GetComponent<BackgroundPlane>();	
		blocks_map_for_find = new int[level_size_x, level_size_y];
		dialogue_script = (DialogueScript)Camera.mainCamera.GetComponent(typeof(DialogueScript));
		// These delegates are reassigned on every reset, so the dialogue buttons always call back
		// into this Level instance.
		dialogue_script.func_skip = FinishGameSkip;
		dialogue_script.func_restart = RestartGame;
		Tutorial tutorial = (Tutorial)GetComponent(typeof(Tutorial));
		if (tutorial != null) {
			tutorial.Reset();
		}
		go_to_rewards = false;
		hero_select_door = false;			 
	    cursor_on_selected_block = false;
		end_game_wait_dialog = false;		
		dont_show_start_and_finish_dialogs = false;	
		show_message_on_this_level = false;
		if (created_finish_level_effect != null) {
			Destroy(created_finish_level_effect);
			created_finish_level_effect = null;
		}
		level_have_secret_door = false;
		hero_exit_in_secret_door = false;
		coins_block_array = new System.Collections.Generic.List<Block>();
	    gems_block_array = new System.Collections.Generic.List<Block>();
		// The counts array is zeroed in place rather than replaced, so it keeps its length.
		for (int i = 0; i < coins_and_gems_count_on_level.Length; i++) {
			coins_and_gems_count_on_level[i] = 0;	
		}
		can_show_message = false;
		paused = false;		
		disable_mouse_reaction = false;		
	    restart = false;
	    exit_already_find = false;
	    find_exit = false;
	    this_level_score = 0;
	    success_turn_count = 0;
		// way is reset here, before its point is read into last_chain_pos further down.
		if (way) {
			way.Reset();
		}
		if (sky_box_1 != null) {
			Destroy(sky_box_1);
		}
		if (sky_box_2 != null) {
			Destroy(sky_box_2);
		}
		if (sky_box_3 != null) {
			Destroy(sky_box_3);
		}
		if (sky_box_4 != null) {
			Destroy(sky_box_4);
		}
		sky_box_1 = null;
		sky_box_2 = null;
		sky_box_3 = null;
		sky_box_4 = null;

	    // Walks the list backwards and checks both the entry and its gameObject, because a
	    // destroyed Unity object compares equal to null.
	    if (holes.Count > 0) {
	        for (int i = holes.Count - 1; i >= 0; i--) {
	            if (holes[i] != null && holes[i].gameObject != null) {
	                Destroy(holes[i].gameObject);
	            }
	        }
	        holes.Clear();
	    }

		if (tile_parent != null) {
			Destroy(tile_parent);
			tile_parent = null;
		}
		if (flowers_parent != null) {
			Destroy(flowers_parent);
			flowers_parent = null;
		}		
		if (fences_parent != null) {
			Destroy(fences_parent);
			fences_parent = null;
		}		
		if (chest_parents != null) {
			for (int i = 0; i < chest_parents.Length; i++) {
				if (chest_parents[i] != null) {
					Destroy(chest_parents[i]);
					chest_parents[i] = null;
				}
			}
		}		
		if (blocks_parent != null) {
			Destroy(blocks_parent);
			blocks_parent = null;
		}		
		// The Character on the nexus spawn is released before its GameObject is destroyed.
		if (nexus_spawn != null) {
			Character c_nexus;
			c_nexus = (Character)nexus_spawn.GetComponent(typeof(Character));
			if (c_nexus != null) {
			    c_nexus.Release();
			}
			Destroy(nexus_spawn);
			nexus_spawn = null;
		}
		if (sound_control != null) {
			sound_control.Reset();
		}
		last_chain_pos = way.GetPoint();				
	    selected_magic = MAGIC.M_NONE;
	    magic_mode = false;
	    level_complete = false;
	    end_level = false;
		moving_object = null;
	    selected_object = null;
		newborn_blocks = new System.Collections.Generic.List<POINT>();
		newborn_types = new System.Collections.Generic.List<int>();
		// Restarts the AI sleep countdown at its full length.
		ai_curr_sleep_time = ai_sleep_time;

		// hero_script is reset before the hero object is destroyed and the hero reference is
		// dropped.
		if (hero != null) {
			if (hero_script) {
				hero_script.Reset();
			}
			Destroy(hero);
			hero = null;
		}		
		lock_for_key_array = new System.Collections.Generic.List<Block>();
		lock_for_map_array = new System.Collections.Generic.List<Block>();
		lock_for_gems_array = new System.Collections.Generic.List<Block>();
	    // Each list below follows the same pattern: release or destroy its entries, clear it, then
	    // replace it with a fresh empty list.
	    if (static_characters != null) {
	        for (int i = 0; i < static_characters.Count; i++) {
	            Character c = static_characters[i].GetComponent<Character>();
	            if (c != null) {
	                c.Release();
	            }
	            Destroy(static_characters[i]);
	            static_characters[i] = null;
	        }
	        static_characters.Clear();
	    }
	    static_characters = new System.Collections.Generic.List<GameObject>();
	    if (tiles_destroy_after_end_list != null) {
	        for (int i = 0; i < tiles_destroy_after_end_list.Count; i++) {
	            if (tiles_destroy_after_end_list[i] != null) {
	                Destroy(tiles_destroy_after_end_list[i]);
	                tiles_destroy_after_end_list[i] = null;
	            }
	        }
	        tiles_destroy_after_end_list.Clear();
	    }
	    tiles_destroy_after_end_list = new System.Collections.Generic.List<GameObject>();
		if (tiles_for_magic != null) {
			for (int i = 0; i < tiles_for_magic.Count; i++) {
				GameObject go =  tiles_for_magic[i];
				if (go != null) {
					Destroy(go);
					go = null;
				}
			}
			tiles_for_magic.Clear();
		}
		tiles_for_magic = new System.Collections.Generic.List<GameObject>();
	    if (flowers_list !=  null) {
	        for (int i = 0; i < flowers_list.Count; i++) {
	            Destroy(flowers_list[i]);
	            flowers_list[i] = null;
	        }
	        flowers_list.Clear();
	    }
	    flowers_list = new System.Collections.Generic.List<GameObject>();
	    if (newborn_box != null) {
	        for (int i = 0; i < newborn_box.Count; i++) {
	            Destroy(newborn_box[i]);
	            newborn_box[i] = null;
	        }
	        newborn_box.Clear();
	    }
	    newborn_box = new System.Collections.Generic.List<GameObject>();
	    // Main-layer blocks are released and then destroyed, second-layer blocks are only
	    // destroyed, and back tiles are only released.
	    if (blocks_array != null) {
	        for (int i = 0; i < blocks_array.Count; i++) {
	            if (blocks_array[i] != null) {
	                blocks_array[i].Release();
	                Destroy(blocks_array[i].gameObject);
	            }
	        }
	        blocks_array.Clear();
	    }
	    blocks_array = new System.Collections.Generic.List<Block>();
	    if (second_blocks_array != null) {
	        for (int i = 0; i < second_blocks_array.Count; i++) {
	            if (second_blocks_array[i] != null) {
	                Destroy(second_blocks_array[i].gameObject);
	            }
	        }
	        second_blocks_array.Clear();
	    }
	    second_blocks_array = new System.Collections.Generic.List<Block>();
	    if (back_tiles != null) {
	        for (int i = 0; i < back_tiles.Count; i++) {
	            back_tiles[i].Release();
	        }
	        back_tiles.Clear();
	    }
	    back_tiles = new System.Collections.Generic.List<BackTile>();
		// Fresh grids start with every cell at 0. Update writes 1 where a block or character
		// occupies a cell and 0 where the cell is free.
		pathfinding_map = new int[level_size_x, level_size_y];
		pathfinding_map.Initialize();
		pathfinding_map_for_hero = new int[level_size_x, level_size_y];
		pathfinding_map_for_hero.Initialize();
		blocks_for_explode = new System.Collections.Generic.List<Block>();
		already_explosed_bomb = new System.Collections.Generic.List<POINT>();					
		// Resources are unloaded even when init_new is false, so a reset without rebuilding also
		// drops them.
		ResLoader.UnloadAll();
		if (init_new) {
		    ResLoader.LoadResourses();
		    InitLevel();
		}
		// Setting check_flying_block makes Update keep mouse input off until no block is still
		// appearing from afar. The 5 s logic-check timer delays the first check for available
		// moves.
		CheckBlockForExplode();	
		check_flying_block = true;
		wait_time_for_logic_check = 5f;
		need_restart_after_dialog = false;
		start_restart_dialog = false;
	    StartBloom();
	}
	
	/// <summary>
	/// Dialogue skip callback. Marks the level complete and tells GameLoop to skip the secret
	/// level.
	/// </summary>
	private void FinishGameSkip() {
		Debug.Log("FinishGameSkip");
		level_complete = true;
		GameLoop.skip_secret_level = true;
	}

	/// <summary>
	/// Dialogue restart callback. Update counts restart_pause down and then raises
	/// GameLoop.reset_level.
	/// </summary>
	private void RestartGame() {
		Debug.Log("RestartGame");
	    hero_script.HideFairy();
		restart = true;
	}

	/// <summary>
	/// Only in HQ mode: enables and restarts the bloom component on the main camera, if the camera
	/// has one.
	/// </summary>
	public void StartBloom() {
	    if (GameSettings.FlagHQ) {
	        BloomEffectDreamWood bedw = (BloomEffectDreamWood) Camera.mainCamera.GetComponent(typeof(BloomEffectDreamWood));
	        if (bedw != null) {
	            bedw.enabled = true;
	            bedw.Restart();
	        }
	    }
	}
	
	/// <summary>
	/// Started from Update when end_level is handled, so completion is signalled wait_end_level
	/// seconds later.
	/// </summary>
	System.Collections.IEnumerator WaitAndLevelComplete(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		level_complete = true;
	}
	
	/// <summary>
	/// The order of steps matters. Timers read game_delta_time from the previous frame before it is
	/// recomputed further down. Block deletion comes before promoting second-layer blocks and
	/// before the exit search, and the block map is rebuilt last.
	/// </summary>
	void Update () {
	    // The nexus sequence runs once per countdown. With the 7.5 the timer is reset to
	    // afterwards, the spawn fires 4 s in, the lightning 5.5 s in, and the chest appears at 7.5
	    // s. The start_ flags keep each step from repeating.
	    if (nexus_magic) {
	        wait_nexus_magic_time -= game_delta_time;
	        if ((!start_nexus_spawn) && (wait_nexus_magic_time < 3.5f)) {
	            start_nexus_spawn = true;
	            CreateNexusSpawn(3);
	        }
	        if ((!start_nexus_chain) && (wait_nexus_magic_time < 2f)) {
	            start_nexus_chain = true;
	            StartCoroutine(NexusLightning(0f, 7));
	        }		
	        if (wait_nexus_magic_time < 0f) {
	            wait_nexus_magic_time = 7.5f;
	            CreateNexusChestOnly();
	            nexus_magic = false;
	            start_nexus_chain = false;
	            start_nexus_spawn = false;
	        }
	    }
		// On Mac, holding Alt, Ctrl or Space while left-clicking counts as a right click.
		// Elsewhere right_click is not recomputed here.
		if (SceneManager.s_mac_version) {
		    if (Input.GetKey(KeyCode.LeftAlt) || 
				Input.GetKey(KeyCode.RightAlt) ||                
				Input.GetKey(KeyCode.LeftControl) ||
				Input.GetKey(KeyCode.RightControl) ||
				Input.GetKey(KeyCode.Space)
			) {
				wait_right_click = true;	
			} else {
				wait_right_click = false;	
			}
			if (wait_right_click && Input.GetMouseButtonDown(0)) {
				right_click = true;	
			} else {
				right_click = false;	
			}
		}

	    // A right click cancels the current action: in magic mode it requests a magic reset,
	    // otherwise it deselects all blocks through the first block. Nothing happens when there
	    // are no blocks or mouse reaction is disabled.
	    if (right_click || Input.GetMouseButtonDown(1)) {
	        if ((blocks_array.Count > 0) && (!disable_mouse_reaction)) {
				if (magic_mode) {					
					reset_magic_mode = true;
				} else if (blocks_array[0] != null) {
		            blocks_array[0].SetSelectedFalseForAll();					
				}
	        }
	    }
		// The preview tile for back-tile magic is dropped when another magic is selected or a
		// reset is requested. It fades out if it has a FadeObject and is destroyed otherwise. The
		// IsPlaying check stops the fade from restarting on later frames.
		if (create_tile_for_magic != null) {
			if (selected_magic != MAGIC.M_CREATE_BACK_TILE || reset_magic_mode) {
				tiles_for_magic.Remove(create_tile_for_magic);
				FadeObject fo = (FadeObject)create_tile_for_magic.GetComponent(typeof(FadeObject));
				if (fo != null) {
					if (!fo.IsPlaying()) {
						fo.Play();
					}
				} else {
					Destroy(create_tile_for_magic);
				}
			}			
		}

		// GameLoop.cursor_on_magic_colb is cleared right after being read, so it has to be set
		// again every frame to keep this cursor from showing.
		if (magic_mode && !can_use_magic && !GameLoop.cursor_on_magic_colb) {
			mouse_cursor.CursorID = 5;
		}
		GameLoop.cursor_on_magic_colb = false;

	    // A zero delta freezes every timer below that uses game_delta_time. The restart countdown
	    // uses Time.deltaTime but is guarded by !paused.
	    if (paused) {
	        game_delta_time = 0f;
	    } else {
	        game_delta_time = Time.smoothDeltaTime;
	    }

	    // After restart_pause seconds the restart is handed to GameLoop, and the countdown is set
	    // back to 1 s for next time.
	    if (restart && !paused) {
	        restart_pause -= Time.deltaTime;
	        if (restart_pause <= 0) {
	            restart_pause = 1f;
	            GameLoop.reset_level = true;
	            restart = false;
	        }
	    }

	    // This only turns AI block moves off; the flag is not set back to true here.
	    if (restart || end_level || need_stop_fly) {
	        ai_can_move_block = false;
	    }

		// Waits until no dialogue is running (CheckStartedDialogue returns 0) before ending the
		// game and returning to the menu.
		if (end_game_wait_dialog && dialogue_script.CheckStartedDialogue() == 0) {
			end_game_wait_dialog = false;
			restart = true;
			MegaGUI.entered_from_game = false;
			MegaGUI.entered_from_game_into_menu = true;
			GameLoop.end_game = true;
		}

		if (check_nexus_spawn_chest || level_dont_appear) {
			UpdateCheckNexusSpawnChest();
		}

		if (check_girl_pass_for_block)
			CheckGirlPassForBlock();

		if (hero_in_exit_door)
			disable_mouse_reaction = true;

	    // While any block is still appearing from afar, mouse input and mms stay disabled. On the
	    // first frame with none left, both are enabled and the check stops. The first level of the
	    // first pack additionally calls CreateNewbornBlocks(15, 15, 1) at that moment.
	    if (check_flying_block) {			 
			snow_level = false;
	        if (CheckFlyingBlock()) {
	            disable_mouse_reaction = true;
				if (mms != null) {
	            	mms.is_enabled = false;
				}
	        } else {
	            disable_mouse_reaction = false;
	            check_flying_block = false;
				if (mms != null) {
	            	mms.is_enabled = true;
				}
	            if (pack_num == 1 && level_num == 1) {
	                CreateNewbornBlocks(15, 15, 1);
	            }
	        }
	    }

		// In the labyrinth mini-game the hero stays selected whenever nothing is moving.
		if (is_mini_game_labirint && moving_object == null) {
			selected_object = hero_script.gameObject;
		}

		// The tile collider is created once, on first use, at height -1; afterwards it is only
		// moved.
		if (create_tile_collider == null)
			create_tile_collider = (GameObject)Instantiate(tile_collider, new Vector3(0f, -1f, 0f), Quaternion.identity);

		// Maps the mouse ray's hit on the background to a grid cell. While the hero is choosing a
		// door or the cursor is on a selected block, the cell stays at mouse_point instead of
		// following the mouse. The tile under the cell is flagged is_hit and stored in
		// bp.hit_back_tile.
		Ray mouse_on_back_ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit mouse_on_back_ray_hit;
		POINT screen_mouse_point_temp = new POINT(mouse_point.column, mouse_point.row);
		if (back_collider.Raycast(mouse_on_back_ray, out mouse_on_back_ray_hit, 1000.0f)) {
			if (!hero_select_door && !cursor_on_selected_block) {
				screen_mouse_point_temp.column = CalcColumn(mouse_on_back_ray_hit.point.x);
				screen_mouse_point_temp.row = CalcRow(mouse_on_back_ray_hit.point.z);
			}

			create_tile_collider.transform.position = new Vector3(CalcPosX(screen_mouse_point_temp.column), -1f,
			                                                       CalcPosY(screen_mouse_point_temp.row));
			bool b_cursor = true;
			if ((hero_select_door || cursor_on_selected_block)) {
				BackTile back_tile = FindBackTile(mouse_point.column, mouse_point.row);
				if (back_tile != null) {
					back_tile.is_hit = true;
					bp.hit_back_tile = back_tile;
				}
			} else {
				BackTile back_tile = FindBackTile(screen_mouse_point_temp.column, screen_mouse_point_temp.row);
				if (back_tile != null) {
					if (b_cursor) {
						back_tile.is_hit = true;
						bp.hit_back_tile = back_tile;
					} else {
			      		if ((Mathf.Abs(mouse_point.column - screen_mouse_point_temp.column) >= 2) ||
							(Mathf.Abs(mouse_point.row - screen_mouse_point_temp.row) >= 2)) {
							mouse_point = screen_mouse_point_temp;
							back_tile = FindBackTile(mouse_point.column, mouse_point.row);
							if (back_tile != null) {
								back_tile.is_hit = true;
							}
							bp.hit_back_tile = back_tile;					
						} else {
							if (bp.hit_back_tile != null) {
								bp.hit_back_tile.is_hit = true;
							}
						}
					}
        			if (!hero_select_door && b_cursor) {					
						mouse_point.column = CalcColumn(mouse_on_back_ray_hit.point.x);
						mouse_point.row = CalcRow(mouse_on_back_ray_hit.point.z);
					}
				}
			}
			mouse_back_point = mouse_on_back_ray_hit.point;
		}
		// Cleared after use, so whatever sets it must do so again before the next Update to keep
		// the cursor cell fixed.
		cursor_on_selected_block = false;
		// The level ticks its back tiles itself every frame.
		for (int i = 0; i < back_tiles.Count; i++) {
			back_tiles[i].Update();
		}
	    // end_level is handled once no dialogue is running. Clearing it ensures the completion
	    // coroutine starts only once, and dont_generate_new stops new blocks from spawning. Two
	    // specific pack and level pairs first call SetExitAfterWin.
	    if (end_level && (!paused) && (dialogue_script.CheckStartedDialogue() == 0)) {
			if (pack_num == 2 && level_num == 10 || pack_num == 6 && level_num == 10) {
				hero_script.SetExitAfterWin();
			} 
	        StartCoroutine(WaitAndLevelComplete(wait_end_level));
	        end_level = false;
	        dont_generate_new = true;
	    }
	    if (open_door_with_gems && (dialogue_script.CheckStartedDialogue() == 0)) {
	    	int tmp;
	        OpenGemsLock(false, out tmp);
	        open_door_with_gems = false;
	    }
	    // Shake strength is power = sin(PI * remaining / total), floored at 0.05. For a 2 s quake,
	    // 1 s left gives power 1 and 0.1 s left gives about 0.16. When the timer runs out, the
	    // saved camera position and size are restored. No shake is applied while game_delta_time
	    // is zero.
	    if (earthquake) {
	        curr_earthquake_time -= game_delta_time;
	        if (curr_earthquake_time <= 0f) {
	            earthquake = false;
				mms.is_enabled = true;
	            Camera.mainCamera.transform.position = save_camera_pos;
		        Camera.mainCamera.orthographicSize = save_camera_ortho_size;
	        }
	        if (game_delta_time != 0 && earthquake) {
				mms.is_enabled = false;
	            float power = (Mathf.Sin(Mathf.PI * curr_earthquake_time / earthquake_time));
		        if(power <= 0.05f) {
					power = 0.05f;
				}
				float current_move_s = earthquake_move_strength_low * power * earthquake_strength;
				float current_move_e = earthquake_move_strength_high * power * earthquake_strength;
				float current_ortho_strength = Random.Range(earthquake_ortho_strength_low * power * earthquake_strength, 
				                                            earthquake_ortho_strength_high * power * earthquake_strength);     
				// Clamping keeps the orthographic size offset between -8 and -2, so during a shake
				// the camera is zoomed in by 2 to 8 units.
				if (current_ortho_strength > -2f) {
					current_ortho_strength = -2f;
				}
				if (current_ortho_strength < -8f) {
					current_ortho_strength = -8f;
				}         
				// The swap makes sure the lower bound is not above the upper one before the random
				// jitter is drawn on x and z.
				if (current_move_s > current_move_e) {
					float tmp = current_move_e;
					current_move_e = current_move_s;
					current_move_s = tmp;
				}				
	        	Camera.mainCamera.transform.position = save_camera_pos + 
		            				new Vector3(Random.Range(-current_move_s, current_move_e), 0, 
			            			            Random.Range(-current_move_s, current_move_e));
		        Camera.mainCamera.orthographicSize = save_camera_ortho_size + current_ortho_strength;
	        }
	    }

	    if ((moving_object != null) && (!pause_for_rotate)) {
            hero_script.MoveHero();
	    }     

		CheckBackTilesEmission();	

        // Walks backwards so that removing an entry does not skip the next one. A freed cell
        // becomes 0 in both maps by default. A non-hole hidden bonus keeps pathfinding_map at 1,
        // and hidden type 18 also keeps the hero map at 1. For example, HOLE_2 gives 0 and 0,
        // while 18 gives 1 and 1.
        bool need_recalc_pathfinding = false;
	    for (int i = blocks_array.Count - 1; i >= 0; i--) {
            Block block = blocks_array[i];
            if (block != null && block.NeedDelete) {
                POINT block_point = block.GetPoint();
                bool recalc_pathfinding_del = (block.hidden_bonus_type != 0);
                int hidden_bonus_type2 = block.hidden_bonus_type;
                blocks_array.Remove(blocks_array[i]);
                block.enabled = false;
                Destroy(block.gameObject);
                DeleteNewborn(block_point);
                pathfinding_map_for_hero[block_point.column, block_point.row] = 0;
                if (recalc_pathfinding_del) {
                    if ((hidden_bonus_type2 == HOLE_1) ||
                            (hidden_bonus_type2 == HOLE_2) ||
                            (hidden_bonus_type2 == HOLE_3)) {
                        pathfinding_map[block_point.column, block_point.row] = 0;
                    } else {
                        pathfinding_map[block_point.column, block_point.row] = 1;
                    }
                    if (hidden_bonus_type2 == 18) {
                        pathfinding_map_for_hero[block_point.column, block_point.row] = 1;
                    }
                } else {
                    pathfinding_map[block_point.column, block_point.row] = 0;
                }
                need_recalc_pathfinding = true;
            }
        }
        // The block map is rebuilt right after deletions so that the FindBlock calls below see the
        // current grid.
        if (need_recalc_pathfinding) {
            CreateBlocksMap();
        }
        // A second-layer block with no layer-1 block in its cell moves into blocks_array, marks
        // its cell 1 in both maps and starts falling.
        for (int i = second_blocks_array.Count - 1; i >= 0; i--) {
            Block sb = second_blocks_array[i];
            Block b = FindBlock(sb.column, sb.row, 1);
            if (b == null) {
                blocks_array.Add(sb);
                second_blocks_array.Remove(second_blocks_array[i]);
                pathfinding_map[sb.column, sb.row] = 1;
                pathfinding_map_for_hero[sb.column, sb.row] = 1;
                sb.Falling = true;
            }
        }
        // After deletions, any block with nothing on layer 2 at its point returns to GameObject
        // layer 0.
        if (need_recalc_pathfinding) {
            for (int i = 0; i < blocks_array.Count; i++) {
                if (blocks_array[i] != null) {
                    Block b2 = FindBlock(blocks_array[i].GetPoint(), 2);
                    if (b2 == null) {
                        blocks_array[i].gameObject.layer = 0;
                    }
                }
            }
        }

	    // Three or fewer simple blocks trigger generation, except on pack 5 level 3 or once
	    // dont_generate_new is set.
	    if ((CheckSimpleBlockCount() <= 3) && (!dont_generate_new)){
            if (pack_num != 5 || level_num != 3) {
                generate_new = true;
            }
        }

	    // Runs the dead-end check when no newborns are due or on certain listed levels, and never
	    // in packs 5 and 6. Explosions, deletions or active magic push the timer back to 5 s, so
	    // the check fires after 5 s without any of these and then every 3 s.
	    if (curr_newborn_count == 0 || ((pack_num == 4) && 
						   (level_num == 9)) || ((pack_num == 3) && 
						   (level_num == 4 || level_num == 6))) { 
			
			if (pack_num < 5 || pack_num > 6) { 
	  
	      		if (check_explode_blocks || need_recalc_pathfinding || magic_mode) {
		    		wait_time_for_logic_check = 5f;
		   		}
 		    	wait_time_for_logic_check -= game_delta_time;
		  		if (wait_time_for_logic_check <= 0) {
			  		if (!restart) {
			    		if (!ComputerCheckAvailableCombination()) {
							start_restart_dialog = true;
						}
		   			}
		    		wait_time_for_logic_check = 3f;
		  		}
			}
	    }

	    // restart_dialog_started keeps the dialog from opening twice until ResetLevel clears it.
	    // Packs 7 and above, except level 7-6, open the dialog at once. The others first show the
	    // fairy at 28% and 60% of the screen, 700 units deep, and open the dialog 0.5 s later.
	    if (start_restart_dialog && !restart_dialog_started && !paused && hero_script.CheckFairyInGame()) {
			if (dialogue_script.CheckStartedDialogue() == 0) {
				restart_dialog_started = true;
				if (pack_num >= 7 && (pack_num != 7 || level_num != 6)) {
					StartDialog(DilaogLogic.FAIRY_CHECK_LOGIC);
				} else {
		            Vector3 needPositionToLook = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.28f,
			                                                                               Screen.height * 0.6f,
			                                                                               700));
			        hero_script.ShowFairy(needPositionToLook);
		    	    dialogue_script.ChangeFairyButtonText("OK");
					dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");		
					StartCoroutine(WaitAndStartRestartDialog(0.5f));
				}
				start_restart_dialog = false;
			}
		}
		if (need_restart_after_dialog && (dialogue_script.CheckStartedDialogue() == 0)) {
	 		hero_script.HideFairy();
			need_restart_after_dialog = false;
			restart = true;
		}

	    // On pack 2 level 1, CreateNewbornFor11 is scheduled by its name through Invoke, so that
	    // name must match the method.
	    if (super_hare_need_fly && (dialogue_script.CheckStartedDialogue() == 0)) {
			if (super_hare != null) {
		        super_hare.Fly();
			}
		    super_hare_need_fly = false;
            if (pack_num == 2 && level_num == 1) {
                Invoke("CreateNewbornFor11", 1.5f);
            }
		}
		// Above the threshold, one fewer newborn is made; above twice the threshold, two fewer,
		// with a minimum of 1. For example, newborn_count 3, threshold 20 and 45 blocks give 1.
		// Existing newborns become blocks before the next newborns are placed.
		if (generate_new && (!level_dont_appear) && (!need_stop_fly)) {
		    success_turn_count = 0;
	        if (curr_newborn_count != 0) {
	            if (blocks_array.Count > block_on_level_to_start_decreasing) {
	                curr_newborn_count = newborn_count - 1;
	                if (blocks_array.Count > block_on_level_to_start_decreasing * 2) {
	                    curr_newborn_count = newborn_count - 2;
	                }
	                if (curr_newborn_count <= 0) {
	                    curr_newborn_count = 1;
	                }
	            }
	            CreateBlocksFromNewborn();
	            CreateNewbornBlocks(curr_newborn_count);
	        }
	        generate_new = false;
	    }
	    if (check_explode_blocks) {
	        CheckBlockForExplode();
	    } 
	    // Each unlocked door or artefact (or any door, while the hero is SmallGirl) gets its cell
	    // opened to 0 so a path can end there, and is set back to 1 afterwards. selected_object is
	    // set to the hero only for the call, when it was null. The search stops for the rest of
	    // the level once an exit is reachable.
	    if (!exit_already_find) {
	        if (need_recalc_pathfinding || check_explode_blocks || was_magic) {
				was_magic = false;
	            for (int i = 0; i < blocks_array.Count; i++) {
	                Block b = blocks_array[i];
	                if (BaseObj.IsDoorBlock(b.block_type) || (hero_script.SmallGirl && b.is_door) || BaseObj.IsArtefact(b.block_type)) {
						if (b.lock_for_door == null) {
		                    pathfinding_map[b.column, b.row] = 0;
		                    pathfinding_map_for_hero[b.column, b.row] = 0;
							bool selected_object_was_null = false;
							if (selected_object == null) {
								selected_object_was_null = true;
								selected_object = hero_script.gameObject;
							}
					        if (CalcPath(out path_final_vector, out path_final, hero_script.column, hero_script.row, b.column, b.row, false)) {
								if (selected_object_was_null)
									selected_object = null;
					            exit_already_find = true;
					            find_exit = true;
					        } else {
								if (selected_object_was_null)
									selected_object = null;
					        }
		                    pathfinding_map[b.column, b.row] = 1;
		                    pathfinding_map_for_hero[b.column, b.row] = 1;
						}
	                }
	            }
	        }
	    }
	    // Cleared only after both the explosion check and the exit search have used it.
	    check_explode_blocks = false;
	    AILogic();

	    if (holes.Count > 0) {
	        HolesLogic();
	    }

		CreateBlocksMap();

		RemoveBadPathfindingPoints();
	}
	
	/// <summary>
	/// Runs once per second of game time, so it never runs while paused. Cells that are crossed,
	/// have no background, or hold the hero are skipped; the hero's cell is set to 1 when nothing
	/// is moving. An occupied cell whose map value is 0 becomes 1 in pathfinding_map only.
	/// </summary>
	private void RemoveBadPathfindingPoints() {
		time_for_bad_check += game_delta_time;
		if (time_for_bad_check > 1f) {
			time_for_bad_check = 0f;
			for (int i = 0; i < level_size_x; i++) {
				for (int j = 0; j < level_size_y; j++) {
					if (crosses_map[i, j] != 0 || background_map[i, j] == 0 || (hero_script.column == i && hero_script.row == j)) {
						if (hero_script.column == i && hero_script.row == j && moving_object == null) {
							pathfinding_map[i, j] = 1;
							pathfinding_map_for_hero[i, j] = 1;
						}
						continue;
					}
					if (nexus_spawn_temp != null && nexus_spawn_temp.column == i && nexus_spawn_temp.row == j) {
						pathfinding_map[i, j] = 1;
						pathfinding_map_for_hero[i, j] = 1;
					    continue;
					}
					Block block = (Block)FindBlock(i, j, 1);
					Character ch_point = FindCharacter(new POINT(i, j), true, 0);
					// A cell marked 1 that holds neither a block nor a character is freed, unless
					// a door block sits diagonally at (i+1, j+1). A takeable block leaves the cell
					// closed for general paths but open in the hero's map.
					if (pathfinding_map[i, j] == 1) {
						if (block == null && ch_point == null) {
							bool is_exit_door = false;
							if (i < level_size_x - 1 && j < level_size_y - 1) {
								Block b_temp = (Block)FindBlock(i + 1, j + 1, 1);
								if (b_temp != null && b_temp.is_door) {
									pathfinding_map[i, j] = 1;
		                    		pathfinding_map_for_hero[i, j] = 1;
									is_exit_door = true;									
								}
							}
							if (!is_exit_door) {
								pathfinding_map[i, j] = 0;
								pathfinding_map_for_hero[i, j] = 0;
							}
						}
						if (block != null && BaseObj.BlockCanTake(block.block_type)) {
							pathfinding_map_for_hero[i, j] = 0;
						}
					} else {
						if (block != null || ch_point != null) {
							pathfinding_map[i, j] = 1;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Creates 10 newborns and turns them into blocks right away, then sets 4 as the count for
	/// later generations.
	/// </summary>
	private void CreateNewbornFor11() {
        CreateNewbornBlocks(10);
        CreateBlocksFromNewborn();
        curr_newborn_count = 4;
	}

    System.Collections.IEnumerator WaitAndStartRestartDialog(float _time) {
		yield return new WaitForSeconds(_time);
		StartDialog(DilaogLogic.FAIRY_CHECK_LOGIC);
	}
	
	/// <summary>
	/// Returns true as soon as one block is still appearing from afar, and false for an empty list.
	/// </summary>
	public bool CheckFlyingBlock() {
        for (int i = 0; i < blocks_array.Count; i++) {
            if (blocks_array[i].appear_far) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ShowLevelNum is invoked by name half a second after the level is built.
    /// </summary>
    private void InitLevel() {
        InitBackground();
        InitCharacters();
        InitBlocks();
        InitFlowers();
        Invoke("ShowLevelNum", 0.5f);
    }

    /// <summary>
    /// Packs below 7 show the running number (pack - 1) * 10 + level, so pack 3 level 4 shows 24
    /// and the first two levels show nothing. Later packs show the secret-level text, except on
    /// 7-6. game_text is fetched once from GlobalGo and cached.
    /// </summary>
    private void ShowLevelNum() {
        if (pack_num < 7) {
            int level_num_zero = (pack_num - 1) * 10 + level_num;
            if (level_num_zero > 2) {
				if (game_text == null) {
					game_text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text;
				}
                dialogue_script.StartMessage(game_text.level_number + "  " + level_num_zero, 2.5f, GText.MessageType.Psh, 1f, false);
            }
        } else {
			if (game_text == null) {
				game_text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text;
			}
			if (!(pack_num == 7 && level_num == 6)) {
            	dialogue_script.StartMessage(game_text.secret_level, 2.5f, GText.MessageType.Psh, 1f, false);
			}
        }
    }

    /// <summary>
    /// The outer loop walks rows and the inner loop walks columns, calling CreateBackTile(column,
    /// row) for every cell. An 8 by 6 level makes 48 calls.
    /// </summary>
    private void InitBackground() {
        if (tile_parent != null) {
            Destroy(tile_parent);
        }
        tile_parent = new GameObject("TileParent");
        for (int i = 0; i < level_size_y; i++) {
            for (int j = 0; j < level_size_x; j++) {
                CreateBackTile(j, i);
            }
        }
    }
}

/*
 * Moves the selected block or the hero on the level grid and keeps the two occupancy maps in step,
 * then drives the level's scripted dialogues, the all-items-found message, magic selection and the
 * meteorite bomb. FindPathForMove writes the new cell into pathfinding_map,
 * pathfinding_map_for_hero and the object's point before any animation runs, so later lookups
 * already see the destination as taken. When the hero stops, CheckHeroInExitOrOnBlock either
 * starts the exit dialogue or marks a pickup and schedules a secret recount and a delayed message
 * check. StartDialog maps a DilaogLogic value to a stored logic number; if a dialogue is already
 * running, it hands the request to a coroutine that polls until that dialogue ends and then calls
 * StartDialog again. The Choose methods enter magic mode through SetMagicMode before setting
 * selected_magic.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random=UnityEngine.Random;

public partial class Level : BaseObj {
	/// <summary>
	/// Reserves the target cell (move_pos_x, move_pos_y) for the selected object and returns true
	/// when the move is accepted. A selected Block moves only while its moving_object is null and
	/// never onto a cell where FindBlock finds a block. For anything that is not a Block (the
	/// hero), the destination actually taken is the last node of the computed path, and move_pos_x
	/// and move_pos_y are overwritten with it.
	/// </summary>
	public bool FindPathForMove(bool block_calc_path) {
		// Both flags are reset on every call, so they only describe the latest accepted move.
		speak_with_character = false;
		artefact_found = false;
		POINT cur_point;
		BaseObj curr = ((BaseObj)selected_object.GetComponent(typeof(BaseObj)));
		cur_point = curr.GetPoint();
		last_moving_block = curr;
		Block block = ((Block)selected_object.GetComponent( typeof( Block ) ));
		if( block != null ){
			if( block.moving_object == null ){
				// Because of the short-circuit, CalcPath runs only when block_calc_path is true;
				// when it is false the block's stored path lists are left as they were.
				if( !block_calc_path || (block_calc_path && CalcPath( out block.path_final_vector, out block.path_final, cur_point.column, cur_point.row, move_pos_x, move_pos_y, true)) ){
					Block block_on_point = FindBlock(move_pos_x, move_pos_y, 1);
					if( block_on_point != null ){
						return false;
					}
					// The start cell is freed and the target taken in both maps before the block
					// animates, so a move started during the animation already treats the target
					// as blocked.
					pathfinding_map[ cur_point.column, cur_point.row ] = 0;
					pathfinding_map[ move_pos_x, move_pos_y ] = 1;
					pathfinding_map_for_hero[ cur_point.column, cur_point.row ] = 0;
					pathfinding_map_for_hero[ move_pos_x, move_pos_y ] = 1;
					cur_point.column = move_pos_x;
					cur_point.row = move_pos_y;
					block.SetPoint( cur_point );
					block.move_speed = start_move_speed;
					// Pointing moving_object at the block itself marks it as moving; the null
					// check above refuses a second move until it is cleared.
					block.moving_object = block.gameObject;
					// A path whose summed length exceeds 600 is flagged for smooth movement only.
					block.long_long_path = CheckLongDistance( block.path_final_vector );
					block.magic_move_block = magic_mode;
					way.move_block = true;
					nexus_turn = false;
					can_show_message = true;
					// Moving onto a hole suppresses the deselect sound for this block.
					if( CheckHole( move_pos_x, move_pos_y ) ){
						block.dont_play_deselect = true;
					}
					// Rebuilt after the occupancy change so the block map reflects the block's new
					// point.
					CreateBlocksMap();
					return true;
				}
			}
		} else {
			Character character = FindCharacter( new POINT( move_pos_x, move_pos_y ), true, 0 );
			Block collect_block = FindBlock(move_pos_x, move_pos_y, 1);
			// The target's hero-map value is saved so it can be put back if no path is found.
			int hero_tile_before = pathfinding_map_for_hero[ move_pos_x, move_pos_y ];
			// A character, a type 18 block or an artefact normally blocks the hero, so the target
			// is opened for the hero map to let CalcPath reach it; the character and artefact
			// cases block it again once a path exists.
			if( character != null || (collect_block != null && ( collect_block.block_type == 18 || IsArtefact( collect_block.block_type ) )) ){
				pathfinding_map_for_hero[ move_pos_x, move_pos_y ] = 0;
			}
			if( CalcPath( out hero_script.path_final_vector, out hero_script.path_final, cur_point.column, cur_point.row, move_pos_x, move_pos_y, true) ){
				if( character != null ){
					speak_with_character = true;
					speak_character_positions = new POINT( move_pos_x, move_pos_y );
					pathfinding_map_for_hero[ move_pos_x, move_pos_y ] = 1;
				}
				if( collect_block != null && IsArtefact( collect_block.block_type ) ){
					pathfinding_map_for_hero[ move_pos_x, move_pos_y ] = 1;
					artefact_found = true;
					artefact_block = collect_block;
				}
				// The path's last node need not be the requested cell, so the real destination is
				// converted back from that node's world position to a column and row.
				move_pos_x = CalcColumn( hero_script.path_final_vector[ hero_script.path_final_vector.Count - 1 ].x );
				move_pos_y = CalcRow( hero_script.path_final_vector[ hero_script.path_final_vector.Count - 1 ].y );
				pathfinding_map[ cur_point.column, cur_point.row ] = 0;
				pathfinding_map[ move_pos_x, move_pos_y ] = 1;
				pathfinding_map_for_hero[ cur_point.column, cur_point.row ] = 0;
				pathfinding_map_for_hero[ move_pos_x, move_pos_y ] = 1;
				cur_point.column = move_pos_x;
				cur_point.row = move_pos_y;
				curr.SetPoint( cur_point );
				return true;
			} else {
				// With no path, the saved value is restored so the temporary opening does not stay
				// in the hero map.
				pathfinding_map_for_hero[ move_pos_x, move_pos_y ] = hero_tile_before;
			}
		}
		return false;
	}
	
	//если расстояние > 600 пикселей, тогда только плавное движение
	public bool CheckLongDistance(List<Vector2> _path_final_vector) {
		if( _path_final_vector.Count > 1 ){
			float distance = 0;
			for( int i = 1; i < _path_final_vector.Count; i++ ){
				distance += ( _path_final_vector[i-1] - _path_final_vector[i] ).magnitude;
			}
			if( distance > 600 ) return true;
			else return false;
		}
		return false;
	}
	
	public bool CheckHeroInExitOrOnBlock() {
		return CheckHeroInExitOrOnBlock( false );
	}
	
	/// <summary>
	/// Called with after_teleport true after a teleport. Returns true only when the hero stands in
	/// an unlocked door it had not entered yet; then the exit dialogue starts and mouse reaction is
	/// disabled. Standing on a takeable block marks it taken, recounts secrets after 0.5 s and
	/// checks the all-found message after 1 s.
	/// </summary>
	public bool CheckHeroInExitOrOnBlock( bool after_teleport ) {
		bool ret = false;
		// The door and pickup checks here run only while the hero is the current moving object.
		if( hero_script.gameObject == moving_object ){
			Block block = FindBlock(hero_script.column, hero_script.row, 1);
			// hero_in_door keeps the exit dialogue from starting twice for the same door, and a
			// door with a lock_for_door set is ignored.
			if( block != null && !block.hero_in_door && IsDoorBlock(block.block_type) && block.lock_for_door == null ){
				block.hero_in_door = true;
				ret = true;
				StartDialog( DilaogLogic.GO_TO_EXIT );
				disable_mouse_reaction = true;
			} else if( block != null && BlockCanTake(block.block_type) ){
				block.take_block = true;
				// Invoke finds the method by its name string, so renaming CalcSecretItems would
				// make this call find nothing without a compile error.
				Invoke( "CalcSecretItems", 0.5f );
				StartCoroutine( ShowMessageIfAllFound( 1 ) );
			}
		}
		// After a teleport the pickup check runs whatever moving_object is, so a pickup on the
		// landing cell is still taken.
		if( after_teleport ){
			Block block = FindBlock(hero_script.column, hero_script.row, 1);
			if( block != null && BlockCanTake(block.block_type) ){
				block.take_block = true;
				Invoke( "CalcSecretItems", 0.5f );
				StartCoroutine( ShowMessageIfAllFound( 1 ) );
			}
		}
		return ret;
	}

	/// <summary>
	/// Recounts what is still to be found into secret_count_on_level: the current coin and gem
	/// counts except indices 3 and 8, plus what OpenGemsLock(true) returns, plus one for a secret
	/// door whose block is not yet type 18, plus one while the level still has a key.
	/// </summary>
	void CalcSecretItems() {
		int[] count1 = new int[1];
		GetCountCoinsAndGems( out count1, false );
		
		int gem_type;
		secret_count_on_level = count1[0] + count1[1] + count1[2] + count1[4] + count1[5] + count1[6] + count1[7] + OpenGemsLock( true, out gem_type );
		if( level_have_secret_door ){
			Block block = FindBlock( secret_door_pos.column, secret_door_pos.row, 1 );
			if( block != null && block.block_type != 18 ){
				secret_count_on_level++;
			}
		}
		if( IsLevelHaveKey() ){
			secret_count_on_level++;
		}
	}
	
	/// <summary>
	/// Shows the all-items-found message at most once per level, after _wait_time seconds. It needs
	/// counts 0 to 2 and 4 to 7 at zero, OpenGemsLock(true) at 0 or less and no key left; then
	/// either index 3 or 8 must be non-zero or the level must have a secret door. With a secret
	/// door the message waits until that door's block is type 18.
	/// </summary>
	IEnumerator ShowMessageIfAllFound( float _wait_time ) {
		yield return new WaitForSeconds( _wait_time );
		if( !show_message_on_this_level ){
			int[] count1 = new int[1];
			GetCountCoinsAndGems( out count1, false );
			// Indices 3 and 8 are taken from coins_and_gems_count_on_level instead of the fresh
			// count.
			count1[3] = coins_and_gems_count_on_level[3];
			count1[8] = coins_and_gems_count_on_level[8];
			
			int gem_type;
			if( count1[0] + count1[1] + count1[2] == 0 && count1[4] + count1[5] + count1[6] + count1[7] == 0 && OpenGemsLock( true, out gem_type ) <= 0 && !IsLevelHaveKey() ){
				if( count1[3] + count1[8] != 0 || level_have_secret_door ){
					if( level_have_secret_door ){
						Block block = FindBlock( secret_door_pos.column, secret_door_pos.row, 1 );
						if( block != null && block.block_type == 18 ){
							// game_text is looked up from the GlobalGo object's TextTmp only the
							// first time it is needed.
							if( game_text == null ){
								game_text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text;
							}
							dialogue_script.StartMessage( game_text.all_items_found, 1.5f, GText.MessageType.Psh, 1.0f, false );
							show_message_on_this_level = true;
						}
					} else {
						if( game_text == null ){
							game_text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text;
						}
						dialogue_script.StartMessage( game_text.all_items_found, 1.5f, GText.MessageType.Psh, 1.0f, false );
						show_message_on_this_level = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the first dialog placed on the cell, skipping logic 7 entries, and removes it from
	/// dialogs so it cannot start again from this cell.
	/// </summary>
	public void CheckDialogInPoint(int _col, int _row) {
		DialogData dialog = FindFirstDialog( new POINT( _col, _row ) );
		if( dialog != null ){
			dialogue_script.StartDialogue( pack_num, level_num, dialog.number );
			dialogs.Remove( dialog );
		}
	}
	
	void RemoveDialog(int _col, int _row) {
		DialogData dialog = FindFirstDialog( new POINT( _col, _row ) );
		if( dialog != null ){
			dialogs.Remove( dialog );
		}
	}
	
	/// <summary>
	/// Returns the first matching dialog in list order, skipping logic 7 entries; null when none
	/// matches.
	/// </summary>
	DialogData FindFirstDialog(POINT _pos) {
		for( int i = 0; i < dialogs.Count; i++ ){
			DialogData data = dialogs[i];
			if( data.logic_num == 7 ) continue;
			if( _pos.column == data.position.column && _pos.row == data.position.row ){
				return data;
			}
		}
		return null;
	}
	
	/// <summary>
	/// IsDialogExist and StartDialog map these to stored logic numbers: START_NEXUS -1, START_FAIRY
	/// -2, GO_TO_EXIT 4, FIGHT_WIN 5, FIGHT_LOSE 6, FAIRY_TIPS 7, FAIRY_CHECK_LOGIC 8; NONE maps to
	/// 0.
	/// </summary>
	public enum DilaogLogic{ NONE = 0, START_NEXUS, START_FAIRY, GO_TO_EXIT, FIGHT_WIN, FIGHT_LOSE, FAIRY_TIPS, FAIRY_CHECK_LOGIC };
	/// <summary>
	/// True when any dialog has the mapped logic number; a logic 7 entry counts only while not yet
	/// shown.
	/// </summary>
	public bool IsDialogExist(DilaogLogic _dialog_logic) {
		int num = 0;
		switch( _dialog_logic ){
		case DilaogLogic.START_NEXUS:
			num = -1;
			break;
		case DilaogLogic.START_FAIRY:
			num = -2;
			break;
		case DilaogLogic.GO_TO_EXIT:
			num = 4;
			break;
		case DilaogLogic.FIGHT_WIN:
			num = 5;
			break;
		case DilaogLogic.FIGHT_LOSE:
			num = 6;
			break;
		case DilaogLogic.FAIRY_TIPS:
			num = 7;
			break;
		case DilaogLogic.FAIRY_CHECK_LOGIC:
			num = 8;
			break;
		}
		for( int i = 0; i < dialogs.Count; i++ ){
			DialogData data = dialogs[i];
			if( data.logic_num == num ){
				if( data.logic_num != 7 || ( data.logic_num == 7 && !data.AlreadyShow ) ){
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Reports the logic number of the first dialog at the cell; _logic_num stays -10 when nothing
	/// matches, and shown logic 7 entries are passed over.
	/// </summary>
	public bool IsDialogExist( int _column, int _row, out int _logic_num ) {
		_logic_num = -10;
		for( int i = 0; i < dialogs.Count; i++ ){
			DialogData data = dialogs[i];
			if( _column == data.position.column && _row == data.position.row ){
				if( data.logic_num != 7 || ( data.logic_num == 7 && !data.AlreadyShow ) ){
					_logic_num = data.logic_num;
					return true;
				}
			}
		}
		return false;
	}
	
	IEnumerator WaitEndAndStartDialog( DilaogLogic _dialog_logic ) {
		// The wait also ends once the fairy is in play, even if a dialogue is still running.
		// It yields once first, so that it does not ask again in the frame that started it.
		yield return null;
		while( dialogue_script.CheckStartedDialogue() != DialogueScript.DIALOGUE_TYPE.NONE && !hero_script.CheckFairyInGame() ){
			yield return null;
		}
		if( _dialog_logic == DilaogLogic.NONE ){
			StartDialog();
		} else {
			StartDialog( _dialog_logic );
		}
	}
	
	IEnumerator WaitEndAndStartFairyTipsDialog() {
		// Because of operator precedence, the fairy check binds only to the dialogue check; a
		// running tutorial tip keeps the wait going no matter what.
		// It yields once first, so that it does not ask again in the frame that started it.
		yield return null;
		while( dialogue_script.CheckStartedDialogue() != DialogueScript.DIALOGUE_TYPE.NONE && !hero_script.CheckFairyInGame() || Tutorial.fairy_tips_started ){
			yield return null;
		}
		StartDialog( DilaogLogic.FAIRY_TIPS );
	}
	
	/// <summary>
	/// Filters, then starts the dialog for _dialog_logic. START_FAIRY and GO_TO_EXIT are dropped
	/// when dont_show_start_and_finish_dialogs is set. With dialogues off in options or after
	/// trial_end, START_NEXUS and START_FAIRY are dropped, and GO_TO_EXIT is too unless
	/// entered_from_game_into_artefacts is set.
	/// </summary>
	public void StartDialog( DilaogLogic _dialog_logic ) {
		if( dont_show_start_and_finish_dialogs ){
			if( _dialog_logic == DilaogLogic.START_FAIRY || _dialog_logic == DilaogLogic.GO_TO_EXIT ) {
				return;
			}
		}
		if( !InsertHighScore.GetOptionsShowDialogues() || trial_end ){
			if( _dialog_logic == DilaogLogic.START_NEXUS || _dialog_logic == DilaogLogic.START_FAIRY ){ //обучающие диалоги можно отключить
				return;
			}
			if( _dialog_logic == DilaogLogic.GO_TO_EXIT && !MegaGUI.entered_from_game_into_artefacts ){ //диалоги на выходе
				return;
			}
		}
		if( dialogue_script.CheckStartedDialogue() != DialogueScript.DIALOGUE_TYPE.NONE ){
			if( _dialog_logic == DilaogLogic.FAIRY_TIPS ){
				// FAIRY_TIPS uses its own waiter, which also keeps waiting while
				// Tutorial.fairy_tips_started is set.
				StartCoroutine( "WaitEndAndStartFairyTipsDialog" );
				return;
			}
			StartCoroutine( WaitEndAndStartDialog( _dialog_logic ) );
			return;
		}
		int num = 0;
		switch( _dialog_logic ){
		case DilaogLogic.START_NEXUS:
			num = -1;
			break;
		case DilaogLogic.START_FAIRY:
			num = -2;
			break;
		case DilaogLogic.GO_TO_EXIT:
			num = 4;
			break;
		case DilaogLogic.FIGHT_WIN:
			num = 5;
			break;
		case DilaogLogic.FIGHT_LOSE:
			num = 6;
			break;
		case DilaogLogic.FAIRY_TIPS:
			num = 7;
			break;
		case DilaogLogic.FAIRY_CHECK_LOGIC:
			num = 8;
			break;
		}
		// Only the first not-yet-shown dialog with the mapped number is used; the loop stops after
		// it in every branch.
		for( int i = 0; i < dialogs.Count; i++ ){
			DialogData data = dialogs[i];
			if( data.logic_num == num && !data.AlreadyShow ){
				if( num == 8 && !data.AlreadyShow ){
					// Packs below 7, and level 6 of pack 7, play the check as a fairy dialogue and
					// set need_restart_after_dialog; later packs play a plain dialogue with
					// remove_krestik_in_dialogue and override_buttons_mode set and the checkbox
					// hidden.
					if( pack_num < 7 || ( pack_num == 7 && level_num == 6 ) ){
						dialogue_script.StartFairyDialogue( pack_num, level_num, data.number, 4, true, hero_script.GetFairy().transform, Vector2.zero, false, false );
						need_restart_after_dialog = true;
						data.AlreadyShow = true;
					} else {
						dialogue_script.StartDialogue( pack_num, level_num, data.number );
						dialogue_script.remove_krestik_in_dialogue = true;
						dialogue_script.override_buttons_mode = true;
						dialogue_script.show_dialogue_checkbox = false;
						data.AlreadyShow = true;
					}
					break;
				} else if( num == 7 ){
					// Fairy tips are not started here; the dialog number is handed to Tutorial
					// through dialog_number and tips.
					Tutorial.dialog_number = data.number;
					data.AlreadyShow = true;
					Tutorial.tips = true;
					break;
				} else if( num == -1 || num == -2 ){
					if( !data.AlreadyShow ) dialogue_script.StartDialogue( pack_num, level_num, data.number );
					data.AlreadyShow = true;
				} else {
					// Exit and fight dialogs are not marked as shown here.
					dialogue_script.StartDialogue( pack_num, level_num, data.number );
				}
				break;
			}
		}
		if( _dialog_logic == DilaogLogic.FIGHT_WIN || _dialog_logic == DilaogLogic.FIGHT_LOSE ){
			dialogue_script.show_dialogue_checkbox = false;
		}
		// On level 10 of pack 1, help is re-enabled by any request that got past the filters and
		// the running-dialogue check.
		if( (pack_num == 1 && level_num == 10) ){
			GameLoop.disable_help = false;
		}
	}
	
	/// <summary>
	/// Starts the dialogue of the character at speak_character_positions. If a dialogue is running,
	/// a running fairy dialogue is restarted and the call is retried once it ends. All dialogs at
	/// that cell are gathered in list order and the first one's logic number picks the case: 1
	/// plays the first, 2 plays the first once and the second afterwards, 3 is the giving exchange,
	/// 6 does nothing.
	/// </summary>
	public void StartDialog() {
		if( dialogue_script.CheckStartedDialogue() != DialogueScript.DIALOGUE_TYPE.NONE ){
			if( dialogue_script.Dialogue_fairy_started_ ){
				dialogue_script.Restart();
			}
			StartCoroutine( WaitEndAndStartDialog( DilaogLogic.NONE ) );
			return;
		}
		List< DialogData > dialog_datas = new List<DialogData>();
		int logic_num = 0;
		for( int i = 0; i < dialogs.Count; i++ ){
			DialogData data = dialogs[i];
			if( speak_character_positions.column == data.position.column && speak_character_positions.row == data.position.row ){
				if( dialog_datas.Count == 0 ) logic_num = data.logic_num;
				dialog_datas.Add(data);
			}
		}
		if( dialog_datas.Count > 0 ){
			Character character = FindCharacter( speak_character_positions, true, 0 );
			if( character != null ) character.dialog_started = true;
			switch( logic_num ){
			case 1:
				dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[0].number );
				if( character != null && character.is_super_hare ){
					super_hare_need_fly = true;
					super_hare = character;
				}
				break;
			case 2:
				if( !dialog_datas[0].AlreadyShow ){
					dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[0].number );
					dialog_datas[0].AlreadyShow = true;
				} else {
					dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[1].number );
				}
				break;
			// Once OpenGemsLock(true) returns 0 or less, end_dialog_if is set and nothing here
			// clears it. Then, unless the first entry is an end-game dialog, the third dialog
			// plays (or the second when only two exist), open_door_with_gems is set and the give
			// sounds play. An end-game first entry plays the fourth dialog or the third; otherwise
			// the first plays once and the second afterwards.
			case 3:
				int gem_type;
				if( OpenGemsLock( true, out gem_type ) <= 0 ){
					dialog_datas[0].end_dialog_if = true;
				}
				if( dialog_datas[0].end_dialog_if && dialog_datas.Count > 1 && !dialog_datas[0].end_game_dialog ){
					if( dialog_datas.Count > 2 ){
						dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[2].number );
					} else {
						dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[1].number );
					}
					open_door_with_gems = true;
					if( character != null ){
						sound_control.PlaySound( "hero_give", hero_script.transform.position ); 
						// Character types 254, 251 and 249 each get their own take sound 0.8 s
						// later at the character's cell; for 254 and 251 current_sound_for_fruits
						// picks the food or chocolate variant.
						switch( character.character_type ){
						case 254:
							switch( current_sound_for_fruits ){
							case SOUND_FOR_FRUITS.FOOD:
								StartCoroutine( WaitAndPlaySound( 0.8f, "goblin_take_food", new Vector3( CalcPosX( speak_character_positions.column ), 0, CalcPosY( speak_character_positions.row ) ) ) );
								break;
							case SOUND_FOR_FRUITS.CHOCOLATE:
								StartCoroutine( WaitAndPlaySound( 0.8f, "goblin_take_chocolate", new Vector3( CalcPosX( speak_character_positions.column ), 0, CalcPosY( speak_character_positions.row ) ) ) );
								break;
							}
							break;
						case 251:
							switch( current_sound_for_fruits ){
							case SOUND_FOR_FRUITS.FOOD:
								StartCoroutine( WaitAndPlaySound( 0.8f, "hare_take_food", new Vector3( CalcPosX( speak_character_positions.column ), 0, CalcPosY( speak_character_positions.row ) ) ) );
								break;
							case SOUND_FOR_FRUITS.CHOCOLATE:
								StartCoroutine( WaitAndPlaySound( 0.8f, "hare_take_chocolate", new Vector3( CalcPosX( speak_character_positions.column ), 0, CalcPosY( speak_character_positions.row ) ) ) );
								break;
							}
							break;
						case 249:
							StartCoroutine( WaitAndPlaySound( 0.8f, "hare_postman_take_mail", new Vector3( CalcPosX( speak_character_positions.column ), 0, CalcPosY( speak_character_positions.row ) ) ) );
							break;
						}
					}
				} else if( dialog_datas[0].end_game_dialog ){
					if( dialog_datas.Count > 3 ){
						dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[3].number );
					} else {
						dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[2].number );
					}
				} else {
					if( !dialog_datas[0].AlreadyShow ){
						dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[0].number );
						dialog_datas[0].AlreadyShow = true;
					} else {
						dialogue_script.StartDialogue( pack_num, level_num, dialog_datas[1].number );
					}
				}
				break;
			case 6:
				break;
			}
		}
		// The checkbox is hidden after every call that gets past the running-dialogue check,
		// including when no dialog was found at the cell.
		dialogue_script.show_dialogue_checkbox = false;
	}
	
	/// <summary>
	/// Counts blocks of types 1 to 14 that are neither frozen, double frozen nor iced.
	/// </summary>
	public int CheckSimpleBlockCount() {
		int count = 0;
		for( int i = 0; i < blocks_array.Count; i++ ){
			if( blocks_array[i].block_type >= 1 && blocks_array[i].block_type <= 14 &&
			    !blocks_array[i].frozen && !blocks_array[i].double_frozen && !blocks_array[i].ice ) {
				count++;
			}
		}
		return count;
	}
	
	public bool CheckDoor( POINT _check_point ) {
		Block block = FindBlock( _check_point, 1 );
		if( block != null && IsDoorBlock( block.block_type ) ){
			return true;
		}
		return false;
	}

	public bool CheckCharacters( POINT _check_point ) {
		Character character = FindCharacter( _check_point, true, 0 );
		if( character != null ){
			return true;
		}
		return false;
	}
	
	public bool CheckArtefact( POINT _check_point ) {
		Block block = FindBlock( _check_point, 1 );
		if( block != null && IsArtefact( block.block_type ) ){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first character at _point; with _any_type false, only one whose character_type
	/// equals _type. Null entries and objects without a Character component are skipped.
	/// </summary>
	public Character FindCharacter(POINT _point, bool _any_type, int _type = 0) {
		for( int i = 0; i < static_characters.Count; i++ ){
			if( static_characters[i] != null ){
				Character item = static_characters[i].GetComponent<Character>();
				if( item != null && item.column == _point.column && item.row == _point.row ){
					if( _any_type || (!_any_type && _type == item.character_type) ){
						return item;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Takes a character off the board: frees its cell in both maps, drops its dialog, moves its
	/// coordinates to 1000,1000 and sets the talk position to 1010,1010, clearing any pending talk.
	/// </summary>
	public void RemoveCharacter( GameObject _character ) {
		for( int i = 0; i < static_characters.Count; i++ ){
			if( static_characters[i] == _character ){
				Character item = static_characters[i].GetComponent<Character>();
				pathfinding_map[ item.column, item.row ] = 0;
				pathfinding_map_for_hero[ item.column, item.row ] = 0;
				RemoveDialog( item.column, item.row );
				item.column = 1000;
				item.row = 1000;
				static_characters.Remove( static_characters[i] );
				speak_with_character = false;
				speak_character_positions.column = 1010;
				speak_character_positions.row = 1010;
				// Breaking right after the removal means the shifted list indices are never
				// visited.
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns the first character of type _type anywhere in static_characters, or null.
	/// </summary>
	public Character FindCharacter(int _type) {
		for( int i = 0; i < static_characters.Count; i++ ){
			Character item = static_characters[i].GetComponent<Character>();
			if( item != null && _type == item.character_type ){
				return item;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Clears cursor_on_door on every door except the one at move_pos while the hero is the moving
	/// object.
	/// </summary>
	public void CloseAllOpenedDoor() {
		for( int i = 0; i < blocks_array.Count; i++ ){
			if( IsDoorBlock( blocks_array[i].block_type ) ){
				if( hero_script.gameObject == moving_object && blocks_array[i].column == move_pos_x && blocks_array[i].row == move_pos_y ){
					continue;
				}
				blocks_array[i].cursor_on_door = false;
			}
		}
	}
	
	/// <summary>
	/// A cell counts as empty only with no block and an existing back tile; a cell with neither
	/// returns false.
	/// </summary>
	public bool CheckEmptyTile( int _column, int _row ) {
		Block block = FindBlock( _column, _row, 1 );
		if( block != null ){
			return false;
		}
		BackTile backtile = FindBackTile( _column, _row );
		if( backtile != null ){
			return true;
		}
		return false;
	}
	
	public void ChooseLightningBoltMagic() {
		sound_control.PlaySound( "magic_button_press", new Vector3( 0, 0, 0 ) );
		SetMagicMode();
		selected_magic = BaseObj.MAGIC.M_LIGHTNING_BOLT;
	}
	
	public void ChooseBombMagic() {
		sound_control.PlaySound( "magic_button_press", new Vector3( 0, 0, 0 ) );
		SetMagicMode();
		selected_magic = BaseObj.MAGIC.M_BOMB;
	}
	
	/// <summary>
	/// Earthquake, like gift, is applied at once through ApplyMagic; the other choices only set
	/// selected_magic.
	/// </summary>
	public void ChooseEarthquake() {
		sound_control.PlaySound( "magic_button_press", new Vector3( 0, 0, 0 ) );
		SetMagicMode();
		selected_magic = BaseObj.MAGIC.M_EARTHQUAKE;
		ApplyMagic();
	}
	
	public void ChooseCreateBackTile() {
		sound_control.PlaySound( "magic_button_press", new Vector3( 0, 0, 0 ) );
		SetMagicMode();
		selected_magic = BaseObj.MAGIC.M_CREATE_BACK_TILE;
	}
	
	public void ChooseTeleportHero() {
		sound_control.PlaySound( "magic_button_press", new Vector3( 0, 0, 0 ) );
		SetMagicMode();
		selected_magic = BaseObj.MAGIC.M_TELEPORT_HERO;
	}
	
	public void ChooseImpuls() {
		sound_control.PlaySound( "magic_button_press", new Vector3( 0, 0, 0 ) );
		SetMagicMode();
		selected_magic = BaseObj.MAGIC.M_IMPULS;
	}
	
	public void ChooseClone() {
		sound_control.PlaySound( "magic_button_press", new Vector3( 0, 0, 0 ) );
		SetMagicMode();
		selected_magic = BaseObj.MAGIC.M_CLONE;
	}
	
	public void ChooseGift() {
		sound_control.PlaySound( "magic_button_press", new Vector3( 0, 0, 0 ) );
		SetMagicMode();
		selected_magic = BaseObj.MAGIC.M_GIFT;
		ApplyMagic();
	}
	
	/// <summary>
	/// Drops the current selection and clears selection on all blocks through the first block, so
	/// nothing is cleared when the level has no blocks.
	/// </summary>
	void SetMagicMode() {
		magic_mode = true;
		selected_object = null;
		if( blocks_array.Count > 0 ){
			blocks_array[0].SetSelectedFalseForAll();
		}
	}
	
	/// <summary>
	/// Spawns met_count meteorites at random offsets within bomb_radius_magic + 5 cells of _point,
	/// then one main meteorite at _point. With radius 1 each offset runs from -6 to 6, since
	/// Random.Range's integer upper bound of 1 + 1 + 5 = 7 is exclusive.
	/// </summary>
	private void ExplodeMagicBomb( POINT _point ) {
		int met_count = meteorit_count_radius_1;
		if( bomb_radius_magic > 1 ) met_count = meteorit_count_radius_2;

		List< POINT > met_coords = new List<POINT>();
		for( int i = 0; i < met_count; i++ ){
			int 	tries = 0;
			while( true ){
				tries++;
				// After 1000 rejected draws this meteorite is skipped, so fewer than met_count can
				// spawn.
				if( tries > 1000 ) break;
				POINT _point2 = new POINT();
				_point2.column 	= Random.Range( -bomb_radius_magic - 5, bomb_radius_magic + 1 + 5 );
				_point2.row 	= Random.Range( -bomb_radius_magic - 5, bomb_radius_magic + 1 + 5 );
				bool flag = false;
				for( int j = 0; j < met_coords.Count; j++ ){
					if( _point2.column == met_coords[j].column ){
						if( _point2.row == met_coords[j].row ){
							// A repeated offset is rejected only when both its column and row are
							// non-zero, so repeats on the centre row or column are kept.
							if( _point2.column != 0 && _point2.row != 0 ){
								flag = true;
								break;
							}
						}
					}
				}
				if( !flag ){
					met_coords.Add( _point2 );
					break;
				}
			}
		}
		GameObject go;
		MeteoritMove met_move;
		for( int i = 0; i < met_coords.Count; i++ ){
			POINT _point2 = met_coords[i];
			if( bomb_radius_magic > 1 ){
				go = Instantiate( meteorit_2, new Vector3( CalcPosX( _point.column + _point2.column ), 0, CalcPosY( _point.row + _point2.row ) ), Quaternion.identity ) as GameObject;
			} else {
				go = Instantiate( meteorit, new Vector3( CalcPosX( _point.column + _point2.column ), 0, CalcPosY( _point.row + _point2.row ) ), Quaternion.identity ) as GameObject;
			}
			met_move = go.GetComponent< MeteoritMove >();
			met_move.SetPoint( _point.column + _point2.column, _point.row + _point2.row );
			// Meteorites over cells with no back tile are flagged with dont_have_tile.
			if( FindBackTile( _point.column + _point2.column, _point.row + _point2.row ) == null ){
				met_move.dont_have_tile = true;
			}
		}
		if( bomb_radius_magic > 1 ){
			go = Instantiate( meteorit_main_2, new Vector3( CalcPosX( _point.column ), 0, CalcPosY( _point.row ) ), Quaternion.identity ) as GameObject;
		} else {
			go = Instantiate( meteorit_main, new Vector3( CalcPosX( _point.column ), 0, CalcPosY( _point.row ) ), Quaternion.identity ) as GameObject;
		}
		met_move = go.GetComponent< MeteoritMove >();
		met_move.SetPoint( _point.column, _point.row );
		if( FindBackTile( _point.column, _point.row ) == null ){
			met_move.dont_have_tile = true;
		}
	}
	
	/// <summary>
	/// Saves the camera position unless a shake is running, then explodes the cell and the chests.
	/// </summary>
	public void ExplodeMeteorit( int _column, int _row ) {
		SetSaveCameraPos();
		ExplodeBomb( 0, new POINT( _column, _row ), false, true );
		ExplodeChests();
	}

	/// <summary>
	/// While earthquake is set, the position saved earlier is kept.
	/// </summary>
	public static void SetSaveCameraPos () {
		if( !earthquake ){
			save_camera_pos = Camera.mainCamera.transform.position;
		}
	}

	/// <summary>
	/// Starts a shake lasting shake_effect_time, with strength 0.5 by default, 0.2 for -1, 0.8 for
	/// 2 and 1.0 for 3; any other value, such as 1, keeps 0.5.
	/// </summary>
	public void SmallShake(int _strenght) {
		earthquake = true;
		curr_earthquake_time = shake_effect_time;
		float multiplier = 0.5f;
		if( _strenght == -1 ) multiplier = 0.2f;
		if( _strenght == 2 ) multiplier = 0.8f;
		if( _strenght == 3 ) multiplier = 1.0f;
		earthquake_strength = multiplier;
	}
}

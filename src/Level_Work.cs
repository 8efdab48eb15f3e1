/*
 * Finds and triggers matches on a grid of blocks, and drives the tile highlighting for spells.
 * CheckBlockForExplode flood-fills same-type groups through FindBlocksChain and CheckBlock. It
 * explodes, scores and announces each group of three or more, then sets off bombs, dynamite,
 * rockets, chain lightning and neighbouring type 16 and 17 blocks. These steps share the was_*
 * flags, blocks_for_explode and already_explosed_bomb held on the Level. CheckBackTilesEmission
 * instead marks back tiles for_explode or set_red to preview where the selected magic would act,
 * and sets can_use_magic. Every grid lookup goes through FindBlock, whose layer 1 path relies on
 * the index built by CreateBlocksMap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Level : BaseObj
{
	
	/// <summary>
	/// Flood-fills from a cell and collects the back tiles under a matching chain into
	/// back_tile_for_explode for highlighting. A cell joins when CheckBlock accepts its block and
	/// that block is not selected_object, or when CheckNewBlockPos accepts the cell; each accepted
	/// tile then spreads to its four neighbours. from_dir records the step taken to arrive (1
	/// column plus one, 2 column minus one, 3 row minus one, 4 row plus one), so the call skips the
	/// step straight back.
	/// </summary>
	private void FindBlocksChainForBack( int column, int row, int type, int from_dir )
	{
		// Stops on the shared recursion cap, on types BlockCanExplode rejects and on type 16, so
		// those types never build a chain.
		if( recurse_count > 10000 || !BlockCanExplode(type) || type == 16 )
			return;
		
		if( CheckBlock( column, row, type, false ) )
		{
			Block block = FindBlock( column, row, 1 );
			if( block != null && block.gameObject != selected_object )
			{
				BackTile tile = FindBackTile( column, row );
				// A cell without a back tile ends this branch. A tile already in the list,
				// compared by column and row, also ends it, which is what stops the flood from
				// looping between cells.
				if( tile == null )
					return;
				
				for( int i = 0 ; i < back_tile_for_explode.Count ; i ++ )
				{
					BackTile selected_tile = back_tile_for_explode[i];
					if( tile.column == selected_tile.column && tile.row == selected_tile.row )
						return;
				}
				
				back_tile_for_explode.Add( tile );
				
				if( from_dir != 2 )
					FindBlocksChainForBack( column + 1, row, type, 1 );
				if( from_dir != 1 )
					FindBlocksChainForBack( column - 1, row, type, 2 );
				if( from_dir != 4 )
					FindBlocksChainForBack( column, row - 1, type, 3 );
				if( from_dir != 3 )
					FindBlocksChainForBack( column, row + 1, type, 4 );
			}	
		}
		
		// Runs even when the block branch above already added this tile; in that case the
		// duplicate check below returns at once.
		if( CheckNewBlockPos( column, row, type ) )
		{
			BackTile tile = FindBackTile( column, row );
			if( tile == null )
				return;
			
			for( int i = 0 ; i < back_tile_for_explode.Count ; i ++ )
			{
				BackTile selected_tile = back_tile_for_explode[i];
				if( tile.column == selected_tile.column && tile.row == selected_tile.row )
					return;
			}
			
			back_tile_for_explode.Add( tile );
			
			if( from_dir != 2 )
				FindBlocksChainForBack( column + 1, row, type, 1 );
			if( from_dir != 1 )
				FindBlocksChainForBack( column - 1, row, type, 2 );
			if( from_dir != 4 )
				FindBlocksChainForBack( column, row - 1, type, 3 );
			if( from_dir != 3 )
				FindBlocksChainForBack( column, row + 1, type, 4 );
		}
	}
	
	/// <summary>
	/// Runs a full match check in two passes, non-bonus start blocks first and bonus start blocks
	/// second, and returns true if either pass exploded a group. killing_block_9_count and
	/// already_explosed_bomb are cleared once here, so a bomb recorded in the first pass is not set
	/// off again by a cascade in the second.
	/// </summary>
	public bool CheckBlockForExplode()
	{
		killing_block_9_count = 0;
		already_explosed_bomb.Clear();
		
		bool without_bonuses = false, only_bonuses = false;
		
		without_bonuses = CheckBlockForExplode( false );
		only_bonuses = CheckBlockForExplode( true );
		
		if( without_bonuses || only_bonuses )
		{
			// The int overload of Random.Range excludes the upper bound, so values 0 to 49 pass, a
			// 50 percent chance. The two sounds are staggered by 0.2 and 0.7 seconds through
			// WaitAndPlaySound.
			if( Random.Range( 0, 100 ) < 50 )
			{
				Character character = FindCharacter(252);
				if( character != null )
				{
					StartCoroutine( WaitAndPlaySound( 0.2f, "goblin_mag_complain", character.transform.position ) );
					StartCoroutine( WaitAndPlaySound( 0.7f, "hero_tease", hero_script.transform.position ) );
				}
			}
		}
		
		return without_bonuses || only_bonuses;
	}
	
	/// <summary>
	/// Scans blocks_array and, for each start block eligible in this pass, flood-fills its group
	/// into blocks_for_explode. CheckBlock accepts bonus types 10 to 14 regardless of type, so they
	/// join any group. A group of three or more goes to BlockForExplode with delays growing by
	/// explode_delay, is scored and announced, and then sets off its bonuses. Returns true if any
	/// group exploded, after ExplodeChests has run.
	/// </summary>
	public bool CheckBlockForExplode( bool only_bonuses )
	{
		bool need_replace = false;
		// A fresh list per call; it is also cleared after each start block, so the next flood
		// starts empty.
		blocks_for_explode = new List<Block> ();
				
		// delay is shared across all groups in this pass, so later groups and their bonus effects
		// are timed after earlier ones.
		float delay = 0f;
		for( int i = 0 ; i < blocks_array.Count ; i ++ )
		{
			Block block = blocks_array[i];
			int type = block.block_type;
			
			// Blocks still appearing, moving or already marked cannot start a group.
			if( block.appear_far || block.moving_object != null || block.for_explode )
				continue;
			
			// The first clause accepts only non-bonus types when only_bonuses is false; the second
			// accepts only types 10 to 14 when it is true.
			if( ( !only_bonuses && type != 10 && type != 13 && type != 12 && type != 11 && type != 14 ) || ( only_bonuses && ( type == 10 || type == 13 || type == 12 || type == 11 || type == 14 ) ) )
			{
				// The flags are reset per start block and set again by CheckBlock when the flood
				// reaches a bonus block, so they describe only this group.
				recurse_count = 0;
				was_chain_light = false;
				was_bomb = false;
				was_rocket = false;
				
				if( block.block_type == 10 || block.block_type == 13 )
					was_bomb = true;
				
				if( block.block_type == 12 )
					was_rocket = true;
				
				if( block.block_type == 11 )
				{
					was_chain_light = true;
					chain_light_pos = block.GetPoint();
				}
				
				blocks_for_explode.Add( block );
				
				FindBlocksChain( block.column + 1, block.row, type, 1 );
				FindBlocksChain( block.column - 1, block.row, type, 2 );
				FindBlocksChain( block.column, block.row - 1, type, 3 );
				FindBlocksChain( block.column, block.row + 1, type, 4 );
				
				// More than two means at least three blocks, the start block included.
				if( blocks_for_explode.Count > 2 )
				{
					need_replace = true;
                  	for( int j = 0 ; j < blocks_for_explode.Count ; j ++ )
					{
						BlockForExplode( blocks_for_explode[j], delay, false );
						// bonus_line_add_mana is set only on blocks that BlockForExplode actually
						// marked. It holds the number of blocks beyond three, so each block of a
						// 5-block group gets 2.
						if( blocks_for_explode[j].for_explode )
							blocks_for_explode[j].bonus_line_add_mana = blocks_for_explode.Count - 3;
						
						delay += explode_delay;
					}
					
					// success_turn_count rises by one per exploded group and feeds the score Count
					// * 10 * (Count - 4 + success_turn_count). A first group of 3 scores
					// 3*10*(3-4+1) = 0; a 5-block group as the second scores 5*10*(5-4+2) = 150.
					success_turn_count ++;
					this_level_score += blocks_for_explode.Count * 10 * (blocks_for_explode.Count - 4 + success_turn_count);
					
					if( can_show_message )
					{
						// From the second group on, a combo message shows the count. The shake
						// strength is -1 for 2, 1 for 3, 2 for 4 and 5, and 3 above 5.
						if( success_turn_count > 1 )
						{
							// game_text is fetched from the GlobalGo object once and then reused.
							if( game_text == null )
								game_text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text;
							
							dialogue_script.StartMessage( game_text.combo + " x" + success_turn_count, 1f, GText.MessageType.PshToScore );
							
							int shake_strenght = -1;
							if( success_turn_count > 5 )
								shake_strenght = 3;
							else if( success_turn_count > 3 )
								shake_strenght = 2;
							else if( success_turn_count > 2 )
								shake_strenght = 1;
							
							SetSaveCameraPos();
							SmallShake( shake_strenght );
						}
						else if( blocks_for_explode.Count > 3 )
						{
							if( game_text == null )
								game_text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text;
							
							// Otherwise a first group longer than three shows a long-line message
							// with Count - 2, so 5 blocks show x3. The shake is -1 for 4 blocks, 1
							// for 5, 2 for 6 and 3 for 7 or more.
							dialogue_script.StartMessage( game_text.long_line + " x" + (blocks_for_explode.Count - 2), 1f, GText.MessageType.PshToScore, 1f, true );
							
							int shake_strenght = -1;
							if( blocks_for_explode.Count > 6 )
								shake_strenght = 3;
							else if( blocks_for_explode.Count > 5 )
								shake_strenght = 2;
							else if( blocks_for_explode.Count > 4 )
								shake_strenght = 1;
							
							SetSaveCameraPos();
							SmallShake( shake_strenght );
						}
					}
					
					// Each type 10 or 13 block in the group sets off its own blast, each one
					// explode_delay after the previous. recurse_bomb_count is reset before each
					// blast, so each gets its own cap.
					if( was_bomb )
					{
						SetSaveCameraPos();
						for( int j = 0 ; j < blocks_for_explode.Count ; j ++ )
						{
							if( blocks_for_explode[j].block_type == 10 || blocks_for_explode[j].block_type == 13 )
							{
								recurse_bomb_count = 0;
								ExplodeBomb( delay, blocks_for_explode[j].GetPoint(), blocks_for_explode[j].block_type == 13, false );
								delay += explode_delay;
							}
						}
					}
					
					// Scans the whole board for marked type 12 blocks and fires each through
					// ExplodeRocket.
					if( was_rocket )
					{
						for( int j = 0 ; j < blocks_array.Count ; j ++ )
						{
							if( blocks_array[j].block_type == 12 && blocks_array[j].for_explode )
								ExplodeRocket( blocks_array[j] );
						}
					}
					
					// chain_light_pos holds the last type 11 block seen by this group's flood or a
					// bomb blast. A projectile and a ChainMoveEffect both start at that block.
					if( was_chain_light )
					{
						Block chain_block = FindBlock( chain_light_pos, 1 );
						GameObject rocket = (GameObject)Instantiate( fx_chain_light_for_magic, chain_block.transform.position, Quaternion.identity );
						MeteoritMove rocket_script = rocket.GetComponent<MeteoritMove>();
						rocket_script.SetPoint( chain_block.column, chain_block.row );
						rocket_script.random_speed = false;
						rocket_script.play_sound = false;
						rocket_script.SetSpeed( 5000 );
						
						GameObject chain_effect_go =  (GameObject)Instantiate(chain_light_effect, chain_block.transform.position, Quaternion.identity);
						ChainMoveEffect chain_script = chain_effect_go.GetComponent<ChainMoveEffect>();
						
						if( chain_script != null )
						{
							chain_script.AddStartPosition( chain_block.transform.position );
							// The effect gets a target for every non-ice, unmarked board block of
							// type 14 or below, other than the chain block and type 11, whose type
							// equals a group member's type. A block is added once for every group
							// member sharing its type.
							for( int j = 0 ; j < blocks_array.Count ; j ++ )
							{
								if( !blocks_array[j].ice && blocks_array[j].block_type <= 14 && !blocks_array[j].for_explode && blocks_array[j] != chain_block && chain_block != null )
								{
									for( int k = 0 ; k < blocks_for_explode.Count ; k ++ )
									{
										if( blocks_array[j].block_type == blocks_for_explode[k].block_type && blocks_array[j].block_type != 11 )
											chain_script.AddPositionForMove( blocks_array[j] );
									}
								}
							}
						}
					}
				}
				
				blocks_for_explode.Clear();
			}
		}
		
		// Runs after all groups, so it sees every block marked in this pass.
		ExplodeChests();
		
		return need_replace;
	}
	
	/// <summary>
	/// Marks type 16 and 17 blocks orthogonally next to any marked block of type 1 to 14, unless
	/// they are nexus_chest_spawn or already marked. Each such neighbour waits explode_delay longer
	/// than the block that set it off. Only types 1 to 14 act as sources, so a marked 16 or 17 does
	/// not set off its own neighbours here.
	/// </summary>
	void ExplodeChests()
	{
		for( int i = 0 ; i < blocks_array.Count ; i ++ )
		{
			// delay restarts for each source block, so its first qualifying neighbour gets 0, the
			// next explode_delay, and so on.
			float delay = 0f;
			
			Block block = blocks_array[i];
			if( block.block_type >= 1 && block.block_type <= 14 && block.for_explode )
			{
				Block block_on_pos = FindBlock( block.column - 1, block.row, 1 );
				if( block_on_pos != null && block_on_pos.nexus_chest_spawn == false && block_on_pos.for_explode == false )
				{
					if( block_on_pos.block_type == 16 || block_on_pos.block_type == 17 )
					{
						BlockForExplode( block_on_pos, delay, false );
						delay += explode_delay;
						block_on_pos.waiting_time_for_explode = block.waiting_time_for_explode + explode_delay;
					}
				}
				
				block_on_pos = FindBlock( block.column + 1, block.row, 1 );
				if( block_on_pos != null && block_on_pos.nexus_chest_spawn == false && block_on_pos.for_explode == false )
				{
					if( block_on_pos.block_type == 16 || block_on_pos.block_type == 17 )
					{
						BlockForExplode( block_on_pos, delay, false );
						delay += explode_delay;
						block_on_pos.waiting_time_for_explode = block.waiting_time_for_explode + explode_delay;
					}
				}
				
				block_on_pos = FindBlock( block.column, block.row - 1, 1 );
				if( block_on_pos != null && block_on_pos.nexus_chest_spawn == false && block_on_pos.for_explode == false )
				{
					if( block_on_pos.block_type == 16 || block_on_pos.block_type == 17 )
					{
						BlockForExplode( block_on_pos, delay, false );
						delay += explode_delay;
						block_on_pos.waiting_time_for_explode = block.waiting_time_for_explode + explode_delay;
					}
				}
				
				block_on_pos = FindBlock( block.column, block.row + 1, 1 );
				if( block_on_pos != null && block_on_pos.nexus_chest_spawn == false && block_on_pos.for_explode == false )
				{
					if( block_on_pos.block_type == 16 || block_on_pos.block_type == 17 )
					{
						BlockForExplode( block_on_pos, delay, false );
						delay += explode_delay;
						block_on_pos.waiting_time_for_explode = block.waiting_time_for_explode + explode_delay;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fires rocket_count small rockets from a rocket block at random targets of type 1 to 14 or 16
	/// that are neither marked nor already targeted; rocket_select_for_destroy keeps two rockets
	/// off one target. count_of_failure counts every draw, hits included, so the loop ends after at
	/// most 101 draws even when too few targets exist.
	/// </summary>
	void ExplodeRocket( Block block )
	{
		if( block.block_type == 12 )
		{
			int rocket_num = rocket_count;
			int count_of_failure = 0;
			while( rocket_num > 0 )
			{
				// The int overload excludes the upper bound, which keeps the index inside
				// blocks_array.
				int index = Random.Range( 0, blocks_array.Count );
				Block select_block = blocks_array[index];
				
				if( !select_block.rocket_select_for_destroy && !select_block.for_explode )
				{
					if( select_block.block_type >= 1 && select_block.block_type <= 14 || select_block.block_type == 16 )
					{
						rocket_num --;
						select_block.rocket_select_for_destroy = true;
						
						GameObject rocket_go = null;
						// Picks one of the two rocket prefabs with equal chance.
						if( Random.Range( 0, 2 ) == 0 )
							rocket_go = (GameObject) Instantiate( ResLoader.small_rocket_1, block.transform.position, Quaternion.identity );
						else
							rocket_go = (GameObject) Instantiate( ResLoader.small_rocket_2, block.transform.position, Quaternion.identity );
						
						Rocket rocket = (Rocket)rocket_go.GetComponent( typeof( Rocket ) );
						rocket.target = select_block.gameObject;
					}
				}
				
				count_of_failure ++;
				if( count_of_failure > 100 )
					break;
			}
		}
	}
	
	/// <summary>
	/// Marks every block in a square of side 2r+1 around bomb_point, or only its row and column
	/// when dynamite is set, and recurses into bombs it reaches. r is bomb_radius,
	/// bomb_radius_magic for magic, or dynamite_radius for dynamite, with dynamite taking
	/// precedence. With r = 1 a bomb covers 9 cells and dynamite 5.
	/// </summary>
	void ExplodeBomb( float delay, POINT bomb_point, bool dynamite, bool magic )
	{
		float this_delay = delay;
		// Bounds a cascade to 100 calls; callers reset the count before each top-level blast.
		recurse_bomb_count ++;
		if( recurse_bomb_count > 100 )
			return;
		
		// Only non-magic blasts are recorded in already_explosed_bomb, which the cascade below
		// checks before setting off a bomb at the same point.
		if( !magic )
			already_explosed_bomb.Add( bomb_point );
		
		int bomb_radius_i = bomb_radius;
		
		if( magic )
			bomb_radius_i = bomb_radius_magic;
		
		if( dynamite )
			bomb_radius_i = dynamite_radius;
		
		SmallShake( bomb_radius_i );
		
		for( int i = -bomb_radius_i ; i < bomb_radius_i + 1 ; i ++ )
		{
			for( int j = -bomb_radius_i ; j < bomb_radius_i + 1 ; j ++ )
			{
				// Dynamite keeps only cells where i or j is zero, the cross through the centre.
				if( dynamite && !( i == 0 || j == 0 ) )
					continue;
				
				if( magic && hero_script.column == bomb_point.column + i && hero_script.row == bomb_point.row + j )
					hero_script.Pisk();
				
				if( magic && i == 0 && j == 0 )
				{
					if( bomb_radius_i > 1 )
						Instantiate( meteorit_center_effect_2, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ), Quaternion.identity );
					else
						Instantiate( meteorit_center_effect, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ), Quaternion.identity );
				}
					
				
				Block select_block = FindBlock( bomb_point.column + i, bomb_point.row + j, 1 );
				if( select_block != null && select_block.nexus_chest_spawn == false )
				{
					// Each block waits delay plus explode_delay plus a random spread between
					// r*explode_delay and 3r*explode_delay, so wider blasts spread further in
					// time. With delay 0, explode_delay 0.1 and r = 2, a block waits between 0.3
					// and 0.7 seconds.
					float this_time = this_delay + explode_delay + Random.Range( explode_delay * bomb_radius_i, explode_delay * ( bomb_radius_i * 3 ) );
					BlockForExplode( select_block, this_time, true, magic );
					
					// Chain lightning and rocket blocks caught in the blast are handled as in a
					// matched group; rockets fire at once.
					if( select_block.block_type == 11 )
					{
						was_chain_light = true;
						chain_light_pos = select_block.GetPoint();
					}
					
					if( select_block.block_type == 12 )
						ExplodeRocket( select_block );
					
					// A bomb or dynamite in the blast starts its own blast one explode_delay after
					// this one, unless a blast at that point is already recorded.
					if( ( select_block.block_type == 10 || select_block.block_type == 13 ) )
					{
						POINT point = new POINT();
						point.column = bomb_point.column + i;
						point.row = bomb_point.row + j;
						bool need_explode = true;
						for( int k = 0 ; k < already_explosed_bomb.Count ; k ++ )
						{
							if( already_explosed_bomb[k].column == point.column && already_explosed_bomb[k].row == point.row )
								need_explode = false;
						}
							
						if( need_explode )
						{
							ExplodeBomb( this_delay + explode_delay, point, select_block.block_type == 13, false );
							select_block.waiting_time_for_explode = this_delay + explode_delay;
						}						
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Plays only the shake and visual effects of a blast the same size as ExplodeBomb, and marks
	/// no blocks. Unlike ExplodeBomb, hero_script.Pisk is called for a hero anywhere in the full
	/// square, before the dynamite cross filter, and for non-magic blasts too.
	/// </summary>
	public void BombAndDynamiteExplodeEffects( POINT bomb_point, bool is_dynamite, bool magic )
	{
		int bomb_radius_i = bomb_radius;
		
		if( magic )
			bomb_radius_i = bomb_radius_magic;
		
		if( is_dynamite )
			bomb_radius_i = dynamite_radius;
		
		SmallShake( bomb_radius_i );
		
		for( int i = -bomb_radius_i ; i < bomb_radius_i + 1 ; i ++ )
		{
			for( int j = -bomb_radius_i ; j < bomb_radius_i + 1 ; j ++ )
			{
				if( hero_script.column == bomb_point.column + i && hero_script.row == bomb_point.row + j )
					hero_script.Pisk();
				
				if( is_dynamite && !( i == 0 || j == 0 ) )
					continue;
				
				// A magic blast shows only a centre effect, the larger variant when r exceeds 1. A
				// non-magic blast shows its centre effect at once and delays each other cell's
				// effect by a random time between min_bomb_explode_time and max_bomb_explode_time.
				if( magic && i == 0 && j == 0 )
				{
					if( bomb_radius_i > 1 )
						Instantiate( meteorit_center_effect_2, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ), Quaternion.identity );
					else
						Instantiate( meteorit_center_effect, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ), Quaternion.identity );
				}
				else if( !magic )
				{
					if( !is_dynamite )
					{
						if( i == 0 && j == 0 )
						{
							if( bomb_radius_i > 1 )
								Instantiate( explode_center_bomb_effect_2, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ), Quaternion.identity );
							else
								Instantiate( explode_center_bomb_effect, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ), Quaternion.identity );
						}
						else
						{
							StartCoroutine( ShowExplodeEffect( Random.Range( min_bomb_explode_time, max_bomb_explode_time ), explode_child_bomb_effect, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ) ) );
						}
					}
					else
					{
						if( i == 0 && j == 0 )
						{
							// The dynamite centre uses its larger variant only when r exceeds 2,
							// not 1 as for bombs.
							if( bomb_radius_i > 2 )
								Instantiate( explode_center_dynamite_effect_2, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ), Quaternion.identity );
							else
								Instantiate( explode_center_dynamite_effect, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ), Quaternion.identity );
						}
						else
						{
							StartCoroutine( ShowExplodeEffect( Random.Range( min_bomb_explode_time, max_bomb_explode_time ), explode_child_dynamite_effect, new Vector3( CalcPosX( bomb_point.column + i ), 0f, CalcPosY( bomb_point.row + j ) ) ) );
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Waits the given seconds before spawning the effect, as a coroutine, so the caller's loop
	/// carries on without waiting.
	/// </summary>
	IEnumerator ShowExplodeEffect( float _wait_time, GameObject _effect, Vector3 _pos )
	{
		yield return new WaitForSeconds( _wait_time );
		Instantiate( _effect, _pos, Quaternion.identity );
	}
	
	/// <summary>
	/// Returns -1 when no layer 1 block is at the cell, which includes cells outside the board.
	/// </summary>
	int GetBlockType( int column, int row )
	{
		Block block = FindBlock( column, row, 1 );
		if( block != null )
			return block.block_type;
		
		return -1;
	}
	
	/// <summary>
	/// Flood-fills a group into blocks_for_explode for CheckBlockForExplode, with the same stops
	/// and from_dir rule as FindBlocksChainForBack. A cell joins when CheckBlock accepts it, its
	/// block is not moving and its point is not already in the list; that list check is what ends
	/// loops.
	/// </summary>
	void FindBlocksChain( int column, int row, int type, int from_dir )
	{
		if( recurse_count > 10000 || !BlockCanExplode(type) || type == 16 )
			return;
		
		if( CheckBlock( column, row, type, false ) )
		{
			Block block = FindBlock( column, row, 1 );
			if( block.moving_object != null )
				return;
			
			for( int i = 0 ; i < blocks_for_explode.Count ; i ++ )
			{
				if( block.CompareWithPoint( blocks_for_explode[i].GetPoint() ) )
					return;
			}
			
			blocks_for_explode.Add( block );
			
			if( from_dir != 2 )
				FindBlocksChain( column + 1, row, type, 1 );
			if( from_dir != 1 )
				FindBlocksChain( column - 1, row, type, 2 );
			if( from_dir != 4 )
				FindBlocksChain( column, row - 1, type, 3 );
			if( from_dir != 3 )
				FindBlocksChain( column, row + 1, type, 4 );
		}
	}
	
	//function return true, if is same type with current, any type is allowed or type is a bonus (10-14)
	bool CheckBlock( int column, int row, int type, bool any_type )
	{
		Block block = FindBlock( column, row, 1 );
		
		if( block != null )
		{
			// With any_type false, blocks already marked for_explode are refused, so a group never
			// takes a marked block. A moving block is always refused.
			if( ( block.for_explode && !any_type ) || block.moving_object != null )
				return false;
			
			// The was_* flags are set here as a side effect, so reaching a bonus block during a
			// flood records it for the caller.
			if( block.block_type == 11 )
			{
				was_chain_light = true;
				chain_light_pos = block.GetPoint();
			}
			
			if( block.block_type == 10 || block.block_type == 13 )
				was_bomb = true;
			
			if( block.block_type == 12 )
				was_rocket = true;
			
			if( block.block_type == type || any_type || block.block_type == 10 || block.block_type == 13 || block.block_type == 12 || block.block_type == 11 || block.block_type == 14 )
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Refreshes the tile preview for the selected magic, only in magic mode and while not paused.
	/// Create-tile and teleport track the cursor cell themselves. The other spells recompute only
	/// when way differs from last_chain_pos, after ClearBackExplodes wipes the previous preview.
	/// BlocksExplodeEmission runs after every refresh.
	/// </summary>
	void CheckBackTilesEmission()
	{ 
		if( !magic_mode || paused )
			return;
		
		if( selected_magic == MAGIC.M_CREATE_BACK_TILE )
		{
			SetBackTileForCreateBackTile();
			BlocksExplodeEmission();
			return;
		}
		
		if( selected_magic == MAGIC.M_TELEPORT_HERO )
		{
			SetBackTileForTeleportHero();
			BlocksExplodeEmission();
			return;
		}
		
		if( way.column == last_chain_pos.column && way.row == last_chain_pos.row )
			return;
		
		last_chain_pos = mouse_point;
		ClearBackExplodes();
		switch( selected_magic )
		{
		case MAGIC.M_BOMB:
			SetBackTileForBomb( last_chain_pos.column, last_chain_pos.row );
			break;
		case MAGIC.M_LIGHTNING_BOLT:
			SetBackTileForLightningBolt();
			break;
		case MAGIC.M_IMPULS:
			SetBackTileForImpuls( last_chain_pos.column, last_chain_pos.row );
			break;
		case MAGIC.M_CLONE:
			SetBackTileForClone( last_chain_pos.column, last_chain_pos.row );
			break;
		}
		BlocksExplodeEmission();
	}
	
	/// <summary>
	/// Cloning is allowed only onto a block of type 1 to 14 with at least one orthogonal neighbour
	/// cell that has no block and a zero pathfinding_map value. In that case the target tile is
	/// marked for_explode and can_use_magic is set; otherwise the tile turns red and can_use_magic
	/// stays false.
	/// </summary>
	void SetBackTileForClone( int _column, int _row )
	{
		can_use_magic = false;
		
		Block block = FindBlock( _column, _row, 1 );
		
		Block block_left = FindBlock( _column - 1, _row, 1 );
		Block block_right = FindBlock( _column + 1, _row, 1 );
		Block block_up = FindBlock( _column, _row - 1, 1 );
		Block block_down = FindBlock( _column, _row + 1, 1 );
		
		if( block != null && block.block_type >= 1 && block.block_type <= 14 )
		{
			// Indexes pathfinding_map at the neighbours only when they lie inside the map, so a
			// target on the board edge checks only its inner neighbours.
			if( ( block_left == null && _column - 1 >= 0 && pathfinding_map[_column - 1, _row] == 0 ) || ( block_right == null && _column + 1 < pathfinding_map.GetLength( 0 ) && pathfinding_map[_column + 1, _row] == 0 ) || ( block_up == null && _row - 1 >= 0 && pathfinding_map[_column, _row - 1] == 0 ) || ( block_down == null && _row + 1 < pathfinding_map.GetLength( 1 ) && pathfinding_map[_column, _row + 1] == 0 ) )
			{
				BackTile back_tile = FindBackTile( _column, _row );
				
				if( back_tile != null && !back_tile.for_explode )
				{
					back_tile.for_explode = true;
					can_use_magic = true;
				}	
			}
			else
			{
				BackTile back_tile = FindBackTile( _column, _row );
				if( back_tile != null && !back_tile.for_explode )
					back_tile.set_red = true;
			}
		}
		else
		{
			BackTile back_tile = FindBackTile( _column, _row );
			if( back_tile != null && !back_tile.for_explode )
				back_tile.set_red = true;	
		}
	}
	
	/// <summary>
	/// Converts the mouse position into a map cell by raycasting and taking the first hit that
	/// carries a BackgroundPlane; RaycastAll returns hits in no guaranteed order. Returns (-1000,
	/// -1000), a cell outside any board, when no such hit exists.
	/// </summary>
	POINT GetCurrentPointInMap()
	{
		Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
		RaycastHit[] cast = Physics.RaycastAll( ray );
		POINT point = new POINT( -1000, -1000 );
		for( int i = 0 ; i < cast.Length ; i ++ )
		{
			BackgroundPlane plane = (BackgroundPlane)cast[i].collider.gameObject.GetComponent( typeof( BackgroundPlane ) );
			if( plane != null )
			{
				point.column = CalcColumn( cast[i].point.x );
				point.row = CalcRow( cast[i].point.z );
				break;
			}
		}
		return point;
	}
	
	/// <summary>
	/// Recomputes only when the cursor cell changes. Creating is allowed only on a cell inside the
	/// level with a zero crosses_map value and no back tile yet; an existing back tile is shown
	/// red. The previous preview tile is removed from tiles_for_magic and faded out through
	/// FadeObject, or destroyed, and a new preview is spawned when creation is allowed.
	/// </summary>
	void SetBackTileForCreateBackTile()
	{
		POINT point = GetCurrentPointInMap();
		
		if( point.column == last_back_tile_point.column && point.row == last_back_tile_point.row )
			return;
		
		ClearBackExplodes();
		last_back_tile_point = point;
		
		BackTile back_tile = FindBackTile( point.column, point.row );
		can_use_magic = true;
		if( back_tile != null && !back_tile.for_explode )
		{
			back_tile.set_red = true;
			can_use_magic = false;
		}
		
		// The bounds tests come first, so crosses_map is indexed only inside the level.
		if( point.column < 0 || point.column >= level_size_x || point.row < 0 || point.row >= level_size_y || crosses_map[point.column, point.row] != 0 )
			can_use_magic = false;
		
		if( create_tile_for_magic != null )
		{
			tiles_for_magic.Remove( create_tile_for_magic );
			FadeObject tile_fade = (FadeObject) create_tile_for_magic.GetComponent( typeof( FadeObject ) );
			
			if( tile_fade != null )
			{
				if( !tile_fade.IsPlaying() )
				{
					tile_fade.Play();
				}
			}
			else
			{
				Destroy( create_tile_for_magic );
			}
		}
		
		if( back_tile == null && can_use_magic == true )
		{
			create_tile_for_magic =  (GameObject) Instantiate( tile_for_magic, ConvertPointToVector( point.column, point.row ), Quaternion.identity );
			tiles_for_magic.Add( create_tile_for_magic );
		}
	}
	
	/// <summary>
	/// Compares the world-space distance from the hero to the cell centre; a cell at exactly
	/// max_distance_for_teleport is refused.
	/// </summary>
	bool CanTeleportHere( int _column, int _row )
	{
		Vector3 point = ConvertPointToVector( _column, _row );
		float distance = ( hero_script.transform.position - point ).magnitude;
		if( distance < max_distance_for_teleport )
			return true;
		return false;
	}
	
	/// <summary>
	/// Teleport is allowed onto an empty cell, or one whose block BlockCanTake accepts, if neither
	/// the cell to the right nor the one below holds a type 18 block. The cell must also be within
	/// teleport range, inside the map, zero in pathfinding_map_for_hero and not the hero's own
	/// cell. An allowed tile is marked for_explode; a refused one turns red.
	/// </summary>
	void SetBackTileForTeleportHero()
	{
		POINT point = GetCurrentPointInMap();
		
		if( point.column == last_back_tile_point.column && point.row == last_back_tile_point.row )
			return;
		
		ClearBackExplodes();
		last_back_tile_point = point;
		
		can_use_magic = false;
		
		Block block = FindBlock( point.column, point.row, 1 );
		Block block_right = FindBlock( point.column + 1, point.row, 1 );
		Block block_down = FindBlock( point.column, point.row + 1, 1 );
		
		bool chian_block = false;
		if( ( block_right != null && block_right.block_type == 18 ) || ( block_down != null && block_down.block_type == 18 ) )
			chian_block = true;
		
		bool is_hero_pos = false;
		if( ( point.column == hero_script.column && point.row == hero_script.row ) )
			is_hero_pos = true;
		
		
		if( block == null || ( block != null && BlockCanTake( block.block_type ) ) )
		{
			// pathfinding_map_for_hero is indexed only when the cursor is inside the map.
			if( !chian_block && CanTeleportHere( point.column, point.row ) && point.column >= 0 && point.column < pathfinding_map_for_hero.GetLength( 0 ) && point.row >= 0 && point.row < pathfinding_map_for_hero.GetLength( 1 ) && pathfinding_map_for_hero[point.column, point.row] == 0 && !is_hero_pos )
			{
				BackTile back_tile = FindBackTile( point.column, point.row );
				
				if( back_tile != null && !back_tile.for_explode )
				{
					back_tile.for_explode = true;
					can_use_magic = true;
				}
			}
			else
			{
				BackTile back_tile = FindBackTile( point.column, point.row );
				if( back_tile != null && !back_tile.for_explode )
					back_tile.set_red = true;	
			}
		}
		else
		{
			BackTile back_tile = FindBackTile( point.column, point.row );
			if( back_tile != null && !back_tile.for_explode )
				back_tile.set_red = true;	
		}
	}
	
	/// <summary>
	/// Marks back tiles in a square of radius bomb_radius_magic, skipping cells with a nonzero
	/// crosses_map value. A type 10 or 13 block on a newly marked tile extends the preview with its
	/// own bomb or dynamite area. Each tile is marked before recursing, so it is handled only once,
	/// and that ends the recursion.
	/// </summary>
	void SetBackTileForBomb( int _column, int _row )
	{
		for( int i = -bomb_radius_magic ; i < bomb_radius_magic + 1 ; i ++ )
		{
			for( int j = -bomb_radius_magic ; j < bomb_radius_magic + 1 ; j ++ )
			{
				BackTile back_tile = FindBackTile( _column + i, _row + j );
				
				if( back_tile != null && !back_tile.for_explode && crosses_map[back_tile.column, back_tile.row] == 0 )
				{
					back_tile.for_explode = true;
					
					Block block = FindBlock( _column + i, _row + j, 1 );
					if( block != null && block.block_type == 10 )
					{
						SetBackTileForBomb( _column + i, _row + j );
					}
					
					if( block != null && block.block_type == 13 )
					{
						SetBackTileForDynamite( _column + i, _row + j );
					}
				}
			}
		}
		
		can_use_magic = true;
	}
	
	/// <summary>
	/// Passes every cell of a square of radius start_impuls_strenght to TileForExplode and always
	/// allows the spell.
	/// </summary>
	void SetBackTileForImpuls( int _column, int _row )
	{
		for( int i = -start_impuls_strenght ; i < start_impuls_strenght + 1 ; i ++ )
		{
			for( int j = -start_impuls_strenght ; j < start_impuls_strenght + 1 ; j ++ )
			{
				TileForExplode( _column + i, _row + j );
			}
		}
		
		can_use_magic = true;
	}
	
	/// <summary>
	/// Marks the dynamite cross in one pass over i, covering both the column and the row. The
	/// centre is reached twice, but the for_explode check handles it once. Bombs and dynamite found
	/// on the cross chain on as in SetBackTileForBomb.
	/// </summary>
	void SetBackTileForDynamite( int _column, int _row )
	{
		for( int i = -dynamite_radius ; i < dynamite_radius + 1 ; i ++ )
		{
			BackTile back_tile = FindBackTile( _column, _row + i );
			
			if( back_tile != null && !back_tile.for_explode && crosses_map[back_tile.column, back_tile.row] == 0 )
			{
				back_tile.for_explode = true;
				
				Block block = FindBlock( _column, _row + i, 1 );
				if( block != null && block.block_type == 10 )
				{
					SetBackTileForBomb( _column, _row + i );
				}
				
				if( block != null && block.block_type == 13 )
				{
					SetBackTileForDynamite( _column, _row + i );
				}
			}
			
			back_tile = FindBackTile( _column + i, _row );
			
			if( back_tile != null && !back_tile.for_explode && crosses_map[back_tile.column, back_tile.row] == 0 )
			{
				back_tile.for_explode = true;
				
				Block block = FindBlock( _column + i, _row, 1 );
				if( block != null && block.block_type == 10 )
				{
					SetBackTileForBomb( _column + i, _row );
				}
				
				if( block != null && block.block_type == 13 )
				{
					SetBackTileForDynamite( _column + i, _row );
				}
			}
		}
		
		can_use_magic = true;
	}
	
	/// <summary>
	/// Targets the block under last_chain_pos. If it is of type 1 to 14, every non-ice block of
	/// that type on the board goes to TileForExplode; otherwise the cell's back tile turns red and
	/// the spell is refused.
	/// </summary>
	void SetBackTileForLightningBolt()
	{
		can_use_magic = false;
		Block block = FindBlock( last_chain_pos, 1 );
		if( block != null && block.block_type >= 1 && block.block_type <= 14 )
		{
			for( int i = 0 ; i < blocks_array.Count ; i ++ )
			{
				if( blocks_array[i].block_type == block.block_type && !blocks_array[i].ice )
				{
					TileForExplode( blocks_array[i].column, blocks_array[i].row );
				}
			}
			can_use_magic = true;
		}
		else
		{
			BackTile back_tile = FindBackTile( last_chain_pos.column, last_chain_pos.row );
			if( back_tile != null )
				back_tile.set_red = true;
		}
	}
	
	/// <summary>
	/// Rebuilds blocks_map_for_find so each cell holds the blocks_array index of the block on it.
	/// Empty cells hold 0, which is also the first block's index, so FindBlock checks the stored
	/// block's column and row before returning it; a stale or empty entry then yields null rather
	/// than the wrong block.
	/// </summary>
	public void CreateBlocksMap()
	{
		for( int i = 0 ; i < level_size_x ; i ++ )
		{
			for( int j = 0 ; j < level_size_y ; j ++ )
			{
				blocks_map_for_find[i, j] = 0;
			}
		}
		
		for( int i = 0 ; i < blocks_array.Count ; i ++ )
		{
			blocks_map_for_find[blocks_array[i].column, blocks_array[i].row] = i;
		}
	}
	
	//layer 1 - blocks
	//layer 2 - second_layer
	public Block FindBlock( int _column, int _row, int layer, out int _index )
	{
		// Layer 1 is a direct lookup through blocks_map_for_find, bounds-checked against
		// level_size_x and level_size_y; layer 2 scans second_blocks_array in order. _index
		// receives the array index, or -1 when nothing is found or the layer is neither 1 nor 2.
		switch( layer )
		{
		case 1:
			if( _column < 0 || _column >= level_size_x || _row < 0 || _row >= level_size_y )
			{
				_index = -1;
				return null;
			}
		
			_index = blocks_map_for_find[_column, _row];
		
			if( _index < blocks_array.Count && _index >= 0 && blocks_array[_index].column == _column && blocks_array[_index].row == _row )
				return blocks_array[_index];
			break;
		case 2:
			for( int i = 0 ; i < second_blocks_array.Count ; i ++ )
			{
				if( _column == second_blocks_array[i].column && _row == second_blocks_array[i].row )
				{
					_index = i;
					return second_blocks_array[i];
				}
			}
			break;
		}
		
		_index = -1;
		return null;
	}
	
	/// <summary>
	/// A layer 1 lookup that returns the block only when its type is 9 or IsBonusBlock accepts it,
	/// with the same bounds and position checks as FindBlock.
	/// </summary>
	Block FindBlock9( int _column, int _row, bool _with_bonuses = true )
	{
		if( _column < 0 || _column >= level_size_x || _row < 0 || _row >= level_size_y )
			return null;
		int index = blocks_map_for_find[_column, _row];
		
		if( index < blocks_array.Count && index >= 0 )
		{
			if( blocks_array[index].block_type == 9 || IsBonusBlock( blocks_array[index].block_type ) )
			{
				if( blocks_array[index].column == _column && blocks_array[index].row == _row )
					return blocks_array[index];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Convenience overload that discards the index.
	/// </summary>
	public Block FindBlock( int column, int row, int layer = 1 )
	{
		int a = 0;
		return FindBlock( column, row, layer, out a );
	}
	
	public Block FindBlock( POINT map_point, int layer )
	{
		return FindBlock( map_point.column, map_point.row, layer );
	}
}

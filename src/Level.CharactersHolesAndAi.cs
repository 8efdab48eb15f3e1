/*
 * Spawns the level's hero and characters, runs the teleport holes and drives the computer
 * opponent's block moves. InitCharacters scans blocks_map once: it places each character, marks
 * the pathfinding maps, and sets ai_mode and ai_can_move_block, which AILogic and
 * ComputerMoveBlock read later. CreateHole registers holes in holes. HolesLogic then moves each
 * hole through capture, transfer to another free hole of the same type, and release. AILogic waits
 * until no block is busy, counts down a sleep timer and calls ComputerMoveBlock, which picks a
 * block by ai_mode and ai_level. These methods share selected_object, move_pos_x/move_pos_y,
 * last_moving_block and the hole_up/hole_down flags with the rest of Level.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Level : BaseObj
{
	#region methods
	
	/// <summary>
	/// Returns a parent transform for chest type 0..15 and creates it on the first request. Type 0
	/// gets a GameObject named ChestParent_1, so names are one-based. Any type outside 0..15
	/// returns null and creates nothing. chest_parents must hold at least 16 slots.
	/// </summary>
	Transform GetChestTransform(int _type)
	{
		if(_type >= 0 && _type < 16)
		{
			if(chest_parents[_type] == null)
			{
				string s = "ChestParent_" + (_type + 1);
				
				chest_parents[_type] = new GameObject(s);
			}
			
			return chest_parents[_type].transform;
		}
		
		return null;
	}
	
	/// <summary>
	/// Hole types (HOLE_1..HOLE_3) become Hole objects and never reach CreateBlock.
	/// </summary>
	public void CreateBonusFromBlock(int _column, int _row, int _type)
	{
		if((_type >= HOLE_1) && (_type <= HOLE_3))
		{
			CreateHole(_column, _row, _type);
			return;
		}
		
		// Type 18 records the secret door cell and schedules the secret-item count 1.5 seconds
		// later. It then falls through, so a normal block of type 18 is still created at that
		// cell.
		if(_type == 18)
		{
			secret_door_pos.column = _column;
			secret_door_pos.row = _row;
			Invoke("CalcSecretItems", 1.5f);
			StartCoroutine(ShowMessageIfAllFound(3));
		}
		
		CreateBlock(_column, _row, _type, false, 1);	
	}
	/// <summary>
	/// Must run after blocks_map, pathfinding_map and pathfinding_map_for_hero are filled for the
	/// whole level. It resets the AI state first, so a level without codes 248, 250 or 252 keeps
	/// ai_can_move_block false and ai_mode 1.
	/// </summary>
	void InitCharacters()
	{
		check_dialog_if_exist = false;
		
		Character.add_time_for_block = 0.0f;
		ai_can_move_block = false;
		ai_mode = 1;
		for(int j = 0; j < level_size_y; j++)
		{
			for(int i = 0; i < level_size_x; i++)
			{
	            GameObject new_object = null;
				
				// Only codes 246..255 are character cells. Other codes are left to the block code.
				if((blocks_map[i, j] >= 246)&&(blocks_map[i, j] <= 255))
				{
					bool static_character = false;
					
					// Code 247 is rewritten in place to 250 and flagged static. Every later test
					// on this cell therefore reads 250, including the resource index and
					// character_type.
					if(blocks_map[i, j] == 247)
					{
						blocks_map[i, j] = 250;
						static_character = true;
					}
					
					// Code 246 only records the spawn point. It creates no object and leaves both
					// pathfinding maps unchanged.
					if(blocks_map[i, j] == 246)
					{
						nexus_spawn_point.column = i;
						nexus_spawn_point.row = j;
					}
					else
					{
						// This pack and level load resource 8 for code 251 instead of the usual
						// index. The same condition sets is_super_hare further down.
						if((blocks_map[i, j] == 251)&&(pack_num == 2)&&(level_num == 1))
						{
							new_object = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.CHARACTER, 8), new Vector3(CalcPosX(i), 0, CalcPosY(j)), Quaternion.identity);
						}
						else
						{
							// The resource index is the code minus 248. Code 250 gives index 2,
							// the index CreateNexusSpawn also loads. Code 249 gives index 1.
							new_object = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.CHARACTER, blocks_map[i, j] - 248), new Vector3(CalcPosX(i), 0, CalcPosY(j)), Quaternion.identity);
						}
						
						// Static characters stay walkable in both pathfinding maps. The others
						// block their cell for both the AI and the hero.
						if(!static_character)
						{
							pathfinding_map[i, j] = 1;
							pathfinding_map_for_hero[i, j] = 1;
						}
						
						Character character_script = (Character)new_object.GetComponent(typeof(Character));
						
						// An instantiated object without a Character component is treated as the
						// hero. The else branch stores it and blocks only the hero's pathfinding
						// map.
						if(character_script != null)
						{
							if((blocks_map[i, j] == 251)&&(pack_num == 2)&&(level_num == 1))
							{
								character_script.is_super_hare = true;
							}
							
							if((blocks_map[i, j] == 247)||(blocks_map[i, j] == 250))
							{
								check_dialog_if_exist = true;
								check_dialog_character = character_script;
							}
							
							character_script.character_type = blocks_map[i, j];
							character_script.column = i;
							character_script.row = j;
							
							// The static (former 247) character becomes nexus_spawn. Every other
							// character is collected in static_characters.
							if(static_character)
							{
								character_script.is_nexus_spawn = true;
								
								if(((pack_num == 2)&&((level_num == 1)||(level_num == 7)))
								||((pack_num == 7)&&(level_num == 6)))
								{
									character_script.solve_hint = true;
								}
								
								nexus_spawn = new_object;
							}
							else
							{
								static_characters.Add(new_object);
								
								// Code 250 forces ai_mode 2 whatever order the cells are scanned
								// in. After a 250 has set ai_can_move_block, a later 252 or 248
								// cannot switch the mode back to 1.
								if(blocks_map[i, j] == 250)
								{
									ai_can_move_block = true;
									ai_mode = 2;
								}
								
								if(!ai_can_move_block)
								{
									if((blocks_map[i, j] == 252)||(blocks_map[i, j] == 248))
									{
										ai_can_move_block = true;
										ai_mode = 1;
									}
								}
							}
						}
						else
						{
							hero = new_object;
							hero.transform.Rotate(new Vector3(270, 0, 0));
							
							hero_script = (Hero)new_object.GetComponent(typeof(Hero));
							hero_script.column = i;
							hero_script.row = j;
							
							pathfinding_map_for_hero[i, j] = 1;
						}
					}
				}
			}
		}
		
		// Mode 2 calls hero_script, so a level with code 250 must also contain a hero cell.
		// Otherwise hero_script is null here.
		if(ai_mode == 2)
		{
			hero_script.CreateLifeIndicator();
		}
	}
	
	/// <summary>
	/// Spawns the character loaded from resource index 2 at nexus_spawn_point. If a layer-1 block
	/// already sits there, it uses the nearest free cell instead. The new object replaces
	/// nexus_spawn, and nexus_spawn_temp keeps its Character script.
	/// </summary>
	void CreateNexusSpawn(int _magic_cycles_count)
	{	
		POINT p = nexus_spawn_point;
		
		if(FindBlock(p, 1) != null)
		{
			p = FindEmptyPointNear(p);
		}		
		
		GameObject new_object = null;
		
		new_object = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.CHARACTER, 2), new Vector3(CalcPosX(p.column), 0, CalcPosY(p.row)), Quaternion.identity);
		
		nexus_spawn_temp = (Character)new_object.GetComponent(typeof(Character));
		
		if(nexus_spawn_temp != null)
		{
			// Tagging it 250 lets FindCharacter(250) in AILogic and ComputerMoveBlock find this
			// spawned character.
			nexus_spawn_temp.character_type = 250;
			
			nexus_spawn_temp.column = p.column;
			nexus_spawn_temp.row = p.row;
			nexus_spawn_temp.is_nexus_spawn = true;
			
			nexus_spawn_temp.magic_cycles_count = _magic_cycles_count;
			
			nexus_spawn = new_object;
			
			if(((pack_num == 1)&&((level_num == 4)||(level_num == 5)))
			||((pack_num == 2)&&(level_num == 7)))
			{
				nexus_spawn_temp.solve_hint = true;
			}
		}
	}
		
	/// <summary>
	/// Searches squares of growing half-size around _p and returns the first in-bounds cell with no
	/// layer-1 block. Each pass rescans the whole square, x outer and y inner. For _p = (3,3), pass
	/// 1 checks x 2..4 and y 2..4, so (2,2) is tried first.
	/// </summary>
	POINT FindEmptyPointNear(POINT _p)
	{
		int size = 1;
		
		while(true)
		{
			for(int x = -size + _p.column; x <= size + _p.column; x++)
			{
				for(int y = -size + _p.row; y <= size + _p.row; y++)
				{
					if((x < 0)||(x >= level_size_x)||(y < 0)||(y >= level_size_y))
					{
						continue;
					}
					
					if(FindBlock(x, y, 1) == null)
					{
						_p.column = x;
						_p.row = y;
						
						return _p;
					}
				}
			}
			
			size++;
			
			// The search stops once the half-size exceeds level_size_x. The fallback (0,0) is
			// returned without checking whether that cell is free.
			if(size > level_size_x)
			{
				break;
			}
		}
		
		return new POINT(0, 0);
	}
	
	/// <summary>
	/// The prefab comes from the FLOWER resources at index _type - 93. The hole also marks its cell
	/// in nospawn_map.
	/// </summary>
	void CreateHole(int _column, int _row, int _type)
	{
		GameObject new_object = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, _type - 93), new Vector3(CalcPosX(_column), 0, CalcPosY(_row)), Quaternion.identity);
		
		Hole new_hole = (Hole)new_object.GetComponent(typeof(Hole));
		
		new_hole.column = _column;
		new_hole.row = _row;
		new_hole.hole_type = _type;
		
		nospawn_map[new_hole.column, new_hole.row] = 1;
		
		holes.Add(new_hole);
	}
	
	/// <summary>
	/// Runs one step of each hole's cycle. A free hole (block null) captures what stands on it. A
	/// hole whose scale animation has finished either passes its occupant to another hole (dir_in)
	/// or releases it (dir_out). A hole can capture only one object at a time because of the
	/// h.block null check.
	/// </summary>
	void HolesLogic()
	{
		foreach(Hole h in holes)
		{
			if(h.block == null)
			{
				Block b = FindBlock(h.column, h.row, 1);
				
				// A layer-1 block is captured only when it has no moving_object and IsBlockStand
				// reports it at rest. A block sliding across the hole is not taken.
				if((b != null)&&(b.moving_object == null))
				{
					if(b.IsBlockStand())
					{
						h.block = b;
						
						h.block.block_in_hole = true;
						
						h.dir = Hole.DIR.dir_in;
						
						h.animation.Play();
						
						sound_control.PlaySound("block_in_hole", h.transform.position);
					}
				}
				else
				{
					// With no block present, the hero is captured if it stands on the hole and is
					// neither selected nor the current moving_object. The hero is stored in the
					// same block field.
					if((b == null)&&(hero_script.column == h.column)&&(hero_script.row == h.row))
					{
						if((selected_object != hero_script.gameObject)&&(moving_object != hero_script.gameObject))
						{
							h.block = hero_script;
						
							h.block.block_in_hole = true;
							
							h.dir = Hole.DIR.dir_in;
							
							h.animation.Play();
							
							sound_control.PlaySound("block_in_hole", h.transform.position);
						}
					}
				}
			}
			else
			{
				if(h.ScaleFinished())
				{	
					if(h.dir == Hole.DIR.dir_in)
					{
						// The destination is a random free hole of the same type. The hole the
						// occupant arrived from is avoided when another choice exists. The source
						// hole is never a candidate, because its block is still set.
						Hole out_hole = FindEmptyHole(h.hole_type, h.last_hole);
						
						if(out_hole != null)
						{
							Vector3 from_sp = Camera.mainCamera.WorldToScreenPoint(h.transform.position);
							Vector3 to_sp = Camera.mainCamera.WorldToScreenPoint(out_hole.transform.position);
							
							// Screen-space y is compared with a 1-pixel margin, and only for the
							// block the player moved last. For example, from_sp.y 300 and to_sp.y
							// 200 sets hole_up. The reverse sets hole_down. Either one marks
							// out_hole to clear both flags when its exit ends.
							if(h.block == last_moving_block)
							{
								if(from_sp.y - 1 > to_sp.y)
								{
									hole_up = true;
									out_hole.reset_up_down_after_finish = true;
								}
								
								if(from_sp.y < to_sp.y - 1)
								{
									hole_down = true;
									out_hole.reset_up_down_after_finish = true;
								}
							}						
							
							// The occupant is moved and given the out hole's cell. Recording h as
							// last_hole keeps the next transfer from bouncing straight back while
							// other holes are free.
							out_hole.block = h.block;					
							out_hole.block.SetPosition(out_hole.transform.position);
							out_hole.block.column = out_hole.column;
							out_hole.block.row = out_hole.row;
							
							out_hole.dir = Hole.DIR.dir_out;
							out_hole.last_hole = h;
							
							// Both pathfinding maps move the occupied mark from the entry cell to
							// the exit cell, and CreateBlocksMap rebuilds the block map after the
							// move.
							pathfinding_map[h.column, h.row] = 0;
							pathfinding_map[out_hole.column, out_hole.row] = 1;
							
							pathfinding_map_for_hero[h.column, h.row] = 0;
							pathfinding_map_for_hero[out_hole.column, out_hole.row] = 1;
							
							CreateBlocksMap();
							
							// h.block is the same object out_hole now holds, so block_in_hole is
							// cleared here before h forgets it.
							h.block.block_in_hole = false;
							h.block = null;
							
							out_hole.animation.Play();
						}
						else
						{
							// With no free hole of this type, the occupant stays put. Flipping to
							// dir_out lets the dir_out branch release it when ScaleFinished next
							// holds.
							h.dir = Hole.DIR.dir_out;
						}
					}
					else
					if(h.dir == Hole.DIR.dir_out)
					{
						// CheckBlockForExplode runs before the occupant is released, so matches at
						// the exit cell are checked at that point.
						CheckBlockForExplode();					
						h.block.block_in_hole = false;
						h.block = null;
						
						if(h.reset_up_down_after_finish)
						{
							hole_up = false;
							hole_down = false;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Linear search of holes. It reports whether any hole sits at the cell, occupied or not.
	/// </summary>
	public bool CheckHole(int _column, int _row)
	{
		foreach(Hole h in holes)
		{
			if((h.column == _column)&&(h.row == _row))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns a random free hole of _type, or null if none is free. _last_hole is dropped only
	/// when another candidate remains. With free holes A, B and C and last A, the pick comes from B
	/// and C. With only A free, A is returned.
	/// </summary>
	Hole FindEmptyHole(int _type, Hole _last_hole)
	{
		List<Hole> out_holes = new List<Hole>();
		
		
		bool add_last_hole = false;
		
		foreach(Hole h in holes)
		{
			if((h.block == null)&&(h.hole_type == _type))
			{
				out_holes.Add(h);
				
				if(h == _last_hole)
				{
					add_last_hole = true;
				}
			}
		}
		
		if(out_holes.Count > 0)
		{
			if((out_holes.Count > 1)&&(add_last_hole))
			{
				out_holes.Remove(_last_hole);
			}
			
			return out_holes[Random.Range(0, out_holes.Count)];
		}
		
		return null;
	}
	
	/// <summary>
	/// Does nothing unless InitCharacters found an AI character that moves blocks. The life drain
	/// is handled before the turn gates, so it runs even while the AI is waiting.
	/// </summary>
	void AILogic()
	{
		if(!ai_can_move_block)
		{
			return;
		}
		
		// A pending hit costs the hero 5 life. At 0 or below, the first dialog at the 250
		// character's cell is flagged end_game_dialog and started. If there is no such character
		// or dialog, nothing happens.
		if(ai_take_hero_life)
		{
			 ai_take_hero_life = false;
			
			hero_script.TakePartOfLife(5f);
			
			if(hero_script.curr_life <= 0)
			{
				Character c = FindCharacter(250);
				
				if(c != null)
				{
					speak_character_positions = c.GetPoint();
					
					DialogData dd = FindFirstDialog(speak_character_positions);
					
					if(dd != null)
					{
						dd.end_game_dialog = true;
						StartDialog();
					}
				}
			}
		}
		
		// After an AI move, each call returns here until no block is moving, exploding or awaiting
		// deletion. Only then is the flag cleared.
		if(wait_ai_moving_object)
		{
			if(!FindMovingBlock())
			{
				wait_ai_moving_object = false;
			}
			
			return;
		}
		
		// ai_next_turn is set outside this file. Without it the AI stays idle.
		if(!ai_next_turn)
		{
			return;
		}
		
		if(!FindMovingBlock())
		{
			wait_while_moving_object = false;
		}
		
		// The countdown runs only while no block is busy. For example, with ai_sleep_time 1.0 and
		// game_delta_time 0.02 the move comes after 50 such calls, and the timer is reset before
		// moving.
		if(!wait_while_moving_object)
		{
			ai_curr_sleep_time -= Level.game_delta_time;
			
			if(ai_curr_sleep_time <= 0)
			{
				ai_curr_sleep_time = ai_sleep_time;
				
				ComputerMoveBlock();
				
				disable_mouse_reaction = false;
				ai_next_turn = false;
				
				// Both wait flags are set, so the next calls return early until the move settles.
				// ai_next_turn is false, so the AI waits for the next turn grant.
				wait_while_moving_object = true;
				wait_ai_moving_object = true;
			}
		}
	}
	
	/// <summary>
	/// True if any block in blocks_array is moving, marked for explosion or flagged NeedDelete. The
	/// AI treats the board as busy until all three clear.
	/// </summary>
	public bool FindMovingBlock()
	{
		for(int b = 0; b < blocks_array.Count; b++)
		{
			if((blocks_array[b].moving_object != null)||(blocks_array[b].for_explode)||blocks_array[b].NeedDelete)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Makes one AI move. In ai_mode 2 it first tries to bring a type-9 block next to another
	/// type-9 block by pathfinding. If that fails, or in ai_mode 1, it pushes a type 1..14 block
	/// with CheckAndMoveImpulsBlockOld, preferring blocks that already have a matching or bonus
	/// neighbour.
	/// </summary>
	void ComputerMoveBlock()
	{
		// ai_level is raised only for these packs. Other packs keep whatever value ai_level
		// already had.
		if(pack_num == 2) {ai_level = 1;}
		if((pack_num == 3)||((pack_num == 4)&&(level_num==10))) {ai_level = 2;}
		if(pack_num == 6) {ai_level = 3;}
		
		bool nexus_ready = false;
		
		if(ai_mode == 2)
		{
			List<Block> fl_blocks = new List<Block>();
			List<Block> empty_blocks = new List<Block>();
			
			empty_back = new List<POINT>();
			
			for(int b = 0; b < blocks_array.Count; b++)
			{
				Block block = blocks_array[b];
				
				bool add_block = false;
				
				// Only type-9 blocks are scanned in mode 2. One with a matching type-9 neighbour
				// counts as a target, and the free cells next to it become goal cells in
				// empty_back.
				if(block.block_type == 9)
				{
					if(ai_level >= 1)
					{
						Block right = FindBlock9(block.column + 1, block.row, true);
						Block left = FindBlock9(block.column - 1, block.row, true);
						Block down = FindBlock9(block.column, block.row + 1, true);
						Block up = FindBlock9(block.column, block.row - 1, true);
						
						if(!block.for_explode)
						{
						if((right != null)||(left != null)||(down != null)||(up != null))
						{
							add_block = true;
							
							fl_blocks.Add(block);
							
							// Each side cell is checked against the map bounds before
							// pathfinding_map is read, so cells off the map are skipped.
							if((block.column + 1 < level_size_x)&&(FindBlock(block.column + 1, block.row, 1) == null)&&(pathfinding_map[block.column + 1, block.row] == 0))
							{
								empty_back.Add(new POINT(block.column + 1, block.row));
							}
							
							if((block.column - 1 >= 0)&&(FindBlock(block.column - 1, block.row, 1) == null)&&(pathfinding_map[block.column - 1, block.row] == 0))
							{
								empty_back.Add(new POINT(block.column - 1, block.row));
							}
							
							if((block.row + 1 < level_size_y)&&(FindBlock(block.column, block.row + 1, 1) == null)&&(pathfinding_map[block.column, block.row + 1] == 0))
							{
								empty_back.Add(new POINT(block.column, block.row + 1));
							}
							
							if((block.row - 1 >= 0)&&(FindBlock(block.column, block.row - 1, 1) == null)&&(pathfinding_map[block.column, block.row - 1] == 0))
							{
								empty_back.Add(new POINT(block.column, block.row - 1));
							}
						}
						}
					}
					
					// At level 2 and above, a diagonal type-9 neighbour also makes this block a
					// target. The goal cells are the two orthogonal cells shared with that
					// diagonal. The same cell or block can be added more than once.
					if(ai_level >= 2)
					{
						Block right_down = FindBlock9(block.column + 1, block.row + 1, true);
						Block left_up = FindBlock9(block.column - 1, block.row - 1, true);
						Block left_down = FindBlock9(block.column - 1, block.row + 1, true);
						Block right_up = FindBlock9(block.column + 1, block.row - 1, true);
						
						if(!block.for_explode)
						{
						if((right_down != null)||(left_up != null)||(left_down != null)||(right_up != null))
						{
							add_block = true;
							
							fl_blocks.Add(block);
							
							if((right_down != null)||(left_up != null)||(left_down != null)||(right_up != null))
							{
								if(right_down != null)
								{
									if((FindBlock(block.column + 1, block.row, 1) == null)&&(pathfinding_map[block.column + 1, block.row] == 0))
									{
										empty_back.Add(new POINT(block.column + 1, block.row));
									}
									
									if((FindBlock(block.column, block.row + 1, 1) == null)&&(pathfinding_map[block.column, block.row + 1] == 0))
									{
										empty_back.Add(new POINT(block.column, block.row + 1));
									}
								}
								
								if(left_up != null)
								{
									if((FindBlock(block.column - 1, block.row, 1) == null)&&(pathfinding_map[block.column - 1, block.row] == 0))
									{
										empty_back.Add(new POINT(block.column - 1, block.row));
									}
									
									if((FindBlock(block.column, block.row - 1, 1) == null)&&(pathfinding_map[block.column, block.row - 1] == 0))
									{
										empty_back.Add(new POINT(block.column, block.row - 1));
									}
								}
								
								if(left_down != null)
								{
									if((FindBlock(block.column - 1, block.row, 1) == null)&&(pathfinding_map[block.column - 1, block.row] == 0))
									{
										empty_back.Add(new POINT(block.column - 1, block.row));
									}
									
									if((FindBlock(block.column, block.row + 1, 1) == null)&&(pathfinding_map[block.column, block.row + 1] == 0))
									{
										empty_back.Add(new POINT(block.column, block.row + 1));
									}
								}
								
								if(right_up != null)
								{
									if((FindBlock(block.column, block.row - 1, 1) == null)&&(pathfinding_map[block.column, block.row - 1] == 0))
									{
										empty_back.Add(new POINT(block.column, block.row - 1));
									}
									
									if((FindBlock(block.column + 1, block.row, 1) == null)&&(pathfinding_map[block.column + 1, block.row] == 0))
									{
										empty_back.Add(new POINT(block.column + 1, block.row));
									}
								}
							}
						}
						}
					}
					
					// At level 3, a type-9 block two cells away makes the cell between them a
					// goal.
					if(ai_level == 3)
					{
						Block right2 = FindBlock9(block.column + 2, block.row, true);
						Block left2 = FindBlock9(block.column - 2, block.row, true);
						Block down2 = FindBlock9(block.column, block.row + 2, true);
						Block up2 = FindBlock9(block.column, block.row - 2, true);
						
						if(!block.for_explode)
						{
						if((right2 != null)||(left2 != null)||(down2 != null)||(up2 != null))
						{
							add_block = true;
							
							fl_blocks.Add(block);
							
							if((right2 != null)&&(FindBlock(block.column + 1, block.row, 1) == null)&&(pathfinding_map[block.column + 1, block.row] == 0))
							{
								empty_back.Add(new POINT(block.column + 1, block.row));
							}
							
							if((left2 != null)&&(FindBlock(block.column - 1, block.row, 1) == null)&&(pathfinding_map[block.column - 1, block.row] == 0))
							{
								empty_back.Add(new POINT(block.column - 1, block.row));
							}
							
							if((down2 != null)&&(FindBlock(block.column, block.row + 1, 1) == null)&&(pathfinding_map[block.column, block.row + 1] == 0))
							{
								empty_back.Add(new POINT(block.column, block.row + 1));
							}
							
							if((up2 != null)&&(FindBlock(block.column, block.row - 1, 1) == null)&&(pathfinding_map[block.column, block.row - 1] == 0))
							{
								empty_back.Add(new POINT(block.column, block.row - 1));
							}
						}
						}
					}
					
					// A type-9 block with no type-9 partner becomes a candidate to move. It must
					// have no layer-2 block on its cell and must be neither frozen nor
					// double_frozen.
					if(!add_block)
					{
						if((FindBlock(block.GetPoint(), 2) == null)&&(!block.frozen)&&(!block.double_frozen))
						{
							empty_blocks.Add(block);
						}
					}
				}
			}
			
			if((fl_blocks.Count > 0)&&(empty_blocks.Count > 0))
			{
				// Candidates are tried in random order, and each is removed after its attempt. The
				// first reachable goal cell ends the scan for that block. If that cell has no back
				// tile, no move is made and the next candidate is tried.
				while((empty_blocks.Count > 0)&&(!nexus_ready))
				{
					Block block = empty_blocks[Random.Range(0, empty_blocks.Count)];

					for(int e = 0; e < empty_back.Count; e++)
					{
						POINT pt = empty_back[e];
						
						if(CalcPath(out path_final_vector, out path_final, block.column, block.row, pt.column, pt.row, false) == true)
						{
							BackTile bt = FindBackTile(pt.column, pt.row);
							
							bool move_block = true;
							
							if(bt != null)
							{
								// FindPathForMove reads selected_object and move_pos_x/move_pos_y,
								// so they are set just before the call. selected_object is cleared
								// again afterwards.
								selected_object = block.gameObject;
								
								move_pos_x = pt.column;
								move_pos_y = pt.row;
							
								GameObject e_object = (GameObject)GameObject.Instantiate(click_effect, new Vector3(CalcPosX(move_pos_x), 0, CalcPosY(move_pos_y)), Quaternion.identity);
								
								if(!FindPathForMove(true))
								{
									move_block = false;
								}
									
								selected_object = null;
								
								if(move_block)
								{
									nexus_ready = true;
									
									Character ch = FindCharacter(250);
								
									if(ch != null)
									{
										ch.SetMagicAnim();
									}
									
									dialogue_script.StartMessage(game_text.nexus_turn, 1.5f, GText.MessageType.NextEnemyTurn);
									nexus_turn = true;
									
									// The moved block is marked for the type-9 check when it
									// arrives, and flagged as block_for_girl.
									block.check_block_9 = true;
									block.block_for_girl = true;
								}
							}
							
							if(move_block)
							{
								break;
							}
						}
					}
					
					empty_blocks.Remove(block);
				}
			}
			
			empty_back.Clear();
		}
		// Mode 1 always reaches this stage. Mode 2 reaches it only when no type-9 move was made.
		if((ai_mode == 1)||((ai_mode == 2)&&(nexus_ready == false)))
		{
			List<Block> standart_blocks = new List<Block>();
			List<Block> empty_blocks = new List<Block>();
			
			for(int b = 0; b < blocks_array.Count; b++)
			{
				Block block = blocks_array[b];
				
				Block right = FindBlock(block.column + 1, block.row, 1);
				Block left = FindBlock(block.column - 1, block.row, 1);
				Block down = FindBlock(block.column, block.row + 1, 1);
				Block up = FindBlock(block.column, block.row - 1, 1);
				
				Block right_down = null;
				Block left_up = null;
				Block left_down = null;
				Block right_up = null;
				
				Block right2 = null;
				Block left2 = null;
				Block down2 = null;
				Block up2 = null;
				
				// Level 2 also looks at diagonals, and level 3 only at cells two away in a
				// straight line. Unlike mode 2, the levels do not add up here.
				if(ai_level == 2)
				{
					right_down = FindBlock(block.column + 1, block.row + 1, 1);
					left_up = FindBlock(block.column - 1, block.row - 1, 1);
					left_down = FindBlock(block.column - 1, block.row + 1, 1);
					right_up = FindBlock(block.column + 1, block.row - 1, 1);
				}
				
				if(ai_level == 3)
				{
					right2 = FindBlock(block.column + 2, block.row, 1);
					left2 = FindBlock(block.column - 2, block.row, 1);
					down2 = FindBlock(block.column, block.row + 2, 1);
					up2 = FindBlock(block.column, block.row - 1 - 1, 1);
				}
				
				// A not-exploding type 1..14 block with no layer-2 block on it is a preferred pick
				// if any checked neighbour has the same type or is a bonus block.
				if((!block.for_explode)&&(block.block_type >= 1)&&(block.block_type <= 14)&&(FindBlock(block.GetPoint(), 2) == null))
				{
					bool add_standard_block =false;
					
					if(right != null) {if((block.block_type == right.block_type)||(IsBonusBlock(right.block_type))){add_standard_block = true;}}
					if(left != null) {if((block.block_type == left.block_type)||(IsBonusBlock(left.block_type))){add_standard_block = true;}}
					if(down != null) {if((block.block_type == down.block_type)||(IsBonusBlock(down.block_type))){add_standard_block = true;}}
					if(up != null) {if((block.block_type == up.block_type)||(IsBonusBlock(up.block_type))){add_standard_block = true;}}
					
					if(ai_level == 2)
					{
						if(right_down != null) {if((block.block_type == right_down.block_type)||(IsBonusBlock(right_down.block_type))){add_standard_block = true;}}
						if(left_up != null) {if((block.block_type == left_up.block_type)||(IsBonusBlock(left_up.block_type))){add_standard_block = true;}}
						if(left_down != null) {if((block.block_type == left_down.block_type)||(IsBonusBlock(left_down.block_type))){add_standard_block = true;}}
						if(right_up != null) {if((block.block_type == right_up.block_type)||(IsBonusBlock(right_up.block_type))){add_standard_block = true;}}
					}
					
					if(ai_level == 3)
					{
						if(right2 != null) {if((block.block_type == right2.block_type)||(IsBonusBlock(right2.block_type))){add_standard_block = true;}}
						if(left2 != null) {if((block.block_type == left2.block_type)||(IsBonusBlock(left2.block_type))){add_standard_block = true;}}
						if(down2 != null) {if((block.block_type == down2.block_type)||(IsBonusBlock(down2.block_type))){add_standard_block = true;}}
						if(up2 != null) {if((block.block_type == up2.block_type)||(IsBonusBlock(up2.block_type))){add_standard_block = true;}}
					}
					
					if(add_standard_block)
					{
						standart_blocks.Add(block);
					}
				}
				
				// Every unfrozen, non-ice type 1..14 block with no layer-2 block on it is a
				// fallback pick, whatever its neighbours.
				if((!block.for_explode)&&(block.block_type >= 1)&&(block.block_type <= 14)&&(FindBlock(block.GetPoint(), 2) == null)&&(!block.frozen)&&(!block.double_frozen)&&(!block.ice))
				{
					empty_blocks.Add(block);
				}
			}
			
			bool nexus_move_block = false;
		
			if(standart_blocks.Count > 0)
			{
				int count = 0;
				
				bool first_block = false;
				// The loop makes at most 10 random picks, because the 11th pass breaks. The first
				// pick is replaced by last_moving_block if it is in the list. Picks that are ice
				// or frozen use up an attempt without trying a move.
				while(true)
				{
					count ++;
					
					if(count > 10)
					{
						break;
					}
					
					Block b = standart_blocks[Random.Range(0, standart_blocks.Count)];
					
					if(!first_block)
					{
						first_block = true;
						
						if(last_moving_block != null)
						{
							foreach(Block lb in standart_blocks)
							{
								if(last_moving_block == lb)
								{
									b = lb;
									break;
								}
							}
						}
					}
					
					if((b.ice == false)&&(b.frozen == false)&&(b.double_frozen == false))
					{
					
					// Random.Range with ints excludes the upper bound, so the third argument is
					// 1..4.
					if(CheckAndMoveImpulsBlockOld(b, 5, Random.Range(1, 5), 5))
					{
						nexus_move_block = true;
						
						// The click effect is shown at the current move_pos_x/move_pos_y.
						GameObject e_object = (GameObject)GameObject.Instantiate(click_effect, new Vector3(CalcPosX(move_pos_x), 0, CalcPosY(move_pos_y)), Quaternion.identity);
						
						Character ch = FindCharacter(250);
						if(ch != null)
						{
							ch.SetMagicAnim();
						}
						
						if(ai_mode == 2)
						{
							dialogue_script.StartMessage(game_text.nexus_turn, 1.5f, GText.MessageType.NextEnemyTurn);
							nexus_turn = true;
						}
						else
						{	
							// In mode 1, the 252 and 248 characters each animate and start their
							// own message if present. When both exist, both messages are started.
							ch = FindCharacter(252);
							  
							if(ch != null)
							{
								ch.SetMagicAnim();
								dialogue_script.StartMessage(game_text.goblinmag_turn, 1.5f, GText.MessageType.NextEnemyTurn);
								
								// Random.Range(0, 100) gives 0..99, so values below 25 play the
								// hero's complaint 0.8 seconds later, a 25 percent chance.
								if(Random.Range(0, 100) < 25)
								{
									StartCoroutine(WaitAndPlaySound(0.8f, "hero_complain", hero_script.transform.position));
								}
							}
							
							ch = FindCharacter(248);
							
							if(ch != null)
							{
								ch.SetMagicAnim();
								dialogue_script.StartMessage(game_text.bogey_turn, 1.5f, GText.MessageType.NextEnemyTurn);
							}
						}
						break;
					}
					}
				}
			}
			
			// The fallback runs only when no preferred move was made, and allows up to 20 random
			// picks under the same first-pick rule. If all attempts fail, the AI turn ends without
			// a move.
			if((nexus_move_block == false)&&(empty_blocks.Count > 0))
			{
				int count = 0;
				
				bool first_block_empty = false;
				while(true)
				{
					count ++;
					
					if(count > 20)
					{
						break;
					}
					
					Block block = empty_blocks[Random.Range(0, empty_blocks.Count)];
					
					if(!first_block_empty)
					{
						first_block_empty = true;
						
						if(last_moving_block != null)
						{
							foreach(Block lb in empty_blocks)
							{
								if(last_moving_block == lb)
								{
									block = lb;
									break;
								}
							}
						}
					}
					
					if((block.ice == false)&&(block.frozen == false)&&(block.double_frozen == false))
					{
						if(CheckAndMoveImpulsBlockOld(block, 5, Random.Range(1, 5), 5))
						{
							GameObject e_object = (GameObject)GameObject.Instantiate(click_effect, new Vector3(CalcPosX(move_pos_x), 0, CalcPosY(move_pos_y)), Quaternion.identity);
							
							
							Character ch = FindCharacter(250);
							if(ch != null)
							{
								ch.SetMagicAnim();
							}
							
							if(ai_mode == 2)
							{
								dialogue_script.StartMessage(game_text.nexus_turn, 1.5f, GText.MessageType.NextEnemyTurn);
								nexus_turn = true;
							}
							else
							{
								ch = FindCharacter(252);
								  
								if(ch != null)
								{
									ch.SetMagicAnim();
									dialogue_script.StartMessage(game_text.goblinmag_turn, 1.5f, GText.MessageType.NextEnemyTurn);
									
									if(Random.Range(0, 100) < 25)
									{
										StartCoroutine(WaitAndPlaySound(0.8f, "hero_complain", hero_script.transform.position));
									}
								}
								
								ch = FindCharacter(248);
								
								if(ch != null)
								{
									ch.SetMagicAnim();
									dialogue_script.StartMessage(game_text.bogey_turn, 1.5f, GText.MessageType.NextEnemyTurn);
								}
							}
							
							break;
						}
					}
				}
			}
		}
	}
	#endregion
}

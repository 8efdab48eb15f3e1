/*
 * Decides whether the player still has a usable move, and handles the cell-based combination,
 * explosion and newborn-block rules of the level grid. The availability check tries fixed rules
 * for particular pack and level pairs first, then general shortcuts, then a search over same-type
 * blocks and the pathfinding grid. Newborn blocks are queued as three index-aligned lists (cells,
 * types, preview objects) and later turned into real blocks or discarded. Explosion marking builds
 * the back tiles' for_explode flags through chain search, bomb expansion and chain-light
 * spreading, then lights the blocks that sit on marked tiles. The was_* flags and new_block_pos_*
 * fields carry state between these steps.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Level : BaseObj {
	/// <summary>
	/// Returns true while a combination or other move is still possible. Pack/level rules return
	/// early or fall through to the general test, which looks for a type with three or more blocks
	/// where one block has an open neighbour that at least two others can reach. Every CalcPath
	/// call overwrites path_final_vector and path_final. Cells that are opened in the pathfinding
	/// maps for a test are set back to 1 on every exit path.
	/// </summary>
	private bool ComputerCheckAvailableCombination()
	{
		//check 8-5
		if(pack_num == 8)
		{
			// Level 8-5 always returns here: true if any of types 2, 4 or 5 has three or more
			// blocks; otherwise false only when no mana, no magic mode and a type 16 block not
			// marked for explode sits at (9,14) or (17,14).
			if(level_num == 5)
			{
				int palm_count = 0;
				int prize_count = 0;
				int ratchet_count = 0;
				
				foreach(Block block in blocks_array)
				{
					if(block.block_type == 2)
						ratchet_count++;
					if(block.block_type == 4)
						palm_count++;
					if(block.block_type == 5)
						prize_count++;
				}
				
				// For example, three type 4 blocks give palm_count 3, which passes the "> 2" test.
				if(ratchet_count > 2 || palm_count > 2 || prize_count > 2)
					return true;
				else
				{
					Block block_9_14_1 = FindBlock(9, 14, 1);
					Block block_17_14_1 = FindBlock(17, 14, 1);
						
					// With mana or magic mode on, the type 16 blocks can still be exploded, so the
					// level is treated as playable.
					if(GameLoop.IsMagicButtonsHaveManaForMagic() == false && magic_mode == false)
					{
						if((block_9_14_1 != null && block_9_14_1.for_explode == false && block_9_14_1.block_type == 16) ||
							(block_17_14_1 != null && block_17_14_1.for_explode == false && block_17_14_1.block_type == 16))
							return false;
					}
					return true; //cause your to make combination by explode meteorite
				}
			}
		}

		//check 4-7
		if(pack_num == 4)
		{
			// Level 4-7 returns true only when the hero can path to (14,14); otherwise it falls
			// through to the general checks below.
			if(level_num == 7)
			{		
				if(CalcPath(out path_final_vector, out path_final,  hero_script.column, hero_script.row, 14, 14, false))
					return true;
			}
		}
		
		//check 2-1
		if(pack_num == 2)
		{
			if(level_num == 1)
			{
				Block block_29_25_1 = FindBlock(29, 25, 1);
				Block block_30_26_1 = FindBlock(30, 26, 1);
				Block block_31_25_1 = FindBlock(31, 25, 1);
				// Returns true when any of the three cells is empty or holds a type other than 16;
				// when all three hold type 16 the level falls through to the general checks.
				if(block_29_25_1 == null || (block_29_25_1 != null && block_29_25_1.block_type != 16) ||
					block_30_26_1 == null || (block_30_26_1 != null && block_30_26_1.block_type != 16) ||
							block_31_25_1 == null || (block_31_25_1 != null && block_31_25_1.block_type != 16))
				{
					//not 3 meteorite
					return true;
				}
			}
		}
		
		//check 1-7
		if(pack_num == 1)
		{
			if(level_num == 7)
			{
				// Level 1-7 gives true on three or more type 3 blocks and otherwise tests two
				// layouts; anything it does not settle falls through.
				int count_3_ratchet = 0;
				int count_5_m_prize = 0;
				foreach(Block block in blocks_array)
				{
					if(block.block_type == 3)
						count_3_ratchet++;
					if(block.block_type == 5)
						count_5_m_prize++;
				}
				
				if(count_3_ratchet > 2)
					return true;
				
				else if(count_3_ratchet == 0 && count_5_m_prize == 0 && pathfinding_map[16, 10] == 1)
				{
					// Cell (16,10) is opened only so CalcPath can end on it, and it is set back to
					// 1 on both the true and the fall-through branch.
					pathfinding_map[16, 10] = 0;
					Block block_16_10_1 = FindBlock(16, 10, 1);
					// Conditions are tested left to right, so CalcPath runs only when a type 133
					// object is at (16,10) and the hero is not the moving object.
					if(block_16_10_1 == null || (block_16_10_1 != null && block_16_10_1.object_type != 133) || moving_object == hero_script.gameObject || CalcPath(out path_final_vector, out path_final,  hero_script.column, hero_script.row, 16, 10, false))
					{
						pathfinding_map[16, 10] = 1;
						return true;
					}
					pathfinding_map[16, 10] = 1;
				}
				else if(count_3_ratchet == 0 && count_5_m_prize == 3)
				{
					// Exactly three type 5 blocks and no type 3: true unless all six listed cells
					// hold type 16.
					Block block_12_15_1 = FindBlock(12, 15, 1);
					Block block_12_16_1 = FindBlock(12, 16, 1);
					Block block_12_17_1 = FindBlock(12, 17, 1);
					Block block_11_18_1 = FindBlock(11, 18, 1);
					Block block_10_18_1 = FindBlock(10, 18, 1);
					Block block_9_18_1 = FindBlock(9, 18, 1);
					if(block_12_15_1 == null || block_12_15_1.block_type != 16
						|| block_12_16_1 == null || block_12_16_1.block_type != 16
						|| block_12_17_1 == null || block_12_17_1.block_type != 16
						|| block_11_18_1 == null || block_11_18_1.block_type != 16
						|| block_10_18_1 == null || block_10_18_1.block_type != 16
						|| block_9_18_1 == null || block_9_18_1.block_type != 16)
						return true;
				}
			}
		}
		
		//check 7-6
		if(pack_num == 7)
		{
			if(level_num == 6)
			{
				// Level 7-6 always returns here: false only when there are no type 3 blocks, the
				// exit is not found, magic mode is off and there is no mana; one or two type 3
				// blocks still give true.
				int count_3_ratchet = 0;
				
				foreach(Block block in blocks_array)
				{
					if(block.block_type == 3)
						count_3_ratchet++;
				}
				
				if(count_3_ratchet > 2)
					return true;
				
				else if(exit_already_find == false && magic_mode == false && GameLoop.IsMagicButtonsHaveManaForMagic() == false)
				{
					if(count_3_ratchet == 0)
						return false;
				}
				
				return true;
			}
		}
		
		//check 1-5
		if(pack_num == 1)
		{
			if(level_num == 5)
			{
				if(moving_object != null)
					return true;
				else
				{
					// Takes the first block with object_type 133 in list order; the break ends the
					// scan at the first match.
					Block block_pesok = null;
					for(int i = 0; i < blocks_array.Count; i++)
					{
						if(block_pesok == null && blocks_array[i].object_type == 133)
						{
							block_pesok = blocks_array[i];
							break;
						}
					}
					
					if(block_pesok != null)
					{
						// The target cell is opened so the path may end on it, then restored
						// whether or not a path was found; when no path exists, the level falls
						// through.
						pathfinding_map[block_pesok.column, block_pesok.row] = 0;
						if(CalcPath(out path_final_vector, out path_final,  hero_script.column, hero_script.row, block_pesok.column, block_pesok.row, false))
						{
							pathfinding_map[block_pesok.column, block_pesok.row] = 1;
							return true;
						}
						pathfinding_map[block_pesok.column, block_pesok.row] = 1;
					}
				}
			}
		}
		
		//check 8-1
		if(pack_num == 8)
		{
			if(level_num == 1)
			{
				// Level 8-1 always returns here: false only with fewer than 13 blocks and the exit
				// not found, so at 12 blocks it is false and at 13 it is true.
				if(blocks_array.Count < 13 && exit_already_find == false)
				{
					return false;
				}
				
				return true;
			}
		}
		
		
		//check 4-1
		if(pack_num == 4)
		{
			if(level_num == 1)
			{
				// Level 4-1 always returns here. The block test runs only without exit, magic
				// mode, mana or teleport; three or more type 3 or type 5 blocks give true first.
				if(exit_already_find == false && magic_mode == false && GameLoop.IsMagicButtonsHaveManaForMagic() == false && hero_script.hero_in_teleport == false)
				{
					int count_ratchet = 0;
					int count_m_prize = 0;
					foreach(Block block in blocks_array)
					{
						if(block.block_type == 3)
							count_ratchet++;
						if(block.block_type == 5)
							count_m_prize++;
					}
					if(count_ratchet > 2 || count_m_prize > 2)
					{
						return true;
					}
					
					// Both lookups use (14,5) on layer 1, so a missing or iced block there gives
					// false.
					Block block_14_5_1 = FindBlock(14, 5, 1);
					Block block_14_5_17 = FindBlock(14, 5, 1);
					if(block_14_5_1 == null || (block_14_5_1 != null && block_14_5_1.ice == true) ||
						block_14_5_17 == null || (block_14_5_17 != null && block_14_5_17.ice == true))
					{
						return false;
					}
				}
				return true;
			}
		}
	
	
		//check 3-4
		if(pack_num == 3)
		{
			if(level_num == 4)
			{
				if(exit_already_find == false)
				{
					// Level 3-4 always returns here: false only when fewer than three type 5
					// blocks remain, both (23,20) and (24,20) hold type 17, magic mode is off and
					// the "game bomb" magic button is not enabled.
					int count_m_prize = 0;
					foreach(Block block in blocks_array)
					{
						if(block.block_type == 5)
							count_m_prize++;
					}
					
					Block block_23_20_1 = FindBlock(23, 20, 1);
					Block block_24_20_1 = FindBlock(24, 20, 1);
				
					if(count_m_prize < 3 && block_23_20_1 != null && block_23_20_1.block_type == 17 && block_24_20_1 != null && block_24_20_1.block_type == 17)
					{
						if(magic_mode == false && GameLoop.GetMagicButtonScript("game bomb").IsEnableMagic() == false)
						{
							return false; //there is not {m prize} and there is {bomb} in two places
						}
					}
				}
				return true;
			}
		}
		
		//check 3-6
		if(pack_num == 3)
		{
			if(level_num == 6)
			{
				if(exit_already_find == false)
				{
					// Level 3-6 always returns here: false when the exit is not found, no type 10
					// block exists and type 17 sits at (24,18) or (18,24).
					int count_7_metalbox = 0;
					foreach(Block block in blocks_array)
					{
						if(block.block_type == 10)
							count_7_metalbox++;
					}
					
					Block block_24_18_1 = FindBlock(24, 18, 1);
					Block block_18_24_1 = FindBlock(18, 24, 1);
					
					if(count_7_metalbox == 0)
					{
						if((block_24_18_1 != null && block_24_18_1.block_type == 17) ||
							(block_18_24_1 != null && block_18_24_1.block_type == 17))
						{
							return false; //there is not metallbox and there are bombs
						}
					}
				}
				return true;
			}
		}
		
		//check 7-1
		if(pack_num == 7)
		{
			if(level_num == 1)
			{
				// Level 7-1 always returns here: false when the exit is not found and either a
				// type 16 block sits at (14,15) with under 13 blocks, or one sits at (11,16) with
				// under 5 blocks.
				Block block_14_15_1 = FindBlock(14, 15, 1);
				if(block_14_15_1 != null && block_14_15_1.block_type == 16 && blocks_array.Count < 13 && exit_already_find == false)
				{
					return false;
				}
				
				Block block_11_16_1 = FindBlock(11, 16, 1);
				if(block_11_16_1 != null && block_11_16_1.block_type == 16 && blocks_array.Count < 5 && exit_already_find == false)
				{
					return false;
				}
				
				return true;
			}
		}
		
		//check 7-4
		if(pack_num == 7)
		{
			if(level_num == 4)
			{
				Block block_23_21_1 = FindBlock(23, 21, 1);
				Block block_26_26_1 = FindBlock(26, 26, 1);
				
				Debug.Log("blocks_array.Count " + blocks_array.Count);
						
				// Level 7-4 always returns here. Counts 14 to 16 need both cells to hold type 16
				// for false; counts under 13 need only one; a count of exactly 13 or of 17 and
				// above always gives true.
				if(blocks_array.Count < 17 && blocks_array.Count > 13)
				{
					if(block_23_21_1 != null && block_23_21_1.block_type == 16 && block_26_26_1 != null && block_26_26_1.block_type == 16)
					{
						return false;
					}
				}
				
				if(blocks_array.Count < 13)
				{
					if((block_23_21_1 != null && block_23_21_1.block_type == 16) || (block_26_26_1 != null && block_26_26_1.block_type == 16))
					{
						return false;
					}
				}
				return true;
			}
		}

		//check 2-3
		if(pack_num == 2)
		{
			if(level_num == 3)
			{
				// Level 2-3 always returns here. key keeps the last type 13 block in list order,
				// and blocks_count counts blocks for which BlockCanTake is false.
				Block key = null;
				int blocks_count = 0;
				for(int i = 0; i < blocks_array.Count; i++)
				{
					if(blocks_array[i].block_type == 13)
						key = blocks_array[i];
					if(BlockCanTake(blocks_array[i].block_type) == false)
						blocks_count++;
				}
				if(key != null)
				{
					if(blocks_count < 17)
					{
						// With the key at (19,14) or (14,19) and fewer than 17 such blocks, false
						// needs all eight cells beside both positions (four around each) to hold
						// type 16.
						if((key.column == 19 && key.row == 14) || (key.column == 14 && key.row == 19))
						{
							Block block_19_13_1 = FindBlock(19, 13, 1);
							Block block_19_15_1 = FindBlock(19, 15, 1);
							Block block_18_14_1 = FindBlock(18, 14, 1);
							Block block_20_14_1 = FindBlock(20, 14, 1);
							Block block_14_18_1 = FindBlock(14, 18, 1);
							Block block_14_20_1 = FindBlock(14, 20, 1);
							Block block_13_19_1 = FindBlock(13, 19, 1);
							Block block_15_19_1 = FindBlock(15, 19, 1);
						
							if(block_19_13_1 != null && block_19_13_1.block_type == 16 && block_19_15_1 != null && block_19_15_1.block_type == 16
								 && block_18_14_1 != null && block_18_14_1.block_type == 16
								 && block_20_14_1 != null && block_20_14_1.block_type == 16
								 && block_14_18_1 != null && block_14_18_1.block_type == 16
								 && block_14_20_1 != null && block_14_20_1.block_type == 16
								 && block_13_19_1 != null && block_13_19_1.block_type == 16
								 && block_15_19_1 != null && block_15_19_1.block_type == 16)
							{
								return false;
							}
						}
					}
				}
				else
				{
					// Without a key, c1/c2 cover column 25 and c3/c4 column 26; false needs at
					// least one type 16 block in each column, e.g. (25,22) and (26,21).
					Block block_25_21_1 = FindBlock(25, 21, 1);
					Block block_25_22_1 = FindBlock(25, 22, 1);
					Block block_26_21_1 = FindBlock(26, 21, 1);
					Block block_26_22_1 = FindBlock(26, 22, 1);

					bool c1 = false;
					bool c2 = false;
					bool c3 = false;
					bool c4 = false;
					if(block_25_21_1 != null && block_25_21_1.block_type == 16)
						c1 = true;
					if(block_25_22_1 != null && block_25_22_1.block_type == 16)
						c2 = true;
					if(block_26_21_1 != null && block_26_21_1.block_type == 16)
						c3 = true;
					if(block_26_22_1 != null && block_26_22_1.block_type == 16)
						c4 = true;

					if((c1 == true || c2 == true) && (c3 == true || c4 == true))
						return false;
				}
				return true;
			}
		}

		//all levels except 2-8
		if(!(pack_num == 2 && level_num == 8))
		{
			//если есть выходы, то нет пары
			bool level8_epibye = false;
			// level8_epibye is set when more than one hole exists, except on level 4-7.
			if(holes.Count > 1)
			{
				if(!(pack_num == 4 && level_num == 7))
				{
					level8_epibye = true;
				}
			}
			
			// Any of these states means the player can still act, so the grid search is skipped;
			// level 2-8 never takes this shortcut.
			if(exit_already_find == true || GameLoop.IsMagicButtonsHaveManaForMagic() == true || level8_epibye == true || magic_mode == true || hero_script.hero_in_teleport == true)
			{
				return true;
			}
		}
		
		
		
		// With newborns pending, any free spawnable cell counts as a possible move;
		// FindEmptyBlocks also rebuilds empty_back as a side effect.
		if(curr_newborn_count > 0)
		{
			FindEmptyBlocks(true);
			if(empty_back.Count > 0)
				return true;
		}

		// Indexes 1 to 14 match block types; index 0 stays null and is never read.
		List <POINT>[] type_points = new List<POINT>[15];
		type_points[1] = new List<POINT>();
		type_points[2] = new List<POINT>();
		type_points[3] = new List<POINT>();
		type_points[4] = new List<POINT>();
		type_points[5] = new List<POINT>();
		type_points[6] = new List<POINT>();
		type_points[7] = new List<POINT>();
		type_points[8] = new List<POINT>();
		type_points[9] = new List<POINT>();
		type_points[10] = new List<POINT>();
		type_points[11] = new List<POINT>();
		type_points[12] = new List<POINT>();
		type_points[13] = new List<POINT>();
		type_points[14] = new List<POINT>();
		
		// Types 1 to 9 go into their own list, while types 10 to 14 are added to every list and
		// act as wildcards. For example, two type 4 blocks and one type 12 give list 4 three
		// points. Other types are ignored.
		foreach(Block block in blocks_array)
		{
			int block_type = block.block_type;
			
			if(block_type >= 1 && block_type <= 9)
			{
				type_points[block_type].Add(block.GetPoint());
			}
			if(block_type >= 10 && block_type <= 14)
			{
				for(int i = 1; i < 15; i++)
					type_points[i].Add(block.GetPoint());
			}
		}
		
		// Level 2-8 ends here: false only when the exit is not found and lists 1, 2, 3 and 5 are
		// all empty, which also means no type 10 to 14 block exists.
		if(pack_num == 2)
		if(level_num == 8)
		{
			if(exit_already_find == false)
				if(type_points[1].Count == 0)
					if(type_points[2].Count == 0)
						if(type_points[3].Count == 0)
							if(type_points[5].Count == 0)
								return false;
		
			return true;
		}
		
		// ok_pair becomes true once a point has two other same-list points that can reach or
		// already touch its open neighbours.
		bool ok_pair = false;
		
		for(int i = 1; i < 15; i++)
		{
			if(type_points[i].Count >= 3)
			{
				for(int j = 0; j < type_points[i].Count; j++)
				{
					//try to calc path to near point for this points
					BaseObj.POINT type_point = type_points[i][j];
					
					bool check_left = false;
					bool check_right = false;
					bool check_up = false;
					bool check_down = false;
					
					// A value of 0 in pathfinding_map means passable. These reads take column and
					// row one step either side with no bound test, so blocks are assumed to lie at
					// least one cell inside the map.
					if(pathfinding_map[type_point.column - 1, type_point.row] == 0)
						check_left = true;
					if(pathfinding_map[type_point.column + 1, type_point.row] == 0)
						check_right = true;
					if(pathfinding_map[type_point.column, type_point.row - 1] == 0)
						check_up = true;
					if(pathfinding_map[type_point.column, type_point.row + 1] == 0)
						check_down = true;
					
					if(check_left == true || check_right == true || check_up == true || check_down == true)
					{
						// find_sosedey_count counts other points that reach an open side of this
						// point or sit directly beside it; the else chain counts each other point
						// at most once.
						int find_sosedey_count = 0;
					
					
						//try to calc path to all near other points
						for(int k = 0; k < type_points[i].Count; k++)
						{
							Block fire_block;
							fire_block = FindBlock(type_points[i][k], 1);
							
							// Iced, frozen and double-frozen blocks cannot move, so they are not
							// counted as partners.
							if(j == k || (fire_block != null && (fire_block.ice == true || fire_block.frozen == true || fire_block.double_frozen == true)))
								continue;
						
							BaseObj.POINT other_type_point = type_points[i][k];
							// A side counts either when CalcPath finds a route from the other
							// point to that open neighbour, or when the other point is already
							// adjacent on that side, in which case no path is needed.
							if((check_left == true && CalcPath(out path_final_vector, out path_final,  other_type_point.column, other_type_point.row, type_point.column - 1, type_point.row, false)) ||
								(type_point.column == other_type_point.column - 1 && type_point.row == other_type_point.row))
							{
								find_sosedey_count++;
							}
							else
							if((check_right == true && CalcPath(out path_final_vector, out path_final,  other_type_point.column, other_type_point.row, type_point.column + 1, type_point.row, false)) ||
								(type_point.column == other_type_point.column + 1 && type_point.row == other_type_point.row))
							{
								find_sosedey_count++;
							}
							else
							if((check_up == true && CalcPath(out path_final_vector, out path_final,  other_type_point.column, other_type_point.row, type_point.column, type_point.row - 1, false)) ||
								(type_point.column == other_type_point.column && type_point.row == other_type_point.row - 1))
							{
								find_sosedey_count++;
							}
							else
							if((check_down == true && CalcPath(out path_final_vector, out path_final,  other_type_point.column, other_type_point.row, type_point.column, type_point.row + 1, false)) ||
								(type_point.column == other_type_point.column && type_point.row == other_type_point.row + 1))
							{
								find_sosedey_count++;
							}
						}

						// Two partners plus this point make three, the smallest group the type
						// lists are sized for.
						if(find_sosedey_count >= 2)
						{
							ok_pair = true;
							break;
						}
					}
				}
			}
			
			if(ok_pair == true)
				break;
			
		}
		
		if(ok_pair == false)
		{
			//try h and a
			BaseObj.POINT center = new POINT(-1000, -1000);
			
			// Fallback: every movable block of types 1 to 14 is made passable, and the last type
			// 18 or 144 block found becomes the center to test.
			foreach(Block block in blocks_array)
			{
				if(block.block_type >= 1 && block.block_type <= 14)
				{
					if(	block.ice == false && block.frozen == false && block.double_frozen == false)
						pathfinding_map[block.column, block.row] = 0;
				}
				
				if(block.block_type == 18 || block.block_type == 144)
				{
					center = block.GetPoint();
				}
			}
		
			// -1000 is the "no center" marker; the center is opened in both maps so the hero path
			// can end on it.
			if(center.column != -1000)
			{
				pathfinding_map[center.column, center.row] = 0;
				pathfinding_map_for_hero[center.column, center.row] = 0;
				{
					if(CalcPath(out path_final_vector, out path_final,  hero_script.column, hero_script.row, center.column, center.row, false))
					{
						ok_pair = true;
					}
				}
				pathfinding_map[center.column, center.row] = 1;
				pathfinding_map_for_hero[center.column, center.row] = 1;
			}
		
			// Every type 1 to 14 cell is set back to blocked, including frozen ones that were not
			// opened above.
			foreach(Block block in blocks_array)
			{
				if(block.block_type >= 1 && block.block_type <= 14)
				{
					pathfinding_map[block.column, block.row] = 1;
				}
			}
			
		}
		
		return ok_pair;
	}

	/// <summary>
	/// Flags type 9 blocks marked for explode as block_for_girl when next_9_for_girl is set,
	/// clearing that flag afterwards. When character 250's life is zero, it starts the first dialog
	/// at her position with end_dialog_if set. girl_character is used without a null test, so
	/// character 250 must exist.
	/// </summary>
	public void CheckBlock9AndTakePartOfLife()
	{
		if(next_9_for_girl == true)
		{
			for(int i = 0; i < blocks_array.Count; i++)
			{
				if(blocks_array[i].for_explode == true && blocks_array[i].block_type == 9)
					blocks_array[i].block_for_girl = true;
			}
			next_9_for_girl = false;
		}
		
		Character girl_character = FindCharacter(250);
		
		if(girl_character.IsLifeZero() == true)
		{
			speak_character_positions = girl_character.GetPoint();
			DialogData dialog_data = FindFirstDialog(speak_character_positions);
			if(dialog_data != null)
			{
				dialog_data.end_dialog_if = true;
				StartDialog();
			}
		}
	}
	
	/// <summary>
	/// Linear scan of back_tiles returning the first tile at the cell, or null.
	/// </summary>
	public BackTile FindBackTile(int _column, int _row)
	{
		for(int i = 0; i < back_tiles.Count; i++)
		{
			BackTile back_tile = back_tiles[i];
			if(_column == back_tile.column && _row == back_tile.row)
			{
				return back_tile;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Rebuilds empty_back as a new list of cells that have a background (background_map non-zero)
	/// and are passable (pathfinding_map 0). When check_spawn is true it also requires nospawn_map
	/// 0. Cells are added row by row, columns ascending within each row.
	/// </summary>
	private void FindEmptyBlocks(bool check_spawn)
	{
		empty_back = new List<POINT>();
		for(int i = 0; i < level_size_y; i++)
		{
			for(int j = 0; j < level_size_x; j++)
			{
				if(background_map[j, i] != 0 && pathfinding_map[j, i] == 0) 
				{
					if(check_spawn == false || (check_spawn == true && nospawn_map[j, i] == 0))
					{
						POINT emp = new POINT();
						emp.column = j;
						emp.row = i;
						empty_back.Add(emp);
					}
				}
			}
		}
	}

	/// <summary>
	/// Spawns up to count newborn blocks on random free spawnable cells, stopping early when
	/// empty_back runs out. Each newborn is appended to newborn_blocks and newborn_types at the
	/// same index.
	/// </summary>
	private void CreateNewbornBlocks(int count)
	{
		FindEmptyBlocks(true);

		for(int k = 0; k < count; k++)
		{
			if(empty_back.Count > 0)
			{
				// rnd picks the cell; it stays valid below because the cell is removed only after
				// use.
				int rnd = Random.Range(0, empty_back.Count);
			
				// Weighted pick. For example, with chances q1=3 and q2=5 and all_chance 8, rndtype
				// 2 gives type 1. rndtype 6 gives type 2, since it falls past counter 3 and is
				// below 8.
				int rndtype = Random.Range(0, all_chance);
				
				int all_chance_counter = 0;
				
				for(int q = 1; q < 15; q++)
				{
					if(box_appear_chances[q] != 0 && rndtype >= all_chance_counter && rndtype < all_chance_counter + box_appear_chances[q])
					{
						rndtype = q;
						break;
					}
					all_chance_counter += box_appear_chances[q];
				}
				
				// The draw keeps its raw value when it lands in no band but already lies in 1..14.
				// Otherwise, for example when all_chance is 0 and Random.Range(0, 0) returns 0, a
				// uniform type from 1 to 14 is chosen.
				if(rndtype < 1 || rndtype > 14)
				{
					rndtype = Random.Range(1, 15);
				}
				
				// Position and type are appended together so that index i refers to the same
				// newborn in both lists.
				newborn_blocks.Add(empty_back[rnd]);
				newborn_types.Add(rndtype);
				
				CreateBlock(empty_back[rnd].column, empty_back[rnd].row, rndtype, true, 1);
				
				// Removing the used cell stops two newborns in one call from sharing a cell.
				empty_back.Remove(empty_back[rnd]);
			}
			else
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Queues one newborn of a given type at a given cell without checking whether the cell is
	/// free, keeping the same parallel-list order as the random version.
	/// </summary>
	private void CreateNewbornBlocks(int _column, int _row, int _type)
	{
		POINT po = new POINT(_column, _row);
		newborn_blocks.Add(po);
		newborn_types.Add(_type);
		
		CreateBlock(_column, _row, _type, true, 1);
	}

	/// <summary>
	/// Removes the first newborn at the point from all three parallel lists and destroys its
	/// preview object. The shared index i means newborn_box must stay aligned with newborn_blocks.
	/// </summary>
	public void DeleteNewborn(POINT _point)
	{
		for(int i = 0; i < newborn_blocks.Count; i++)
		{
			POINT po = newborn_blocks[i];
			if(po.column == _point.column && po.row == _point.row)
			{
				newborn_blocks.Remove(newborn_blocks[i]);
				newborn_types.RemoveAt(i);
				Destroy(newborn_box[i]);
				newborn_box.Remove(newborn_box[i]);
				break;
			}
		}
	}
	
	/// <summary>
	/// Turns every queued newborn into a real block unless CheckBlock reports the cell, or the hero
	/// stands on it, then empties all three lists. The preview object is destroyed whether or not a
	/// block was created.
	/// </summary>
	private void CreateBlocksFromNewborn()
	{
		for(int i = 0; i < newborn_blocks.Count; i++)
		{
			POINT po = newborn_blocks[i];
			if(CheckBlock(po.column, po.row, 0, true) == false)//not for explode empty place
			{
				// Cells the hero occupies are skipped, so that newborn is dropped.
				if(hero_script.column != po.column || hero_script.row != po.row)
				{
					CreateBlock(po.column, po.row, newborn_types[i], false, 1);
				}
			}
			Destroy(newborn_box[i]);
		}
		
		newborn_blocks.Clear();
		newborn_types.Clear();
		newborn_box.Clear();
	}

	/// <summary>
	/// Marks one block for explosion after wait_for_explode and adds scores_for_block to
	/// this_level_score. A block already marked, unable to explode or flagged nexus_chest_spawn is
	/// left unchanged and earns no score.
	/// </summary>
	private void BlockForExplode(Block block, float wait_for_explode, bool from_bomb, bool from_meteorit = false)
	{
		// For a type 17 block hit by a bomb, for_explode is set here, so the test below returns at
		// once and no waiting time, magic flag or score is applied. Other hits only set
		// metal_try_explode.
		if(block.block_type == 17) //metal
		{
			if(from_bomb == true)
				block.for_explode = true;
			else
				block.metal_try_explode = true;
		}
		
		// The for_explode test makes repeat calls harmless, so a block hit by overlapping
		// explosions scores once.
		if(block.for_explode == true || BlockCanExplode(block.block_type) == false || block.nexus_chest_spawn == true)
			return;
		
		block.for_explode = true;
		block.waiting_time_for_explode = wait_for_explode;
		// Explosions in magic mode or from a meteorite set magic_explode on the block.
		if(magic_mode == true || from_meteorit == true)
		{
			block.magic_explode = true;
		}
		if(block.block_type == 9)
		{
			killing_block_9_count++;
		}
		
		this_level_score += scores_for_block;
	}
	
	/// <summary>
	/// Resets for_explode and set_red on every back tile; does nothing when back_tiles is null.
	/// </summary>
	public void ClearBackExplodes()
	{
		//back
		if(back_tiles == null)
			return;
		for(int i = 0; i < back_tiles.Count; i++)
		{
			BackTile back_tile = back_tiles[i];
			back_tile.for_explode = false;
			back_tile.set_red = false;
		}
	}
	
	/// <summary>
	/// Acts only at the cell stored in new_block_pos_*: it records which special type the new block
	/// is through the was_* flags and chain_light_pos, then reports whether _type can join its
	/// group. For example, with a new type 3 block, _type 3 or 12 gives true and _type 4 gives
	/// false. A new block of type 10 to 14 matches any type.
	/// </summary>
	private bool CheckNewBlockPos(int _column, int _row, int _type)
	{
		if(new_block_pos_column == _column && new_block_pos_row == _row)
		{
			//finding new block type 11-chain light
			if(new_block_pos_type == 11)
			{
				was_chain_light = true;
				chain_light_pos.column = _column;
				chain_light_pos.row = _row;
			}
			
			if(new_block_pos_type == 10 || new_block_pos_type == 13)
			{
				was_bomb = true;
			}
		
			if(new_block_pos_type == 12)
			{
				was_rocket = true;
			}
			
			// Passed types 10 to 14 also act as wildcards. The flags above are set even when this
			// returns false.
			bool type_of_past_block_onmove = false;
			if(_type >= 10 && _type <= 14)
			{
				type_of_past_block_onmove = true;
			}
			
			if(type_of_past_block_onmove == true || new_block_pos_type == _type || new_block_pos_type == 10 || new_block_pos_type == 13 || new_block_pos_type == 12 || new_block_pos_type == 11 || new_block_pos_type == 14)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Recomputes which back tiles will explode for a block placed at (_column, _row) with _type.
	/// It runs a chain search from every block except the selected one and marks groups of three or
	/// more. Bombs and chain lights then widen the mark, and type 16 blocks next to marked tiles
	/// are marked. Finally emission is synced.
	/// </summary>
	public void CheckBackgroundForExplode(int _column, int _row, int _type)
	{
		back_tile_for_explode = new List<BackTile>();
		already_explosed_bomb.Clear();
		
		ClearBackExplodes();
		
		// The parameters are kept in these fields because the loop below reuses _column, _row and
		// _type for each block.
		new_block_pos_column = _column;
		new_block_pos_row = _row;
		new_block_pos_type = _type;
		for(int i = 0; i < blocks_array.Count; i++)
		{
			Block block = blocks_array[i];
			if(block != null)
			{
				if(selected_object != block.gameObject)
				{
						_type = block.block_type;
						_column = block.column;
						_row = block.row;
						// The was_* flags and recursion counter are reset per block, so one
						// chain's findings do not carry into the next.
						recurse_count = 0;

						was_chain_light = false;
						was_bomb = false;
						was_rocket = false;
	
						BackTile back_tile = FindBackTile(block.column, block.row);
						if(back_tile != null)
							back_tile_for_explode.Add(back_tile);
						
						// Searches right, left, up and down, passing direction codes 1 to 4.
						FindBlocksChainForBack(_column + 1, _row, _type, 1);
						FindBlocksChainForBack(_column - 1, _row, _type, 2);
						FindBlocksChainForBack(_column, _row - 1, _type, 3);
						FindBlocksChainForBack(_column, _row + 1, _type, 4);
						
						// A chain needs at least three tiles, including the starting block's tile.
						if(back_tile_for_explode.Count > 2)
						{
							for(int k = 0; k < back_tile_for_explode.Count; k++)
							{
								back_tile_for_explode[k].for_explode = true;
							}
							
							
							// CheckExplodeBombPoints can set was_chain_light when it finds a type
							// 11 block in range, so a bomb chain can also lead into the
							// chain-light branch below.
							if(was_chain_light == false && was_bomb == true)
							{
								was_bomb = false;
								// The loop rereads Count, so tiles appended by bomb expansion
								// during the loop are visited too.
								for(int k = 0; k < back_tile_for_explode.Count; k++)
								{
									Block bomb_block = FindBlock(back_tile_for_explode[k].column, back_tile_for_explode[k].row, 1);
									if(bomb_block != null && selected_object != bomb_block.gameObject)
									{
										if(bomb_block.block_type == 10 || bomb_block.block_type == 13)
										{
											recurse_bomb_count = 0;
											CheckExplodeBombPoints(bomb_block.GetPoint(), bomb_block.block_type == 13);
											continue;
										}
									}
									// The new block is not yet on the grid, so a new bomb is
									// expanded at its own cell; CheckNewBlockPos always returns
									// true there, since type 10 is passed.
									if(new_block_pos_type == 10 || new_block_pos_type == 13)
									{
										if(CheckNewBlockPos(back_tile_for_explode[k].column, back_tile_for_explode[k].row, 10))
										{
											recurse_bomb_count = 0;
											CheckExplodeBombPoints(new POINT(back_tile_for_explode[k].column, back_tile_for_explode[k].row), new_block_pos_type == 13);
										}
									}
								}
							}
							
							if(was_chain_light == true)
							{
								//at first check the same blocks
								List <int> block_types = new List<int>();
								// Types to spread are the new block's type plus the types of
								// blocks on the chain's tiles; duplicates are not removed.
								block_types.Add(new_block_pos_type);
								for(int k = 0; k < back_tile_for_explode.Count; k++)
								{
									Block block_type = FindBlock(back_tile_for_explode[k].column, back_tile_for_explode[k].row, 1);
									if(block_type != null)
									block_types.Add(block_type.block_type);
								}
								
								// Every unfrozen block of a listed type, except type 11 and the
								// selected object, has its tile marked, and bombs among them are
								// expanded.
								for(int k = 0; k < blocks_array.Count; k++)
								{
									Block block_k = blocks_array[k];
									if(selected_object != block_k.gameObject)
									{
										{
											for(int q = 0; q < block_types.Count; q++)
											{
												if(block_k.ice == false && block_k.block_type <= 14 && block_k.block_type == block_types[q] && block_k.block_type != 11) //chain light block
												{
													BackTile back_tile_k = FindBackTile(block_k.column, block_k.row);
									
													if(back_tile_k != null && back_tile_k.for_explode == false)
													{
														back_tile_k.for_explode = true;
														back_tile_for_explode.Add(back_tile_k);
													}
													if(block_k.block_type == 10 || block_k.block_type == 13)
													{
														recurse_bomb_count = 0;
														CheckExplodeBombPoints(block_k.GetPoint(), block_k.block_type == 13);
													}
												}
											}
										}
									}
								}
							}
						}
						// The list is emptied after each block so every chain starts from nothing;
						// the for_explode marks on the tiles stay.
						back_tile_for_explode.Clear();
				}
			}
		}
		
		// Tiles holding a type 1 to 14 block and marked for explode also mark type 16 neighbours,
		// unless crosses_map blocks those tiles.
		for(int i = 0; i < back_tiles.Count; i++)
		{
			BackTile back_tile = back_tiles[i];
			if(back_tile != null)
			{
				Block block_back_tile = FindBlock(back_tile.column, back_tile.row, 1);
				if(back_tile.for_explode == true && block_back_tile != null && block_back_tile.block_type >= 1 && block_back_tile.block_type <= 14)
				{
					Block new_back_tile_block;
						
					new_back_tile_block = FindBlock(back_tile.column - 1, back_tile.row, 1);
					if(new_back_tile_block != null && new_back_tile_block.block_type == 16) TileForExplode(new_back_tile_block.column, new_back_tile_block.row);
					
					new_back_tile_block = FindBlock(back_tile.column + 1, back_tile.row, 1);
					if(new_back_tile_block != null && new_back_tile_block.block_type == 16) TileForExplode(new_back_tile_block.column, new_back_tile_block.row);
					
					new_back_tile_block = FindBlock(back_tile.column, back_tile.row - 1, 1);
					if(new_back_tile_block != null && new_back_tile_block.block_type == 16) TileForExplode(new_back_tile_block.column, new_back_tile_block.row);
				
					new_back_tile_block = FindBlock(back_tile.column, back_tile.row + 1, 1);
					if(new_back_tile_block != null && new_back_tile_block.block_type == 16) TileForExplode(new_back_tile_block.column, new_back_tile_block.row);
				}
			}
		}
		
		
		// The new block's own cell gets the same neighbour test; it is not yet a block in the
		// grid, so the type check is skipped.
		BackTile new_back_tile = FindBackTile(new_block_pos_column, new_block_pos_row);
		if(new_back_tile != null)
		{
			Block new_back_tile_block = FindBlock(new_back_tile.column, new_back_tile.row, 1);
			if(new_back_tile.for_explode == true)
			{
				Block new_back_tile_block_tile;
					
				new_back_tile_block_tile = FindBlock(new_back_tile.column - 1, new_back_tile.row, 1);
				if(new_back_tile_block_tile != null && new_back_tile_block_tile.block_type == 16) TileForExplode(new_back_tile_block_tile.column, new_back_tile_block_tile.row);
				
				new_back_tile_block_tile = FindBlock(new_back_tile.column + 1, new_back_tile.row, 1);
				if(new_back_tile_block_tile != null && new_back_tile_block_tile.block_type == 16) TileForExplode(new_back_tile_block_tile.column, new_back_tile_block_tile.row);
				
				new_back_tile_block_tile = FindBlock(new_back_tile.column, new_back_tile.row - 1, 1);
				if(new_back_tile_block_tile != null && new_back_tile_block_tile.block_type == 16) TileForExplode(new_back_tile_block_tile.column, new_back_tile_block_tile.row);
			
				new_back_tile_block_tile = FindBlock(new_back_tile.column, new_back_tile.row + 1, 1);
				if(new_back_tile_block_tile != null && new_back_tile_block_tile.block_type == 16) TileForExplode(new_back_tile_block_tile.column, new_back_tile_block_tile.row);
			}
		}
		
		BlocksExplodeEmission();
	}

	/// <summary>
	/// Sets emission_for_explode on blocks whose tile is marked, except type 15 and doors, and
	/// clears it on blocks whose tile is not marked. Does nothing when back_tiles is null.
	/// </summary>
	public void BlocksExplodeEmission()
	{
		//back
		if(back_tiles == null)
			return;
		for(int i = 0; i < back_tiles.Count; i++)
		{
			if(back_tiles[i].for_explode == true)
			{
				Block block_on_tile = FindBlock(back_tiles[i].column, back_tiles[i].row, 1);
				if(block_on_tile != null && block_on_tile.block_type != 15 && block_on_tile.is_door == false)
				{
					block_on_tile.emission_for_explode = true;
				}
			}
			else
			{
				Block block_on_tile = FindBlock(back_tiles[i].column, back_tiles[i].row, 1);
				if(block_on_tile != null)
				{
					block_on_tile.emission_for_explode = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Marks the tile at the cell for explode unless there is no tile or crosses_map is non-zero
	/// there.
	/// </summary>
	private void TileForExplode(int _column, int _row)
	{
		BackTile _back_tile = FindBackTile(_column, _row);
		if(_back_tile != null && crosses_map[_back_tile.column, _back_tile.row] == 0)
		{
			_back_tile.for_explode = true;
		}
	}
	
	/// <summary>
	/// Marks the back tiles in a bomb's area and expands other bombs found there. A bomb covers a
	/// square of side 2 * bomb_radius + 1; dynamite covers only the row and column through its
	/// center within dynamite_radius. For example, radius 2 gives 25 cells for a bomb and 9 for
	/// dynamite.
	/// </summary>
	private void CheckExplodeBombPoints(POINT bomb_point, bool dynamite)
	{
		// recurse_bomb_count counts every call, not the depth, so callers reset it to 0 and at
		// most 100 expansions run per top-level call.
		recurse_bomb_count++;
		if(recurse_bomb_count > 100)
			return;
		
		already_explosed_bomb.Add(bomb_point);
			
		// The point is recorded first, so a bomb never expands itself again at offset (0,0).
		int radius = bomb_radius;
		if(dynamite == true)
			radius = dynamite_radius;
			
		for(int i_bomb = -radius; i_bomb < radius + 1; i_bomb++)
		{
			for(int j_bomb = -radius; j_bomb < radius + 1; j_bomb++)
			{
				//explode back
				
				if(dynamite == true && i_bomb != 0 && j_bomb != 0)
					continue;
				
				// New marks are appended to back_tile_for_explode so the caller's loops see them;
				// crossed tiles are never marked.
				BackTile back_tile = FindBackTile(bomb_point.column + i_bomb, bomb_point.row + j_bomb);
				if(back_tile != null && back_tile.for_explode == false && crosses_map[back_tile.column, back_tile.row] == 0)
				{
					back_tile.for_explode = true;
					back_tile_for_explode.Add(back_tile);
				}
				
				Block block = FindBlock(bomb_point.column + i_bomb, bomb_point.row + j_bomb, 1);
				// A chain light in range is recorded even when it is the selected object.
				if(block != null && block.block_type == 11)
				{
					was_chain_light = true;
					chain_light_pos = block.GetPoint();
				}
				if(block != null && selected_object != block.gameObject)
				{
					if(block.block_type == 10 || block.block_type == 13)
					{
						POINT new_bomb_point = new POINT();
						new_bomb_point.column = bomb_point.column + i_bomb;
						new_bomb_point.row = bomb_point.row + j_bomb;
						
						// A bomb that has already expanded is skipped, which together with the
						// counter stops chains of neighbouring bombs from looping.
						bool already_explose = false;
						for(int q = 0; q < already_explosed_bomb.Count; q++)
						{
							if(already_explosed_bomb[q].column == new_bomb_point.column)
								if(already_explosed_bomb[q].row == new_bomb_point.row)
									already_explose = true;
						}
						
						if(already_explose == false)
						{							
							CheckExplodeBombPoints(new_bomb_point, block.block_type == 13);
						}
					}
				}
			}
		}
	}
}

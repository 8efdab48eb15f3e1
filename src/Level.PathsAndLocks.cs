/*
 * Moves blocks across the level grid, finds paths for them, opens locks and decides which magic
 * abilities are unlocked. CheckAndMoveBlock collects free cells in a cone beside a block and tries
 * them in random order until CalcPath can reach one. CalcPath is a breadth-first search over
 * pathfinding_map or pathfinding_map_for_hero. Its cell path is turned by ConvertPathToVector into
 * world points that cut corners. The lock methods write into those same two maps, so opening a
 * lock changes which cells later searches may enter. EnabledMagicButton and its two helpers map
 * eight menu purpose strings to numbers and check them against level progress.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Level : BaseObj {

    /// <summary>
    /// Pushes a block of type 1 to 14 toward a random reachable free cell. The cells lie in a cone
    /// _strenght cells deep on one side of the block: _dir 1 looks toward lower rows, 2 toward
    /// higher rows, 3 toward lower columns and 4 toward higher columns. A block that is moving or
    /// frozen is left where it is.
    /// </summary>
    private void CheckAndMoveBlock(Block block, int _strenght, int _dir) 
	{
		if (block.moving_object != null || block.frozen || block.double_frozen) {
			return;
		}
		
		int _column = block.column;
		int _row = block.row;
		
		// A block found on layer 2 of the same cell also stops the push.
		Block block_obj = FindBlock(_column, _row, 2);
		if (block_obj != null) {
			return;
		}
		
		if (block == null) {
			return;
		}
		
		if (block.block_type < 1 || block.block_type > 14) {
			return;
		}
		
		List<POINT> free_place = new List<POINT>();
		
		if ((_dir == 1) || (_dir == 2)){
			// i2 keeps the starting strength as the depth while _strenght shrinks after each row,
			// so the cone narrows. With strength 2 and _dir 2, row+1 is scanned over columns -2..2
			// and row+2 over columns -1..1.
			for (int i2=_strenght, j2=1; j2 <= i2; j2++) {
				int _step_r = -1;
				if (_dir == 2) {
					_step_r = +1;
				}
				
				for (int i = -_strenght; i < _strenght+1; i++) {
					// Cells of the cone that lie off the level are skipped.
					if (_column+i < 0 || _column+i >= level_size_x || _row+j2*_step_r < 0 || _row+j2*_step_r >= level_size_y) {
						continue;
					}
					// A cell is a candidate only if it has background (non-zero) and
					// pathfinding_map marks it free (zero).
					if ((background_map[_column+i, _row+j2*_step_r] != 0) && (pathfinding_map[_column+i, _row+j2*_step_r] == 0)) {
						POINT path_point = new POINT();
						path_point.column = _column+i;
						path_point.row = _row+j2*_step_r;
						free_place.Add(path_point);
					}
				}
				_strenght--;
			}
		}
		
		// The same cone turned sideways: j2 steps along columns and i spreads over rows.
		if ((_dir == 3) || (_dir == 4)){
			for (int i2=_strenght, j2=1; j2 <= i2; j2++) {
				int _step_r = -1;
				if (_dir == 4) {
					_step_r = +1;
				}
				
				for (int i = -_strenght; i < _strenght+1; i++) {
					if (_column+j2*_step_r < 0 || _column+j2*_step_r >= level_size_x || _row+i < 0 || _row+i >= level_size_y) {
						continue;
					}
					if ((background_map[_column+j2*_step_r, _row+i] != 0) && (pathfinding_map[_column+j2*_step_r, _row+i] == 0)) {
						POINT path_point = new POINT();
						path_point.column = _column+j2*_step_r;
						path_point.row = _row+i;
						free_place.Add(path_point);
					}
				}
				_strenght--;
			}
		}
		
		// A candidate that CalcPath cannot reach is dropped from the list. The loop therefore ends
		// at the first reachable cell, or when the list is empty, in which case the block stays
		// where it is.
		while (free_place.Count > 0) {
			int _pos_num = UnityEngine.Random.Range(0, free_place.Count);
			// With fill_path set to true, CalcPath writes the cell path and its world-point list
			// straight into the block's fields.
			if (CalcPath(out block.path_final_vector, out block.path_final, _column, _row, free_place[_pos_num].column, free_place[_pos_num].row, true)) {
				block.path_count = 0;
				// FindPathForMove reads selected_object and move_pos_x/move_pos_y, so they are set
				// just for this call, and selected_object is cleared afterwards.
				selected_object = block.gameObject;
				move_pos_x = free_place[_pos_num].column;
				move_pos_y = free_place[_pos_num].row;
				FindPathForMove(false);
				selected_object = null;
				break;
			}
			else {
				free_place.Remove(free_place[_pos_num]);
			}
		}
		
	}

	/// <summary>
	/// One cell of CalcPath's search grid. mark becomes 1 once the cell is queued, and a non-zero
	/// block means the cell cannot be entered. p_column/p_row hold the cell it was reached from, in
	/// padded coordinates.
	/// </summary>
	private struct PATHARRAY
	{
	    public int mark;
	    public int block;
	    public int p_column;
	    public int p_row;
	}

	/// <summary>
	/// Breadth-first search over four-neighbour cells that returns whether final can be reached;
	/// since cells are expanded in queue order, a path it finds has the fewest steps. _path_final
	/// (cells from start to final) and _path_final_vector are filled only when fill_path is true.
	/// Otherwise, or on failure, the list stays empty and the vector list stays null.
	/// </summary>
	public bool CalcPath(out List<Vector2> _path_final_vector, out List<POINT> _path_final, int start_column, int start_row, int final_column, int final_row, bool fill_path = false)
	{
	    PATHARRAY[,] patharray = new PATHARRAY[level_size_x+2, level_size_y+2];
	    List<POINT> addMasPoint = new List<POINT>();
	    List<POINT> path_final_invert = new List<POINT>();
		_path_final = new List<POINT>();
		_path_final_vector = null;
	
		// The grid has a one-cell border, so every coordinate shifts by one. This lets the
		// neighbour checks below read row-1 or column+1 without bounds tests.
		start_column++; start_row++; final_column++; final_row++;
		
		for (int i = 0; i < level_size_y; i++) {
		    for (int j = 0; j < level_size_x; j++) {
				// The hero's own map is used whenever the hero is the selected or the moving
				// object, so cells that are open only in that map are searched only for the hero.
				if ((hero_script.gameObject == selected_object) || (hero_script.gameObject == moving_object)) {
			        patharray[j+1, i+1].block = pathfinding_map_for_hero[j, i];
				}
				else {
			        patharray[j+1, i+1].block = pathfinding_map[j, i];
				}
		        patharray[j+1, i+1].mark = 0;
		        patharray[j+1, i+1].p_column = 0;
		        patharray[j+1, i+1].p_row = 0;
		    }
		}	
		
		
		// Every border cell is blocked, which keeps the search inside the grid.
		for (int i = 0; i < level_size_x+2; i++) {
			patharray[i, 0].block = 1;
			patharray[i, level_size_y+1].block = 1;
		}			
		
		for (int i = 0; i < level_size_y+2; i++) {
			patharray[0, i].block = 1;
			patharray[level_size_x+1, i].block = 1;
		}
		
		// A blocked target fails at once. The start cell is not checked, so a search may begin on
		// an occupied cell.
		if (patharray[final_column, final_row].block != 0) {
			return false;
		}
		
        patharray[start_column, start_row].mark = 1;
	    POINT point;
	    point.column = start_column;
	    point.row = start_row;
	    addMasPoint.Clear();
	    // addMasPoint works as a first-in, first-out queue: items are taken from index 0 and
	    // appended at the end.
	    addMasPoint.Add(point);

        while (true)
        {
            POINT mas;
			
            if (addMasPoint.Count > 0) {
                mas = addMasPoint[0];
            }
            else {
                // The queue ran out without reaching final, so there is no path.
                return false;
            }
	        addMasPoint.Remove(addMasPoint[0]);

            if ((mas.column == final_column) && (mas.row == final_row)) {
				if (fill_path == true) {
                	point.column = mas.column;
                	point.row = mas.row;
					path_final_invert.Add(point);
                	// Walks parent links back from final to start, building the list in reverse,
                	// so it is flipped below. If start equals final, the path is that single cell.
                	while ((mas.column != start_column) || (mas.row != start_row)) {
                	    point.column = patharray[mas.column, mas.row].p_column;
                	    point.row = patharray[mas.column, mas.row].p_row;
						path_final_invert.Add(point);
                	    mas.column = point.column;
                	    mas.row = point.row;
                	}
					
					_path_final.Clear();
                	for (int i = path_final_invert.Count-1; i >= 0; i--) {
						_path_final.Add(path_final_invert[i]);
					}
					
					//отнимаем единицу, потому что все индексы увеличиваются на единицу из-за буфера
					for (int i=0; i<_path_final.Count; i++) {
						POINT _path_point = _path_final[i];
						_path_point.column--;
						_path_point.row--;
						_path_final[i] = _path_point;
					}
					
					path_final_invert.Clear();
					// ConvertPathToVector receives this same list object and may remove its last
					// cell.
					ConvertPathToVector(_path_final, out _path_final_vector);
            	}
	            return true;
	        }

            // Neighbours are queued in the order up (row-1), right, down, left, and this order
            // decides which of several equally short paths is found. Marking a cell when it is
            // queued keeps it in the queue at most once.
            if ((patharray[mas.column, mas.row-1].mark == 0) && (patharray[mas.column, mas.row-1].block == 0)) {
	            patharray[mas.column, mas.row-1].mark = 1;
	            patharray[mas.column, mas.row-1].p_column = mas.column;
	            patharray[mas.column, mas.row-1].p_row = mas.row;
	            point.column = mas.column;
	            point.row = mas.row - 1;
	            addMasPoint.Add(point);
	        }

            if ((patharray[mas.column+1, mas.row].mark == 0) && (patharray[mas.column+1, mas.row].block == 0)) {
	            patharray[mas.column+1, mas.row].mark = 1;
	            patharray[mas.column+1, mas.row].p_column = mas.column;
	            patharray[mas.column+1, mas.row].p_row = mas.row;
	            point.column = mas.column+1;
	            point.row = mas.row;
	            addMasPoint.Add(point);
	        }
	
            if ((patharray[mas.column, mas.row+1].mark == 0) && (patharray[mas.column, mas.row+1].block == 0)) {
	            patharray[mas.column, mas.row+1].mark = 1;
	            patharray[mas.column, mas.row+1].p_column = mas.column;
	            patharray[mas.column, mas.row+1].p_row = mas.row;
	            point.column = mas.column;
	            point.row = mas.row + 1;
	            addMasPoint.Add(point);
	        }
	
            if ((patharray[mas.column-1, mas.row].mark == 0) && (patharray[mas.column-1, mas.row].block == 0)) {
	            patharray[mas.column-1, mas.row].mark = 1;
	            patharray[mas.column-1, mas.row].p_column = mas.column;
	            patharray[mas.column-1, mas.row].p_row = mas.row;
	            point.column = mas.column-1;
	            point.row = mas.row;
	            addMasPoint.Add(point);
	        }
			
        }
    }

    /// <summary>
    /// NONE is the first member, so the default value of this type is NONE.
    /// </summary>
    private enum SOUND_FOR_FRUITS
    {
        NONE,

        FOOD,
        CHOCOLATE,
        MAIL
    };

	/// <summary>
	/// Turns a grid path into world points. The start and end stay, straight runs add nothing, and
	/// each turn is replaced by the midpoints of its two edges, so the mover cuts corners. Example:
	/// cells (0,0),(0,1),(1,1) give the start, the midpoint between (0,0) and (0,1), the midpoint
	/// between (0,1) and (1,1), and the end.
	/// </summary>
	private void ConvertPathToVector(List<POINT> _path_final, out List<Vector2> _path_final_vector)
	{
		_path_final_vector = new List<Vector2>();
		Character character = FindCharacter(_path_final[_path_final.Count-1], true);
		Block block = FindBlock(_path_final[_path_final.Count-1], 1);
		// A last cell holding a character or a layer-1 block of type 144 is removed from the
		// caller's list as well, so the mover stops one cell short. A one-cell path then yields no
		// points.
		if ((character != null) || ((block != null) && (block.block_type == 144))) {
			_path_final.Remove(_path_final[_path_final.Count-1]);
		}
		
		for (int i=0; i < _path_final.Count; i++) {
			Vector2 POS;
			POS = new Vector2();
			POS.x = CalcPosX(_path_final[i].column);
			POS.y = CalcPosY(_path_final[i].row);
			
			if ((i == 0) || (i == _path_final.Count-1)) {
				_path_final_vector.Add(POS);
				continue;
			}

			// A turn is a cell where the previous step kept the column and the next one changes
			// it, or the previous step kept the row and the next one changes it.
			if (((_path_final[i-1].column == _path_final[i].column) && (_path_final[i+1].column != _path_final[i].column)) ||
			    ((_path_final[i-1].row == _path_final[i].row) && (_path_final[i+1].row != _path_final[i].row))) {
				Vector2 PrevPos;
				PrevPos = new Vector2();
				PrevPos.x = CalcPosX(_path_final[i-1].column);
				PrevPos.y = CalcPosY(_path_final[i-1].row);
				
				Vector2 NextPos;
				NextPos = new Vector2();
				NextPos.x = CalcPosX(_path_final[i+1].column);
				NextPos.y = CalcPosY(_path_final[i+1].row);

				Vector2 start_pos;
				start_pos = new Vector2();
				start_pos = PrevPos + (POS - PrevPos) * 0.5f;
				
				Vector2 last_pos;
				last_pos = new Vector2();
				last_pos = POS + (NextPos - POS) * 0.5f;
				
				// On back-to-back turns the new start midpoint equals the previous end midpoint,
				// so it is not added twice. A staircase therefore becomes a chain of midpoints.
				if ((_path_final_vector[_path_final_vector.Count-1].x != start_pos.x) ||
					(_path_final_vector[_path_final_vector.Count-1].y != start_pos.y)) {
					_path_final_vector.Add(start_pos);
				}
				_path_final_vector.Add(last_pos);
			}
		}
		
		//может возникнуть ситуация, когда лишние точки не замечены первым алгоритмом
		int i2 = 0;
		// Removes the middle of any three points that share x, share y or lie on one line. i2 is
		// not advanced after a removal, so the new triple is checked too. Example: staircase
		// midpoints (0,0.5),(0.5,1),(1,1.5) lie on one diagonal, and the middle one is removed.
		while (i2 < _path_final_vector.Count-2) {
			if ((((_path_final_vector[i2].x == _path_final_vector[i2+1].x) && (_path_final_vector[i2].x == _path_final_vector[i2+2].x)) ||
				((_path_final_vector[i2].y == _path_final_vector[i2+1].y) && (_path_final_vector[i2].y == _path_final_vector[i2+2].y))) ||
				(IsPointOnSegment(_path_final_vector[i2], _path_final_vector[i2+2], _path_final_vector[i2+1]))) {
				_path_final_vector.Remove(_path_final_vector[i2+1]);
				continue;
			}
			i2++;
		}
	}
	
	/// <summary>
	/// _tmp is twice the signed area of the triangle v1, v2, target, so zero means the three points
	/// lie on one line. target then counts as on the segment only if its x lies strictly between
	/// the two ends. A vertical segment therefore always gives false, a case the caller covers with
	/// its equal-x test. The comparison is exact, with no tolerance.
	/// </summary>
	private bool IsPointOnSegment(Vector2 v1, Vector2 v2, Vector2 target) {
		
		float _tmp = v1.x * (v2.y - target.y) - v1.y * (v2.x - target.x) + v2.x * target.y - target.x * v2.y;
		if (_tmp == 0) {
			float max_x = Mathf.Max(v1.x, v2.x);
			float min_x = Mathf.Min(v1.x, v2.x);
			
			if ((target.x > min_x) && (target.x < max_x)) {
				//мы лежит внутри отрезка втроем
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Opens every lock in lock_for_key_array that matches the key _type: 22 opens type 19, 72
	/// opens 70 and 73 opens 71. The loop runs backwards because matched entries are removed from
	/// the list inside it.
	/// </summary>
	public void OpenKeyLock(int _type)
	{
		for (int i=lock_for_key_array.Count-1; i >= 0; i--) {
		
			Block block = lock_for_key_array[i];
			if (((_type == 22) && (block.block_type == 19))	 || 
			    ((_type == 72) && (block.block_type == 70)) ||
			    ((_type == 73) && (block.block_type == 71))) {	
				
				AnimatedTexture at_obj = block.lock_for_door.GetComponentInChildren(typeof(AnimatedTexture)) as AnimatedTexture;
				if (at_obj != null) {
					at_obj.Play();
				}

				lock_for_key_array.Remove(lock_for_key_array[i]);
				block.lock_for_door = null;
				// CalcPath treats any non-zero map value as a cell that cannot be entered.
				pathfinding_map[block.column, block.row] = 1;
				pathfinding_map_for_hero[block.column, block.row] = 1;
				block.block_type = 18;
				StartCoroutine(WaitAndPlaySound(0.5f, "door_lock_destroy", block.transform.position, null));
			}
		}
	}

	/// <summary>
	/// Counts type-23 blocks on both layers. When at most one is left, every map lock is destroyed
	/// and its cell is set to 0 (free) in the hero's map only; pathfinding_map is not changed.
	/// Because the test is &lt;= 1, the locks open while one type-23 block is still counted.
	/// </summary>
	public void OpenMapLock()
	{
		int _map_count = 0;
		for (int i=0; i < blocks_array.Count; i++) {
			if (blocks_array[i].block_type == 23) {
				_map_count++;
			}
		}
		
		for (int i=0; i < second_blocks_array.Count; i++) {
			if (second_blocks_array[i].block_type == 23) {
				_map_count++;
			}
		}
		
		if (_map_count <= 1) {
			for (int i=0; i < lock_for_map_array.Count; i++) {
				Destroy(lock_for_map_array[i].lock_for_door);
				pathfinding_map_for_hero[lock_for_map_array[i].column, lock_for_map_array[i].row] = 0;
			}
			lock_for_map_array.Clear();
		}
	}
	
	
	/// <summary>
	/// True if any block on either layer has type 22, 72, 73 or 125, either as its own type or as
	/// its hidden bonus type.
	/// </summary>
	private bool IsLevelHaveKey()
	{
		for (int i=0; i < blocks_array.Count; i++) {
			int _type = blocks_array[i].block_type;
			int _hidden_type = blocks_array[i].hidden_bonus_type;
			if (_type == 22 || _type == 72 || _type == 73 || _type == 125 ||
			    _hidden_type == 22 || _hidden_type == 72 || _hidden_type == 73 || _hidden_type == 125) {
				return true;
			}
		}
		
		for (int i=0; i < second_blocks_array.Count; i++) {
			int _type = second_blocks_array[i].block_type;
			int _hidden_type = second_blocks_array[i].hidden_bonus_type;
			if (_type == 22 || _type == 72 || _type == 73 || _type == 125 ||
			    _hidden_type == 22 || _hidden_type == 72 || _hidden_type == 73 || _hidden_type == 125) {
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// Counts blocks in blocks_array only whose object_type or hidden_bonus_type is 131-135, and
	/// puts the type of the first one found in _gem_type, or -1 if none. With _only_check set, it
	/// only counts. Otherwise, when the count is zero, every gem lock opens and the list is
	/// cleared. The count is returned in both cases, so 0 means the locks were opened.
	/// </summary>
	public int OpenGemsLock(bool _only_check, out int _gem_type)
	{
		int _gem_counter = 0;
		_gem_type = -1;
		for (int i=0; i < blocks_array.Count; i++) {
			int _hidden_type = blocks_array[i].hidden_bonus_type;
			if (((blocks_array[i].object_type >= 131) && (blocks_array[i].object_type <= 135)) || 
			    ((_hidden_type >= 131) && (_hidden_type <= 135))) {

				_gem_counter++;
				if (_gem_type == -1) {
					// A type-66 block holds the gem as its object_type; any other matching block
					// reports its hidden bonus type.
					if (blocks_array[i].block_type == 66) {
						_gem_type = blocks_array[i].object_type;
					}
					else {
						_gem_type = _hidden_type;
					}
				}
			}
		}
		
		if (_only_check == true) {
			return _gem_counter;
		}
		
		if (_gem_counter <= 0) {
			for (int i=0; i < lock_for_gems_array.Count; i++) {
				Block _block = lock_for_gems_array[i];
				if (_block == null) {
					continue;
				}
				AnimatedTexture at_obj = _block.lock_for_door.GetComponentInChildren(typeof(AnimatedTexture)) as AnimatedTexture;
				if (at_obj != null) {
					at_obj.Play();
				}

				_block.lock_for_door = null;
				pathfinding_map[_block.column, _block.row] = 1;
				pathfinding_map_for_hero[_block.column, _block.row] = 1;
				_block.block_type = 18;
				// Unlike OpenKeyLock, the sound plays at once, with no delay.
				sound_control.PlaySound("door_lock_destroy", _block.transform.position, null);
			}
			lock_for_gems_array.Clear();
		}
		return _gem_counter;
	}
	
	public void RemoveBlock(Block block)
	{
		// Release runs before Destroy. Unity destroys the GameObject at the end of the frame,
		// while the block leaves blocks_array at once.
		block.Release();
        Destroy(block.gameObject);
		blocks_array.Remove(block);
	}
	
	public void DestroyLevel1Blocks()
	{
		// Only sets the for_explode flag on each block; the blocks stay in blocks_array.
		foreach (Block block in blocks_array) {
			block.for_explode = true;
		}
	}

	/// <summary>
	/// Decides whether the magic ability named by _purpose_in_menu is unlocked. Progress is the
	/// later of InsertHighScore's last easy level and the current pack_num/level_num, compared by
	/// pack first and then by level. Each ability unlocks from a fixed pack and level onward.
	/// </summary>
	public bool EnabledMagicButton(string _purpose_in_menu) {
		if (magic_cheat) {
			return true;
		}

		// Packs 9 and above never enable an ability unless magic_cheat is on.
		if (pack_num >= 9) {
			return false;
		}

		int _last_easy = InsertHighScore.GetLastLevelEasy();
		int _temp_pack_num = InsertHighScore.GetPackNum(_last_easy);
		int _temp_level_num = InsertHighScore.GetLevelInPackNum(_last_easy);
		if (_temp_pack_num < pack_num || (_temp_pack_num == pack_num && _temp_level_num < level_num)) {
			_temp_pack_num = pack_num;
			_temp_level_num = level_num;
		}
		// In packs 7 and 8, the listed levels replace the progress with a fixed pack and level
		// instead of taking the later one. For example, pack 7 level 2 becomes pack 1 level 5,
		// which is below the clone threshold of pack 3 level 6, so clone is off there. Levels that
		// are not listed keep the computed progress.
		if (pack_num == 7) {
			switch (level_num) {
				case 1: _temp_pack_num = 2; _temp_level_num = 6; break;
				case 2: _temp_pack_num = 1; _temp_level_num = 5; break;
				case 3: _temp_pack_num = 3; _temp_level_num = 6; break;
				case 4: _temp_pack_num = 3; _temp_level_num = 8; break;
				case 5: _temp_pack_num = 5; _temp_level_num = 6; break;
				case 6: _temp_pack_num = 2; _temp_level_num = 6; break;
			}
		}

		if (pack_num == 8) {
			switch (level_num) {
				case 1: _temp_pack_num = 2; _temp_level_num = 1; break;
				case 2: _temp_pack_num = 2; _temp_level_num = 2; break;
				case 3: _temp_pack_num = 3; _temp_level_num = 3; break;
				case 4: _temp_pack_num = 4; _temp_level_num = 10; break;
				case 5: _temp_pack_num = 4; _temp_level_num = 3; break;
				case 6: _temp_pack_num = 4; _temp_level_num = 6; break;
				
				case 7: _temp_pack_num = 6; _temp_level_num = 1; break;
				case 8: _temp_pack_num = 6; _temp_level_num = 4; break;
				case 9: _temp_pack_num = 6; _temp_level_num = 7; break;
				
				case 10: _temp_pack_num = 5; _temp_level_num = 3; break;
			}

		}

		switch (_purpose_in_menu) {
		case "game clone":
			// && binds tighter than ||, so this reads as: the same pack with a high enough level,
			// or any later pack.
			if ((_temp_pack_num == 3) && (_temp_level_num >= 6) || (_temp_pack_num > 3)) {
				return true;
			}
			break;
		case "game gift":
			if ((_temp_pack_num == 1) && (_temp_level_num >= 8) || (_temp_pack_num > 1)) {
				return true;
			}
			break;
		case "game chain":
			if ((_temp_pack_num == 2) && (_temp_level_num >= 6) || (_temp_pack_num > 2)) {
				return true;
			}
			break;
		case "game teleport":
			if ((_temp_pack_num == 4) && (_temp_level_num >= 1) || (_temp_pack_num > 4)) {
				return true;
			}
			break;
		case "game bomb":
			if ((_temp_pack_num == 3) && (_temp_level_num >= 1) || (_temp_pack_num > 3)) {
				return true;
			}
			break;
		case "game earthquake":
			if ((_temp_pack_num == 5) && (_temp_level_num >= 6) || (_temp_pack_num > 5)) {
				return true;
			}
			break;
		case "game tile":
			if ((_temp_pack_num == 4) && (_temp_level_num >= 6) || (_temp_pack_num > 4)) {
				return true;
			}
			break;
		case "game impuls":
			if ((_temp_pack_num == 5) && (_temp_level_num >= 1) || (_temp_pack_num > 5)) {
				return true;
			}
			break;
		}

		// Purpose strings that are not listed fall through to false.
		return false;
	}

	/// <summary>
	/// Maps button numbers 1-8 to the purpose strings that GetMagicBlockNumber maps back to the
	/// same numbers; any other number gives false.
	/// </summary>
	public bool CheckAvailableMagicButton(int _number) {
		switch (_number) {
			case 1: return EnabledMagicButton("game clone");
			case 2: return EnabledMagicButton("game gift");
			case 3: return EnabledMagicButton("game chain");
			case 4: return EnabledMagicButton("game teleport");
			case 5: return EnabledMagicButton("game bomb");
			case 6: return EnabledMagicButton("game earthquake");
			case 7: return EnabledMagicButton("game tile");
			case 8: return EnabledMagicButton("game impuls");
		}

		return false;
	}

	/// <summary>
	/// Returns 0 for a string that is not in the list.
	/// </summary>
	public static int GetMagicBlockNumber(string _purpose_in_menu) {

		switch (_purpose_in_menu) {
		case "game clone": return 1;
		case "game gift": return 2;
		case "game chain": return 3;
		case "game teleport": return 4;
		case "game bomb": return 5;
		case "game earthquake": return 6;
		case "game tile": return 7;
		case "game impuls": return 8;
		}
		return 0;
	}

}

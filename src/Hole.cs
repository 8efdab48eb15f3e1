/*
 * Animates a block falling into a grid hole and coming back out onto a free neighbouring cell.
 * While a block is set, Update shrinks it to zero for dir_in. For dir_out it grows the block back
 * to full size and, once per phase, picks a random free orthogonal neighbour, moves the block's
 * occupancy there and arcs it over along the two curves. An outside caller polls ScaleFinished to
 * learn when a phase has ended, and that call also resets the per-phase flags. With no block,
 * hovering over the hole's cell lets the hero be sent there.
 */
using System.Collections.Generic;
using UnityEngine;
public class Hole : BaseObj {
	public enum DIR {none, dir_in, dir_out};
	public int hole_type;
	public BaseObj block;
	Vector3 move_point = Vector3.zero, start_point = Vector3.zero;
	public float scale_speed = 3.0f;
	float cur_pause_time;
	bool scale_finished, move_finished, move_started;
	public float between_in_out_pause = 0.25f;
	public AnimationCurve height_curve, move_curve;
	float curve_time;
	Level level;
	Vector3 current_point;
	bool play_deselect;
	public Hole last_hole;
	bool select_girl;
	public bool reset_up_down_after_finish;
	public DIR dir;
	void Start () {
		level = Level.instance;
	}
	void Update () {
		if (block != null) {
			if (dir == DIR.dir_in) {
				// Shrinks the block by scale_speed per second, so at 3 it goes from full size to
				// zero in about a third of a second. While it is still above zero the pause is
				// refilled, so the pause only begins once the block reaches zero.
				float temp = block.gameObject.transform.localScale.x - Level.game_delta_time * scale_speed;
				if (temp < 0.0f) {
					temp = 0.0f;
				} else {
					cur_pause_time = between_in_out_pause;
				}
				block.gameObject.transform.localScale = new Vector3 (temp, temp, temp);
			}
			if (dir == DIR.dir_out) {
				if (!scale_finished) {
					float temp = block.gameObject.transform.localScale.x + Level.game_delta_time * scale_speed;
					if (temp > 1.0f) {
						temp = 1.0f;
						scale_finished = true;
					} 
					block.gameObject.transform.localScale = new Vector3 (temp, temp, temp);
				}
				// Runs once per out phase. It records the start point and collects orthogonal
				// neighbours whose map value is 0. Column and row must lie at least one cell
				// inside the map edges, because each neighbour is indexed directly.
				if (!move_started) {
					move_started = true;
					start_point = block.transform.position;
					List<POINT> empty_list = new List<POINT>();
					if (level.pathfinding_map [column - 1, row] == 0) {
						empty_list.Add (new POINT (column - 1, row));
					}
					if (level.pathfinding_map [column + 1, row] == 0) {
						empty_list.Add (new POINT (column + 1, row));
					}
					if (level.pathfinding_map [column, row - 1] == 0) {
						empty_list.Add (new POINT (column, row - 1));
					}
					if (level.pathfinding_map [column, row + 1] == 0) {
						empty_list.Add (new POINT (column, row + 1));
					}
					
					// Default target is the hole's own spot at ground height, used when no
					// neighbour is free.
					move_point = new Vector3 (transform.position.x, 0.0f, transform.position.z);
					
					if (empty_list.Count > 0) {
						int index = Random.Range (0, empty_list.Count);
						// Frees the hole cell and marks the chosen cell as occupied in both
						// pathfinding maps. It then updates the block's grid coordinates and
						// rebuilds the blocks map before the move animates.
						level.pathfinding_map [column, row] = 0;
						level.pathfinding_map [empty_list[index].column, empty_list[index].row] = 1;
						level.pathfinding_map_for_hero [column, row] = 0;
						level.pathfinding_map_for_hero [empty_list[index].column, empty_list[index].row] = 1;
						
						block.column = empty_list[index].column;
						block.row = empty_list[index].row;
						level.CreateBlocksMap ();
						move_point = new  Vector3 (CalcPosX (empty_list[index].column), 0.0f, CalcPosY (empty_list[index].row));
					} else {
						// With no free cell, the deselect that would fire at 0.25 seconds is
						// skipped.
						play_deselect = true;
					}
				}
				if (!move_finished) {
					curve_time += Level.game_delta_time;
					float height_offset = 0.0f;
					// The move ends after 0.5 seconds of curve time, or at once if the player
					// selects the block. Scale is forced to 1 so the exact 1.0 check in
					// ScaleFinished can pass.
					if (level.selected_object == block.gameObject || curve_time > 0.5f) {
						move_finished = true;
						block.gameObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
					} else {
						height_offset = height_curve.Evaluate (curve_time);
					}
					if (curve_time > 0.25f && !play_deselect) {
						block.SetDeselectState ();
						play_deselect = true;
					}
					// Both curves are sampled at elapsed seconds rather than at a fraction of the
					// move. Once the move is finished the height offset stays zero, so the block
					// lands at ground height.
					current_point = Vector3.Lerp (start_point, move_point, move_curve.Evaluate (curve_time));
					block.SetPosition (new Vector3 (current_point.x, 0.0f + height_offset, current_point.z));
				}
			}
		} else {
			// With no block in the hole, the hero can be sent here. This needs magic mode off, the
			// mouse over this cell, the hero standing elsewhere, and nothing selected or moving. A
			// path is then calculated into the level's path fields, and a successful MouseDown
			// selects the hero. Moving the mouse off the cell deselects the hero again.
			if (!Level.magic_mode && level.mouse_point.column == column && level.mouse_point.row == row
			    && (Level.hero_script.column != column || Level.hero_script.row != row)) {
				if (level.selected_object == null && level.moving_object == null && !Level.hero_script.block_in_hole) {
					if (level.CalcPath (out level.path_final_vector, out level.path_final, Level.hero_script.column, Level.hero_script.row, column, row, false)) {
						if (Level.hero_script.MouseDown ()) {
							select_girl = true;
						}
					}
				}
			} else {
				if (select_girl) {
					Level.hero_script.SetSelectedFalse ();
					select_girl = false;
				}
			}
		}
	}
	/// <summary>
	/// Returns true once the current phase is over and clears curve_time and the per-phase flags,
	/// so the next out phase starts from the beginning. The in phase needs an exact zero scale and
	/// then a drained pause. The out phase needs full scale and a finished move.
	/// </summary>
	public bool ScaleFinished () {
		if (dir == DIR.dir_in) {
			if (block.gameObject.transform.localScale.x == 0.0f) {
				// The pause only drains on each poll, so a 0.25 second pause polled at 0.02 steps
				// needs 13 calls.
				cur_pause_time -= Level.game_delta_time;
				if (cur_pause_time <= 0.0f) {
					curve_time = 0.0f;
					play_deselect = false;
					scale_finished = false;
					move_finished = false;
					move_started = false;
					return true;
				}
			}
		}
		
		if (dir == DIR.dir_out) {
			if (block.gameObject.transform.localScale.x == 1.0f && move_finished) {
				curve_time = 0.0f;
				play_deselect = false;
				scale_finished = false;
				move_finished = false;
				move_started = false;
				return true;
			}
		}
		return false;
	}
}

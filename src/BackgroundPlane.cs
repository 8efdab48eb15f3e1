/*
 * Reads the mouse's grid cell from level.mouse_point every frame and passes it to ShowWay as the
 * path target. It also turns clicks on the background into commands. In magic mode a click applies
 * magic. With an object selected, a click orders a move to the hovered tile. With nothing
 * selected, a double click selects the hero.
 */
using UnityEngine;

public class BackgroundPlane : BaseObj
{
	private Level level;
	private ShowWay way;

	public BackTile hit_back_tile; // Указанный тайл
    [SerializeField] private GameObject select_highlight_effect;
    [SerializeField] private GameObject select_highlight_effect_2;

	private BackTile last_hit_back_tile;

	private float first_click_time = 0.0f; // Если кликают следующую через double_click_max_time, но до этого кликали - находим героя
	public float double_click_max_time = 0.3f;
	private bool was_click = false;

	/// <summary>
	/// -1000 matches no real cell, so the first cell compared counts as new.
	/// </summary>
	private int last_col = -1000;
	private int last_row = -1000;

	// Use this for initialization
	void Start()
	{
		level = Level.instance;
		way = ShowWay.instance;
	}

	public void Update()
	{
		column = level.mouse_point.column;
		row = level.mouse_point.row;

		if (last_col != column || last_row != row)
		{
			// The hero turns towards the hovered cell, and the path preview is refreshed at once,
			// only while a non-hero object is selected or magic mode is on. last_col and last_row
			// change only here, so in other cases the check repeats on the next frame.
			if (((level.selected_object != null) && (level.selected_object != Level.hero_script.gameObject)) || Level.magic_mode)
			{
				last_col = column;
				last_row = row;
				Vector3 check_point = new Vector3(CalcPosX(column), 0.0f, CalcPosY(row));
				Level.hero_script.SeeAtLevelPoint(check_point, false);
				way.column = column;
				way.row = row;
				way.Update();
			}
		}

		if (last_hit_back_tile != null)
		{
			if (last_hit_back_tile != hit_back_tile)
			{
				last_hit_back_tile = hit_back_tile;
			}
		}
		
		if (Level.disable_mouse_reaction)
		{
			// While the mouse is locked, only a hovered tutorial tile becomes the path target.
			if ((hit_back_tile != null) && hit_back_tile.tile_for_tutorial)
			{
				way.column = column;
				way.row = row;
			}
			else
			{
				way.column = -1;
				way.row = -1;
			}
		}
		else
		{
			way.column = column;
			way.row = row;
		}
	}

	public void OnMouseDown()
	{
		// Clicks are ignored in several cases: while waiting for a right click, while an object
		// moves, while paused, or while the mouse is locked, unless a tutorial tile is hovered.
		if (Level.wait_right_click || (level.moving_object != null) ||
			(Level.paused || (Level.disable_mouse_reaction && ((hit_back_tile != null) && !hit_back_tile.tile_for_tutorial || hit_back_tile == null))))
		{
			return;
		}

		if (Level.magic_mode)
		{
			if (level.can_use_magic)
			{
				Level.hero_script.SetNeedPlaySelect();
				Vector3 check_full_position = new Vector3(CalcPosX(column), 0.0f, CalcPosY(row));
				Level.hero_script.SeeAtLevelPoint(check_full_position, false, false);
				level.ApplyMagic();
			}
			else
			{
                Level.sound_control.PlaySound("magic_cant_apply", new Vector3(CalcPosX(column), 0.0f, CalcPosY(row)));
			}
			return;
		}

		if (level.selected_object != null)
		{
			// No tile has been hovered yet, so there is no target for a move order.
			if (this.hit_back_tile == null)
			{
				return;
			}
			level.move_pos_x = this.hit_back_tile.column;
			level.move_pos_y = this.hit_back_tile.row;
            // The target comes from the hovered tile rather than from column and row.
            if (level.FindPathForMove(true))
			{
				Level.mouse_cursor.CursorID = (int)Level.CUR_TYPES.HERO_SELECT;
                // Packs 5 and above, and pack 4 level 10, use the second effect. Both effects are
                // placed 15 units left of the cell.
                if (level.pack_num >= 5 || (level.pack_num == 4 && level.level_num == 10))
                {
                    GameObject.Instantiate(select_highlight_effect_2, new Vector3(CalcPosX(column) - 15.0f, 0.0f, CalcPosY(row)), Quaternion.identity);
                }
                else
                {
                    GameObject.Instantiate(select_highlight_effect, new Vector3(CalcPosX(column) - 15.0f, 0.0f, CalcPosY(row)), Quaternion.identity);
                }
				
				way.disappear_way = true;
				way.TransparencyBlocksClear();
				level.ClearBackExplodes();
				if (level.showing_object != null)
				{
					// Fades the shown object's FadeObject children from their current alpha to 0
					// at speed 6, then destroys their parents.
					Component[] c = level.showing_object.GetComponentsInChildren(typeof(FadeObject));
					for (int i = 0; i < c.Length; i++)
					{
						FadeObject fade = (FadeObject)c[i];
						if (fade != null)
						{
							fade.minimum = 0.0f;
							fade.maximum = fade.CurrentAlpha;
							fade.delay_before_start = 0.0f;
							fade.speed = 6.0f;
							fade.destroy_parent_after_fade = true;
							fade.Play();
						}
					}
				}
				// When the hero is selected, it becomes the moving object. When a block was
				// ordered, the selection is cleared, the hero plays its block animation and the AI
				// takes the next turn.
				if (Level.hero_script.gameObject == level.selected_object)
				{
					level.moving_object = level.selected_object;
					if (level.blocks_array.Count > 0)
					{
						if (level.blocks_array[0] != null)
						{
							level.blocks_array[0].SetSelectedFalseForAll();
						}
					}
				}
				else
				{
					if (level.blocks_array.Count > 0)
					{
						level.blocks_array[0].SetSelectedFalseForAll();

						Level.hero_script.SetMoveBlockAnim();
						level.ai_next_turn = true;
					}
				}
			}
			else
			{
				level.moving_object = null;
				Level.sound_control.PlaySound("hero_denial", Level.hero_script.transform.position);
			}
		}
		else
		{
			// Example: a first click at 10.0 arms the double click. A second click at 10.25 is
			// within 0.3, so it selects the hero. Update then refreshes the cell, and OnMouseDown
			// reruns through the selected branch to order the move. A second click at 10.5
			// restarts the timer instead. Clicking a hole cancels the pending click.
			if (was_click)
			{
				if (hit_back_tile != null)
				{
					if (level.CheckHole(column, row))
					{
						was_click = false;
						return;
					}
				}
				if ((Time.time - first_click_time) <= double_click_max_time)
				{
					level.selected_object = Level.hero_script.gameObject;
					Update();
					OnMouseDown();
					was_click = false;
				}
				else
				{
					first_click_time = Time.time;
				}
			}
			else
			{
				was_click = true;
				first_click_time = Time.time;
			}
		}
	}
}

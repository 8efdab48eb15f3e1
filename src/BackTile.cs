/*
 * Holds one floor cell's state. It is not a component, so whoever owns it must call Update every
 * frame. Update creates a highlight prefab when one is first needed. It then drives the
 * highlight's ChangeBackgroundEmission from the hover, explode, red and tutorial flags, and sets
 * the cursor and path preview. A broken tile bobs on smooth noise. DestroyBroken fades the tile
 * out. Once the fade has destroyed broken_tile, Update asks Level to remove this tile.
 */
using UnityEngine;
using System;

public class BackTile
{
	public int column;
	public int row;
	public bool for_explode = false; // выделен
	public bool set_red = false; // акетивен
	public bool is_hit = false; // куда мышкой указал
	public bool tile_for_tutorial = false; // тайл для подсвета в обучении
	public bool broken = false; // Разбитый
	public bool is_empty = true; // не несет ни графического наполнения (выделения) ни логического

	public Vector3 position;
	private GameObject highlight;

	public GameObject broken_tile;

	private Level level;
	private ShowWay way;
	private ChangeBackgroundEmission cbe;

	public bool x_cross = false;
	public bool dont_set_green = false;

	/// <summary>
	/// cbe_update says the highlight should be active. last_cbe_update holds the previous value, so
	/// the emission component is toggled only when that changes.
	/// </summary>
	private bool cbe_update;
	private bool last_cbe_update;

	private float broken_smoth_speed = 0.5f;
	/// <summary>
	/// The x and z of the range are zero, so the bobbing moves the broken tile only along Y, around
	/// an offset of -5.
	/// </summary>
	private Vector3 broken_smoth_range = new Vector3(0.0f, 10.0f, 0.0f);
	private Vector3 broken_smoth_offset = new Vector3(0.0f, -5.0f, 0.0f);

	private bool remove_tile = false;
	public bool need_destroy = false;
	public float destroy_pause = 0.0f;

	public BackTile(int _col, int _row)
	{
		column = _col;
		row = _row;

		position = new Vector3(BaseObj.CalcPosX(column), 0.0f, BaseObj.CalcPosY(row));
		level = Level.instance;
		way = ShowWay.instance;

		// Each tile's bob speed varies between 0.2 and 0.8, so tiles created with the same
		// defaults move differently.
		broken_smoth_speed += UnityEngine.Random.Range(-0.3f, 0.3f);
	}

	public void Release()
	{
		if (highlight != null)
		{
			GameObject.Destroy(highlight);
			highlight = null;
		}
	}

	public void Update()
	{
		if (need_destroy)
		{
			// The countdown uses Level.game_delta_time. DestroyBroken runs once when the countdown
			// drops below zero, because need_destroy is cleared first.
			destroy_pause -= Level.game_delta_time;
			if (destroy_pause < 0.0f)
			{
				need_destroy = false;
				DestroyBroken();
			}
		}

		// remove_tile is set by DestroyBroken. Removal waits until the fade has destroyed
		// broken_tile, which Unity then reports as null. The early return skips all highlight work
		// for the removed tile.
		if (remove_tile && (broken_tile == null))
		{
			level.RemoveBackTile(column, row);
			remove_tile = false;
			return;
		}

		if (broken)
		{
			if (broken_tile != null)
			{
				broken_tile.transform.position = position + Vector3.Scale(SmoothRandom.GetVector3(broken_smoth_speed), broken_smoth_range) + broken_smoth_offset;
			}
		}

		// Tutorial tiles get a highlight even when nothing hovers over them. dont_set_green
		// suppresses it.
		if (tile_for_tutorial)
		{
			if (!dont_set_green)
			{
				if (highlight == null)
				{
					highlight = (GameObject)GameObject.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.TILE), position, Quaternion.identity);
					cbe = highlight.GetComponentInChildren<ChangeBackgroundEmission>();
				}
				if (cbe != null)
				{
					cbe.for_tutorial = true;
				}
			}
		}
		else
		{
			if (cbe != null)
			{
				cbe.for_tutorial = false;
			}
		}

		// x_cross, which DestroyBroken sets, stops all highlight handling below the tutorial part.
		if (x_cross)
		{
			return;
		}

		if (is_hit || for_explode || set_red)
		{
			if (highlight == null)
			{
				highlight = (GameObject)GameObject.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.TILE), position, Quaternion.identity);
				cbe = highlight.GetComponentInChildren<ChangeBackgroundEmission>();
			}
			// cbe_update stays true after the flags clear until the emission reports its start
			// colour. This lets the highlight fade back before it is hidden.
			cbe_update = true;
		}
		if (cbe_update)
		{
			if (!is_hit && !for_explode && !set_red)
			{
				if ((highlight != null) && (cbe != null))
				{
					if (cbe.IsStartColor())
					{
						cbe_update = false;
					}
				}
			}
		}

		if (last_cbe_update != cbe_update)
		{
			if (cbe_update == true)
			{
				cbe.enabled = true;
				cbe.renderer.enabled = true;
			}
			else
			{
				cbe.enabled = false;
				cbe.renderer.enabled = false;
			}
			last_cbe_update = cbe_update;
		}

		// While idle, is_hit is cleared every frame, so the hover source has to set it again each
		// frame.
		if (cbe_update == false)
		{
			is_hit = false;
			return;
		}

		if (!is_hit)
		{
			if (!set_red)
			{
				if (highlight != null)
				{
					if (cbe != null)
					{
						cbe.CrossEnabled = false;
					}
				}
			}
		}

		// When the mouse is locked, only tutorial tiles react to hovering. is_hit is consumed
		// here.
		if (is_hit && (!Level.disable_mouse_reaction || this.tile_for_tutorial))
		{
			is_hit = false;
			if (cbe != null)
			{
				if (level.selected_object == null)
				{
					// With nothing selected, a cross and the attack cursor appear only over a door
					// or takeable block, and only outside magic mode, with the hero not in a
					// teleport and nothing moving.
					Block take_block = level.FindBlock(column, row, (int)Level.FIND_BLOCK_METHOD.TEST_DONT_CHECK);
					bool doors_present = false;
					if (take_block != null)
					{
						if (take_block.is_door || BaseObj.BlockCanTake(take_block.block_type))
						{
							if (!Level.magic_mode)
							{
								if (!Level.hero_script.hero_in_teleport)
								{
									if (level.moving_object == null)
									{
										doors_present = true;
									}
								}
							}
						}
					}
					cbe.PathEnable = false;
					cbe.CrossEnabled = doors_present;
					if (doors_present)
					{
						Level.mouse_cursor.CursorID = (int)Level.CUR_TYPES.ATTACK;
					}
					cbe.set_red = true;
					cbe.MouseOverReaction = doors_present;
				}
				else
				{
					cbe.MouseOverReaction = true;
					cbe.PathEnable = way.CheckPath();
					Block check_block = level.FindBlock(column, row, (int)Level.FIND_BLOCK_METHOD.TEST_DONT_CHECK);
					bool check_is_doors = false;
					if (check_block != null)
					{
						if (check_block.is_door)
						{
							check_is_doors = true;
						}
					}
					bool path_full = (level.pathfinding_map_for_hero[column, row] == (int)Level.PF_TYPES.EMPTY);
					// The cross appears over doors, or where the hero's pathfinding map holds
					// EMPTY.
					cbe.CrossEnabled = path_full || check_is_doors;
					if (!cbe.PathEnable)
					{
						bool artefact_block = false;
						if (check_block != null)
						{
							// Block types 1 through 14 skip the refresh and retry below.
							if ((check_block.block_type >= 1) && (check_block.block_type <= 14))
							{
								artefact_block = true;
							}
						}

						if (!artefact_block)
						{
							// Refreshes level.bp and asks ShowWay again. If there is still no
							// path, the attack cursor is shown.
							level.bp.Update();
							cbe.PathEnable = way.CheckPath();

							if (!cbe.PathEnable)
							{
								Level.mouse_cursor.CursorID = (int)Level.CUR_TYPES.ATTACK;
							}
						}
					}
					if (!cbe.enabled)
					{
						cbe.enabled = true;
						cbe.renderer.enabled = true;
					}
				}
				cbe.mouse_over = true;
			}
		}
		else
		{
			if (cbe != null)
			{
				cbe.mouse_over = false;
			}
			if (this.tile_for_tutorial)
			{
				// A tutorial tile that is not hovered clears the path target to -1, -1.
				way.column = -1;
				way.row = -1;
			}
		}

		if (cbe != null)
		{
			if (for_explode)
			{
				cbe.set_orange = true;
			}
			else
			{
				cbe.set_orange = false;
			}
			if (set_red)
			{
				Block take_block = level.FindBlock(column, row, (int)Level.FIND_BLOCK_METHOD.TEST_DONT_CHECK);
				bool doors_present = false;
				if (take_block != null)
				{
					if (BaseObj.IsDoorBlock(take_block.block_type))
					{
						doors_present = true;
					}
				}
				bool path_full = (level.pathfinding_map_for_hero[column, row] == (int)Level.PF_TYPES.EMPTY);
				cbe.CrossEnabled = path_full || doors_present;

				cbe.set_red = true;
			}
			else
			{
				cbe.set_red = false;
			}
		}
	}

	public void DestroyBroken()
	{
		if (!broken)
		{
			return;
		}

		if (broken_tile == null)
		{
			return;
		}

		// Expects FadeController and FadeScale on broken_tile. GetComponentsInChildren includes
		// the root, so the root fades as well. Its destroy_object_after_fade flag eventually makes
		// broken_tile null, which lets Update remove the tile.
		FadeController fade = (FadeController)broken_tile.GetComponent(typeof(FadeController));
		fade.destroy_object_after_fade = true;
		Component[] fades = broken_tile.GetComponentsInChildren(typeof(FadeController));
		foreach (FadeController fade_tmp in fades)
		{
			fade_tmp.enabled = true;
			fade_tmp.Hide();
		}

		FadeScale fade_scale = (FadeScale)broken_tile.GetComponent(typeof(FadeScale));
		fade_scale.enabled = true;
		fade_scale.play_automatically = true;
		fade_scale.Play();

		GameObject.Instantiate(level.broken_tile_destroy_effect, broken_tile.transform.position, Quaternion.identity);

		level.DeleteNewborn(new BaseObj.POINT(column, row));
		// x_cross stops further highlight handling, and remove_tile arms the removal check in
		// Update.
		x_cross = true;
		remove_tile = true;
	}

}

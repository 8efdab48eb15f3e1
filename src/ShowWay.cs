using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Path preview, a component of the Level object. column and row hold the hovered cell (-1 when
/// none). While an object is selected, the preview object that the selection put on the board
/// (Level.showing_object) stands on the hovered cell whenever the selected object has a way there,
/// and the blocks and the hero standing between that cell and the camera fade to transparency so
/// the preview stays in sight. Without a way the preview goes back to the selected object's cell.
/// After a move order (disappear_way, move_block) the preview rests until the move has ended and
/// the board has settled.
/// </summary>
public class ShowWay : BaseObj
{
	public static ShowWay instance = null;

	/// <summary>Set by Level.FindPathForMove when a block starts along its path.</summary>
	[HideInInspector]
	public bool move_block = false;
	/// <summary>Set by BackgroundPlane on a move order while it fades the preview object out.</summary>
	[HideInInspector]
	public bool disappear_way = false;

	/// <summary>Alpha of the blocks and the hero that stand in front of the shown way.</summary>
	public float transparency = 0.35f;

	private List<Block> transparent_blocks = new List<Block>();
	private bool hero_transparent = false;
	private float hero_fade_speed;
	private bool way_shown = false;
	private POINT shown_point;

	void Awake()
	{
		instance = this;
		column = -1;
		row = -1;
	}

	/// <summary>
	/// Forgets the hovered cell and any move order and restores the faded objects.
	/// </summary>
	public void Reset()
	{
		column = -1;
		row = -1;
		move_block = false;
		disappear_way = false;
		TransparencyBlocksClear();
	}

	/// <summary>
	/// Runs every frame and again whenever BackgroundPlane sees the hovered cell change.
	/// </summary>
	public void Update()
	{
		Level level = Level.instance;
		if (level == null || level.pathfinding_map_for_hero == null)
			return;

		if (move_block || disappear_way)
		{
			// A moving hero is the level's moving object; a moving block shows in FindMovingBlock,
			// as do the explosions that may follow its arrival.
			if (level.moving_object != null || level.FindMovingBlock())
				return;
			move_block = false;
			disappear_way = false;
		}

		if (level.showing_object == null || level.selected_object == null)
		{
			// A deselected object leaves no preview behind.
			if (level.showing_object != null)
			{
				Destroy(level.showing_object);
				level.showing_object = null;
			}
			TransparencyBlocksClear();
			return;
		}

		if (!Level.magic_mode && CheckPath())
		{
			if (!way_shown || !CompareWithPoint(shown_point))
			{
				TransparencyBlocksClear();
				SetTransparencyInFront();
				shown_point = GetPoint();
				way_shown = true;
			}
			level.showing_object.transform.position = ConvertPointToVector(column, row);
		}
		else
		{
			TransparencyBlocksClear();
			BaseObj selected = (BaseObj)level.selected_object.GetComponent(typeof(BaseObj));
			if (selected != null)
				level.showing_object.transform.position = ConvertPointToVector(selected.GetPoint());
		}
	}

	/// <summary>
	/// True when a click on the hovered cell would move the selected object there, judged as
	/// Level.FindPathForMove does: a block cannot stop on another block, and the hero may walk up to
	/// a character, a door or an artefact, whose cell is opened on the hero map for the search only.
	/// </summary>
	public bool CheckPath()
	{
		Level level = Level.instance;
		if (level == null || level.selected_object == null || level.pathfinding_map_for_hero == null)
			return false;
		if (column < 0 || row < 0 || column >= level_size_x || row >= level_size_y)
			return false;
		BaseObj selected = (BaseObj)level.selected_object.GetComponent(typeof(BaseObj));
		if (selected == null)
			return false;

		Block target_block = level.FindBlock(column, row, 1);
		bool is_hero = (Level.hero_script != null && level.selected_object == Level.hero_script.gameObject);
		if (!is_hero && target_block != null)
			return false;

		int saved_cell = level.pathfinding_map_for_hero[column, row];
		if (is_hero && (level.FindCharacter(new POINT(column, row), true, 0) != null ||
		   (target_block != null && (target_block.block_type == DOOR || IsArtefact(target_block.block_type)))))
		{
			level.pathfinding_map_for_hero[column, row] = 0;
		}
		List<Vector2> path_vector;
		List<POINT> path;
		bool found = level.CalcPath(out path_vector, out path, selected.column, selected.row, column, row, false);
		level.pathfinding_map_for_hero[column, row] = saved_cell;
		return found;
	}

	/// <summary>
	/// Fades the objects made transparent for the way back to full alpha. Each fader is then set
	/// back to 0..1 at its own speed, so a later fade out (an explosion) runs as before. Blocks that
	/// already fade out for good are left to it.
	/// </summary>
	public void TransparencyBlocksClear()
	{
		for (int i = 0; i < transparent_blocks.Count; i++)
		{
			Block block = transparent_blocks[i];
			if (block != null && !block.fade_block)
			{
				FadeObject fade = (FadeObject)block.GetComponentInChildren(typeof(FadeObject));
				if (fade != null)
				{
					fade.maximum = fade.CurrentAlpha;
					fade.minimum = 1.0f;
					fade.CheckEndAndSetMinMaxSpeed(0.0f, 1.0f, fade.speed);
					fade.Play();
				}
			}
		}
		transparent_blocks.Clear();

		if (hero_transparent)
		{
			hero_transparent = false;
			if (Level.hero_script != null)
				Level.hero_script.SetTransparencyHero(false, transparency, hero_fade_speed, hero_fade_speed, hero_fade_speed);
		}
		way_shown = false;
	}

	/// <summary>
	/// Fades the blocks and the hero on the cells next to the way's end that lie toward the camera,
	/// where they would hide the preview. Each fades at the speed of its own fader.
	/// </summary>
	private void SetTransparencyInFront()
	{
		Level level = Level.instance;
		Vector3 to_camera = -Camera.main.transform.forward;
		for (int c = column - 1; c <= column + 1; c++)
		{
			for (int r = row - 1; r <= row + 1; r++)
			{
				// A neighbour is in front when the step to it points toward the camera on the
				// ground plane; the cell itself and the side cells give no positive step.
				if ((c - column) * to_camera.x + (r - row) * to_camera.z <= 0.0f)
					continue;

				Block block = level.FindBlock(c, r, 1);
				if (block != null && !block.fade_block)
				{
					FadeObject fade = (FadeObject)block.GetComponentInChildren(typeof(FadeObject));
					if (fade != null)
					{
						fade.maximum = fade.CurrentAlpha;
						fade.minimum = transparency;
						fade.Play();
						transparent_blocks.Add(block);
					}
				}

				Hero hero = Level.hero_script;
				if (hero != null && !hero_transparent && hero.column == c && hero.row == r)
				{
					FadeObject hero_fade = (FadeObject)hero.GetComponentInChildren(typeof(FadeObject));
					if (hero_fade != null)
					{
						hero_fade_speed = hero_fade.speed;
						hero.SetTransparencyHero(true, transparency, hero_fade_speed, hero_fade_speed, hero_fade_speed);
						hero_transparent = true;
					}
				}
			}
		}
	}
}

/*
 * Holds eight animation presets and copies one of them onto the sibling AnimatedTexture when it is
 * selected. Each preset has a start frame, a cell count, loop and ping-pong flags, and an fps
 * value. SetAnimation wraps the requested number into 1..8. It may then swap the renderer's
 * material, depending on whether the number exceeds change_material_anim_index. Finally it copies
 * the preset over and calls Play. With auto_change_animation set, Update moves to the next preset
 * whenever the current one finishes, cycling from 8 back to 1; otherwise the component disables
 * itself in Start. select_animation remembers the active preset so that repeated requests for it
 * are ignored.
 */
using UnityEngine;

public class AnimationControl : MonoBehaviourEx
{
	public int animation_1_start_frame, animation_1_cells;
	public bool animation_1_loop;
	public bool animation_1_ping_pong;
	public int animation_1_fps;

	public int animation_2_start_frame, animation_2_cells;
	public bool animation_2_loop;
	public bool animation_2_ping_pong;
	public int animation_2_fps;

	public int animation_3_start_frame, animation_3_cells;
	public bool animation_3_loop;
	public bool animation_3_ping_pong;
	public int animation_3_fps;
	
	public int animation_4_start_frame, animation_4_cells;
	public bool animation_4_loop;
	public bool animation_4_ping_pong;
	public int animation_4_fps;

	public int animation_5_start_frame, animation_5_cells;
	public bool animation_5_loop;
	public bool animation_5_ping_pong;
	public int animation_5_fps;

	public int animation_6_start_frame, animation_6_cells;
	public bool animation_6_loop;
	public bool animation_6_ping_pong;
	public int animation_6_fps;

	public int animation_7_start_frame, animation_7_cells;
	public bool animation_7_loop;
	public bool animation_7_ping_pong;
	public int animation_7_fps;

	public int animation_8_start_frame, animation_8_cells;
	public bool animation_8_loop;
	public bool animation_8_ping_pong;
	public int animation_8_fps;

	public bool auto_change_animation;
	public bool reset_pause_before_start;

	public bool change_material;
	public Material main_material;
	public Material second_material;
	/// <summary>
	/// Remembers the material last assigned, so the renderer's material is reassigned only when the
	/// choice changes.
	/// </summary>
	private Material curr_material;
	public int change_material_anim_index;

	private AnimatedTexture anim_script;
	/// <summary>
	/// -1 means no preset has been applied. Nothing matches it, so the first SetAnimation call
	/// always proceeds.
	/// </summary>
	private int select_animation = -1;

	void Start () 
	{
		// curr_material starts as main_material only when switching is on. If main_material is
		// null, curr_material stays null.
		if (change_material)
		{
			if (main_material != null)
			{
				curr_material = main_material;
			}
		}

		if (auto_change_animation)
		{
			SetAnimation(1);
		}
		else
		{
			// Disabling stops Update only. Other scripts can still call SetAnimation.
			enabled = false;
		}
	}
	
	void Update ()
	{
		if (auto_change_animation)
		{
			if (anim_script.IsFinished())
			{
				// From -1 this asks for 0, which clamps to 1. From 8 it asks for 9, which wraps to
				// 1.
				SetAnimation(select_animation + 1);
			}
		}
	}

	public void SetAnimation(int anim_num)
	{
		// Values below 1 clamp to 1, and values above 8 wrap to 1. Example: 9 becomes 1, so
		// automatic cycling loops.
		if (anim_num < 1)
		{
			anim_num = 1;
		}
		if (anim_num > 8)
		{
			anim_num = 1;
		}

		// Asking for the active preset again returns early and does not restart it.
		// ResetSelectedAnim clears the number so the same preset can be replayed.
		if (select_animation == anim_num)
		{
			return;
		}

		if (anim_script == null)
		{
			anim_script = (AnimatedTexture)GetComponent(typeof(AnimatedTexture));
		}

		if (change_material)
		{
			if (second_material != null)
			{
				// Example: with change_material_anim_index 3, presets 4..8 use second_material and
				// presets 1..3 use main_material. Nothing is switched while second_material is
				// null.
				if (anim_num > change_material_anim_index)
				{
					if (curr_material != second_material)
					{
						curr_material = second_material;
						renderer.material = curr_material;
					}
				}
				else
				{
					if (curr_material != main_material)
					{
						curr_material = main_material;
						renderer.material = curr_material;
					}
				}
			}
		}

		switch (anim_num)
		{
		case 1:
			// A preset with zero cells counts as unset. The method returns without touching
			// anim_script or select_animation, although any material swap above has already
			// happened.
			if (animation_1_cells == 0)
			{
				return;
			}
			anim_script.start_frame = animation_1_start_frame;
			anim_script.total_cells = animation_1_cells;
			anim_script.loop = animation_1_loop;
			anim_script.ping_pong = animation_1_ping_pong;
			anim_script.fps = animation_1_fps;
			break;

		case 2:
			if (animation_2_cells == 0)
			{
				return;
			}
			// Only preset 2 honours reset_pause_before_start. It zeroes paused_before_start before
			// this preset plays.
			if (reset_pause_before_start)
			{
				anim_script.paused_before_start = 0.0f;
			}
			anim_script.start_frame = animation_2_start_frame;
			anim_script.total_cells = animation_2_cells;
			anim_script.loop = animation_2_loop;
			anim_script.ping_pong = animation_2_ping_pong;
			anim_script.fps = animation_2_fps;
			break;

		case 3:
			if (animation_3_cells == 0)
			{
				return;
			}
			anim_script.start_frame = animation_3_start_frame;
			anim_script.total_cells = animation_3_cells;
			anim_script.loop = animation_3_loop;
			anim_script.ping_pong = animation_3_ping_pong;
			anim_script.fps = animation_3_fps;
			break;

		case 4:
			if (animation_4_cells == 0)
			{
				return;
			}
			anim_script.start_frame = animation_4_start_frame;
			anim_script.total_cells = animation_4_cells;
			anim_script.loop = animation_4_loop;
			anim_script.ping_pong = animation_4_ping_pong;
			anim_script.fps = animation_4_fps;
			break;

		case 5:
			if (animation_5_cells == 0)
			{
				return;
			}
			anim_script.start_frame = animation_5_start_frame;
			anim_script.total_cells = animation_5_cells;
			anim_script.loop = animation_5_loop;
			anim_script.ping_pong = animation_5_ping_pong;
			anim_script.fps = animation_5_fps;
			break;

		case 6:
			if (animation_6_cells == 0)
			{
				return;
			}
			anim_script.start_frame = animation_6_start_frame;
			anim_script.total_cells = animation_6_cells;
			anim_script.loop = animation_6_loop;
			anim_script.ping_pong = animation_6_ping_pong;
			anim_script.fps = animation_6_fps;
			break;

		case 7:
			if (animation_7_cells == 0)
			{
				return;
			}
			anim_script.start_frame = animation_7_start_frame;
			anim_script.total_cells = animation_7_cells;
			anim_script.loop = animation_7_loop;
			anim_script.ping_pong = animation_7_ping_pong;
			anim_script.fps = animation_7_fps;
			break;

		case 8:
			if (animation_8_cells == 0)
			{
				return;
			}
			anim_script.start_frame = animation_8_start_frame;
			anim_script.total_cells = animation_8_cells;
			anim_script.loop = animation_8_loop;
			anim_script.ping_pong = animation_8_ping_pong;
			anim_script.fps = animation_8_fps;
			break;

		default:
			return;
		}

		// Reached only after a preset has actually been copied, so select_animation always names a
		// preset that was applied.
		select_animation = anim_num;
		anim_script.Play();
	}

	public void ResetSelectedAnim()
	{
		select_animation = -1;
	}

	public int GetAnimationNum()
	{
		return select_animation;
	}

	/// <summary>
	/// Returns false until SetAnimation has looked up the AnimatedTexture.
	/// </summary>
	public bool IsCurrentAnimationFinished()
	{
		if (anim_script == null)
		{
			return false;
		}

		return anim_script.IsFinished();
	}

	public bool IsCurrentAnimationPaused()
	{
		// Unlike IsCurrentAnimationFinished, this looks the component up itself, so it works
		// before any SetAnimation call. If there is no AnimatedTexture it reports not paused.
		if (anim_script == null)
		{
			anim_script = (AnimatedTexture)GetComponent(typeof(AnimatedTexture));
		}

		if (anim_script == null)
		{
			return false;
		}

		return !anim_script.IsPlaying();
	}
}

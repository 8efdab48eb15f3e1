/*
 * Runs an artefact block through display states by spawning one child prefab per state. MAIN shows
 * for a random 5-10 seconds and then becomes STATIC. STATIC plays its AnimatedTexture children
 * once and then returns to MAIN. OPEN plays once and then becomes NONE, which records the artefact
 * as found and ends the level. Nothing in this class enters OPEN; it comes only through the public
 * ChangeState. Update also handles hovering. When the mouse sits on this block's cell, it tests a
 * path for the hero and, if one exists, selects the hero. Moving away deselects the hero again.
 */
using UnityEngine;
using System.Collections;

public class ArtefactLogic : MonoBehaviour
{
	public enum ARTEFACT_STATE
	{
		NONE,
		MAIN,
		STATIC,
		OPEN
	}

	[SerializeField] private GameObject artefact_main;
	private GameObject create_artefact_main;

	[SerializeField] private GameObject artefact_static;
	private GameObject create_artefact_static;

	[SerializeField] private GameObject artefact_open;
	private GameObject create_artefact_open;

	/// <summary>
	/// Holds the spawned state's AnimatedTexture components. WaitEndAndChangeState polls the first
	/// one.
	/// </summary>
	private Component[] current_animations;

	private bool wait_end_and_next_state = false;
	/// <summary>
	/// The number of full plays left before moving to next_state. ChangeState resets it to 1.
	/// </summary>
	private int anim_cicles_count = 1;

	private Level level;
	/// <summary>
	/// Records that hovering over this block selected the hero, so leaving the cell deselects only
	/// a hero selected this way.
	/// </summary>
	private bool select_girl = false;

	private Block block;
	/// <summary>
	/// Defaults to NONE, the first enum value, so the equality check in ChangeState does not skip
	/// Start's switch to MAIN.
	/// </summary>
	private ARTEFACT_STATE current_state;
	private ARTEFACT_STATE next_state;

	// Use this for initialization
	void Start ()
	{
		level = Level.instance;
		block = GetComponent<Block>();

		ChangeState(ARTEFACT_STATE.MAIN);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!Level.magic_mode && (level.mouse_point.column == block.column) && (level.mouse_point.row == block.row))
		{
			if (!Level.disable_mouse_reaction && !Level.paused)
			{
				if (level.selected_object == null)
				{
					if (!Level.hero_script.stand_near_artefact)
					{
						// The cell is cleared to 0 in both maps so the path search can end on this
						// block's own cell. It is set back to 1 afterwards, whatever the search
						// found.
						level.pathfinding_map[block.column, block.row] = 0;
						level.pathfinding_map_for_hero[block.column, block.row] = 0;
						if (level.CalcPath(out level.path_final_vector, out level.path_final, Level.hero_script.column, Level.hero_script.row, block.column, block.row, false))
						{
							if (level.selected_object == null)
							{
								if (Level.hero_script.MouseDown())
								{
									select_girl = true;
								}
							}
						}
						level.pathfinding_map[block.column, block.row] = 1;
						level.pathfinding_map_for_hero[block.column, block.row] = 1;
					}
				}
			}
		}
		else
		{
			if (select_girl)
			{
				Level.hero_script.SetSelectedFalse();
				select_girl = false;
			}
		}

		WaitEndAndChangeState();
	}

	private void WaitEndAndChangeState()
	{
		if ((current_animations == null) || (current_animations.Length == 0))
		{
			return;
		}

		if (wait_end_and_next_state)
		{
			// Only the first AnimatedTexture decides when a cycle ends. If more cycles remain,
			// every animation is restarted together.
			if (((AnimatedTexture)current_animations[0]).IsFinished())
			{
				anim_cicles_count--;
				if (anim_cicles_count <= 0)
				{
					anim_cicles_count = 1;
					wait_end_and_next_state = false;
					ChangeState(next_state);
				}
				else
				{
					for (int i = 0; i < current_animations.Length; i++)
					{
						((AnimatedTexture)current_animations[i]).Play();
					}
				}
			}
		}
	}

	private IEnumerator WaitTimeAndNextState(float time)
	{
		yield return new WaitForSeconds(time);
		// Reads next_state when the wait ends, not when the wait started.
		ChangeState(next_state);
	}

	public void ChangeState(ARTEFACT_STATE _state)
	{
		// Re-entering the current state does nothing, so no prefab is respawned.
		if (current_state == _state)
		{
			return;
		}

		current_state = _state;
		// next_state defaults to the new state itself. Each case below then sets the state that
		// follows.
		next_state = _state;

		// Destroys the previous state's prefab and cancels any pending timed change before the new
		// prefab is spawned.
		ReleasePrefabs();
		
		switch (_state)
		{
		case ARTEFACT_STATE.MAIN:
			create_artefact_main = (GameObject)Instantiate(artefact_main, transform.position, Quaternion.identity);
			create_artefact_main.transform.parent = transform;
			next_state = ARTEFACT_STATE.STATIC;
			// Started by name so that ReleasePrefabs can stop it by name.
			StartCoroutine("WaitTimeAndNextState", Random.Range(5.0f, 10.0f));
			break;
		case ARTEFACT_STATE.OPEN:
			create_artefact_open = (GameObject)Instantiate(artefact_open, transform.position, Quaternion.identity);
			create_artefact_open.transform.parent = transform;
			next_state = ARTEFACT_STATE.NONE;
			current_animations = create_artefact_open.GetComponentsInChildren<AnimatedTexture>();
			wait_end_and_next_state = true;
			anim_cicles_count = 1;
			Level.sound_control.PlaySound("take_artefact", transform.position);
			break;
		case ARTEFACT_STATE.STATIC:
			create_artefact_static = (GameObject)Instantiate(artefact_static, transform.position, Quaternion.identity);
			create_artefact_static.transform.parent = transform;
			next_state = ARTEFACT_STATE.MAIN;
			current_animations = create_artefact_static.GetComponentsInChildren<AnimatedTexture>();
			wait_end_and_next_state = true;
			anim_cicles_count = 1;
			break;
		case ARTEFACT_STATE.NONE:
			create_artefact_main = (GameObject)Instantiate(artefact_main, transform.position, Quaternion.identity);
			create_artefact_main.transform.parent = transform;

			Block bk = GetComponent<Block>();
			if (bk != null)
			{
				// The index counts from ARTIFACT_1. A block type outside ARTIFACT_1..ARTIFACT_15
				// is not recorded, but the level still ends.
				int artefact_num = bk.object_type - (int)BaseObj.OBJECT_TYPES.ARTIFACT_1;
				if ((artefact_num >= 0) && (artefact_num <= (int)BaseObj.OBJECT_TYPES.ARTIFACT_15 - (int)BaseObj.OBJECT_TYPES.ARTIFACT_1))
				{
					Level.artefacts[artefact_num] = true;
					InsertHighScore.SetLastFoundArtefact(artefact_num);
				}
			}

			MegaGUI.entered_from_game_into_artefacts = true;
			level.StartDialog(Level.DilaogLogic.GO_TO_EXIT);
			level.SaveFindingArtefacts();
			Level.end_level = true;
			break;
		}
	}

	private void ReleasePrefabs()
	{
		// The wait was started by name, so it is stopped by name.
		StopCoroutine("WaitTimeAndNextState");
		if (create_artefact_main != null)
		{
			Destroy(create_artefact_main);
		}
		if (create_artefact_open != null)
		{
			Destroy(create_artefact_open);
		}
		if (create_artefact_static != null)
		{
			Destroy(create_artefact_static);
		}
	}
}

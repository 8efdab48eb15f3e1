/*
 * Steps a fairy dialogue through a series of speech bubbles while pacing a girl's sprite
 * animation. Awake publishes the instance as I. Start looks up the dialogue, text and animation
 * components, validates the inspector arrays and schedules AllowStart after start_delay. RoomLogic
 * later calls StartGirlAndDialogue, which waits for AllowStart before opening the first bubble.
 * Once the static use_update is true, Update_Handler moves on whenever bubble_delays[counter] has
 * passed, and SwitchTarget retargets the fairy. After next_level_phrase_number phrases,
 * SwitchTarget schedules the dialogue close, the music fade and RoomLogic's scene change.
 */
using UnityEngine;
using System.Collections;
public class SequentialDialogueLogic : MonoBehaviour
{
    public static SequentialDialogueLogic I = null;

	void D(string text) {
		Debug.Log(text);
	}

    void Awake()
    {
        I = this;
    }

	GameObject go_global;
	GameText gt;
	DialogueScript ds;

	/// <summary>
	/// bubble_transforms, bubble_delays, bubble_modes and bubble_dialogues are parallel arrays
	/// indexed by counter. Start flags an error unless all four have the same nonzero length.
	/// </summary>
	public Transform[] bubble_transforms;
	public float[] bubble_delays;

	public int[] bubble_modes;
	public int pack_with_dialogues;
	public int level_with_dialogues;

	public int[] bubble_dialogues;

	/// <summary>
	/// The frame at which the girl's animation pauses for each dialogue, looked up by counter.
	/// </summary>
	public int[] girl_animation_frames_per_dialogue;

	public float girl_anim_delay = 1f;

	TextTmp gte;
	AnimatedTexture girl_anim;

	RoomLogic room_logic;

	bool error_in_dialogue_array_values = false;
	bool error_bad_sized_arrays = false;
	bool error_find_get_component = false;
	bool error_important_arrays_are_not_set = false;

    /// <summary>
    /// Seconds since the last SwitchTarget; Update_Handler compares it with bubble_delays[counter].
    /// </summary>
    float time_passed = 0f;

    /// <summary>
    /// Index of the current bubble. It changes only in OnNextPhrase and OnDialogueWasClosed.
    /// </summary>
    int counter = 0;

    /// <summary>
    /// Subtracted from the close and scene-change delays in SwitchTarget.
    /// </summary>
    float minus_delay = 3f;

	public float next_level_phrase_number = 8f;

	public float delay_before_loading_next_scene = 3f;

	public string next_level_name = "_Game_scene";

	public float start_delay;

    bool update_allowed_flag = false;

	AudioSource music;

	public bool is_room_end = false;

    public static bool use_update = false;

    bool room_end_dialog_started;

	bool closing_performed;

    bool room_end_fix_dialogclosed = false;

    public bool interrupt_flag = false;

    void Start()
    {
        go_global = GameObject.Find("GlobalGo");
        GameObject girl_go = GameObject.FindGameObjectWithTag("map_girl");
        girl_anim = girl_go.GetComponent(typeof(AnimatedTexture)) as AnimatedTexture;
        if (girl_go == null)
        {
            D("girl in room wasn't found");
        }
        if (girl_anim == null)
        {
            D("no AnimatedTexture was found on girl");
        }
        // Stays paused until GirlAndDialogueCor or SwitchTarget plays it.
        girl_anim.Pause();
        gte = go_global.GetComponent(typeof(TextTmp)) as TextTmp;
        gt = gte.game_text;

        ds = gameObject.GetComponent(typeof(DialogueScript)) as DialogueScript;

		ds.ChangeBubbleStyle ("labelBubble2");
		ds.ChangeBubbleButtonStyle ("bubbleButton2");
        // AllowStart sets update_allowed_flag; nothing in the dialogue moves until then.
        Invoke("AllowStart", start_delay);

		room_logic = Camera.main.GetComponent<RoomLogic>();

        string s = GetType().ToString();

        if (go_global == null)
        {
            error_find_get_component = true;
            Debug.Log("FAIRYWARNING (" + s + "): go_global == null");
        }

        if (gt == null)
        {
            error_find_get_component = true;
            Debug.Log("FAIRYWARNING (" + s + "): gt == null");
        }

        if (ds == null)
        {
            error_find_get_component = true;
            Debug.Log("FAIRYWARNING (" + s + "): ds == null");
        }

        if (bubble_transforms.Length <= 0)
        {
            error_important_arrays_are_not_set = true;
            Debug.Log("FAIRYWARNING (" + s + "): bubble transforms are not set!");
        }

        if (bubble_delays.Length <= 0)
        {
            error_important_arrays_are_not_set = true;
            Debug.Log("FAIRYWARNING (" + s + "): bubble delayes are not set!");
        }

		if (bubble_modes.Length <= 0)
		{
			error_important_arrays_are_not_set = true;
			Debug.Log("FAIRYWARNING (" + s + "): bubble modes are not set!");
		}

		if (bubble_dialogues.Length <= 0)
		{
			error_important_arrays_are_not_set = true;
			Debug.Log("FAIRYWARNING (" + s + "): bubble delayes are not set!");
		}

        if (bubble_transforms.Length <= 0 || bubble_delays.Length <= 0
			|| bubble_transforms.Length != bubble_delays.Length
			|| bubble_transforms.Length != bubble_modes.Length
			|| bubble_transforms.Length != bubble_dialogues.Length)
        {
            error_bad_sized_arrays = true;
            Debug.Log("FAIRYWARNING (" + s + "): bubble arrays are of different\\bad size!");
        }

		error_in_dialogue_array_values = false;

		int i1, i2;
		i2 = bubble_dialogues.Length;

		for ( i1 = 0; i1 < i2; i1++ )
		{
			if ( bubble_dialogues[i1] >= 1 && bubble_dialogues[i1] > ds.GetDialoguesPerLevel() - 1 )
			{
				
			}
		}

		if ( error_in_dialogue_array_values ) {
			Debug.Log("FAIRYWARNING (" + s + "): error_in_dialogue_array_values");
		}
        
        if (error_find_get_component || error_important_arrays_are_not_set
			|| error_in_dialogue_array_values || error_bad_sized_arrays)
        {
            // Any error blocks AllowStart, so update_allowed_flag stays false and neither the
            // first bubble nor Update_Handler's stepping runs.
            error_did_happen = true;
        }
    }

    void AllowStart()
    {
        if (error_did_happen)
        {
            return;
        }

		// The music source is looked up only when this scene leads to "_Intro_end", the only case
		// in which it is faded.
		if ( next_level_name == "_Intro_end" ) {
			GameObject music_go = GameObject.Find("Music");
			music = music_go.audio;
		}

		update_allowed_flag = true;
    }

    public void StartGirlAndDialogue()
    {
        StartCoroutine("GirlAndDialogueCor");
    }

    /// <summary>
    /// Waits frame by frame for AllowStart, then opens the first bubble unless this is the room
    /// end, where SwitchTarget opens it instead. It starts the girl's animation girl_anim_delay
    /// seconds later.
    /// </summary>
    IEnumerator GirlAndDialogueCor()
    {
        while (!update_allowed_flag)
        {
            yield return null;
        }
		if ( !is_room_end ) {
        	ds.StartFairyDialogue(pack_with_dialogues, level_with_dialogues , bubble_dialogues[0], bubble_modes[0], true, bubble_transforms[0], Vector2.zero, false, false);
		}

		yield return new WaitForSeconds(girl_anim_delay);

		girl_anim.Play(false, false);
	}

	int ccc = 0;

    void Update()
    {
        // use_update is static, and RoomLogic switches it on just before calling
        // StartGirlAndDialogue.
        if (!use_update)
        {
            return;
        }
        Update_Handler();
    }

	void OnNextPhrase()
	{            
		++counter;
		SwitchTarget();
	}

	void OnDialogueWasClosed()
	{            
		++counter;
		SwitchTarget();
	}

    bool error_did_happen = false;

	/// <summary>
	/// Resets the phrase timer and, while counter is still a valid index, points the fairy at the
	/// matching bubble. Once counter reaches next_level_phrase_number it schedules the ending. Each
	/// later call past that point schedules these Invokes again; fade_music and RoomLogic's
	/// ctsLoaded limit the effect of the repeats.
	/// </summary>
	void SwitchTarget()
	{
		time_passed = 0f;

		if (counter < bubble_transforms.Length)
        {
			// At the room end, the first call here opens dialogue entry 0 instead of
			// GirlAndDialogueCor; room_end_dialog_started keeps it to a single opening.
			if ( is_room_end && !room_end_dialog_started ) {
				room_end_dialog_started = true;
				if ( is_room_end ) {
		        	ds.StartFairyDialogue(pack_with_dialogues, level_with_dialogues , bubble_dialogues[0], bubble_modes[0], true, bubble_transforms[0], Vector2.zero, false, false);
				}
			}
			ds.SetFairyMode(bubble_modes[counter]);
			ds.dialogue_fairy_target = bubble_transforms[counter];
            
			girl_anim.Play(false, false);
		}

        if (counter >= next_level_phrase_number)
        {
            // With minus_delay 3, the close comes 5.35 - 3 = 2.35 s later.
            float waiting_time_after_last_phrase = 5.35f;
            waiting_time_after_last_phrase -= minus_delay;
            Invoke("DelayedCloseDialogue", waiting_time_after_last_phrase);
            if (interrupt_flag)
            {
                ds.FixRoom();
            }
            if (SceneManager.CurrentScenePrefabName == "_Room")
            {
                // In "_Room" the scene changes 6 - 3 = 3 s after the last phrase, and the music
                // fade starts from 2.
                room_logic.Invoke("ChangeToSplashMode", 6f - minus_delay);
                if (!fade_music && next_level_name == "_Intro_end")
                {
                    fade_music_time = 2f;
                    fade_music = true;
                }
            }
            else
            {
                // Elsewhere the change waits delay_before_loading_next_scene + 2 s, which is 5 s
                // with the default 3, and the music fade starts from full volume.
                room_logic.Invoke("ChangeToSplashMode", delay_before_loading_next_scene + 1f + 1f);
                if (!fade_music && next_level_name == "_Intro_end")
                {
                    fade_music_time = delay_before_loading_next_scene;
                    fade_music = true;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing if the dialogue is already closing. In scenes whose name contains "end", only
    /// the first call closes it. FadeOn goes to this object's components and may have no receiver.
    /// </summary>
    void DelayedCloseDialogue() {
        if (ds.closing_dialogue) {
        }
        else {
            if (SceneManager.CurrentScenePrefabName.Contains("end")) {
                if (!room_end_fix_dialogclosed) {
                    room_end_fix_dialogclosed = true;
                }
                else {
                    return;
                }
            }
            gameObject.SendMessage("FadeOn", SendMessageOptions.DontRequireReceiver);
            ds.CloseDialogue();
        }
	}

    /// <summary>
    /// RoomLogic calls this when Escape is pressed. It closes the dialogue unless it is already
    /// closing, without FadeOn or the end-scene check.
    /// </summary>
    public void DelayedCloseDialogue2() {
        if (ds.closing_dialogue) {
        }
        else {
            ds.CloseDialogue();
        }
	}


	// FADE MUSIC

	bool fade_music = false;

	float fade_music_time = 0f;

	void Update_Handler()
    {
		// Placed before the allowed check so the fade keeps going after stepping stops.
		// fade_music_time falls at delay_before_loading_next_scene per second, and the volume is
		// its share of that value. In "_Room" with delay 3, volume starts at 2 / 3 ≈ 0.67 and
		// reaches 0 about 0.67 s later.
		if ( fade_music && music != null ) {
			fade_music_time -= Time.deltaTime * delay_before_loading_next_scene;
			if ( fade_music_time < 0 ) {
				fade_music_time = 0f;
			}
			music.volume = fade_music_time / delay_before_loading_next_scene;
		}
        if (update_allowed_flag == false)
        {
            return;
        }
        if (error_did_happen)
        {
            return;
        }

        if (SceneManager.CurrentScenePrefabName == "_Room")
        {
            if (counter < girl_animation_frames_per_dialogue.Length)
            {
                // In "_Room" the animation runs as two 16-frame blocks, and ccc adds 16 once the
                // second block begins. A target of 20 therefore pauses at frame 4 of the second
                // block.
                if (girl_anim.Frame + 16 * ccc >= girl_animation_frames_per_dialogue[counter])
                    girl_anim.Pause();
            }
            else
            {
                Debug.Log("frame ior warning");
            }
            // At frame 15 of the first block, the texture offset moves, the frame restarts at 0
            // and ccc becomes 1. The watcher component is told the new value.
            if (girl_anim.Frame == 15f && ccc == 0)
            {
                ccc = 1;
                girl_anim.GetComponent<AnimatedTextureWatcher>().UpdateFrame(ccc);
                girl_anim.renderer.material.SetTextureOffset("_MainTex", new Vector2(0.0f, 0.75f));
                girl_anim.Frame = 0f;
            }
        }
        else
        {
            if (counter < girl_animation_frames_per_dialogue.Length)
            {
                if (girl_anim.Frame >= girl_animation_frames_per_dialogue[counter])
                    girl_anim.Pause();
            }
        }

        if (counter < bubble_transforms.Length)
        {
            // The test is strictly greater, so even a delay of 0 waits one frame after
            // SwitchTarget.
            if (time_passed > bubble_delays[counter])
            {				
                ds.NextPhrase();
                SwitchTarget();
            }
        }
        else
        {
            // Past the last bubble the handler stops stepping; only the music fade above keeps
            // running.
            update_allowed_flag = false;
        }
        time_passed += Time.deltaTime;
    }
}

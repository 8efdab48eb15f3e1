/*
 * Runs the shared flow of a minigame scene: a fairy tutorial on first entry, the win and lose
 * dialogues, the help, exit and skip buttons, and the move to the next scene. Start wires the
 * dialogue and pause window and may bring in the fairy. Update watches for the fairy dialogue to
 * end, switches the menu collider's raycast layer and sends 3D button presses to handlers.
 * Scripted win or lose goes through WinDialogue or LoseDialogue, then DialogueFinished, FinishGame
 * and Finish2. The skip button reaches Finish2 through FinishGameSkip. Finish2 runs once per scene
 * and records level progress through NextLevel before loading the splash or game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GenericMinigameLogic : MonoBehaviour {
	
	public static MinigameDifficultyMode difficulty_mode;
	
	public Texture2D hidden0_cursor1;
	public Texture2D hidden0_cursor2;
	
	private float dialogue_delay = 2f;
	/// <summary>
	/// Set once a win or lose starts, so repeated calls start their coroutine only once; win also
	/// stops Update from handling buttons.
	/// </summary>
	private bool win;
	private bool lose;
	
	/// <summary>
	/// Set only on a scripted win; NextLevel uses it to mark the level done and pay the 5000-point
	/// bonus.
	/// </summary>
	private bool all_found;
	
	public GameObject fairy_prefab;
	public float fairy_scale = 1.0f;
	public Vector3 fairy_euler = new Vector3(270f, 180f, 180f);
	public Vector3 fairy_glow_offset;
	public bool reverse_glow_fly;
	private Fairy	fairy;
	
	private GameText gt;
	private TextTmp gte;
	private DialogueScript dialogue_script;
	public static SoundControl sound_control;

	private bool dialog_started;

	private UIControl3D[] button3d_scripts;
	public MinigameType current_type;

	private GamePausedWindow gpw;
	private UIControl3D button_exit;

	
	private int findobject_help_P = 1;
	private int findobject_help_L = 5;
	private int findobject_help_D = 7;
	
	private int frogs_help_P = 1;
	private int frogs_help_L = 5;
	private int frogs_help_D = 2;
	
	private bool findobject_second_message_arrow_shown = true;
	private bool findobject_third_message_arrow_shown = true;

	/// <summary>
	/// Pack, level and dialogue numbers passed to the dialogue system; these are static, so Awake's
	/// changes for the first Hidden minigame are seen by every later reader too.
	/// </summary>
	public static int tutorial_P = 3;
	public static int tutorial_L = 1;
	public static int tutorial_D = 1;
	public static int win_P = 2;
	public static int win_L = 1;
	public static int win_D = 1;
	public static int lose_P = 1;
	public static int lose_L = 1;
	public static int lose_D = 1;

	private static int win_again_P = 1;
	private static int win_again_L = 2;
	private static int win_again_D = 8;

	public static GenericMinigameLogic I;

	private GameObject menu_window_collider;
	
	private GameObject created_skip_arrow;
	/// <summary>
	/// tmp_flag_finobj and fo_flag must both be true before FadeFindObjectArrow removes the
	/// FindObject arrow; tmp_flag_frog does the same for the frog arrow.
	/// </summary>
	private bool tmp_flag_finobj = false;
    private bool fo_flag = false;
	private bool tmp_flag_frog = false;

	public GameObject arrow;

	/// <summary>
	/// True from the moment a fairy dialogue is scheduled until Update sees it end; it keeps the
	/// menu collider on the raycast layer meanwhile.
	/// </summary>
	private bool dialogue_on_screen = false;
	private bool	finish_started;
	/// <summary>
	/// make_delay asks the next FinishGame to wait 1.5 s before leaving; FinishGame moves it into
	/// use_delay and clears it.
	/// </summary>
	private bool make_delay;

	public bool	ignore_level_switch = false;

	private bool	use_delay;

	/// <summary>
	/// Guards Finish2 so only the first call loads a scene; only Start sets it back to true.
	/// </summary>
	private bool flag123 = true;

	/// <summary>
	/// Gives each listed type an even base id and adds 1 for any mode other than Easy, e.g. Frogs
	/// on a non-Easy mode gives 10 + 1 = 11. A type outside the switch keeps base 0, the same as
	/// GlowWorms.
	/// </summary>
	public static int GetMinigameTutorialId(MinigameType type, MinigameDifficultyMode mode)
	{
		int res = 0;
		switch(type)
		{
		case MinigameType.GlowWorms:
			res = 0;
			break;
		case MinigameType.FindObject:
			res = 2;
			break;
		case MinigameType.FindDifferences:
			res = 4;
			break;
		case MinigameType.Hidden:
			res = 6;
			break;
		case MinigameType.Mail:
			res = 8;
			break;
		case MinigameType.Frogs:
			res = 10;
			break;
		case MinigameType.Match2:
			res = 12;
			break;
		case MinigameType.Sokoban:
			res = 14;
			break;
		}
		if(mode == MinigameDifficultyMode.Easy)
		{
		}
		else
		{
			res++;
		}
		return res;
	}

	
	private static Dictionary<string,int> hb;
	
		
	public void WinDialogue() 
	{
		// Guard so later calls after a win start no second coroutine.
		if(win)
			return;

		Debug.Log("win1");
		win = true;
		StartCoroutine("WinCor");
    }
		
	private IEnumerator WinCor()
	{
		// Waits dialogue_delay - 1.25 = 0.75 s, shorter than the 2 s lose delay.
		yield return new WaitForSeconds(dialogue_delay - 1.25f);

		SoundControl.I.PlaySound("win_mini_game", Vector3.zero, null);

		bool	win_again = false;
		win_again = PuzzlePicture.win_again;

		Debug.Log("win2"); 
		
		// PuzzlePicture.win_again picks the separate dialogue triple, 1-2-8 by default, instead of
		// win_P/L/D.
		if(win_again)
		{
			print("WinCorAgain: "+win_again_P+"-"+win_again_L+"-"+win_again_D);
            dialogue_script.StartDialogue(win_again_P, win_again_L, win_again_D);
        }
        else
        {
            print("WinCor: " + win_P + "-" + win_L + "-" + win_D);
            dialogue_script.StartDialogue(win_P, win_L, win_D);
        }
        
        dialogue_script.show_dialogue_checkbox = false;
    }
	
	public void LoseDialogue() 
	{
		if(lose)
			return;
		lose = true;
		StartCoroutine("LoseCor");
    }
	
	private IEnumerator LoseCor()
	{	
		// 2 s pause before the lose dialogue; func_close is cleared so closing it runs no earlier
		// close action.
		yield return new WaitForSeconds(dialogue_delay);
		Debug.Log("Start lose dialogue!");
		
		lose = true;
        
		dialogue_script.StartDialogue(lose_P, lose_L, lose_D);
		dialogue_script.show_dialogue_checkbox = false;
		dialogue_script.override_buttons_mode = true;
		
		dialogue_script.func_close = null;

        // Makes the next FinishGame wait 1.5 s before loading a scene.
        make_delay = true;
	}
	
	public void DialogueFinished()
	{
		Debug.Log("# dialogue finished!");
		
		// Only a win ends the game here; after a lose nothing happens, so leaving is up to the
		// dialogue's own buttons.
		if(win)
		{	
			all_found = true;
			if(SceneManager.CurrentScenePrefabName == "_Hidden" && Hidden.minigameNumber == 1)
			{
				InsertHighScore.SetHidden0Result(2);
			}
			make_delay = true;
			FinishGame();
		}
		else
		if(lose)
		{
		}	
	}
	
	private void NextLevel()
	{
		MegaGUI.entered_from_game = true;
		
		int[] progress;
		// With no stored progress, an array is created that unlocks only entry 0, and the launch
		// target is reset to pack 1 level 0 once it has been saved.
		if(!InsertHighScore.GetLevelProgress(out progress))
		{
			progress = new int[ InsertHighScore.level_count ];
			progress[0] = 1;
			if(InsertHighScore.SetLevelProgress(progress))
			{
				GameSettings.pack_to_launch = 1;
				GameSettings.level_to_launch = 0;
			}
		}

		int pack = GameSettings.pack_to_launch;
		int lev = GameSettings.level_to_launch;
		
		// Looks for the next level by resource name: from pack 1 level 3 it tries
		// "_levels/pack1-level4", then "_levels/pack2-level1". If neither exists, pack and lev
		// stay as they are.
		int next_level = lev+1;
		string ls = "_levels/pack"+pack+"-level"+next_level;
		if(Resources.Load(ls) != null)
		{
			lev = next_level;
		}
		else
		{
			int next_pack = pack+1;
			next_level = 1;
			ls = "_levels/pack"+next_pack+"-level"+next_level;
			if(Resources.Load(ls) != null)
			{
				lev = next_level;
				pack = next_pack;
			}
		}
		
		// Reloads progress, since the array made above may be what was just saved.
		InsertHighScore.GetLevelProgress(out progress);
		
		int last_level = InsertHighScore.GetLastLevelEasy();
		int line_level = InsertHighScore.GetLevelNumberLine(pack, lev);
		
		if(all_found)
		{
            // Progress value 2 is the done marker, so the 5000 bonus to score and total score is
            // paid only the first time this entry is marked.
            if(progress[line_level-1] != 2)
            {
                int cur_score = InsertHighScore.GetCurrentPlayerScore();
                InsertHighScore.SetCurrentPlayerScore(cur_score+5000);
                int cur_total_score = InsertHighScore.GetCurrentPlayerTotalScore();
                InsertHighScore.SetCurrentPlayerTotalScore(cur_total_score+5000);
                InsertHighScore.CheckHighScoreValidity(cur_total_score,cur_total_score+5000);
                InsertHighScore.SaveLastPackAndLevel(pack, lev);
            }
				progress[line_level-1] = 2;
		}

		// Sets the entry at line_level to 1 only past the last easy level, while the last easy
		// level is below level_count - 1, and never overwrites a 2.
		if(line_level > last_level && last_level < InsertHighScore.level_count-1 && progress[line_level] != 2)
		{
			progress[line_level] = 1;
		}
		
		InsertHighScore.SetLevelProgress(progress);
		
		MegaGUI.entered_from_game = true;
		MegaGUI.entered_from_game_into_menu = false;
	}
	
	
	/// <summary>
	/// Creates the fairy at the off-screen spot from GetFairyPos and applies the inspector scale,
	/// rotation and glow settings.
	/// </summary>
	void LoadFairy()
	{
		Vector3 pos = GetFairyPos();
		GameObject fairy_object = (GameObject)Instantiate(fairy_prefab, pos, Quaternion.identity);
		
		fairy = fairy_object.GetComponent<Fairy>();
		
		fairy.fairy_for_menu = true;
		
		fairy.SetFairyTransformParam(fairy_scale, fairy_euler, fairy_glow_offset, reverse_glow_fly);
		
		fairy_object.transform.position = pos;
	}
	
	private Vector3 GetFairyPos2()
	{
		// Point the fairy flies to: 40% across and 60% up the screen, 500 units deep; on a
		// 1000x800 screen that is (400, 480, 500).
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.4f, Screen.height*0.6f, 500));
	}

	private Vector3 GetFairyPos3()
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.2f, Screen.height*0.8f, 500));
	}

	private Vector3 GetFairyPos4()
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.3f, Screen.height*0.8f, 500));
	}

	private Vector3 GetFairyPos()
	{
		// x is 0.4w - 0.5w = -0.1w, e.g. -100 on a 1000-pixel-wide screen, left of the visible
		// area, so the fairy starts and leaves off screen.
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.4f-Screen.width*0.5f, Screen.height*0.6f, 500));
	}

	private Vector3 GetFairyPos5()
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.4f, Screen.height*0.4f, 500));
	}


	/// <summary>
	/// Pauses the game, creates the fairy the first time, flies it in, then opens the dialogue 0.7
	/// s later in mode 4, anchored to the fairy's transform.
	/// </summary>
	private void StartFairy(int P, int L, int D, bool show_tips)
	{
		Game.paused = true;
		
		if(fairy == null)
		{
			LoadFairy();
		}
		
		if(fairy != null)
		{	
			
			Vector3	pos = GetFairyPos2();
			
			fairy.ComeIn(pos);
			
			StartCoroutine(WaitAndStartFairyDialog(0.7f, P,L,D, 4, true, fairy.transform, new Vector2(0,0), show_tips)); 
		}
	}

	
	private IEnumerator WaitAndStartFairyDialog(float _time, int pack_num, int lev_num, int dial_num, int mode,  
		bool show_button, Transform target, Vector2 pos, bool show_tips)
	{
		// Set before the wait so Update puts the menu collider on the raycast layer while the
		// fairy flies in.
		dialogue_on_screen = true;
		
		yield return new WaitForSeconds(_time);
		
		dialogue_script.ChangeFairyButtonText(gt.fairy_button_ok);
		
		dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
		
		dialogue_script.StartFairyDialogue( pack_num, lev_num, dial_num, mode, show_button, target, pos, show_tips, false);
		
		// Set only after the dialogue starts, so Update's "no dialogue running" check cannot fire
		// during the 0.7 s wait.
		dialog_started = true;
	}
		
	
	void Awake()
	{
		GenericMinigameLogic.I = this;

        Level.light_color_current = Color.white;

        RenderSettings.fog = false;
		
		if(SceneManager.CurrentScenePrefabName == "_FindObject")
		{

		}

		if(SceneManager.CurrentScenePrefabName == "_Hidden" && Hidden.minigameNumber != 1)
		{
			GameObject go = GameObject.Find("gfont_message2");
			if (go != null)
			{
				go.SetActiveRecursively(false);
			}
		}

		// The first Hidden minigame uses its own cursors and its own tutorial and win dialogue
		// numbers.
		if(SceneManager.CurrentScenePrefabName == "_Hidden" && Hidden.minigameNumber == 1)
		{
			MouseCursor mc = GameObject.Find("_customCursor").GetComponent<MouseCursor>();
			mc.normalCursor = hidden0_cursor1;
			mc.forbiddenCursor = hidden0_cursor2;
			
			tutorial_P = win_P = 1;
			tutorial_L = win_L = 3;
			tutorial_D = 3;
			win_D = 4;
		}
	}
	
	
	void Start () 
	{
		flag123 = true;

		GameObject go = GameObject.Find("GlobalGo");
		if(go != null)
		{
			gte = go.GetComponent(typeof(TextTmp)) as TextTmp;
			gt = gte.game_text;
			if(gt == null)
			{
				Debug.LogError("FAIRYERROR: 'GameText.cs' not found.");
			}
		}
		else
		{
			Debug.LogError("FAIRYERROR: 'GlobalGO'-gameobject not found.");
		}

		menu_window_collider = GameObject.Find("menu_window_collider");
		if(menu_window_collider == null)
		{
			Debug.Log("menu_window_collider not found!");
		}

		gpw = GameObject.Find("gamepausedwindow").GetComponent<GamePausedWindow>();
		dialogue_script = gpw.GetComponent<DialogueScript>();
		
		dialogue_script.show_dialogue_checkbox = false;
		
		dialogue_script.func_skip = new DialogueScript.DialogueActionDelegate(FinishGameSkip);
		dialogue_script.func_restart = new DialogueScript.DialogueActionDelegate(GamePausedWindow.I.FastRestart);

		GameObject[] button3d = GameObject.FindGameObjectsWithTag("Button3d");
		int button3d_size = button3d.Length;
		button3d_scripts = new UIControl3D[button3d_size];
		for(int j = 0; j < button3d.Length; j++) 
		{
			button3d_scripts[j] = button3d[j].GetComponent(typeof(UIControl3D)) as UIControl3D;
		}

		// The tutorial is considered only when this per-player PlayerPrefs key exists; the id
		// comes from the scene's type and the static difficulty_mode.
		if(PlayerPrefs.HasKey("MinigameTutorialShown@"+MegaGUI.current_player))
		{
			int tut_id = GetMinigameTutorialId(current_type, difficulty_mode);
			
			Debug.Log("tut id: "+tut_id);
			
			bool  shown = InsertHighScore.GetMinigameTutorialShown(tut_id);

			Debug.Log("shown tut: "+shown);
			
			if(!shown)
			{
				// The FindObject tutorial arms fo_flag so its help arrow can be faded when the
				// dialogue closes.
				if(SceneManager.CurrentScenePrefabName == "_FindObject")
				{
					fo_flag = true;
					findobject_second_message_arrow_shown = false;
					findobject_third_message_arrow_shown = false;
				}
				// The first Hidden minigame is never marked as shown, so its tutorial plays again
				// on every entry.
				if(!(SceneManager.CurrentScenePrefabName == "_Hidden" && Hidden.minigameNumber == 1))
				{
					InsertHighScore.SetMinigameTutorialShown(tut_id, true);
				}
				StartFairy( tutorial_P, tutorial_L, tutorial_D, true);
			}
		}
	
		
		GameObject bexit_game_object = GameObject.Find("button_exit");
		if(bexit_game_object != null)
		{
			button_exit = ((UIControl3D)bexit_game_object.GetComponentInChildren(typeof(UIControl3D)));
		}
	}
		
	void RestartGame()
	{	
	}

	
	/// <summary>
	/// FindObject only: places the help arrow at a fixed world point, moves the Hint object to z =
	/// -475, and sets the dialogue's close action to fade the arrow.
	/// </summary>
	void OnSecondDialogueMessageHelp()
	{
		if(SceneManager.CurrentScenePrefabName == "_FindObject")
		{
			Vector3 vp = new Vector3(73f, 379f, -154f);
			created_skip_arrow = (GameObject)Instantiate(arrow, vp, Quaternion.identity);
			created_skip_arrow.transform.Rotate(270f, 0f, 0f);
			FadeController fc = created_skip_arrow.transform.GetComponentInChildren<FadeController>();
			if(fc)
			{
				fc.delay_before_start = 0.3f;
				fc.play_automatically = true;
			}
			
			GameObject hint_go = GameObject.Find("Hint");
			
			if(hint_go != null)
			{
				Vector3 pos = hint_go.transform.position;
				
				pos.z = -475f;
				
				hint_go.transform.position = pos;
			}
			else
			{
				Debug.Log("Hint null");
			}
			
			tmp_flag_finobj = true;
			dialogue_script.func_close = new DialogueScript.DialogueActionDelegate(FadeFindObjectArrow);
			
		}
	}
	

	
	void FadeFindObjectArrow()
	{
		// Clears both flags so a second close or hint call does not schedule another removal.
		if(SceneManager.CurrentScenePrefabName == "_FindObject" && tmp_flag_finobj && fo_flag)
		{
			tmp_flag_finobj = false;
				fo_flag = false;
				Invoke("RemoveArrow", 0.5f);
			}
	}

	void FadeFrogSkipArrow()
	{
		if(SceneManager.CurrentScenePrefabName == "_Frog" && tmp_flag_frog)
		{
			tmp_flag_frog = false;
			Invoke("RemoveArrow", 0.5f);
		}
	}

	/// <summary>
	/// Fades the arrow's parts and stops its particles; the arrow object itself stays in the scene.
	/// </summary>
	void RemoveArrow()
	{
		if(created_skip_arrow != null)
		{
			Component[] arr = created_skip_arrow.GetComponentsInChildren<FadeController>();
			foreach(FadeController fc in arr)
			{
				fc.Hide();
			}
			
			arr = created_skip_arrow.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter pe in arr)
			{
				pe.emit = false;
			}
			
		}else{
			Debug.Log("CREATED_SKIP_ARROW_NULL");
		}
	}

	/// <summary>
	/// Frog scenes: a half-scale arrow at a fixed point, faded by FadeFrogSkipArrow when the
	/// dialogue closes; the exit button is shifted 150 units along its local z.
	/// </summary>
	void OnSecondDialogueMessageSkip()
	{
		if(SceneManager.CurrentScenePrefabName.ToLower().Contains("frog"))
		{
			Vector3 vp = new Vector3(513f, -51f, 578f);
			created_skip_arrow = (GameObject)Instantiate(arrow, vp, Quaternion.identity);
			created_skip_arrow.transform.Rotate(313.35f, 0f, 0f);
			created_skip_arrow.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			FadeController fc = created_skip_arrow.transform.GetComponentInChildren<FadeController>();
			if(fc)
			{
				fc.delay_before_start = 1f;
				fc.play_automatically = true;
			}
			
			tmp_flag_frog = true;
			dialogue_script.func_close = new DialogueScript.DialogueActionDelegate(FadeFrogSkipArrow);
	
			if(button_exit != null)
				button_exit.transform.Translate(0f,0f,150f);
			else
			    Debug.Log("Hint null");
		}
	}
	

	void Update () 
	{
		// Smoothed frame time is published for Level users each frame.
		Level.game_delta_time = Time.smoothDeltaTime;

		// CheckStartedDialogue returning 0 is taken as the fairy dialogue having ended, so the
		// fairy flies back to its off-screen spot.
		if( dialog_started && dialogue_script.CheckStartedDialogue() == 0)
		{
			if(fairy != null)
			{
				fairy.ComeOut();
				fairy.pos_after_come_out = GetFairyPos();
			}
			dialog_started = false;
			
			dialogue_on_screen = false;
		}

		if( menu_window_collider == null)
		{
			menu_window_collider = GameObject.Find("menu_window_collider");
		}

		if(menu_window_collider != null)
		{
			// Layer 0 is Default and 2 is Unity's Ignore Raycast, so the collider blocks clicks
			// only while a window or the fairy dialogue is showing.
			if(GamePausedWindow.game_paused_window_show || gpw.are_you_sure_window_show || gpw.options_window_show || dialogue_on_screen)
			{
				menu_window_collider.layer = 0;
			}
			else
			{
				menu_window_collider.layer = 2;
			}
		}

		if(!win)
		{
			for(int j = 0; j < button3d_scripts.Length; j++) 
			{
				if(button3d_scripts[j] == null)
					continue;
				if(button3d_scripts[j].ButtonDown()) 
				{
					switch(button3d_scripts[j].purpose_in_menu)
					{
					case "game door":
						ProcessPurposeGameDoor();
						break;
					case "game help":
						ProcessPurposeGameHelp();
						break;
					case "rewards exit":
						// Skip works only if the exit button itself is down, no finish is running
						// and the puzzle map is hidden; in _Frog the frog arrow is faded first.
						if(!finish_started && button_exit.ButtonDown() && !PuzzlePicture.mapVisible)
						{	
							if(SceneManager.CurrentScenePrefabName == "_Frog")
					      	 {
							 tmp_flag_frog = true;
							 FadeFrogSkipArrow();
							 }
							 
							  dialogue_script.Restart();
							  ShowSkipConfirmWindow();
						}
						break;
					}
					
					// Clears the pressed state after handling, so one press is not handled again
					// next frame.
					button3d_scripts[j].TempResetPressedState();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Forces the FindObject arrow flag so the arrow fades, but only while fo_flag is still set.
	/// </summary>
	void HintCallback()
	{
		if(SceneManager.CurrentScenePrefabName == "_FindObject")
		{
			Debug.Log("$2");
			tmp_flag_finobj = true;
			FadeFindObjectArrow();
		}
	}
	private void ShowSkipConfirmWindow()
	{
		gpw.AreYouSureWantToSkip(new GamePausedWindow.FuncDelegate(FinishGameSkip));
	}
	
	public void FinishGameSkip()
	{
		// A skip in the first Hidden minigame records 1, only if nothing was recorded yet; a win
		// records 2 in DialogueFinished.
		if(SceneManager.CurrentScenePrefabName == "_Hidden" && Hidden.minigameNumber == 1 && InsertHighScore.GetHidden0Result() == 0)
		{
			InsertHighScore.SetHidden0Result(1);
		}
		FinishGame();
	}

	/// <summary>
	/// A fairy more than 4 units from its exit spot is sent out. Any fairy forces the 1.5 s delay
	/// so it can leave before the scene changes.
	/// </summary>
	public void FinishGame()
	{			
		use_delay = make_delay;
		make_delay = false;
		if(fairy != null)
		{
			if(Vector3.Distance(fairy.transform.position, fairy.pos_after_come_out) > 4f)
			{
				fairy.ComeOut();
				fairy.pos_after_come_out = GetFairyPos();
			}
			use_delay = true;
			dialogue_script.closing_dialogue = true;
		}
		StartCoroutine("Finish2");
	}

	private IEnumerator Finish2()
	{	
		if(!flag123)
		{
			yield break;
		}

		flag123 = false;

		if(use_delay)
		{
			yield return new WaitForSeconds(1.5f);
		}

		// In the first Hidden minigame the level switch is always skipped. With fewer than 2 easy
		// levels reached, a win goes straight to pack 1 level 0 in _Game_scene instead of the
		// splash.
		if(SceneManager.CurrentScenePrefabName == "_Hidden" && Hidden.minigameNumber == 1)
		{
			I.ignore_level_switch = true;
			if(InsertHighScore.GetLastLevelEasy() < 2)
			{
				if(win)
				{
					GameSettings.pack_to_launch = 1;
					GameSettings.level_to_launch = 0;
					SceneManager.LoadLevel("_Game_scene");
					yield break;
				}
			}
			else
			{
				MegaGUI.entered_from_game = true;
			}
		}

		if(!ignore_level_switch)
		{
			NextLevel();
		}
		SceneManager.LoadLevel("_Splash");
		yield return null;
	}
	

	
	/// <summary>
	/// Frog scenes use their own help dialogue numbers.
	/// </summary>
	private void ProcessPurposeGameHelp()
	{
		int P = tutorial_P;
		int L = tutorial_L;
		int D = tutorial_D;
		
		if(SceneManager.CurrentScenePrefabName.ToLower().Contains("frog"))
		{
			P = frogs_help_P;
			L = frogs_help_L;
			D = frogs_help_D;	
		}
		if(fairy != null)
		{
			// Help opens only when the fairy is within 4 units of its exit spot, i.e. not already
			// on screen.
			if(Vector3.Distance(fairy.transform.position, fairy.pos_after_come_out) < 4f)
			{
				fo_flag = true;
				StartFairy(P, L, D, false);
			}
		}
		else
		{
			fo_flag = true;
			StartFairy(P, L, D, false);
		}
	}

	/// <summary>
	/// The door button does the same as Escape in the pause window.
	/// </summary>
	private void ProcessPurposeGameDoor()
	{
		gpw.ProcessEscape();
	}
}

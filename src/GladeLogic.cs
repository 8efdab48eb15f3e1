/*
 * Runs the glade scene, where the player's purchased objects are placed and unbought ones are
 * offered as a scrolling row of buttons. Awake copies inspector settings into static fields and
 * finds scene objects. Start instantiates the object and button sets, restores saved objects,
 * positions and prices from PlayerPrefs, lays out the remaining buttons and may start the one-time
 * fairy tutorial. Update handles fairy dialogue housekeeping, button scrolling, the exit and help
 * buttons, a mouse-follow point kept inside the play area, the score text and the background
 * toggle. Most state is static (object table, button list, name lists), so other scripts work
 * through the static methods. Leaving saves everything, stores the score and loads "_Splash" after
 * a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GladeLogic : MonoBehaviour {
	
	/// <summary>
	/// Each static s_ field mirrors an inspector field of the same name and is copied in Awake or
	/// Start, so other scripts can read it without a reference to the instance.
	/// </summary>
	public static float s_speed_max;
	public AnimationCurve drag_scale;
	public static AnimationCurve s_drag_scale;
    public float drag_scale_time;
    public static float s_drag_scale_time;
	public GameObject over_effect;
	public static GameObject s_over_effect;
	public float over_pause_time;
	public static float s_over_pause_time;
	public static float s_drag_speed_coeff;
	public static float s_drag_mass_coeff;

    public float speed_max = 3000;
    public float drag_speed_coeff=10f;
    public float drag_mass_coeff=0.1f;


    public AnimationCurve appear_object;
    public float time_for_future_object = 0.2f;
	public GameObject buy_object_effect;
	public static GameObject s_buy_object_effect;

    public AnimationCurve button_scale;
    public float time_for_over_button = 0.2f;
    public float button_alpha_speed = 5f;
    public float button_scale_from_pressed_speed = 3f;

    public GameObject buy_button_effect;
    public static GameObject s_buy_button_effect;

    public GameObject sold_button_effect;
    public static GameObject s_sold_button_effect;

    public GameObject new_button_effect;
    public static GameObject s_new_button_effect;

    public GameObject pressed_button_effect;
    public static GameObject s_pressed_button_effect;
    public float pressed_effect_time;
    public static float s_pressed_effect_time;
	
    public float disabled_button_transparency = 0.5f;
    public static float s_disabled_button_transparency;
    public float new_button_start_pause = 3f;
    public float new_button_start_pause_random_offset = 0.5f;

    public GameObject price_prefab;

    public Texture2D price_1000;
    public Texture2D price_2500;
    public Texture2D price_5000;
    public Texture2D price_7500;
    public Texture2D price_10000;
    public Texture2D price_15000;

    private static Texture2D s_price_1000;
    private static Texture2D s_price_2500;
    private static Texture2D s_price_5000;
    private static Texture2D s_price_7500;
    private static Texture2D s_price_10000;
    private static Texture2D s_price_15000;
    private static GameObject s_price_prefab;

    public AnimationCurve scroll_button_scale;
    public float time_for_over_scroll_button = 0.2f;

	/// <summary>
	/// Starts at -1 so the first Update rewrites the score text, unless the score itself is -1.
	/// </summary>
	private int last_money_count = -1;
	
	public float object_radius = 250;

    public Color emission_color;
    public static Color s_emission_color;

    public Color emission_color_object;
    public static Color s_emission_color_object;

	public static SoundControl sound_control;
	public static MusicControl music_control;
    private UIControl3D button_exit;
    public UIControl3D button_help;

	/// <summary>
	/// Maps each instantiated object's child name to its GladeObject; filled in Start, and
	/// Hashtable.Add throws if two children share a name.
	/// </summary>
	private static Hashtable glade_object_scripts = new Hashtable();
	private static List<GladeButton> glade_button_scripts = new List<GladeButton>();
	/// <summary>
	/// Names of objects restored from the save; their buttons are deactivated in Start.
	/// </summary>
	private static List<string> enabled_object_names = new List<string>();
	/// <summary>
	/// Names that GladeData reports as not enabled; their buttons are also deactivated.
	/// </summary>
	private static List<string> disabled_object_names = new List<string>();
	/// <summary>
	/// Saved positions keyed by object name, read once in Start.
	/// </summary>
	private static Hashtable glade_object_pos = new Hashtable();

	/// <summary>
	/// Overwritten in Start with the position of the first button child.
	/// </summary>
	public static Vector3 center_point = new Vector3(150,0,150);
	/// <summary>
	/// A nonzero value makes the next UpdateButtonPosition call update every button; that call then
	/// resets it to 0.
	/// </summary>
	public static float x_position_offset = 0;
	public static int button_count = 0;
	/// <summary>
	/// Next layout slot; slot n sits at (n-3)*40, so slot 1 is -80, slot 3 is 0 and slot 5 is 80.
	/// </summary>
	private static int button_index;
	public float fairy_scale = 1.0f;
	public Vector3 fairy_euler = new Vector3(270, 180, 180);

	private const int mode = 4;
	
	/// <summary>
	/// Pack, level and dialogue numbers passed to StartFairyDialogue for the tutorial and help
	/// dialogues.
	/// </summary>
	private int tutorial_P = 1, tutorial_L = 3, tutorial_D = 5;
	private int help_P = 1, help_L = 3, help_D = 6;
	
	public static bool rotate_left = false;
	public static bool rotate_right = false;
	
	public static StartSimulation start_simulation;

	/// <summary>
	/// Replaced in Awake by the stored player score.
	/// </summary>
	public static int money_count = 100000;
	
	private GText text_scores;
	private GladeData glade_data;
	
	public bool cheat_mode;
	private static bool s_cheat_mode;

	public static MouseFollow mouse_follow;
	public static Transform background;

	/// <summary>
	/// UpdateButtonPosition sets stop_all from stopping and clears it when any button's
	/// UpdatePosition returns false.
	/// </summary>
	public static bool stopping = false;
	public static bool stop_all = false;
	
	public static bool drag_mode = false;
	
	public static Material s_no_transparent_material;
	public Material no_transparent_material;
	
	public static GladeLogic I;

	public GameObject button_exit_go;
	public GameObject buttons_go;
	public static GameObject created_buttons;
	public GameObject objects_go;
	public static GameObject objects_env_go;
	private GameObject menu_window_collider;

	public GameObject fairy_prefab;
	public Vector3 fairy_glow_offset;
	public bool reverse_glow_fly;
	private Fairy fairy;
	private GameText gt;
	private TextTmp gte;
	private DialogueScript dialogue_script;
	private bool dialog_started;

	/// <summary>
	/// back_collider defines the play area for CheckBounds; back_mouse_collider is the surface the
	/// mouse ray is cast against.
	/// </summary>
	public static Collider back_collider;
	public static Collider back_mouse_collider;
	
	/// <summary>
	/// Must run before Start and before other scripts read the static mirrors; it assigns them,
	/// loads the score and creates the fairy.
	/// </summary>
	void Awake () 
	{
		I = this;
        Level.light_color_current = Color.white;

        RenderSettings.fog = false;
		
    	s_speed_max = speed_max;
		
		s_no_transparent_material = no_transparent_material;
		
		// Loaded first so the cheat_mode override below replaces it.
		money_count = InsertHighScore.GetCurrentPlayerScore();
		
		glade_data = GladeData.Deserialize();
		
        // Both controls come from the object named "Music"; a missing object throws here.
        GameObject go = GameObject.Find("Music");
		sound_control = (SoundControl)go.GetComponent(typeof(SoundControl));
        music_control = (MusicControl)go.GetComponent(typeof(MusicControl));

		go = GameObject.Find("MouseFollow");
		mouse_follow = (MouseFollow)go.GetComponent(typeof(MouseFollow));
		
		s_drag_speed_coeff = drag_speed_coeff;
		
		start_simulation = (StartSimulation)GetComponent(typeof(StartSimulation));
		
		GameObject go_text = GameObject.Find("Scores");
		text_scores = go_text.GetComponent<GText>();
		
        s_emission_color = emission_color;
        s_emission_color_object = emission_color_object;
		
		s_cheat_mode = cheat_mode;
		
		s_price_prefab = price_prefab;
		
		s_price_1000 = price_1000;
		s_price_2500 = price_2500;
		s_price_5000 = price_5000;
		s_price_7500 = price_7500;
		s_price_10000 = price_10000;
		s_price_15000 = price_15000;
		
		s_drag_mass_coeff = drag_mass_coeff;
		
		if(s_cheat_mode) {
			money_count = 900000;
		}
		
        // "back" and "_back" are children of "minigame_animal", and each holds the collider used
        // for bounds and for mouse picking respectively.
        GameObject collider_go = GameObject.Find("minigame_animal");
        Transform collider_t = collider_go.transform.FindChild("back");
		back_collider = (Collider) collider_t.GetComponentInChildren(typeof(Collider));
        collider_t = collider_go.transform.FindChild("_back");
		back_mouse_collider = (Collider) collider_t.GetComponentInChildren(typeof(Collider));
		
		background = collider_go.transform.FindChild("bg");
		
		// Last, because LoadFairy hands the fairy the sound_control found above.
		LoadFairy();
	}
	
	void Start () {
		button_exit = (UIControl3D)button_exit_go.GetComponentInChildren(typeof(UIControl3D));
		
		created_buttons = (GameObject)Instantiate(buttons_go);
		
		GameObject created_objects = (GameObject)Instantiate(objects_go);
        // Empty container whose child colliders become env_colliders in UpdateEnvColliders.
        objects_env_go = new GameObject("Objects_env");
		
		MegaGUI.sound_control = SoundControl.I;
		
		dialogue_script = DialogueScript.I;
		
		gpw = GameObject.Find("gamepausedwindow").GetComponent<GamePausedWindow>();
		
		GameObject gameobject_global = GameObject.Find("GlobalGo");
        if (gameobject_global != null)
        {
            gte = gameobject_global.GetComponent(typeof(TextTmp)) as TextTmp;
            gt = gte.game_text;
            if (gt == null) {
				Debug.LogError("FAIRYERROR: 'GameText.cs' not found.");
			}
        }
        else
        {
            Debug.LogError("FAIRYERROR: 'GlobalGO'-gameobject not found.");
        }

        menu_window_collider = GameObject.Find("menu_window_collider");
        if (menu_window_collider == null)
        {
            Debug.Log("menu_window_collider not found!");
        }
		
		// The static lists and counters survive scene reloads, so they are reset here before
		// LoadPurchaseObjects fills them again.
		button_count = 0;
		
		InsertHighScore.ProcessShownGladeItems(false);
		
		glade_object_scripts.Clear();
		glade_object_scripts = new Hashtable();
		
		glade_button_scripts.Clear();
		glade_button_scripts = new List<GladeButton>();
		
		enabled_object_names.Clear();
		enabled_object_names = new List<string>();
		
		disabled_object_names.Clear();
		disabled_object_names = new List<string>();

		glade_object_pos.Clear();
		glade_object_pos = new Hashtable();
		
		// Must come after the reset above and before the object loop, which reads the enabled list
		// and saved positions.
		LoadPurchaseObjects();

		StartSimulation start_sim_script = (StartSimulation)GetComponent(typeof(StartSimulation));
		
		s_disabled_button_transparency = disabled_button_transparency;
        GladeObject.appear_object = appear_object;
        GladeObject.time_for_future_object = time_for_future_object;
        s_drag_scale = drag_scale;
        s_drag_scale_time = drag_scale_time;
		
        s_over_effect = over_effect;
        s_over_pause_time = over_pause_time;
		
		// Wires the objects named "123" and "124" into the simulation path before Init; the next
		// loop assigns them again after Init.
		for(int i=0;i<created_objects.transform.GetChildCount();++i) {
			GameObject go_transform = created_objects.transform.GetChild(i).gameObject;
			if(go_transform.name=="123") {
				start_sim_script.path[0] = (AISystem)go_transform.GetComponentInChildren(typeof(AISystem));
			}
			if(go_transform.name=="124") {
				start_sim_script.path[1] = (AISystem)go_transform.GetComponentInChildren(typeof(AISystem));
			}
		}
		
		start_sim_script.Init();
			
		for(int i=0;i<created_objects.transform.GetChildCount();++i) {
			Transform go_transform = created_objects.transform.GetChild(i);
			GladeObject go_script = (GladeObject)go_transform.GetComponent(typeof(GladeObject));
			
			if(go_transform.name=="123") {
				start_sim_script.path[0] = (AISystem)go_transform.GetComponentInChildren(typeof(AISystem));
			}
			if(go_transform.name=="124") {
				start_sim_script.path[1] = (AISystem)go_transform.GetComponentInChildren(typeof(AISystem));
			}
			
			// Enabled objects get their saved position if one exists and are shown; other objects
			// that are not frogs get a random ground position in a square of half-width
			// object_radius (x and z in -250..250 by default) and are hidden.
			if(FindInEnabledList(go_transform.name)) {
				if(glade_object_pos.ContainsKey(go_transform.name)) {
					go_script.SetStartPosition((Vector3)glade_object_pos[go_transform.name]);
				}
				go_script.Show();
			} else {
				if(!go_script.is_frog) {
					go_transform.position = new Vector3(Random.Range(-object_radius, object_radius), 0, Random.Range(-object_radius, object_radius));
				}
				go_script.SetStartPosition(go_transform.position);
				go_script.Hide();
			}
			glade_object_scripts.Add(go_transform.name, go_script);
		}
		
		// Runs after the table is filled, because it iterates its values.
		CreateDisabledList();
		
		s_buy_object_effect = buy_object_effect;
		s_new_button_effect = new_button_effect;
		s_pressed_button_effect = pressed_button_effect;
		s_pressed_effect_time = pressed_effect_time;

		GladeButton.scale_curve = button_scale;
        GladeButton.time_for_over_button = time_for_over_button;
        GladeButton.button_alpha_speed = button_alpha_speed;
        GladeButton.button_scale_from_pressed_speed = button_scale_from_pressed_speed;

		button_index = 1;
		// The first child's position becomes center_point; buttons whose object is already enabled
		// or disabled are deactivated, and the rest are shown as new buttons.
		for(int i=0;i<created_buttons.transform.GetChildCount();++i) {
			Transform go_transform = created_buttons.transform.GetChild(i);
			
			GladeButton go_script = (GladeButton)go_transform.GetComponent(typeof(GladeButton));
			if(i==0) {
				center_point = go_script.transform.position;
			}
			go_script.glade_object = (GladeObject)glade_object_scripts[go_transform.name];
			if(FindInEnabledList(go_transform.name) || FindInDisabledList(go_transform.name)) {
				go_script.gameObject.SetActiveRecursively(false);
			} else {
				go_script.Show();
				go_script.new_button = true;
				// With the defaults of 3 and 0.5 the pause falls between 2.5 and 3.5 seconds.
				go_script.new_button_start_pause = new_button_start_pause+Random.Range(-new_button_start_pause_random_offset, new_button_start_pause_random_offset);
				// Button names must parse as integers, otherwise int.Parse throws.
				go_script.name_int = int.Parse(go_transform.name);
				glade_button_scripts.Add(go_script);
				button_count += 1;
			}
		}
		
		Debug.Log("button_count "+button_count);
		
		// Sorted by GladeButton's own comparison, so the slot indexes below follow that order.
		glade_button_scripts.Sort();
		
		// Assigns slots 1, 2, 3... in sorted order; for example, the fourth button gets position
		// (4-3)*40 = 40.
		for(int i=0;i<glade_button_scripts.Count;++i) {
			GladeButton go_script = glade_button_scripts[i];
			go_script.current_position = (button_index-3) * 40;
			go_script.button_index = button_index;
			button_index+=1;
			go_script.UpdatePosition();
		}
		
		// Runs after the list is built, because prices are matched only against listed buttons.
		LoadObjectPrices();
		
		// rotate_left stays true for this single UpdateButtonPosition call and is cleared right
		// after it.
		rotate_left = true;
		
		if(glade_button_scripts.Count>0) {
			// Aligns the last button to 80; with 7 buttons the last sits at 160, so the offset is
			// -80, while with exactly 5 it is 0 and no update happens.
			x_position_offset = 80-glade_button_scripts[glade_button_scripts.Count-1].current_position;
		}
		
		UpdateButtonPosition();
		
		rotate_left = false;
		// Five or fewer buttons fit without scrolling, so both scroll arrows are hidden and
		// disabled.
		if(button_count<=5) {
			GameObject go_left_arrow = GameObject.Find("scroll_left_button");
			GladeScrollButton script_left_arrow = (GladeScrollButton)go_left_arrow.GetComponent(typeof(GladeScrollButton));
			script_left_arrow.Hide();
			script_left_arrow.enabled = false;
			
			GameObject go_right_arrow = GameObject.Find("scroll_right_button");
			script_left_arrow = (GladeScrollButton)go_right_arrow.GetComponent(typeof(GladeScrollButton));
			script_left_arrow.Hide();
			script_left_arrow.enabled = false;
		}
		
		GladeScrollButton.scroll_button_scale = scroll_button_scale;
        GladeScrollButton.time_for_over_scroll_button = time_for_over_scroll_button;

        s_buy_button_effect = buy_button_effect;
        s_sold_button_effect = sold_button_effect;
		
        ButtonTexturesUpdate();
		
		UpdateEnvColliders();

        // The flag is stored before the delayed start, so the tutorial is shown only once per
        // stored setting.
        if (InsertHighScore.GetGladeTutorialShown() == 0)
        {
            InsertHighScore.SetGladeTutorialShown(1);
            Invoke("DelayedFairyTutorial", 0.5f);
        }
	}

    /// <summary>
    /// Starts the tutorial dialogue with tips and points the round arrow at the trash bin.
    /// </summary>
    private void DelayedFairyTutorial()
    {
        StartFairy(tutorial_P, tutorial_L, tutorial_D, true);
		ShowArrowForTrashbin();
    }

    /// <summary>
    /// tmpflag lets this show the skip arrow at most once per instance.
    /// </summary>
    private void OnSecondDialogueMessageSkip()
    {
		if(tmpflag) {
			tmpflag = false;
			Debug.Log("@@@ show skip button!");
			ShowArrowForSkipButton();
		}
    }


	private bool tmpflag = true;

	/// <summary>
	/// Does nothing when the state is unchanged; otherwise it sets isKinematic on every object's
	/// rigidbody.
	/// </summary>
	public static void SetKinematik(bool _is) {
		if(kinematic==_is) {
			return;
		}
		kinematic = _is;
		
		foreach(GladeObject go_glade in glade_object_scripts.Values) {
			go_glade.rigidbody.isKinematic = _is;
		}
	}
	
	public static bool kinematic = false;

	/// <summary>
	/// Returns false if a button of that name is already listed or no such child exists; otherwise
	/// it activates the button, fades it in from alpha 0 with no start pause, and appends it at the
	/// next slot without re-sorting.
	/// </summary>
	public static bool AddButton(string _name) {
		foreach(GladeButton glade_button in glade_button_scripts) {
			if(glade_button.gameObject.name==_name) {
				return false;
			}
		}
		Transform tmp_transform = created_buttons.transform.Find(_name);
		if(tmp_transform==null) {
			return false;
		}
			
		GladeButton glade_button_script = (GladeButton)tmp_transform.GetComponent(typeof(GladeButton));

		glade_button_script.gameObject.SetActiveRecursively(true);
			
		glade_button_script.glade_object = (GladeObject)glade_object_scripts[tmp_transform.name];
        glade_button_script.SetAlpha(0);
        glade_button_script.new_button = true;
        glade_button_script.new_button_start_pause = 0f;
			
		glade_button_script.current_position = (button_index-3) * 40;
		glade_button_script.button_index = button_index;
        button_index+=1;
        button_count += 1;
		glade_button_scripts.Add(glade_button_script);
		glade_button_script.UpdatePosition();
		
		// Same arrow rule as Start, but here the arrows are also shown again once the count
		// exceeds 5.
		GameObject go_left_arrow = GameObject.Find("scroll_left_button");
		GladeScrollButton script_left_arrow = (GladeScrollButton)go_left_arrow.GetComponent(typeof(GladeScrollButton));
		if(button_count<=5) {
			script_left_arrow.Hide();
			script_left_arrow.enabled = false;
		} else {
			script_left_arrow.Show();
			script_left_arrow.enabled = true;
		}
		GameObject go_right_arrow = GameObject.Find("scroll_right_button");
		script_left_arrow = (GladeScrollButton)go_right_arrow.GetComponent(typeof(GladeScrollButton));
		if(button_count<=5) {
			script_left_arrow.Hide();
			script_left_arrow.enabled = false;
		} else {
			script_left_arrow.Show();
			script_left_arrow.enabled = true;
		}

        UpdateButtonPosition();
		
		UpdateEnvColliders();
		
		return true;
	
	}
	
	/// <summary>
	/// Does nothing if a fairy already exists; otherwise it spawns one at the GetFairyPos rest
	/// point and gives it the girl transform and sound control.
	/// </summary>
	private void LoadFairy() {
		if(fairy!=null) {
			return;
		}
		
		Vector3 pos = GetFairyPos();
		
		GameObject fairy_go = (GameObject)Instantiate(fairy_prefab, pos, Quaternion.identity);
		
		fairy = fairy_go.GetComponent<Fairy>();
		
		fairy.SetFairyTransformParam(fairy_scale, fairy_euler, fairy_glow_offset, reverse_glow_fly);
		
		fairy_go.transform.position = pos;


        GameObject girl_go = GameObject.Find("_Objects_girl");
		
		fairy.hero_transform = girl_go.transform;
		
		fairy.sound_control = sound_control;
	}

    /// <summary>
    /// Target point for the fairy's entrance: 28% across, 60% up, at depth 700.
    /// </summary>
    private Vector3 GetFairyPos2()
    {
        return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.28f, Screen.height * 0.6f, 700));
    }

    private Vector3 GetFairyPos3()
    {
        return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.2f, Screen.height * 0.8f, 500));
    }
	
	private Vector3 GetFairyPos4() {
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.3f, Screen.height*0.8f, 500));
	}
	
	/// <summary>
	/// The x term equals -0.1 of the screen width (for example -192 on a 1920-wide screen), so this
	/// point lies left of the visible screen; it is used as the fairy's position after it leaves.
	/// </summary>
	private Vector3 GetFairyPos() {
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.4f-Screen.width*0.5f, Screen.height*0.6f, 500));
	}
	
	private Vector3 GetFairyPos5() {
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.4f, Screen.height*0.4f, 500));
	}
	
	/// <summary>
	/// Creates the fairy if needed, flies it in, and starts the dialogue 0.7 seconds later.
	/// </summary>
	private void StartFairy(int P, int L, int D, bool show_tips) {
		if(fairy==null) {
			LoadFairy();
		}
		
		if(fairy!=null) {
		
            Vector3 pos = GetFairyPos2();
            fairy.ComeIn(pos);

            StartCoroutine(WaitAndStartFairyDialog(0.7f, P, L, D, mode, true, fairy.transform, new Vector2(0f, 0f), show_tips));
		}
	}
	
    /// <summary>
    /// Sets dialog_started after starting the dialogue, so FairyCode can detect when it ends.
    /// </summary>
    private IEnumerator WaitAndStartFairyDialog(float _time, int pack_num, int lev_num, int dial_num, int mode, bool show_button, Transform target, Vector2 pos, bool show_tips)
    {
        yield return new WaitForSeconds(_time);
		dialogue_script.ChangeFairyButtonText(gt.fairy_button_ok);
        dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
        dialogue_script.StartFairyDialogue(pack_num, lev_num, dial_num, mode, show_button, target, pos, show_tips, false);
        dialog_started = true;
    }

    /// <summary>
    /// When a started dialogue reports 0 from CheckStartedDialogue, the fairy leaves to the
    /// off-screen rest point and the flag is cleared.
    /// </summary>
    private void FairyCode()
    {
        if (dialog_started && dialogue_script.CheckStartedDialogue() == 0)
        {
            if (fairy != null)
            {
                fairy.ComeOut();
                fairy.pos_after_come_out = GetFairyPos();
            }
            dialog_started = false;
        }

        // Layer 2 is Unity's Ignore Raycast layer, so this collider catches raycasts (layer 0)
        // only while the pause, confirm or options window is open.
        if (menu_window_collider != null)
        {
            if (GamePausedWindow.game_paused_window_show || gpw.are_you_sure_window_show || gpw.options_window_show)
            {
                menu_window_collider.layer = 0;
            }
            else
            {
                menu_window_collider.layer = 2;
            }
        }
    }
	
		
	/// <summary>
	/// Walks from the point toward the world origin in steps of 1% and returns the first point
	/// CheckBounds accepts; for example, (200,0,0) is tried next as (198,0,0). After about 100
	/// steps it gives up and returns Vector3.zero.
	/// </summary>
	public static Vector3 FindNerestPointInBound(Vector3 _pos) {
		
		Vector3 start_pos = _pos;
		float step = 0f;
		while(!CheckBounds(_pos)) {
			step += 0.01f;
			if(step>=1) {
				return Vector3.zero;
			}
			_pos = Vector3.Lerp(start_pos, Vector3.zero, step);
		}
		
		return _pos;
	
	}
	
	/// <summary>
	/// Re-projects the world point to a camera ray; it is in bounds only if the ray hits
	/// back_collider within 10000 units and hits no env collider. Null entries, such as destroyed
	/// colliders, are skipped, and env_colliders must have been filled by UpdateEnvColliders.
	/// </summary>
	public static bool CheckBounds(Vector3 _pos) {
		
		Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(_pos));
        RaycastHit hit;

        if(back_collider.Raycast(ray, out hit, 10000)) {
			foreach(Collider env_col in env_colliders) {
				if(env_col!=null) {
					if(env_col.Raycast(ray, out hit, 10000)) {
						return false;
					}
				}
			}
			return true;
		}
		return false;
	}
	
	public static Vector3 new_position;
	public static Vector3 follow_position;
	
	private GamePausedWindow gpw;
	
	private bool finish_started = false;
	
	private bool skip_flag = false;
	private bool trashbin_flag = false;
	
	public GameObject arrow;
	public GameObject arrow_round;
	
	private GameObject created_skip_arrow;
	private GameObject created_skip_arrow2;

    private static Component[] env_colliders;

    void Update () {
		// Smoothed frame time shared through Level.
		Level.game_delta_time = Time.smoothDeltaTime;
		
        FairyCode();
        
        UpdateButtonPosition();

        // finish_started blocks repeated exit presses; the early return skips the rest of this
        // frame.
        if(finish_started==false && button_exit!=null && button_exit.ButtonDown()) {
			sound_control.PlaySound("button_tree_press", Vector3.zero, null);

			FadeSkipArrow();

			GladeFinishGame0();
			
			return;
        }

        if (button_exit != null)
        {
            // The pressed state is reset after it is read each frame, so one press is acted on
            // once.
            button_exit.TempResetPressedState();
        }

		if( button_help.ButtonDown() ) {
			sound_control.PlaySound("button_tree_press", Vector3.zero, null);
			ProcessPurposeGameHelp();
		}
		button_help.TempResetPressedState();
		
        // While the scene is not finishing, the mouse point on back_mouse_collider is clamped into
        // bounds and flattened to y=0 as follow_position, and new_position keeps the raw hit.
        if (!finish_started)
        {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if(back_mouse_collider.Raycast(ray, out hit, 10000)) {
				
				if(CheckBounds(hit.point)==true) {
					follow_position = hit.point;
				} else {
					follow_position = FindNerestPointInBound(hit.point);
				}
				follow_position.y = 0f;
				new_position = hit.point;
            }
        }

		// Redrawn only when the score changes; zero-padded to six digits, so 4250 becomes
		// "004250", and longer numbers are left as they are.
		if(text_scores!=null && money_count!=last_money_count) {
			last_money_count = money_count;
			string str_money_count = money_count.ToString();
			while(str_money_count.Length<6) {
				str_money_count = "0"+str_money_count;
			}
			text_scores.RewriteText(str_money_count);
		}

		// The background is hidden while any enabled group-2 object is enabled and at full alpha.
		int enabled_list_count = enabled_object_names.Count;
		bool show_background = true;
		for(int i=0;i<enabled_list_count;++i) {
			GladeObject go_glade =	(GladeObject)glade_object_scripts[enabled_object_names[i]];
			if(go_glade!=null) {
				if(go_glade.group==2 && go_glade.object_enabled && go_glade.alpha==1) {
					show_background = false;
				}	
			}
		}
		// Switched only on change, to avoid calling SetActiveRecursively every frame.
		if(background.gameObject.active!=show_background) {
			background.gameObject.SetActiveRecursively(show_background);
		}
    }
	
	/// <summary>
	/// Takes a snapshot of the colliders under objects_env_go; it must be called again whenever
	/// those children change.
	/// </summary>
	public static void UpdateEnvColliders() {
		env_colliders = objects_env_go.GetComponentsInChildren(typeof(Collider));
	}

	/// <summary>
	/// Runs the button updates only for a nonzero offset, and resets the offset on every call, so
	/// an offset applies to one call only.
	/// </summary>
	private static void UpdateButtonPosition() {
		
		if(x_position_offset!=0) {
			if(stopping==true) {
				stop_all = true;
			} else {
				stop_all = false;	
			}
			
			for(int i=0;i<glade_button_scripts.Count;++i) {
				if(!glade_button_scripts[i].UpdatePosition()) {
					stop_all = false;
				}
			}
		}
		x_position_offset = 0;
	}

    /// <summary>
    /// Saves objects and prices and stores the score before the splash scene is loaded; button
    /// textures are destroyed 0.5 seconds later by invoke.
    /// </summary>
    private void GladeFinishGame()
    {
		SavePurchaseObjects();
        InsertHighScore.SetCurrentPlayerScore(money_count);
		
		MegaGUI.entered_from_game = true;
		
		Invoke("DestroyTextures", 0.5f);

        SceneManager.LoadLevel("_Splash");
    }
	
	private void GetObjectsAndButtonsList() {
	
	}
	
	private bool FindInEnabledList(string _name) {
		
		for(int i=0;i<enabled_object_names.Count;++i) {
		
			if(enabled_object_names[i]==_name) {
			
				return true;
			}
		}	
		return false;
	}
	
	private bool FindInDisabledList(string _name) {
		
		for(int i=0;i<disabled_object_names.Count;++i) {
		
			if(disabled_object_names[i]==_name) {
			
				return true;
			}
		}	
		return false;
	}
	
	/// <summary>
	/// In cheat mode nothing is added, so no button is hidden as disabled; duplicate names are
	/// ignored.
	/// </summary>
	public static void AddObjectToDisabledList(string _name) {
		
		if(s_cheat_mode) return;
		
		for(int i=0;i<disabled_object_names.Count;++i) {
			if(disabled_object_names[i]==_name) {
				return;
			}
		}
		disabled_object_names.Add(_name);
	}
	
	/// <summary>
	/// Ignores duplicates, which keeps each name in the list at most once.
	/// </summary>
	public static void AddObjectToEnabledList(string _name) {
		
		for(int i=0;i<enabled_object_names.Count;++i) {
			if(enabled_object_names[i]==_name) {
				return;
			}
		}
		enabled_object_names.Add(_name);
	}
	
	/// <summary>
	/// Removes only the first match; the list holds no duplicates because of
	/// AddObjectToEnabledList.
	/// </summary>
	public static void RemoveObjectFromEnabledList(string _name) {
		
		for(int i=0;i<enabled_object_names.Count;++i) {
			
			if(enabled_object_names[i]==_name) {
				enabled_object_names.Remove(enabled_object_names[i]);
				return;
			}
		}
	}
	
	/// <summary>
	/// The stored string is a series of 4-field records, name|x|y|z, where the record named "g" is
	/// the girl's position rather than an object; nothing is read unless there are at least four
	/// fields.
	/// </summary>
	private void LoadPurchaseObjects()
	{
		if(PlayerPrefs.HasKey("GladeObjects@"+MegaGUI.current_player)) {
			
			string loaded_dictionary = PlayerPrefs.GetString("GladeObjects@"+MegaGUI.current_player);
			string[] items = loaded_dictionary.Split('|');
			int int_count = items.Length;
			if(int_count>3) {
				
				for(int i=0;i<int_count;i+=4) {
					if(items[i]!="g") {
						GladeLogic.AddObjectToEnabledList(items[i]);
						
						Vector3 pos = new Vector3();
						pos.x = float.Parse(items[i+1]);
						pos.y = float.Parse(items[i+2]);
						pos.z = float.Parse(items[i+3]);
						
						//Save position
						glade_object_pos.Add(items[i], pos);
				
					} else {
						GameObject girl_go = GameObject.Find("_Objects_girl");
						Vector3 pos = new Vector3();
						pos.x = float.Parse(items[i+1]);
						pos.y = float.Parse(items[i+2]);
						pos.z = float.Parse(items[i+3]);
						girl_go.transform.position = pos;
					}
				}
				//'g'|2.385667|-74.77783|603.268
			}
		}
	}
	
	/// <summary>
	/// Lists every object that GladeData reports as not enabled.
	/// </summary>
	private void CreateDisabledList() {
	
		foreach(GladeObject go_script in glade_object_scripts.Values) {
			if(!glade_data.IsGladeObjectEnabled(go_script.gameObject.name)) {
				AddObjectToDisabledList(go_script.gameObject.name);
			}
		}
	}
	
	/// <summary>
	/// Writes name|x|y|z| for each enabled name found in the object table, then ends with the girl
	/// record without a trailing separator, for example "12|1.5|0|-3|g|2|0|5", which keeps the
	/// field count a multiple of 4 for LoadPurchaseObjects.
	/// </summary>
	private void SavePurchaseObjects() {
		string save_str = string.Empty;
		int int_count = enabled_object_names.Count;
		for(int i = 0; i<int_count; i+=1) {
			if(glade_object_scripts.Contains(enabled_object_names[i])) {
				save_str+=enabled_object_names[i];
				save_str+="|";
				Vector3 pos = ((GladeObject)glade_object_scripts[enabled_object_names[i]]).gameObject.transform.position;
				save_str+=pos.x;
				save_str+="|";
				save_str+=pos.y;
				save_str+="|";
				save_str+=pos.z;
				save_str+="|";
			}
		}
		
		GameObject girl_go = GameObject.Find("_Objects_girl");
		save_str+="g";
		save_str+="|";
		save_str+=girl_go.transform.position.x;
		save_str+="|";
		save_str+=girl_go.transform.position.y;
		save_str+="|";
		save_str+=girl_go.transform.position.z;

		PlayerPrefs.SetString("GladeObjects@"+MegaGUI.current_player, save_str);
		
		SaveObjectPrices();

	}
	
	/// <summary>
	/// Reads name|price pairs, for example "12|2500|15|5000"; names with no listed button are
	/// skipped.
	/// </summary>
	private void LoadObjectPrices() {
		if(PlayerPrefs.HasKey("GladeObjectPrices@"+MegaGUI.current_player)) {
			string loaded_dictionary = PlayerPrefs.GetString("GladeObjectPrices@"+MegaGUI.current_player);
			string[] items = loaded_dictionary.Split('|');
			int int_count = items.Length;
			for(int i=0;i<int_count;i+=2) {
				for(int j=0;j<glade_button_scripts.Count;++j) {
					if(glade_button_scripts[j].gameObject.name == items[i]) {
						glade_button_scripts[j].get_money_count = int.Parse(items[i+1]);
						break;
					}
				}
			}
        }
	}
	
	/// <summary>
	/// Saves only buttons still in the list, as name|price pairs joined by "|" without a trailing
	/// separator.
	/// </summary>
	private void SaveObjectPrices() {
		string save_str = string.Empty;
		int int_count = glade_button_scripts.Count;
		for(int i = 0; i<int_count; i+=1) {
			save_str+=glade_button_scripts[i].name;
			save_str+="|";
			save_str+=glade_button_scripts[i].get_money_count;
			if(i<int_count-1) {
				save_str+="|";
			}
		}
		
		PlayerPrefs.SetString("GladeObjectPrices@"+MegaGUI.current_player, save_str);
	}

	/// <summary>
	/// Changes only the first button with that name.
	/// </summary>
	public static void SetButtonPriceToZero(string _name) {
		for(int i=0;i<glade_button_scripts.Count;++i) {
			if(glade_button_scripts[i].gameObject.name == _name) {
				glade_button_scripts[i].SetButtonPriceToZero();
				break;
			}
		}
	}
	
	/// <summary>
	/// Refreshes every listed button's textures, then re-collects the env colliders.
	/// </summary>
	public static void ButtonTexturesUpdate() {
		foreach(GladeButton glade_button_go in glade_button_scripts) {
			glade_button_go.TexturesUpdate();
		}
		UpdateEnvColliders();
	}
	
	/// <summary>
	/// Only the six listed prices have a texture; any other value returns null without
	/// instantiating anything.
	/// </summary>
	public static GameObject CreatePricePrefab(Vector3 _pos, int _price) {

        Texture2D tmp_price_500;
		
        switch (_price)
        {

            case 1000:
                tmp_price_500 = s_price_1000;
                break;
            case 2500:
                tmp_price_500 = s_price_2500;
                break;
            case 5000:
                tmp_price_500 = s_price_5000;
                break;
            case 7500:
                tmp_price_500 = s_price_7500;
                break;
            case 10000:
                tmp_price_500 = s_price_10000;
                break;
            case 15000:
                tmp_price_500 = s_price_15000;
                break;
            default:
                return null;
        }
		

        GameObject price_prefab_go = (GameObject)Instantiate(s_price_prefab, _pos, Quaternion.identity);

        Renderer renderer_go = (Renderer)price_prefab_go.GetComponentInChildren(typeof(Renderer));

		// Renderer.material gives this instance its own material, so the texture change does not
		// affect other price labels.
		renderer_go.material.SetTexture("_MainTex", tmp_price_500);
		
        return price_prefab_go;
	}
	
	/// <summary>
	/// Calls DropToTrash on every enabled object in the given group.
	/// </summary>
	public static void RemoveGroupObjectToTrash(int _group) {
		int int_count = enabled_object_names.Count;
		for(int i = 0; i<int_count; i+=1) {
			GladeObject tmp_glade_objct = (GladeObject)glade_object_scripts[enabled_object_names[i]];
			if(tmp_glade_objct!=null) {
				if(tmp_glade_objct.group == _group) {
					tmp_glade_objct.DropToTrash();
				}
			}
		}
	}

	/// <summary>
	/// Group 0 is ignored; for other groups it sets temp_hide on every enabled object of that
	/// group.
	/// </summary>
	public static void TemporaryRemoveGroupObject(int _group, bool _hide) {
		if(_group==0) {
			return;
		}
		int int_count = enabled_object_names.Count;
		for(int i = 0; i<int_count; i+=1) {
			GladeObject tmp_glade_objct = (GladeObject)glade_object_scripts[enabled_object_names[i]];
			if(tmp_glade_objct!=null) {
				if(tmp_glade_objct.group == _group) {
					tmp_glade_objct.temp_hide = _hide;
				}
			}
		}
	}

    /// <summary>
    /// The help dialogue, without tips, starts only when fairy.IsFairyInGame() returns true.
    /// </summary>
    private void ProcessPurposeGameHelp()
    {
        if (fairy.IsFairyInGame())
        {
            StartFairy(help_P, help_L, help_D, false);
        }
    }

    private void RemoveArrow1()
    {
        RemoveArrow(created_skip_arrow);
    }

    private void RemoveArrow2()
    {
        RemoveArrow(created_skip_arrow2);
    }

    /// <summary>
    /// For each fade where maximum is less than minimum, maximum is set to the old minimum and
    /// minimum to 0 before playing; for example, max 0 and min 1 becomes max 1 and min 0. It also
    /// stops all particle emission, and a null object is ignored.
    /// </summary>
    private void RemoveArrow(GameObject go)
    {
        if (go != null)
        {
            Component[] grow_scripts = go.GetComponentsInChildren(typeof(FadeObject));
            for (int i = 0; i < grow_scripts.Length; ++i)
            {
                FadeObject fo = (FadeObject)grow_scripts[i];
                if (fo.maximum < fo.minimum)
                {
                    fo.maximum = fo.minimum;
                    fo.minimum = 0;
                    fo.play_automatically = false;
                    fo.Play();
                }
            }

            ParticleEmitter[] dest_script = go.GetComponentsInChildren<ParticleEmitter>();
            foreach (ParticleEmitter cc in dest_script)
            {
                cc.emit = false;
            }
        }

    }

    /// <summary>
    /// The flag makes the skip arrow fade at most once; this method also serves as the dialogue's
    /// close callback.
    /// </summary>
    private void FadeSkipArrow()
    {
        if (skip_flag)
        {
            skip_flag = false;
            RemoveArrow1();
        }
    }

   

    private void FadeTrashbinArrow()
    {
        if (trashbin_flag)
        {
            trashbin_flag = false;
            RemoveArrow2();
        }
    }

    /// <summary>
    /// Fades the trash-bin arrow first, then spawns the skip arrow at a fixed world position with
    /// no fade delay.
    /// </summary>
    private void ShowArrowForSkipButton()
    {
        skip_flag = true;
        FadeTrashbinArrow();

        Vector3 position = new Vector3(330f, 510f, 650f);

        created_skip_arrow = (GameObject)Instantiate(arrow, position, Quaternion.identity);

        dialogue_script.func_close = FadeSkipArrow;

        FadeObject fade_script = created_skip_arrow.GetComponentInChildren<FadeObject>();
        if (fade_script != null)
        {
            fade_script.delay_before_start = 0f;
        }

		// Translate uses the button's local space by default, moving it 250 units along its own z.
		button_exit.transform.Translate(new Vector3(0f,0f,250f));
    }

    /// <summary>
    /// The round arrow's fades all start after a 1-second delay.
    /// </summary>
    private void ShowArrowForTrashbin()
    {
        trashbin_flag = true;
        Vector3 position = new Vector3(156f, -175f, -144f);

        created_skip_arrow2 = (GameObject)Instantiate(arrow_round, position, Quaternion.identity);

        FadeObject[] fade_script_array = created_skip_arrow2.GetComponentsInChildren<FadeObject>();
        foreach (FadeObject fs in fade_script_array)
        {
            fs.delay_before_start = 1f;
        }
        
    }
	
	
    /// <summary>
    /// Sends the fairy to the off-screen rest point and closes any open dialogue.
    /// </summary>
    private void RemoveFairy0()
    {
        if (fairy != null)
        {
            fairy.ComeOut();
            Vector3 pos = GetFairyPos();
            fairy.pos_after_come_out = pos;

            dialogue_script.CloseDialogue();
        }
    }

	/// <summary>
	/// finish_started stops further exit handling and mouse tracking; the scene change waits 1
	/// second when a fairy exists and 0.5 seconds otherwise.
	/// </summary>
	public void GladeFinishGame0() {
		finish_started = true;
		
		RemoveFairy0();
		
		if(fairy!=null) {
			Invoke("GladeFinishGame", 1f);
		} else {
			Invoke("GladeFinishGame", 0.5f);
		}
	}
	
	/// <summary>
	/// Skips entries whose button has already been destroyed.
	/// </summary>
	private void DestroyTextures() {
		foreach(GladeButton tmp_script in glade_button_scripts) {
			if(tmp_script!=null) {
				tmp_script.DestroyTextures();
			}
		}
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;

public class MegaGUI : MonoBehaviour {

	#region setseason code
	/// <summary>
	/// Clip that SetSummerMusicClip swaps into the menu music when a summer splash is chosen.
	/// </summary>
	public AudioClip summer_music;
	/// <summary>
	/// Parent under which SetSummerMusicClip looks for the spawned music prefab; if this or
	/// summer_music is unassigned, the swap is skipped with a log.
	/// </summary>
	public MusicControl summer_music_control;
	
	/// <summary>
	/// Backdrop textures that the matching SetSeason method puts on the menu window collider's
	/// material, one per splash variant.
	/// </summary>
	public Texture blur_texture_winter;
	public Texture blur_texture_summer;
	public Texture blur_texture_winter_with_woman;
	public Texture blur_texture_summer_with_woman;
	/// <summary>
	/// Parent that UpdateSeason attaches each newly cloned splash to.
	/// </summary>
	public Transform root_holder;
	/// <summary>
	/// The splash instance now in the scene; each SetSeason call destroys it and stores the new
	/// clone here, so UpdateSeason and UpdateButtons read the newest one.
	/// </summary>
	public GameObject elka_to_delete;
	/// <summary>
	/// Splash prefabs cloned by the four SetSeason methods; each must carry a SeasonButtonHolder
	/// for UpdateButtons to rebind the menu buttons.
	/// </summary>
	public GameObject elka_winter;
	public GameObject elka_summer;
	public GameObject elka_winter_with_woman;
	public GameObject elka_summer_with_woman;
	/// <summary>
	/// Puts summer_music on the AudioSource of the 'music' child of the spawned menu-music prefab
	/// and starts it. The summer SetSeason methods run it through Invoke 0.25 s later; if either
	/// child is not found by then, it logs and leaves the music as it was.
	/// </summary>
	private void SetSummerMusicClip() //dirty huck
	{
		if (
			summer_music_control==null || 
			summer_music==null
			)
		{
			Debug.Log("summer music OR summer music control: is null");
			return;		
		}
	
		// Find matches the name Unity gives an instantiated prefab clone, so the prefab's name and
		// the "(Clone)" suffix must both match.
		Transform t = summer_music_control.transform.Find("pf_music_for_menu(Clone)");
		if (t != null)
		{
			Transform t2 = t.Find("music");
			if (t2 != null)
			{
				t2.audio.clip = summer_music;
				t2.audio.Play();
			}
			else
			{
				Debug.Log("prefab2 not found!");
			}
		}
		else
		{
			Debug.Log("prefab1 not found!");
		}
	}
	/// <summary>
	/// Each SetSeason method keeps the same order: backdrop texture, destroy the old splash, clone
	/// the new one, then UpdateSeason, which needs elka_to_delete to already hold the new clone.
	/// </summary>
	void SetSeasonWinterWithWoman()
	{
		
		menu_window_collider_go.renderer.material.mainTexture = blur_texture_winter_with_woman;	
		
		// Unity's Destroy takes effect at the end of the frame, but elka_to_delete is reassigned
		// right away, so UpdateButtons reads the new splash, not the dying one.
		Destroy(elka_to_delete);
		elka_to_delete = (GameObject)Instantiate(elka_winter_with_woman);
		
		UpdateSeason();
		
		Debug.Log("change splash season to winter with woman!");
	}
	
	void SetSeasonSummerWithWoman()
	{
		menu_window_collider_go.renderer.material.mainTexture = blur_texture_summer_with_woman;
		
		Destroy(elka_to_delete);
		elka_to_delete = (GameObject)Instantiate(elka_summer_with_woman);
		
		UpdateSeason();
		
		// Only the two summer variants change the music; the winter ones keep the track the scene
		// started with.
		Invoke("SetSummerMusicClip",0.25f);
		
		Debug.Log("change splash season to winter with woman!");
	}
	
	void SetSeasonWinter()
	{
		
		menu_window_collider_go.renderer.material.mainTexture = blur_texture_winter;
		
		Destroy(elka_to_delete);
		elka_to_delete = (GameObject)Instantiate(elka_winter);
		
		UpdateSeason();
				
		Debug.Log("change splash season to winter!");
	}
	
	void SetSeasonSummer()
	{		
		menu_window_collider_go.renderer.material.mainTexture = blur_texture_summer;	
		
		Destroy(elka_to_delete);
		elka_to_delete = (GameObject)Instantiate(elka_summer);
		
		UpdateSeason();
		
		Invoke("SetSummerMusicClip",0.25f);
		
		Debug.Log("change splash season to summer!");
	}
	
	/// <summary>
	/// Parents the new splash under root_holder and makes it the splash_go that the mode changes
	/// hide and show. It then rebinds the menu buttons to the ones the new splash carries.
	/// </summary>
	void UpdateSeason()
	{		
		elka_to_delete.transform.parent = root_holder;
		
		splash_go = elka_to_delete;
		
		UpdateButtons();
	}
	
	/// <summary>
	/// Menu button objects by slot. Start builds button3d_scripts from it and UpdateButtons
	/// overwrites slots from the splash. Other code reads fixed slots (6, 9, 10, 12, 13, 14, 15),
	/// so the slot order matters.
	/// </summary>
	public GameObject[] button3d_gos;
	/// <summary>
	/// Copies the splash's SeasonButtonHolder list into button3d_gos and button3d_scripts from slot
	/// 0 up; slots past the holder's length keep their earlier contents. button3d_scripts must
	/// already exist, which Start arranges by building it before ChangeSplashSeason. Slot 3 also
	/// becomes tr_newgame_button, which SetNewGameButton retextures.
	/// </summary>
	void UpdateButtons()
	{
		SeasonButtonHolder sbh = elka_to_delete.GetComponent<SeasonButtonHolder>();
		if (sbh != null)
		{
			for (int i=0; i<sbh.buttons.Length; i++)
			{
				button3d_gos[i] = sbh.buttons[i];
				if (sbh.buttons[i] != null)
				{
					button3d_scripts[i] = sbh.buttons[i].GetComponent<UIControl3D>();
				}
				else
				{
					Debug.Log("sbh.buttons["+i+"] null!");
				}
				// Slot 3 is read without the null test above, so the holder must supply a button
				// in that slot.
				if (i==3)
				{
					tr_newgame_button = sbh.buttons[i].transform;
				}
			}
		}
		else
		{
			Debug.Log("snh null!");
		}
	}
	
	/// <summary>
	/// Chooses the splash from the saved last easy level: below 1 gives winter with woman, 1 to 19
	/// winter, 20 to 34 summer with woman, 35 and above summer. For example, 20 fails the first two
	/// tests and meets the third, so SetSeasonSummerWithWoman runs and also switches the music.
	/// </summary>
	void ChangeSplashSeason()
	{
		int last_lev_easy = InsertHighScore.GetLastLevelEasy();
		
		if (last_lev_easy < 1)
		{
			SetSeasonWinterWithWoman();
		}
		else 
		if (last_lev_easy < 20)
		{
			SetSeasonWinter();	
		}
		else 
		if (last_lev_easy >= 20 && last_lev_easy < 35)
		{
			SetSeasonSummerWithWoman();
		}
		else
		{
			SetSeasonSummer();	
		}
	}
	#endregion
	#region Big Broadcaster GOs
	
	public static void ToggleTrail(bool state_on)
	{
		if (I!=null && I.mouse_trail != null)
		{
			I.mouse_trail.enabled = state_on;
		}
	}
	#endregion
	
	#region new items
	/// <summary>
	/// Tuning for the "new items" text animation in StartGladeButtonEffects; the values below are
	/// handed straight to TextEffects methods, which define their meaning.
	/// </summary>
	public float alpha_ratio = 0.2f;
	public float new_item_sideoffset_power = 200;
	public float new_item_flytime = 2f;
	public AnimationCurve new_item_side_offset_curve;
	public AnimationCurve new_item_offset_in_curve;
	public AnimationCurve new_item_offset_out_curve;
	public float new_item_offsetpower_in_curve = 500;
	public float new_item_offsetpower_out_curve = 500;
	public float new_item_delay = 2f;
	public bool new_item_use_razlet;
	public float new_item_start_delay = 1f;
	public float new_item_in_time = 1.5f;
	public float new_item_out_time = 1f;
	public Material new_item_mat_template;
	public GameObject new_item_particle_template;
	public AnimationCurve new_item_flyoffset_curve;
	public bool new_item_flyoffset_use_easing = false;
	public EasingCurves.EaseType new_item_flyoffset_easetype;
	public Transform gfont_new_items_available;
	/// <summary>
	/// Added to the text object for one run of the effect and destroyed after the fly-off.
	/// LaunchGame stops its coroutines if it still exists.
	/// </summary>
	TextEffects text_effects;
	
	public Transform glade_tutorial_button;
	public Texture2D glade_button_disable_tx;
	/// <summary>
	/// Pause before the glow starts; it is passed through Mathf.Abs, so a negative value behaves
	/// like its absolute value.
	/// </summary>
	float glade_button_glow_delay = 0.1f;
	public float glade_glow_appear_time = 2f;
	float glade_button_particle_fx_delay;
	public GameObject glade_button_boom_fx;
	public ParticleEmitter glade_button_particle_fx;
	public GameObject glade_button_glow_go;
	
	/// <summary>
	/// Coroutine started by CheckGladeButton. flag tells whether the glade button stays enabled,
	/// flag2 whether there are new glade items, and the last two whether the letter animation runs.
	/// With flag2 set it can play the text sequence (fade letters in, hold, fade out, fly them to
	/// the glade button), then fades the button glow in. After a 0.75 s pause, if flag is false, it
	/// hides the "C" child and puts the disabled texture on "N".
	/// </summary>
	IEnumerator StartGladeButtonEffects(bool flag, bool flag2, bool disable_new_item_text, bool flag_for_text)
	{
		Debug.Log("---start glade buttons effect!");	
		if (flag2)
		{
			if (!disable_new_item_text && flag_for_text)
			{
				Debug.Log("-----SHOW TEXT!!! "+gt.glade_new_items_available);
				// The letter objects are gathered after RewriteText, so they match the new string.
				gfont_new_items_available.GetComponent<GText>().RewriteText(gt.glade_new_items_available);
				text_effects = gfont_new_items_available.gameObject.AddComponent<TextEffects>();
				text_effects.alpha_ratio = alpha_ratio;
				
				Renderer[] letterz = gfont_new_items_available.transform.GetComponentsInChildren<Renderer>();
				
				// All letters start at alpha 0 so the tween-in begins from invisible;
				// renderer.material gives each renderer its own material instance, leaving the
				// shared asset alone.
				for (int i=0; i<letterz.Length; i++)
				{
					Color tmpc = letterz[i].material.color;
					tmpc.a = 0f;
					letterz[i].material.color = tmpc;	
				}
				
				yield return new WaitForSeconds(new_item_start_delay);
				
				Transform[] letterzt = gfont_new_items_available.GetComponentsInChildren<Transform>();
				
				// new_item_mat was cloned in Start with alpha 0, so the effect fades from a
				// transparent material.
				text_effects.InitEffectsData(letterzt, new_item_offsetpower_in_curve, new_item_offsetpower_out_curve, new_item_mat, false, false);
				
				// Yielding on StartCoroutine waits for the whole tween-in before the glade
				// button's particles start.
				yield return StartCoroutine
					(
					text_effects.EffectTweenIn
						(
							letterzt, 
							new_item_in_time, 
							new_item_offset_in_curve, 
							new_item_side_offset_curve,
							new_item_sideoffset_power,
							new_item_particle_template,
							false							
						)
					);
				glade_button_particle_fx.emit = true;				
				yield return new WaitForSeconds(new_item_delay);				
				
				yield return StartCoroutine
					(
					text_effects.EffectTweenOut
						(
							letterzt, 
							new_item_out_time, 
							new_item_use_razlet, 
							new_item_offset_out_curve
						)
					);
				
				bool split_flag = false;
				
				// Fixed bounds passed with the glade button as target when TextEffects computes
				// the fly paths for the letters.
				Vector2 wmin = new Vector2(75f,25f);
				Vector2 wmax = new Vector2(175f, 135f);
				
				List<Vector3[]> points_new = text_effects.GetPointListForSequentialUletLeft(glade_tutorial_button, letterzt, split_flag, wmin, wmax);
				
				yield return StartCoroutine
					(
					text_effects.EffectSequentialUletBukovok		
						(
							points_new, 
							points_new, 
							split_flag,
							letterzt, 
							new_item_flytime, 
							new_item_flyoffset_curve,
							glade_tutorial_button, 
							new_item_particle_template,
							new_item_flyoffset_easetype,
							new_item_flyoffset_use_easing,
							false
						)
					);
				// Removing the component lets the next call add a fresh one; the field then
				// compares equal to null, so LaunchGame skips it.
				Destroy(text_effects);
			}
			yield return new WaitForSeconds(Mathf.Abs(glade_button_glow_delay));
			// The tint starts at alpha 0 before the renderer is enabled, so the glow does not
			// flash at its old tint.
			Color col = glade_button_glow_go.renderer.material.GetColor("_TintColor");
			col.a = 0f;
			glade_button_glow_go.renderer.material.SetColor("_TintColor",col);
			glade_button_glow_go.renderer.enabled = true;
			glade_button_glow_go.animation.Play();
			sound_control.PlaySound("button_press", Vector3.zero, null);
			if (glade_button_boom_fx!=null)
			{
				Instantiate(glade_button_boom_fx, glade_button_glow_go.transform.position, Quaternion.identity);	
			}
			// Linear fade of the tint alpha from 0 to 0.376 over glade_glow_appear_time; with the
			// default 2 s, after 1 s the alpha is 0.188. The loop ends before t reaches the end,
			// so the last value set is just under 0.376.
			float t = 0f;
			while (t < glade_glow_appear_time)
			{
				col.a = Mathf.Lerp(0f, 0.376f, t/glade_glow_appear_time);
				glade_button_glow_go.renderer.material.SetColor("_TintColor",col);
				yield return null;
				t += Time.deltaTime;
			}
		}
		
		yield return new WaitForSeconds(0.75f);
		
		// Runs whether or not the effects played, so a glade button with nothing shown is disabled
		// after the pause.
		if (!flag)
		{
			Debug.Log("$b disable");
			glade_button_glow_go.transform.parent.Find("C").gameObject.SetActiveRecursively(false);
			glade_button_glow_go.transform.parent.Find("N").gameObject.renderer.material.mainTexture = glade_button_disable_tx;
		}
		
		yield return null;
	}
	#endregion
	
	#region text effect parameters
	public Texture2D minigame_flag_texture_n;
	public Texture2D minigame_flag_texture_h;
	public Texture2D minigame_flag_texture_p;
	public Texture2D minigame_flag_star_texture_n;
	public Texture2D minigame_flag_star_texture_h;
	public Texture2D minigame_flag_star_texture_p;
	public float minigame_flag_scale_modifier = 1.5f;
	public bool draw_gizmos = true;
	#endregion
	#region tutorial for mapmenu
	
	public float panel_arrow_position_x = 0;
	public float panel_arrow_position_y = 0;
	
	private Rect panel_comment_rect;
	private Rect panel_arrow_rect;
	
	public int panel_arrow_oscillation_amplitude = 2500;
	public int panel_arrow_oscillation_speed = 10;
	
	#endregion
	public Texture2D tx_biglogo;
	
	public GUISkin fairy_gui_skin;
	
	#region windows, sizes
	/// <summary>
	/// Base size of the three movable windows built in RecalculateWindowRect, each centred on its
	/// target's screen point.
	/// </summary>
	float window_width = 623;
	float window_height = 417;
	
	public float are_you_sure_window_width = 200;
	
	public float are_you_sure_window_height = 150;
	
	public float short_button_width = 139;
	
	public float short_button_height = 67;
	
	public float panel_comment_width = 150.0f;
	public float panel_comment_height = 150.0f;
	
	public float panel_comment_position_x = 500.0f;
	public float panel_comment_position_y = 400.0f;
	public float panel_arrow_width = 30.0f;
	public float panel_arrow_height = 70.0f;
	public float box_width = 60;
	public float box_height = 150;
	#endregion
	
	public float button_width = 139;
	
	public float button_height = 67;
	
	public float speed_show = 1.0f;
	
	public float speed_hide = 1.0f;
	
	#region Options GUI
	public bool fullscreen_toggle = true;
	public bool showtips_toggle = true;
	
	private bool old_fullscreen_toggle = true;
	#endregion
	#region HelpGUI

	/// <summary>
	/// Layout rects for the help pages, indexed by the rect id argument of HelpPicture and
	/// HelpText.
	/// </summary>
	public Rect[] help_pic_rects = new Rect[30];
	
	public Rect[] help_text_rects = new Rect[30];

	string help_pic_style_name = "label2";
	
	#endregion
	
	[SerializeField]
	float black_screen_speed_appear = 5f;
	[SerializeField]
	float black_screen_speed_disappear = 0.5f;
	
	#region GUI functions

	string[] rewards_window_magic_names = { "chaine", "bomb", "rainbow", "rockets", "dynamite" };
	
	string[] artefacts_window_bonuses_names = { "chaine", "bomb", "teleport", "tainik", "earthquake", "impulse", "fireball", "clone" };
	
	bool rewards_window_enabled;
	bool rewards_window_show;
	
	bool rewards_menu_mode = true;
	
	bool artefacts_window_enabled;
	bool artefacts_window_show;
	
	bool are_you_sure_window_show;
	
	Rect are_you_sure_window_rect;
	
	bool are_you_sure_window_enabled;
	
	string are_you_sure_message;
	float type_in_your_name_window_textfield_width = 250f;
	bool type_in_your_name_window_enabled;
	bool type_in_your_name_window_show = false;
	
	bool welcome_type_in_your_name_mode;
	
	bool creating_new_player;

	/// <summary>
	/// Maximum profile name length; DoTypeInYourNameWindow cuts the field to it on each GUI pass,
	/// and Start cuts the default account name to the same 6 characters.
	/// </summary>
	int name_length_limit = 6;
	
	/// <summary>
	/// Fixed positions, inside the profile window, of its OK and New buttons.
	/// </summary>
	Rect change_players_ok_rect = new Rect(300f, 328f, 153f, 49f);
	
	Rect change_players_new_rect = new Rect(155f, 328f, 153f, 49f);
	
	Vector2 profile_window_scroll_position;
	
	bool profile_window_show = false;
	
	bool profile_window_enabled;
	
	string profile_text_field_string;
	
	int profile_toolbar_int = 0;
	
	/// <summary>
	/// Active profile name. Being static, it keeps its value across scene loads; it is written back
	/// through InsertHighScore.SetLastActivePlayer when the player changes.
	/// </summary>
	public static string current_player;
	
	/// <summary>
	/// Index of current_player in player_list; the profile window draws that slot as selected.
	/// </summary>
	static int current_player_num;
	
	/// <summary>
	/// In-memory copy of the saved profile names. Start rebuilds it from InsertHighScore, and
	/// AddPlayer and RemovePlayerProfile change it together with the stored list.
	/// </summary>
	static ArrayList player_list = new ArrayList();
	
	#endregion
	
	/// <summary>
	/// Delay, applied through Invoke, before the map play, intro, outro and glade buttons act.
	/// </summary>
	private float map_play_unpress_timeout = 0.2f;
	/// <summary>
	/// Copied into the static cheat_mode in Start. With cheat mode on, CheckArtRewButtonStates
	/// enables both the artefacts and rewards buttons, and Play goes to the map regardless of
	/// progress.
	/// </summary>
	public bool cheat_mode_on = true;
	bool enter_your_name_flag = false;
	bool type_in_your_name_flag = false;
	bool show_validator = false;
	string validator_message;
	Rect hello_user_label_rect = new Rect(-17, -13, 300, 100);
	
	#region fade Texture
	/// <summary>
	/// LaunchGame sets it to 0, and OnGUI finishes a pending launch only while it equals 0.
	/// </summary>
	float fade_alpha = 1f;
	/// <summary>
	/// Seconds copied into cur_fade_pause by each ChangeTo*Mode; while that counts down, OnGUI
	/// keeps show_level false.
	/// </summary>
	float fade_pause = 1f;
	#endregion
	/// <summary>
	/// Coin total read when the buy dialog opens; BuyLevelAreYouSureYes subtracts the price and
	/// saves the result.
	/// </summary>
	int budget;	
	
	/// <summary>
	/// Replay target read by LaunchLevelReplay; -2 for both pack and level selects a fixed
	/// hidden-object replay instead of a regular level.
	/// </summary>
	public static int pack_to_replay;
	public static int level_to_replay;
	
	#region buy level
	
	/// <summary>
	/// State of the map flag whose level is offered for purchase, set through these properties
	/// before BuyLevelAreYouSureShow and read when the purchase is confirmed.
	/// </summary>
	Transform t_flag_;
	public Transform t_flag{
		get{ return t_flag_;	}
		set{ t_flag_ = value; }
	}
	
	MapFlagLogic t_mf_;
	public MapFlagLogic t_mf{
		get{ return t_mf_;	}
		set{ t_mf_ = value; }
	}
	
	int t_levid_;
	public int t_levid{
		get{ return t_levid_;	}
		set{ t_levid_ = value; }
	}
	
	int t_packid_;
	public int t_packid{
		get{ return t_packid_;	}
		set{ t_packid_ = value; }
	}
	int t_price_;
	public int t_price{
		get{ return t_price_;	}
		set{ t_price_ = value; }
	}
	
	/// <summary>
	/// Coin display; RewriteCoins sends it "_OnEnable" after a purchase so it shows the new total.
	/// </summary>
	public GameObject t_coinz;
	
	#endregion
	bool show_level = true;
	
	int player_id_to_delete;	
	public GUIText gui_text1;

	int button3d_quantity;	
	#region Game Functions
	// Menu Game mode
	bool game_gui_show = false;
	public Material text_mat;
	
	Component[] button_components;
	
	CircleButtonStyle[] buttons;
	
	Component button_component0;
	
	CircleButtonStyle buttons0;
	
	CircleButtonStyle buttons1;
	
	/// <summary>
	/// UIControl3D components in the same slots as button3d_gos; ShowMainMenuPage polls them each
	/// frame.
	/// </summary>
	UIControl3D[] button3d_scripts;
	
	GameObject maine_map_go;
	/// <summary>
	/// -1 means not yet captured; OnGUI records the music and listener volumes once, at the first
	/// screen switch.
	/// </summary>
	float save_sound_volume = -1;
	float save_music_volume = -1;
	FadeObjectWithChildren map_fader;
	
	Transform maine_map_map_go;
	
	#region FixScreenPos
	/// <summary>
	/// FadeObject3 on the menu backdrop, found in Start or on first use by the show and hide
	/// helpers.
	/// </summary>
	FadeObject3 collider_logic;
	
	/// <summary>
	/// Default name offered at first launch: the OS account name without its domain part, cut to 6
	/// characters.
	/// </summary>
	public static string user_name;
	
	#region HighScores GUI
	
	InsertHighScore hs;
	
	public Rect HS_button_rect = new Rect(100, 200, 133, 49);
	#endregion
	#endregion
	#endregion
	
	#region Map mode
	Transform map_left_go;
	Transform map_right_go;
	
	GameObject artefacts_go;
	GameObject rewards_go;
	#endregion
	
	#region AreYouSure Callback
	
	//this is a reference to the current callback function
	protected delegate void FuncDelegate ();  

	/// <summary>
	/// Action for the yes/no window's Yes button; AreYouSureReset clears both delegates after a
	/// non-null one has run.
	/// </summary>
	protected FuncDelegate func_yes;

	protected FuncDelegate func_cancel;
	
	/// <summary>
	/// Run once right after ChangeToMapMode in OnGUI and then cleared; the exit paths use it to
	/// deactivate the layer that was just left.
	/// </summary>
	protected FuncDelegate func_change_menu;
	#endregion
	
	/// <summary>
	/// Set while the sound slider differs from old_sound_volume; Update then plays a sample sound
	/// when the mouse button is released.
	/// </summary>
	bool boom_click = false;
	#region animation/sound stuff
	
	public static SoundControl sound_control;
	
	GameObject flag_go;	
	#endregion
	
	/// <summary>
	/// Launch handshake. LaunchGame sets show_loading and returns while can_lunch is false. OnGUI
	/// counts pause_loading down, and once it is below 0 with fade_alpha at 0 it sets can_lunch and
	/// calls LaunchGame again, which loads the scene.
	/// </summary>
	bool show_loading = false;	
	bool can_lunch = false;
	public float pause_after_fade;
	float pause_loading;
	bool buy_level = false;
	
	/// <summary>
	/// Cleared by FadeScreen. OnGUI sets it again when it applies the pending mode change, so each
	/// fade applies the change once, as soon as SceneManager allows it.
	/// </summary>
	bool switched_screens = false;
	
	#region level to level transfer
	/// <summary>
	/// Map flags of the last reached level and the one before it, found in ChangeToMapMode and used
	/// by the fairy rally.
	/// </summary>
	public static Transform last_level_transform;
	public static Transform prelast_level_transform;
	#endregion

	#region arrow at start up 
	DialogueScript dialogue_script;
	public Material new_item_mat;
	GladeData glade_data;
	#endregion
	
	GameObject gfont_username_go;
	GText gfh;
	
	#region Language
	public LanguageManager language_manager;
	#endregion
	int focus_counter = 0;
	bool map_shown = false;
	
	float mx;
	
	bool yesno_mode = false;
	
	public bool YesNoMode
	{
		get{ return yesno_mode; }
	}
	#region menu arrames
	
	GameObject flag_orange;
	int level_progress;
	
	#endregion
	
	#region windows
	bool arrow_show = false;	
	/// <summary>
	/// Seconds since the last ShowMenu. Update clears the window flags only after more than 1 s
	/// with the windows off screen.
	/// </summary>
	float ui_timer;
	bool need_show_arrow = false;
	
	/// <summary>
	/// Rebuilds the window rects around the screen points that UpdateScreenPosition stores in
	/// func_rect, func_rect_2 and func_rect_3. With window_width 623 and a target at x = 512,
	/// windowRect.x = 512 - 311.5 = 200.5. windowRect_4 and windowRect_5 use fixed 1024x768 and
	/// 623x536 sizes around the first target. Calling it replaces any position GUILayout.Window
	/// returned.
	/// </summary>
	void RecalculateWindowRect()
	{
		windowRect = new Rect
			(
				- window_width * 0.5f + func_rect.x,
				- window_height * 0.5f + func_rect.y,
				window_width,
				window_height
			);
		windowRect_2 = new Rect
			(
				- window_width * 0.5f + func_rect_2.x,
				- window_height * 0.5f + func_rect_2.y,
				window_width,
				window_height
			);
		windowRect_3 = new Rect
			(
				- window_width * 0.5f + func_rect_3.x,
				- window_height * 0.5f + func_rect_3.y,
				window_width,
				window_height
			);
		windowRect_4 = new Rect
			(
				-1024 * 0.5f + func_rect.x,
				-768 * 0.5f + func_rect.y,
				1024,
				768
			);
		windowRect_5 = new Rect
			(
				-623 * 0.5f + func_rect.x,
				-536 * 0.5f + func_rect.y,
				623,
				536
			);
	}
	
	/// <summary>
	/// Clears the show flags of the OnGUI windows. ShowMenu calls it first, so callers must set the
	/// flag they want after calling ShowMenu.
	/// </summary>
	public void ResetGUI()
	{
		briefing_window_show = false;
		options_window_show = false;
		help_window_show = false;
		are_you_sure_window_show = false;
		highscores_window_show = false;
		profile_window_show = false;
		rewards_window_show = false;
		type_in_your_name_window_show = false;
		nomoney_window_show = false;
	}
	
	/// <summary>
	/// Opens a window frame: plays the sound, clears the window flags and cross-fades the 3D frame
	/// t to "Take 001". It can also fade the backdrop in. A null frame does nothing at all.
	/// </summary>
	public void ShowMenu(Transform t, bool blur)
	{
		if (t == null)
		{
			return;	
		}
		
		sound_control.PlaySound("window_show", Vector3.zero, t);
		
		ResetGUI();
		
		t.animation.CrossFade("Take 001");
		
		if (blur)ShowMenuWindowCollider();

		// Restarting the timer keeps Update from clearing the flags while the frame is still
		// animating in from off screen.
		ui_timer = 0f;
	}
	
	public void ShowMenu(Transform t)
	{
		ShowMenu(t, true);
	}
	
	/// <summary>
	/// Plays "Take 002" on the frame and can fade the backdrop out. Window flags stay set, so the
	/// window keeps drawing until Update finds it off screen; tt records the last frame hidden.
	/// </summary>
	public void HideMenu(Transform t, bool blur)
	{
		if (t == null)
		{
			return;	
		}
		
		sound_control.PlaySound("window_hide", Vector3.zero, t);
		
		t.animation.CrossFade("Take 002");
		
		if (blur)HideMenuWindowCollider();
		
		tt = t;
	}
	
	public void HideMenu(Transform t)
	{
		HideMenu(t, true);
	}
	#endregion
	
	#region replay
	
	#region check if flag shuld be blue
	
	/// <summary>
	/// Scene names returned by the minigame setters and handed to SceneManager.LoadLevel.
	/// </summary>
	static string finddif 		= "_FindDiff";
	static string findobject 	= "_FindObject";
	static string frog 			= "_Frog";
	static string glowworm 		= "_Glowworm";
	static string hidden 		= "_Hidden";
	static string mail 			= "_Mail";
	static string match2 		= "_Match2";
	static string sokoban 		= "_SokoBan";
	
	/// <summary>
	/// Each Set* minigame helper returns its scene name. When on is true, it also writes the
	/// minigame number, difficulty_mode and the tutorial_/win_ (and for some, lose_) P, L and D
	/// values into GenericMinigameLogic statics. With on false it only returns the name. Helpers
	/// that skip lose_* leave the values from whatever set them before.
	/// </summary>
	static string SetGlowworm1(bool on = true)
	{
		string to_set = glowworm;
		
		if (on)
		{
			MainGlowworm.minigameNumber = 1;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 4;
			
			GenericMinigameLogic.tutorial_D = 2;
			GenericMinigameLogic.win_D		= 4;
		}
		
		return to_set;
	}
	
	static string SetFindobject1(bool on = true)
	{
		string to_set = findobject;
		
		if (on)
		{
			FindObject.minigameNumber = 1;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 5;
			
			GenericMinigameLogic.tutorial_D = 3;
			GenericMinigameLogic.win_D		= 5;
		}
		
		return to_set;
	}
	
	static string SetFinddif1(bool on = true)
	{
		string to_set = finddif;
		
		if (on)
		{
			FindDifferencesLogic.number_photo = 2;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 6;
			
			GenericMinigameLogic.tutorial_D = 5;
			GenericMinigameLogic.win_D		= 6;
		}
		
		return to_set;
	}
	
	static string SetHidden2(bool on = true)
	{
		string to_set = hidden;
		
		if (on)
		{
			Hidden.minigameNumber = 2;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 7;
			
			GenericMinigameLogic.tutorial_D = 3;
			GenericMinigameLogic.win_D		= 5;
			GenericMinigameLogic.lose_D		= 6;
		}
		
		return to_set;
	}
	
	static string SetMail1(bool on = true)
	{
		string to_set = mail;
		
		if (on)
		{
			MailManager.minigameNumber = 1;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 8;
			
			GenericMinigameLogic.tutorial_D = 2;
			GenericMinigameLogic.win_D		= 4;
		}
		
		return to_set;
	}
	
	static string SetFrogs1(bool on = true)
	{
		string to_set = frog;
		
		if (on)
		{
			CameraPipe.minigameNumber = 1;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
			
			GenericMinigameLogic.lose_P = GenericMinigameLogic.win_P = GenericMinigameLogic.tutorial_P = 1;
			
			GenericMinigameLogic.lose_L = GenericMinigameLogic.win_L = GenericMinigameLogic.tutorial_L = 10;
			
			GenericMinigameLogic.tutorial_D = 2;
			GenericMinigameLogic.win_D		= 3;
			GenericMinigameLogic.lose_D		= 4;
		}
		
		return to_set;
	}
	
	static string SetHidden3(bool on = true)
	{
		string to_set = hidden;
		
		if (on)
		{
			Hidden.minigameNumber = 3;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
			
			GenericMinigameLogic.lose_P = GenericMinigameLogic.win_P = GenericMinigameLogic.tutorial_P = 1;
			
			GenericMinigameLogic.lose_L = GenericMinigameLogic.win_L = GenericMinigameLogic.tutorial_L = 7;
			
			GenericMinigameLogic.tutorial_D = 3;
			GenericMinigameLogic.win_D		= 5;
			GenericMinigameLogic.lose_D		= 7;
		}
		
		return to_set;
	}
	
	static string SetFindobject2(bool on = true)
	{
		string to_set = findobject;
		
		if (on)
		{
			FindObject.minigameNumber = 2;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 5;
			
			GenericMinigameLogic.tutorial_D = 6;
			GenericMinigameLogic.win_D		= 5;
		}
		
		return to_set;
	}
	
	static string SetMatch2_1(bool on = true)
	{
		string to_set = match2;
		
		if (on)
		{
			CardSelection.minigameNumber = 1;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 9;
			
			GenericMinigameLogic.tutorial_D = 4;
			GenericMinigameLogic.win_D 		= 5;
		}
		
		return to_set;
	}
	
	/// <summary>
	/// Unlike the other setters it returns its own scene name literal rather than one of the shared
	/// statics.
	/// </summary>
	static string SetFrogs2(bool on = true)
	{
		string to_set_ = "_Frog_2";
		
		if (on)
		{
			CameraPipe.minigameNumber = 2;
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
			GenericMinigameLogic.lose_P = GenericMinigameLogic.win_P = GenericMinigameLogic.tutorial_P = 1;
			GenericMinigameLogic.lose_L = GenericMinigameLogic.win_L = GenericMinigameLogic.tutorial_L = 10;
			GenericMinigameLogic.tutorial_D = 2;
			GenericMinigameLogic.win_D		= 5;
			GenericMinigameLogic.lose_D		= 6;
		}
		
		return to_set_;
	}
	
	static string SetMail2(bool on = true)
	{
		string to_set = mail;
		
		if (on)
		{
			MailManager.minigameNumber = 2;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 8;
			
			GenericMinigameLogic.tutorial_D = 3;
			GenericMinigameLogic.win_D 		= 5;
		}
		
		return to_set;
	}
	
	#region setters for intro sequence
	/// <summary>
	/// Sets only the tutorial and win values; unlike the Set* helpers it changes neither
	/// difficulty_mode nor a minigame number, and it returns nothing.
	/// </summary>
	public static void SetHidden0Dialogues()
	{
		GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
		
		GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 3;
		
		GenericMinigameLogic.tutorial_D = 3;
		GenericMinigameLogic.win_D		= 4;
	}
	#endregion
	static string SetSokoban1(bool on = true)
	{
		string to_set = sokoban;
		
		if (on)
		{
			Game.minigameNumber = 1;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
			
			GenericMinigameLogic.lose_P = GenericMinigameLogic.win_P = GenericMinigameLogic.tutorial_P = 2;
			
			GenericMinigameLogic.lose_L = GenericMinigameLogic.win_L = GenericMinigameLogic.tutorial_L = 1;
			
			GenericMinigameLogic.tutorial_D = 2;
			GenericMinigameLogic.win_D 		= 5;
			GenericMinigameLogic.lose_D 	= 6;
		}
		
		return to_set;
	}
	
	static string SetFinddif2(bool on = true)
	{
		string to_set = finddif;
		
		if (on)
		{
			FindDifferencesLogic.number_photo = 1;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
			
			GenericMinigameLogic.tutorial_P = GenericMinigameLogic.win_P	= 1;
			
			GenericMinigameLogic.tutorial_L = GenericMinigameLogic.win_L	= 6;
			
			GenericMinigameLogic.tutorial_D = 5;
			GenericMinigameLogic.win_D		= 7;
		}
		
		return to_set;
	}
	
	static string SetMatch2_2(bool on = true)
	{
		string to_set = match2;
		
		if (on)
		{
			CardSelection.minigameNumber = 2;
			
			GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
			
			GenericMinigameLogic.lose_P = GenericMinigameLogic.win_P = GenericMinigameLogic.tutorial_P = 1;
			
			GenericMinigameLogic.lose_L = GenericMinigameLogic.win_L = GenericMinigameLogic.tutorial_L = 9;
			
			GenericMinigameLogic.tutorial_D = 4;
			GenericMinigameLogic.win_D 		= 6;
			GenericMinigameLogic.lose_D		= 7;
		}
		
		return to_set;
	}
	
	/// <summary>
	/// Maps the level just played to the scene that comes next. level_id is incremented first, so
	/// pack 1, level 2 becomes 3 and selects SetFindobject1, which returns the find-object scene.
	/// Pairs with no minigame fall through to the regular game scene. complex_check is passed on as
	/// the setters' on flag, so false only looks up the name. With SceneManager.survey set, packs 3
	/// to 6 return the promo scene, though a matching setter has already written its statics.
	/// </summary>
	public static string GetNextLevelSceneName(int pack_id, int level_id, bool complex_check = true)
	{
		/*INF: на вход получается текущий уровень, 
	 * нужно вернуть уровень, который будет загружен после текущего. 
	 * Т.е. на вход уровень 2-1, 
	 * на выходе вызывается минигра 3-2*/
		
		level_id++;
		// Scene returned when no minigame is scheduled after this level.
		string nextLevelName = "_Game_scene";
		
		if (pack_id == 1)
		{
			if (level_id == 3)
				nextLevelName = SetFindobject1(complex_check);
			
			if (level_id == 6)
				nextLevelName = SetFrogs1(complex_check);
			
			if (level_id == 9)
				nextLevelName = SetHidden2(complex_check);
		}
		
		if (pack_id == 2)
		{
			if (level_id == 2)
				nextLevelName = SetGlowworm1(complex_check);
			
			if (level_id == 5)
				nextLevelName = SetMail1(complex_check);
			
			if (level_id == 9)
				nextLevelName = SetFinddif1(complex_check);
		}
		
		if (pack_id == 3)
		{
			if (level_id == 5)
				nextLevelName = SetHidden3(complex_check);
			
			if (level_id == 10)
				nextLevelName = SetMatch2_1(complex_check);
		}
		
		if (pack_id == 4)
		{
			if (level_id == 5)
				nextLevelName = SetFindobject2(complex_check);
			
			if (level_id == 9)
				nextLevelName = SetSokoban1(complex_check);
		}
		
		if (pack_id == 5)
		{
			if (level_id == 5)
				nextLevelName = SetMail2(complex_check);
			
			if (level_id == 10)
				nextLevelName = SetFrogs2(complex_check);
		}
		if (pack_id == 6)
		{
			if (level_id == 5)
				nextLevelName = SetFinddif2(complex_check);
			
			if (level_id == 9)
				nextLevelName = SetMatch2_2(complex_check);
		}
		
		if (SceneManager.survey)
		{
			if (pack_id > 2 && pack_id <= 6)
			{
				nextLevelName = "_Promo";
			}
		}
		
		return nextLevelName;
	}
	
	/// <summary>
	/// Returns true for exactly the (pack, level + 1) pairs that GetNextLevelSceneName sends to a
	/// minigame, without touching any state; the two tables have to be edited together.
	/// </summary>
	public bool CheckIfFlagMustBeBlue(int pack_id, int level_id)
	{
		level_id ++;
		
		bool flag = false;
		
		if (pack_id == 1)
		{
			if (level_id == 3)
				flag = true;
			
			if (level_id == 6)
				flag = true;
			
			if (level_id == 9)
				flag = true;
		}

		if (pack_id == 2)
		{
			if (level_id == 2)
				flag = true;
			
			if (level_id == 5)
				flag = true;
			
			if (level_id == 9)
				flag = true;
		}
		
		if (pack_id == 3)
		{
			if (level_id == 5)
				flag = true;
			
			if (level_id == 10)
				flag = true;
		}
		
		if (pack_id == 4)
		{
			if (level_id == 5)
				flag = true;
			
			if (level_id == 9)
				flag = true;
		}

		if (pack_id == 5)
		{
			if (level_id == 5)
				flag = true;
			
			if (level_id == 10)
				flag = true;
		}

		if (pack_id == 6)
		{
			if (level_id == 5)
				flag = true;
			
			if (level_id == 9)
				flag = true;
		}
		
		return flag;
	}
	
	#endregion
	
	//цвет выводимых GUI
	Color tmp_color;
	
	#region cheat mode
	public static bool cheat_mode = true;
	#endregion
	
	#region General GUI variables
	// Other variables
	bool main_menu_mode = true;
	
	/// <summary>
	/// True while the level map is the active screen. The scroll methods and Escape handling depend
	/// on it; the artefacts and rewards entries clear it.
	/// </summary>
	bool map_mode;
	public TrailRenderer mouse_trail;
	#region OWN variables
	Font tmp_font;
	
	/// <summary>
	/// Static flags set before this scene loads. Start reads them to reopen the map, artefacts or
	/// rewards instead of the splash, and ClearEnteredFlags resets them before a level launches.
	/// </summary>
	public static bool _entered_from_game = false;
	
	public static bool entered_from_game_into_rewards = false;
	public static bool entered_from_game_into_artefacts = false;
	
	public static bool entered_from_game_into_menu = false;
	
	/// <summary>
	/// Start sets it to true when the save has no already-launched flag; Lang then uses it for the
	/// first-run name prompt and the FPS test.
	/// </summary>
	public static bool new_game = true;
	
	public static bool entered_from_game
	{
		get{ return _entered_from_game;	}
		set{ 
			_entered_from_game = value;
		}
	}
	
	public static void ClearEnteredFlags()
	{
		entered_from_game = false;
		entered_from_game_into_artefacts = false;
		entered_from_game_into_rewards = false;
		entered_from_game_into_menu = false;
	}
	
	#region other Volume
	// Save Sound and Music Volumes
	public float sound_volume;
	
	public float old_sound_volume;
	
	public float music_volume;
	#endregion
	
	#region start-up - flower images
	public GameObject splash_menu_layer_go;
	
	/// <summary>
	/// The shown splash: Start finds it by name, then UpdateSeason points it at the seasonal clone;
	/// the mode changes hide and show it.
	/// </summary>
	public GameObject splash_go;
	#endregion
	
	#region AmbientLight stuff
	/// <summary>
	/// Brightness in 0..1 from the options slider; SetAmbientLight scales white ambient light by
	/// it.
	/// </summary>
	static float brightness_value;
	#endregion
	
	public static GameObject rewards_go_;
	
	private InsertHighScore ins;
	#endregion
	
	Transform tt;
	#endregion
	// Options GUI mode
	bool options_window_show = false;
	
	MusicControl music_control;
	
	bool fullscreen_toggle_old;
	
	bool flag_to_change_fullscreen_once = true;
	
	// High Scores GUI mode
	bool highscores_window_show = false;
	
	// Help GUI mode
	int help_window_page = 0;
	
	bool help_window_show = false;
	
	bool help_window_enabled;
	
	public Texture2D[] help_pictures;
	public Texture landenia_logo;
	
	// Briefing GUI mode
	
	bool briefing_window_show = false;
	
	bool briefing_window_enabled;
	
	// Map GUI mode
	bool map_window_show = false;
	
	public Texture2D tx_map = null;
	
	bool nomoney_window_show;
	#endregion
	
	#region screen and window placement
	GameObject glob;
	[System.NonSerialized]
	public GameText gt;
	TextTmp gte;
	FadeGUI fade_gui;
	GUIStyle tmp_style;
	CheckResolutions check_res;
	
	/// <summary>
	/// Only x and y are used: the screen position of target, with y measured from the top, which
	/// RecalculateWindowRect centres windows on.
	/// </summary>
	Rect func_rect;
	Vector3 screen_position;
	public Transform target;
	Rect windowRect;
	Rect windowRect_4;
	Rect windowRect_5;
	
	Rect func_rect_2;
	Vector3 screen_position_2;
	public Transform target_2;
	Rect windowRect_2;
	
	Rect func_rect_3;
	Vector3 screen_position_3;
	public Transform target_3;
	Rect windowRect_3;
	
	/// <summary>
	/// Backdrop behind the windows. Its texture changes with the season and for the glade tutorial,
	/// and Update turns its renderer off while its alpha is below 0.05.
	/// </summary>
	public static GameObject menu_window_collider_go;
	
	/// <summary>
	/// Offsets from windowRect's corner for the controls ShowOptionsWindow draws.
	/// </summary>
	public Vector2 option_button_1_offset = new Vector2(153f, 327f);
	public Vector2 option_button_2_offset = new Vector2(310f, 327f);
	public Vector2 option_title_offset = new Vector2(-3f, 18f);
	public Vector2 option_title_brightness_offset = new Vector2(-50f, -150f);
	public Vector2 option_brightness_offset = new Vector2(193f, 65f);
	public Vector2 option_title_sound_offset = new Vector2(-63f, -100f);
	public Vector2 option_sound_offset = new Vector2(193f, 110f);
	public Vector2 option_title_music_offset = new Vector2(135f, 130f);
	public Vector2 option_music_offset = new Vector2(193f, 160f);
	public Vector2 option_toggle_offset = new Vector2(160f, 195f);
	public Vector2 option_hq_toggle_offset = new Vector2(160f, 255f);
	public Vector2 option_tips_toggle_offset = new Vector2(160f, 285f);
	public Vector2 option_dialogue_toggle_offset = new Vector2(160f, 225f);
	#endregion
	
	#region mode switching
	/// <summary>
	/// Instance set in Awake; static helpers such as ToggleTrail reach the menu through it.
	/// </summary>
	public static MegaGUI I;
	
	/// <summary>
	/// Pending screen changes set by the ProcessPurpose methods and Escape, applied by OnGUI when
	/// the fade reaches its switch point.
	/// </summary>
	bool change_to_artefacts_mode;
	bool change_to_rewards_mode;
	bool change_to_main_mode;
	bool change_to_map_mode;
	float cur_fade_pause;
	Texture fade_texture;
	bool rewards_mode;
	bool artefacts_mode;
	/// <summary>
	/// Main camera position at Start; the ChangeTo*Mode methods move this object, whose own camera
	/// is also checked in Update, to fixed positions relative to it.
	/// </summary>
	Vector3 original_camera_position;
	
	/// <summary>
	/// True while a buy, replay or no-money dialog is open over the map; the map button handlers
	/// return early while it is set.
	/// </summary>
	public static bool mapmenu_mode_on;
	bool play_pressed;
	public static bool watch_intro_again_mode;
	public static bool from_intro_room;
	bool show_glade_loading;
	
	Vector2 scrollViewVector;
	Rect orange_flag_rect;
	
	[HideInInspector]
	public bool can_skip_fade_after_entered_splash = true;
	#endregion
	
	#region map fairy rally
	public GameObject waypoint_map_fairy;
	public GameObject mouse_plane_for_lightfield_fix;
	public GameObject fairy_finish_effect;
	GameObject fairy_fe_tmp;
	public GameObject side_level_explode_effect_;
	public static GameObject side_level_explode_effect;
	/// <summary>
	/// Endpoints of the fairy rally, taken from the two flag positions and raised by 100 units.
	/// </summary>
	Vector3 fairy_rally_start;
	Vector3 fairy_rally_end;
	bool rally_flag;
	float fairy_rally_stop_delay = 3f;
	/// <summary>
	/// Share of the path covered per second in RallyFairy; 0.25 makes the flight last 4 s.
	/// </summary>
	public float fairy_rally_speed = 0.25f;
	#endregion
	
	#region map scrolling and hints
	/// <summary>
	/// Target map position. Update eases the map toward it, and the scroll methods clamp its x to
	/// the range -1525 to 0.
	/// </summary>
	Vector3 tmp_pos;
	float deltapos_x;
	float hint_show_speed = 0.25f;
	float hint_hide_speed = 1f;
	/// <summary>
	/// allow_scroll_on_map switches edge scrolling off (StartFairyForMap4 clears it); allow_scroll
	/// blocks scroll steps while the fairy rally runs.
	/// </summary>
	bool allow_scroll_on_map = true;
	bool allow_scroll = true;
	float _hint_delay = 6f;
	/// <summary>
	/// Step added per scroll call. The target is computed from the map's current position, so
	/// holding the cursor at an edge keeps it one step ahead and Update's easing gives a steady
	/// glide.
	/// </summary>
	public float scrollSpeedX = 200f;
	bool tmp_map_left_flag = true;
	bool tmp_map_right_flag = true;
	/// <summary>
	/// Easing factor per second in Update; with 1 and a 0.02 s frame, the map closes 2% of the
	/// remaining gap that frame.
	/// </summary>
	public float scroll_damping = 1f;
	public float map_arrow_scroll_limit = 50f;
	public string rewards_hint = "Rewards Hint!";
	public string artefacts_hint = "Artefacts Hint!";
	public string map_hint = "Map Hint!";
	public string coins_hint = "Coins Hint!";
	#endregion
	
	#region menu buttons
	public Texture tx_artefacts_n;
	public Texture tx_artefacts_n_disabled;
	public Texture tx_rewards_n;
	public Texture tx_rewards_n_disabled;
	public Transform tr_artefacts_button;
	public Transform tr_rewards_button;
	public Texture tx_continue_n;
	public Texture tx_newgame_n;
	public Transform tr_newgame_button;
	Transform continueButtonN;
	/// <summary>
	/// Backdrop texture for the glade tutorial; Update and ProcessPurposeMapGlade compare the
	/// backdrop's current texture with it to detect that tutorial.
	/// </summary>
	public Texture glade_tutorial_darken_tx;
	#endregion
	
	#region tutorial fairy
	[SerializeField]
	GameObject fairy_prefab;
	[SerializeField]
	GameObject arrow;
	/// <summary>
	/// Tutorial arrow. LoadFairy creates it, the StartFairyForMap methods place it, and RemoveArrow
	/// fades it out without destroying it.
	/// </summary>
	GameObject created_arrow;
	Fairy fairy;
	GameObject created_skip_arrow;
	GameObject created_skip_arrow2;
	/// <summary>
	/// Track whether the first and second artefact-tutorial arrows are still showing, so each is
	/// removed once.
	/// </summary>
	bool skip_flag1;
	bool skip_flag2;
	bool hide_dialog;
	bool dialog_started;
	bool arrow_on_gray_level;
	int last_found_art_id;
	static Dictionary<string, int> ia;
	
	/// <summary>
	/// World position where the first artefact-tutorial arrow spawns.
	/// </summary>
	[HideInInspector]
	public static Vector3 last_art_pos = new Vector3(635f, 1480f, -154f);
	#endregion
	
	#region menu collider
	/// <summary>
	/// Both backdrop helpers activate the object and play its FadeObject3 with a minimum of 0
	/// (here) or 1 (in Show) and a maximum from GetFadeCA. The object stays active either way, and
	/// Update disables its renderer once the alpha drops below 0.05.
	/// </summary>
	void HideMenuWindowCollider()
	{
		if (collider_logic == null)
		{
			collider_logic = menu_window_collider_go.GetComponent(typeof(FadeObject3)) as FadeObject3;
		}
		if (menu_window_collider_go != null)
		{
			menu_window_collider_go.SetActiveRecursively(true);
			if (collider_logic != null)
			{
				collider_logic.minimum = 0f;
				collider_logic.maximum = collider_logic.GetFadeCA();
				collider_logic.Play();
			}
		}
	}
	
	void ShowMenuWindowCollider()
	{
		if (menu_window_collider_go != null)
		{
			menu_window_collider_go.SetActiveRecursively(true);
			if (collider_logic == null)
			{
				collider_logic = menu_window_collider_go.GetComponent(typeof(FadeObject3)) as FadeObject3;
			}
			if (collider_logic != null)
			{
				collider_logic.minimum = 1f;
				collider_logic.maximum = collider_logic.GetFadeCA();
				collider_logic.Play();
			}
			else
			{
				Debug.Log("collider_logic fails");
			}
		}
		else
		{
			Debug.Log("Menu collider not found");
		}
	}
	#endregion
	
	#region window functions
	/// <summary>
	/// Lists the first 8 names and scores from InsertHighScore's static arrays, but only when Start
	/// found an InsertHighScore component; both arrays must hold at least 8 entries.
	/// </summary>
	void DoHighScoresWindow(int windowID)
	{
		GUILayout.Label(gt.highscores_window_text, "windowTitle2");
		if (ins != null)
		{
			for (int i = 0; i < 8; i++)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label((i + 1) + ". " + InsertHighScore.high_scores_names[i]);
				GUILayout.FlexibleSpace();
				GUILayout.Label("" + InsertHighScore.high_scores_values[i]);
				GUILayout.EndHorizontal();
			}
		}
		// Depth is lowered around the button and raised again right after, so the change affects
		// only this control.
		GUI.depth--;
		if (GUI.Button(new Rect(HS_button_rect.x, HS_button_rect.y, HS_button_rect.width, HS_button_rect.height), gt.highscores_window_button_go_text))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target);
			main_menu_mode = true;
		}
		GUI.depth++;
	}
	
	void HelpPicture(int rect_id, int picture_id)
	{
		GUI.Label(help_pic_rects[rect_id], help_pictures[picture_id], help_pic_style_name);
	}
	
	void HelpText(int rect_id, int text_id)
	{
		GUI.Label(help_text_rects[rect_id], gt.help_window_info_text2[text_id]);
	}
	
	void CreditsLine(string role, string person)
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label(role, "windowTitle2");
		GUILayout.FlexibleSpace();
		GUILayout.Label(person);
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Draws help_window_page, which runs from 0 to 12 as "1/13" to "13/13". Pages 0 to 11 pair
	/// picture and text entries by id, and page 11 reuses rects 28 to 30 for content ids 31 to 33.
	/// Page 12 is a credits list. The arrow buttons keep the page within 0..12.
	/// </summary>
	void DoHelpWindow(int windowID)
	{
		if (help_window_page < 13)
		{
			GUILayout.Label(gt.help_window_title_text2[help_window_page], "windowTitle2");
		}
		GUILayout.FlexibleSpace();
		
		switch (help_window_page)
		{
			case 0:
				HelpPicture(0, 0);
				HelpText(0, 0);
				HelpText(1, 1);
				HelpPicture(1, 1);
				break;
			case 1:
				HelpPicture(2, 2);
				HelpPicture(3, 3);
				HelpText(2, 2);
				HelpPicture(4, 4);
				HelpText(3, 3);
				HelpPicture(5, 5);
				HelpText(4, 4);
				break;
			case 2:
				HelpPicture(6, 6);
				HelpPicture(7, 7);
				HelpText(5, 5);
				HelpPicture(8, 8);
				HelpText(6, 6);
				HelpPicture(9, 9);
				HelpText(7, 7);
				break;
			case 3:
				HelpText(8, 8);
				HelpPicture(10, 10);
				HelpText(9, 9);
				HelpPicture(11, 11);
				HelpText(10, 10);
				break;
			case 4:
				HelpText(11, 11);
				HelpPicture(12, 12);
				HelpText(12, 12);
				HelpPicture(13, 13);
				HelpText(13, 13);
				break;
			case 5:
				HelpPicture(14, 14);
				HelpText(14, 14);
				HelpPicture(15, 15);
				HelpText(15, 15);
				HelpPicture(16, 16);
				HelpText(16, 16);
				break;
			case 6:
				HelpPicture(17, 17);
				HelpText(17, 17);
				HelpPicture(18, 18);
				HelpText(18, 18);
				HelpPicture(19, 19);
				HelpText(19, 19);
				break;
			case 7:
				HelpPicture(20, 20);
				HelpPicture(21, 21);
				HelpText(20, 20);
				HelpPicture(22, 22);
				HelpText(21, 21);
				break;
			case 8:
				HelpText(22, 22);
				HelpPicture(23, 23);
				HelpText(23, 23);
				HelpPicture(24, 24);
				HelpText(24, 24);
				break;
			case 9:
				HelpPicture(25, 25);
				HelpText(25, 25);
				HelpPicture(26, 26);
				HelpText(26, 26);
				HelpPicture(27, 27);
				HelpText(27, 27);
				break;
			case 10:
				HelpPicture(28, 28);
				HelpText(28, 28);
				HelpPicture(29, 29);
				HelpText(29, 29);
				HelpPicture(30, 30);
				HelpText(30, 30);
				break;
			case 11:
				HelpPicture(28, 31);
				HelpText(28, 31);
				HelpPicture(29, 32);
				HelpText(29, 32);
				HelpPicture(30, 33);
				HelpText(30, 33);
				break;
			case 12:
				// Credits page: CreditsLine rows, plus hand-built rows for entries with a
				// different layout and the logo texture.
				CreditsLine("Producer: ", "Oleg Marin");
				CreditsLine("Game Designer & Art Director: ", "Pavel Dorin");
				CreditsLine("Lead Artist: ", "Irina Volna");
				CreditsLine("Lead Programmer: ", "Denis Lomov");
				CreditsLine("Senior Programmer: ", "Igor 'pixelfox' Belov");
				
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label("Roman 'nightowl' Serov");
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label("Sound Design & Music: ", "windowTitle2");
				GUILayout.FlexibleSpace();
				GUILayout.Label(string.Empty);
				GUILayout.FlexibleSpace();
				GUILayout.Label("Kirill Zotov");
				GUILayout.EndHorizontal();
				
				CreditsLine("Emmy's voice: ", "Nina Orlova");
				GUILayout.Label(landenia_logo);
				CreditsLine("Litterateur: ", "Yuri Gromov");
				GUILayout.FlexibleSpace();
				break;
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUI.Button(new Rect(200f, 600f, 73f, 49f), gt.help_window_button_left_text, "tinyButton"))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			if (help_window_page > 0)
			{
				help_window_page--;
			}
		}
		GUI.Label(new Rect(245f, 607f, 150f, 49f), (help_window_page + 1).ToString() + "/13");
		if (GUI.Button(new Rect(700f, 600f, short_button_width, short_button_height), gt.help_window_button_go_text))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target);
			main_menu_mode = true;
		}
		if (GUI.Button(new Rect(360f, 600f, 73f, 49f), gt.help_window_button_right_text, "tinyButton"))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			if (help_window_page < 12)
			{
				help_window_page++;
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	void DoBriefingWindow(int windowID)
	{
		GUILayout.Label(gt.briefing_window_text, "label");
		GUILayout.Label(gt.briefing_window_info_text, "windowTitle");
		if (GUILayout.Button(gt.briefing_window_button_go_text, GUILayout.Width(short_button_width), GUILayout.Height(short_button_height)))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target);
			main_menu_mode = true;
		}
	}
	
	/// <summary>
	/// Shared yes/no dialog: the text comes from are_you_sure_message and the actions from func_yes
	/// and func_cancel, set by whoever opened it. target_2 is hidden before the action runs, and
	/// the delegates are cleared only when the chosen one was non-null.
	/// </summary>
	void DoAreYouSureWindow(int windowID)
	{
		GUILayout.Label(gt.are_you_sure_window_text, "windowTitle2");
		GUILayout.FlexibleSpace();
		GUILayout.Label(are_you_sure_message, "label");
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		if (GUILayout.Button(gt.are_you_sure_window_button_yes_text, GUILayout.Width(short_button_width), GUILayout.Height(short_button_height)))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target_2);
			if (func_yes != null)
			{
				func_yes();
				AreYouSureReset();
			}
		}
		if (GUILayout.Button(gt.are_you_sure_window_button_no_text, GUILayout.Width(short_button_width), GUILayout.Height(short_button_height)))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target_2);
			if (func_cancel != null)
			{
				func_cancel();
				AreYouSureReset();
			}
		}
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Shows the price that could not be paid; OK closes it and clears mapmenu_mode_on so the map
	/// buttons respond again.
	/// </summary>
	void DoNoMoneyWindow(int windowID)
	{
		GUILayout.Label(gt.not_enough_coins, "windowTitle2");
		GUILayout.FlexibleSpace();
		GUILayout.Label(gt.you_cant_buy_this_level + t_price_ + gt.ycbtl_coins, "label");
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button(gt.no_money_ok, GUILayout.Width(short_button_width), GUILayout.Height(short_button_height)))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target_2);
			mapmenu_mode_on = false;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	void AreYouSureReset()
	{
		func_yes = null;
		func_cancel = null;
	}
	
	/// <summary>
	/// Name entry window. The field is cut to name_length_limit on each pass. OK is disabled for an
	/// empty name, an all-space name or one already in player_list. Cancel is disabled during the
	/// welcome prompt, so a first-run player has to confirm a name.
	/// </summary>
	void DoTypeInYourNameWindow(int windowID)
	{
		GUILayout.Label(gt.enter_your_name, "windowTitle2");
		// Names the field so OnGUI's GUI.FocusControl("textfield") can focus it.
		GUI.SetNextControlName("textfield");
		profile_text_field_string = GUILayout.TextField(profile_text_field_string, GUILayout.Width(type_in_your_name_window_textfield_width));
		if (profile_text_field_string.Length > name_length_limit)
		{
			profile_text_field_string = profile_text_field_string.Substring(0, name_length_limit);
		}
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		
		int name_length = profile_text_field_string.Length;
		// Looks for a non-space: breaking early leaves GUI enabled, while reaching the last index
		// disables OK; "   " passes the length test but ends with OK disabled.
		for (int i = 0; i < name_length; i++)
		{
			if (profile_text_field_string.Substring(i, 1) != " ")
			{
				break;
			}
			if (i == name_length - 1)
			{
				GUI.enabled = false;
			}
		}
		if (profile_text_field_string.Length == 0)
		{
			GUI.enabled = false;
		}
		DisableOkButtonInCaseOfDuplicatePlayerName();
		
		if (GUILayout.Button(gt.type_in_your_name_window_button_ok_text, GUILayout.Width(short_button_width), GUILayout.Height(short_button_height)))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			ProcessEnterYourNameOk(profile_text_field_string);
			welcome_type_in_your_name_mode = false;
		}
		// GUI is enabled again right after OK, so the checks above apply to that button only.
		GUI.enabled = true;
		
		if (welcome_type_in_your_name_mode)
		{
			GUI.enabled = false;
		}
		if (GUILayout.Button(gt.type_in_your_name_window_button_cancel_text, GUILayout.Width(short_button_width), GUILayout.Height(short_button_height)))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			ProcessEnterYourNameCancel();
			if (!welcome_type_in_your_name_mode)
			{
				HideMenu(target_3, false);
				ShowMenu(target, false);
				profile_window_show = true;
			}
			else
			{
				welcome_type_in_your_name_mode = false;
				main_menu_mode = true;
				new_game = false;
				HideMenu(target_3, true);
			}
			// Set again after ShowMenu's reset, so the name window keeps drawing while its frame
			// animates out; Update clears it once the frames are off screen.
			type_in_your_name_window_show = true;
		}
		GUI.enabled = true;
		GUILayout.EndHorizontal();
	}
	
	/// <summary>
	/// Exact, case-sensitive comparison against each stored name; a match disables the next control
	/// drawn, the OK button.
	/// </summary>
	void DisableOkButtonInCaseOfDuplicatePlayerName()
	{
		for (int i = 0; i < player_list.Count; i++)
		{
			if (profile_text_field_string == (string)player_list[i])
			{
				GUI.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Appends the name to player_list and to the stored list. The stored array is copied into one
	/// slot larger, and a failed read counts as empty. The new name becomes the current player and
	/// the greeting is rewritten.
	/// </summary>
	void AddPlayer(string profile_text_field_string)
	{
		player_list.Add(profile_text_field_string);
		
		string[] old_players;
		if (!InsertHighScore.GetPlayersList(out old_players))
		{
			old_players = new string[0];
		}
		string[] new_players = new string[old_players.Length + 1];
		for (int i = 0; i < old_players.Length; i++)
		{
			new_players[i] = old_players[i];
		}
		new_players[old_players.Length] = profile_text_field_string;
		InsertHighScore.SetPlayersList(new_players);
		
		current_player = profile_text_field_string;
		current_player_num = player_list.Count - 1;
		if (gfh != null)
		{
			gfh.RewriteText(gt.hello + current_player + "!");
		}
		else
		{
			Debug.Log("can't addplayer to banner... system not initialized");
		}
	}
	
	void ShowValidator(string message)
	{
		validator_message = message;
		show_validator = true;
	}
	
	void HideValidator()
	{
		show_validator = false;
	}
	
	void ProcessEnterYourNameOk(string profile_text_field_string)
	{
		ProcessEnterYourNameOk(profile_text_field_string, false);
	}
	
	/// <summary>
	/// Creates a profile only for a name not already in player_list; a duplicate just drops
	/// keyboard focus. A new profile gets default progress, dialogues on and a progress array whose
	/// first entry is 1. If saving that array succeeds, the launch target becomes pack 1, level 0.
	/// </summary>
	void ProcessEnterYourNameOk(string profile_text_field_string, bool flag)
	{
		bool name_is_new = true;
		for (int i = 0; i < player_list.Count; i++)
		{
			if (profile_text_field_string == (string)player_list[i])
			{
				name_is_new = false;
				break;
			}
		}
		
		if (name_is_new)
		{
			if (welcome_type_in_your_name_mode)
			{
				main_menu_mode = true;
				new_game = false;
			}
			AddPlayer(profile_text_field_string);
			current_player = profile_text_field_string;
			InsertHighScore.SetLastActivePlayer(current_player);
			InsertHighScore.SetDefaultGameProgress();
			GameSettings.flag_show_dialogues = true;
			
			int last_level = InsertHighScore.GetLastLevelEasy();
			// Same rule as the other callers: a last easy level below 1 shows the new-game
			// texture, otherwise the continue texture.
			if (last_level < 1)
			{
				SetNewGameButton(true);
			}
			else
			{
				SetNewGameButton(false);
			}
			UpdatePL(last_level);
			
			int[] progress = new int[InsertHighScore.level_count];
			progress[0] = 1;
			if (InsertHighScore.SetLevelProgress(progress))
			{
				GameSettings.pack_to_launch = 1;
				GameSettings.level_to_launch = 0;
			}
			else
			{
				Debug.Log("Can't init level progress!");
			}
			
			// From the profile window it returns there; from the welcome prompt it closes the name
			// frame with the backdrop and leaves welcome mode.
			if (!welcome_type_in_your_name_mode)
			{
				ShowMenu(target, false);
				profile_window_show = true;
				HideMenu(target_3, false);
			}
			else
			{
				HideMenu(target_3, true);
				welcome_type_in_your_name_mode = false;
			}
			type_in_your_name_window_show = true;
			type_in_your_name_flag = false;
		}
		
		// A mouse click on OK drops focus from the text field; holding Return keeps it.
		if (!Input.GetKey(KeyCode.Return))
		{
			GUIUtility.keyboardControl = 0;
		}
	}
	
	void ProcessEnterYourNameCancel()
	{
		enter_your_name_flag = false;
		HideValidator();
		GUIUtility.keyboardControl = 0;
	}
	
	/// <summary>
	/// Lists profiles as buttons. Clicking a slot that is not current switches the active player,
	/// then refreshes the greeting, launch target and New Game/Continue texture and clears the
	/// entered flags. Each row's delete button opens the yes/no dialog with the TypeName callbacks;
	/// it is disabled when one profile remains. New is disabled once there are more than 2
	/// profiles.
	/// </summary>
	void DoPlayerProfileWindow(int windowID)
	{
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(gt.profile_window_text, "changeLabel");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Label("" + current_player, "windowTitle2");
		
		GUI.enabled = false;
		profile_window_scroll_position = GUILayout.BeginScrollView(profile_window_scroll_position);
		GUI.enabled = true;
		
		int players_count = player_list.Count;
		for (int i = 0; i < players_count; i++)
		{
			GUILayout.BeginHorizontal();
			if (i == current_player_num)
			{
				// The selected slot has its own style, and its click result is ignored.
				GUILayout.Button((string)player_list[i], "playerSlotSelected", GUILayout.Width(170f), GUILayout.Height(49f));
			}
			else if (GUILayout.Button((string)player_list[i], "playerSlot", GUILayout.Width(170f), GUILayout.Height(49f)))
			{
				current_player = (string)player_list[i];
				current_player_num = i;
				InsertHighScore.SetLastActivePlayer(current_player);
				UpdatePL(InsertHighScore.GetLastLevelEasy());
				if (gfh != null)
				{
					gfh.RewriteText(gt.hello + current_player + "!");
				}
				if (InsertHighScore.GetLastLevelEasy() < 1)
				{
					SetNewGameButton(true);
				}
				else
				{
					SetNewGameButton(false);
				}
				ClearEnteredFlags();
			}
			
			if (player_list.Count == 1)
			{
				GUI.enabled = false;
			}
			// Places the delete button just right of the 170-pixel slot just laid out, 5 pixels
			// lower.
			Rect slot_rect = GUILayoutUtility.GetLastRect();
			GUI.depth--;
			if (GUI.Button(new Rect(slot_rect.x + 170f, slot_rect.y + 5f, 37f, 38f), string.Empty, "buttonKrestik"))
			{
				sound_control.PlaySound("button_press", Vector3.zero, null);
				HideMenu(target, false);
				ShowMenu(target_2, false);
				profile_window_show = true;
				are_you_sure_window_show = true;
				yesno_mode = true;
				player_id_to_delete = i;
				are_you_sure_message = gt.delete_player + " " + (string)player_list[i] + "?";
				func_yes = TypeNameAreYouSureYes;
				func_cancel = TypeNameAreYouSureNo;
			}
			GUI.depth++;
			GUI.enabled = true;
			GUILayout.EndHorizontal();
		}
		
		GUILayout.EndScrollView();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		if (player_list.Count > 2)
		{
			GUI.enabled = false;
		}
		if (GUI.Button(change_players_new_rect, gt.profile_window_button_new_text))
		{
			// Restarts OnGUI's five-pass focus grab so the new name window takes keyboard focus.
			focus_counter = 0;
			profile_text_field_string = gt.player;
			sound_control.PlaySound("button_press", Vector3.zero, null);
			creating_new_player = true;
			ShowMenu(target_3, false);
			HideMenu(target, false);
			profile_window_show = true;
			type_in_your_name_window_show = true;
			type_in_your_name_flag = true;
		}
		GUI.enabled = true;
		
		if (GUI.Button(change_players_ok_rect, gt.profile_window_button_ok_text))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target);
			main_menu_mode = true;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUI.enabled = true;
	}
	#endregion
	
	#region yes/no callbacks
	void NoMoneyWindowShow()
	{
		ShowMenu(target_2, false);
		nomoney_window_show = true;
	}
	
	/// <summary>
	/// Reads the coin total. If it covers t_price, it opens the yes/no dialog with the buy
	/// callbacks; otherwise it opens the no-money window (10 coins against a price of 12 takes that
	/// branch). mapmenu_mode_on is set in both cases, blocking the map buttons until a callback or
	/// the no-money OK clears it.
	/// </summary>
	void BuyLevelAreYouSureShow()
	{
		budget = InsertHighScore.GetTotalCoinsQuantity();
		mapmenu_mode_on = true;
		if (budget >= t_price)
		{
			func_yes = BuyLevelAreYouSureYes;
			func_cancel = BuyLevelAreYouSureNo;
			yesno_mode = true;
			ShowMenu(target_2, false);
			are_you_sure_window_show = true;
			are_you_sure_message = gt.want_to_buy_this_level + t_price + gt.wtbl_coins;
		}
		else
		{
			NoMoneyWindowShow();
		}
	}
	
	/// <summary>
	/// Uses BuyLevelAreYouSureNo as the cancel action, which also zeroes budget.
	/// </summary>
	void ReplayLevelAreYouSureShow()
	{
		mapmenu_mode_on = true;
		func_yes = ReplayLevelAreYouSureYes;
		func_cancel = BuyLevelAreYouSureNo;
		yesno_mode = true;
		ShowMenu(target_2, false);
		are_you_sure_window_show = true;
		are_you_sure_message = gt.want_to_replay_this_level;
	}
	
	/// <summary>
	/// Runs through Invoke 1 s after confirmation. The -2/-2 pair loads the hidden-object scene
	/// with fixed win values. Any other pair is written to GameSettings and launched through
	/// LaunchGame(true), which keeps that target instead of recomputing it from progress.
	/// </summary>
	void LaunchLevelReplay()
	{
		ClearEnteredFlags();
		if (pack_to_replay == -2 && level_to_replay == -2)
		{
			Hidden.minigameNumber = 1;
			GenericMinigameLogic.win_P = 1;
			GenericMinigameLogic.win_L = 2;
			GenericMinigameLogic.win_D = 8;
			SceneManager.LoadLevel(hidden);
		}
		else
		{
			GameSettings.pack_to_launch = pack_to_replay;
			GameSettings.level_to_launch = level_to_replay;
			LaunchGame(true);
		}
	}
	
	void ReplayLevelAreYouSureYes()
	{
		mapmenu_mode_on = false;
		HideMenu(target_2, false);
		Invoke("LaunchLevelReplay", 1f);
		yesno_mode = false;
	}
	
	void RewriteCoins()
	{
		if (t_coinz != null)
		{
			t_coinz.SendMessage("_OnEnable");
		}
	}
	
	/// <summary>
	/// Confirms a purchase. It marks the flag purchased, deducts the price and saves the coins,
	/// swaps the flag's look and marks the level in the side-progress array. Then it hides the map
	/// and launches the bought level 1.25 s later. The side slot is t_levid for pack 7 and 5 +
	/// t_levid for other packs, so level 2 of another pack writes slot 7.
	/// </summary>
	void BuyLevelAreYouSureYes()
	{
		sound_control.PlaySound("map_secret_level_activate", Vector3.zero, t_flag_);
		mapmenu_mode_on = false;
		HideMenu(target_2, false);
		
		if (t_flag != null)
		{
			t_mf.Purchased = true;
			budget -= t_price;
			InsertHighScore.SetCoins(budget);
			RewriteCoins();
			t_flag.gameObject.SendMessage("Swap", true);
			
			int[] side_progress;
			if (InsertHighScore.GetLevelProgressSide(out side_progress))
			{
				int side_index = 0;
				if (t_packid == 7)
				{
					side_index = t_levid;
				}
				else
				{
					side_index = 5 + t_levid;
				}
				side_progress[side_index] = 1;
				InsertHighScore.SetLevelProgressSide(side_progress);
				
				dialogue_script.HideHint(hint_hide_speed);
				HideMap();
				ClearEnteredFlags();
				GameSettings.pack_to_launch = t_packid;
				GameSettings.level_to_launch = t_levid;
				Invoke("DelayedLaunch", 1.25f);
			}
			else
			{
				Debug.Log("Could not get level progress Side");
			}
		}
		else
		{
			Debug.Log("t_flag not set!");
		}
		yesno_mode = false;
	}
	
	void DelayedLaunch()
	{
		LaunchGame(true);
	}
	
	/// <summary>
	/// Shared cancel path for the buy and replay dialogs: re-enables the map buttons, closes the
	/// dialog and zeroes budget.
	/// </summary>
	void BuyLevelAreYouSureNo()
	{
		mapmenu_mode_on = false;
		budget = 0;
		HideMenu(target_2, false);
		yesno_mode = false;
	}
	
	/// <summary>
	/// Goes back from the delete dialog to the profile window. are_you_sure_window_show stays set
	/// so the dialog keeps drawing while its frame closes.
	/// </summary>
	void TypeNameAreYouSureNo()
	{
		HideMenu(target_2, false);
		ShowMenu(target, true);
		profile_window_show = true;
		are_you_sure_window_show = true;
		yesno_mode = false;
	}
	
	void TypeNameAreYouSureYes()
	{
		RemovePlayerProfile();
		HideMenu(target_2, false);
		ShowMenu(target, true);
		profile_window_show = true;
		are_you_sure_window_show = true;
	}
	
	/// <summary>
	/// Deletes the stored data for the chosen index, removes the name from player_list and rewrites
	/// the stored list, then switches to the first remaining profile. ArrayList.Remove deletes the
	/// first equal string; the OK checks keep names unique, so that is the chosen one.
	/// </summary>
	void RemovePlayerProfile()
	{
		int players_count = player_list.Count;
		if (player_id_to_delete > -1 && player_id_to_delete < players_count)
		{
			InsertHighScore.CleanPlayerProfile((string)player_list[player_id_to_delete]);
			player_list.Remove(player_list[player_id_to_delete]);
			
			players_count = player_list.Count;
			string[] players = new string[players_count];
			for (int i = 0; i < players_count; i++)
			{
				players[i] = (string)player_list[i];
			}
			InsertHighScore.SetPlayersList(players);
			
			current_player_num = 0;
			current_player = (string)player_list[0];
			InsertHighScore.SetLastActivePlayer(current_player);
			gfh.RewriteText(gt.hello + current_player + "!");
			UpdatePL(InsertHighScore.GetLastLevelEasy());
		}
		else
		{
			Debug.Log("FAIRYERROR: bad player_id_to_delete! " + player_id_to_delete);
		}
	}
	#endregion
	
	#region main menu buttons
	/// <summary>
	/// Called from Update each frame. For each 3D button reporting ButtonDown, it dispatches on the
	/// purpose_in_menu string. Splash buttons pressed outside main_menu_mode are reset and end the
	/// scan for that frame. Map actions run through Invoke after map_play_unpress_timeout. Any
	/// other pressed button has its pressed state reset after the switch.
	/// </summary>
	void ShowMainMenuPage()
	{
		for (int i = 0; i < button3d_scripts.Length; i++)
		{
			UIControl3D button = button3d_scripts[i];
			if (!button.ButtonDown())
			{
				continue;
			}
			
			switch (button.purpose_in_menu)
			{
				case "exit":
					if (!main_menu_mode)
					{
						button.TempResetPressedState();
						return;
					}
					ProcessPurposeExit();
					break;
				case "play":
					if (!main_menu_mode)
					{
						button.TempResetPressedState();
						return;
					}
					sound_control.PlaySound("button_tree_press", Vector3.zero, null);
					ProcessPurposePlay();
					break;
				case "options":
					if (!main_menu_mode)
					{
						button.TempResetPressedState();
						return;
					}
					sound_control.PlaySound("button_tree_press", Vector3.zero, null);
					ProcessPurposeOptions();
					break;
				case "help":
					if (!main_menu_mode)
					{
						button.TempResetPressedState();
						return;
					}
					sound_control.PlaySound("button_tree_press", Vector3.zero, null);
					ProcessPurposeHelp();
					break;
				case "highscores":
					if (!main_menu_mode)
					{
						button.TempResetPressedState();
						return;
					}
					sound_control.PlaySound("button_tree_press", Vector3.zero, null);
					ProcessPurposeHighScores();
					break;
				case "change players":
					if (!main_menu_mode)
					{
						button.TempResetPressedState();
						return;
					}
					sound_control.PlaySound("button_tree_press", Vector3.zero, null);
					ProcessPurposeChangePlayers();
					break;
				case "map play":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					// The delay lets the pressed state be reset before the map action starts a
					// launch.
					Invoke("ProcessPurposeMapPlay", map_play_unpress_timeout);
					break;
				case "map intro":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					Invoke("ProcessPurposeMapIntro", map_play_unpress_timeout);
					break;
				case "map intro end":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					Invoke("ProcessPurposeMapIntroEnd", map_play_unpress_timeout);
					break;
				case "map right":
					// Scroll buttons do nothing while the fairy rally has allow_scroll off.
					if (allow_scroll)
					{
						ProcessPurposeMapRight();
					}
					break;
				case "map left":
					if (allow_scroll)
					{
						ProcessPurposeMapLeft();
					}
					break;
				case "map back":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					ProcessPurposeMapBack();
					break;
				case "map artefacts":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					ProcessPurposeMapArtefacts();
					break;
				case "map rewards":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					ProcessPurposeMapRewards();
					break;
				case "rewards exit":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					ProcessPurposeRewardsExit();
					break;
				case "rewards help":
					Debug.Log("кнопка rewards help нажата");
					sound_control.PlaySound("button_press", Vector3.zero, null);
					ProcessPurposeRewardsHelp();
					break;
				case "artefacts exit":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					ProcessPurposeArtefactsExit();
					break;
				case "artefacts help":
					Debug.Log("кнопка artefacts help нажата");
					sound_control.PlaySound("button_press", Vector3.zero, null);
					ProcessPurposeArtefactsHelp();
					break;
				case "map glade":
					sound_control.PlaySound("button_press", Vector3.zero, null);
					Invoke("ProcessPurposeMapGlade", map_play_unpress_timeout);
					break;
			}
			button.TempResetPressedState();
		}
	}
	#endregion
	
	#region start-up
	/// <summary>
	/// The order matters here. gt and the scene objects are found before anything that draws or
	/// reacts, and button3d_scripts is built before ChangeSplashSeason overwrites its slots. Saved
	/// options and profiles are loaded before Lang decides on the first-run prompt.
	/// </summary>
	void Start()
	{
		GameSettings.FlagHQ = InsertHighScore.GetOptionsHQ();
		splash_go = GameObject.Find("Splash");
		cheat_mode = cheat_mode_on;
		
		// While InsertHighScore.already_launched is false, a default name is built from the OS
		// account: "machine\\account" becomes "account". A name with no backslash gives IndexOf
		// -1, so Substring(0) keeps all of it, and anything longer than 6 characters is cut.
		if (!InsertHighScore.already_launched)
		{
			user_name = WindowsIdentity.GetCurrent().Name;
			int slash_index = user_name.IndexOf("\\");
			user_name = user_name.Substring(slash_index + 1);
			if (user_name.Length > 6)
			{
				user_name = user_name.Substring(0, 6);
			}
		}
		current_player = InsertHighScore.GetLastActivePlayer();
		
		glob = GameObject.Find("GlobalGo");
		if (glob != null)
		{
			gte = glob.GetComponent(typeof(TextTmp)) as TextTmp;
			gt = gte.game_text;
			if (gt == null)
			{
				Debug.LogError("FAIRYERROR: 'GameText.cs' not found.");
			}
		}
		else
		{
			Debug.LogError("FAIRYERROR: 'GlobalGO'-gameobject not found.");
		}
		
		gfont_username_go = GameObject.Find("GFont_Hello");
		if (gfont_username_go != null)
		{
			gfh = gfont_username_go.GetComponent(typeof(GText)) as GText;
			// The greeting is written here only when a previous launch is recorded; otherwise it
			// is written later, when AddPlayer creates the first profile.
			if (InsertHighScore.GetAlreadyLaunchedFlag())
			{
				gfh.RewriteText(gt.hello + current_player + "!");
			}
		}
		else
		{
			Debug.Log("GFont_Hello is null");
		}
		
		glade_data = GladeData.Deserialize();
		// A clone is made so fading its alpha leaves the template asset unchanged; it starts fully
		// transparent.
		new_item_mat = (Material)Instantiate(new_item_mat_template);
		Color mat_color = new_item_mat.color;
		mat_color.a = 0f;
		new_item_mat.color = mat_color;
		
		if (InsertHighScore.GetAlreadyLaunchedFlag())
		{
			InsertHighScore.GetHighScoresFromDisc();
		}
		GameSettings.flag_showtips = InsertHighScore.GetOptionsShowDialogueTips();
		side_level_explode_effect = side_level_explode_effect_;
		
		func_yes = null;
		func_cancel = null;
		func_change_menu = null;
		
		original_camera_position = Camera.main.transform.position;
		
		GameObject music_go = GameObject.Find("Music");
		// A "Music" object with SoundControl and MusicControl is required; both are used without
		// null checks.
		sound_control = (SoundControl)music_go.GetComponent(typeof(SoundControl));
		dialogue_script = Camera.main.GetComponent<DialogueScript>();
		sound_control.PlaySound("ambience_menu", Vector3.zero, null);
		Screen.showCursor = false;
		
		menu_window_collider_go = GameObject.Find("menu_window_collider");
		if (menu_window_collider_go != null)
		{
			collider_logic = menu_window_collider_go.GetComponent(typeof(FadeObject3)) as FadeObject3;
			if (collider_logic == null)
			{
				Debug.Log("collider logic not found!");
			}
		}
		else
		{
			Debug.Log("menu window collider not found!!!");
		}
		if (menu_window_collider_go == null)
		{
			Debug.Log("menu window collider not set");
		}
		if (collider_logic == null)
		{
			Debug.Log("coll null: " + menu_window_collider_go.name);
		}
		
		maine_map_go = GameObject.Find("MapMenu_Layer");
		artefacts_go = GameObject.Find("Artefacts_Layer");
		rewards_go = GameObject.Find("Rewards_Layer");
		rewards_go_ = rewards_go;
		if (artefacts_go == null)
		{
			Debug.Log("Artefacts_Layer null");
		}
		if (rewards_go == null)
		{
			Debug.Log("Rewards_Layer null");
		}
		if (maine_map_go == null)
		{
			Debug.Log("maine_map_go null");
		}
		else
		{
			// Caches map parts, then deactivates the map, artefacts and rewards layers so the
			// scene opens on the splash; the ProcessPurpose methods turn them back on.
			maine_map_map_go = maine_map_go.transform.Find("map_map");
			Transform map_gui = maine_map_go.transform.Find("gui");
			map_left_go = map_gui.Find("_map_left");
			if (map_left_go == null)
			{
				Debug.Log("map_left_go==null");
			}
			else
			{
				map_left_go.gameObject.SetActiveRecursively(false);
			}
			map_right_go = map_gui.Find("_map_right");
			if (map_right_go == null)
			{
				Debug.Log("map_right_go==null");
			}
			maine_map_go.SetActiveRecursively(false);
			artefacts_go.SetActiveRecursively(false);
			rewards_go.SetActiveRecursively(false);
		}
		
		button3d_quantity = button3d_gos.Length;
		if (button3d_gos == null)
		{
			Debug.Log("button3d_gos null");
		}
		// Sized from button3d_gos, so later lookups by fixed slot need that many entries.
		button3d_scripts = new UIControl3D[button3d_quantity];
		for (int i = 0; i < button3d_gos.Length; i++)
		{
			button3d_scripts[i] = button3d_gos[i].GetComponent(typeof(UIControl3D)) as UIControl3D;
		}
		
		func_rect = new Rect(0f, 0f, 0f, 0f);
		button_components = gameObject.GetComponents(typeof(CircleButtonStyle));
		if (button_components == null)
		{
			Debug.Log("button_components null");
		}
		buttons = new CircleButtonStyle[button_components.Length];
		for (int i = 0; i < button_components.Length; i++)
		{
			buttons[i] = button_components[i] as CircleButtonStyle;
		}
		if (buttons == null)
		{
			Debug.Log("buttons null");
		}
		
		Screen.lockCursor = false;
		check_res = SceneManager.I.gameObject.GetComponent(typeof(CheckResolutions)) as CheckResolutions;
		if (check_res == null)
		{
			Debug.Log("CheckResolutions.cs not found on camera");
		}
		ins = gameObject.GetComponent(typeof(InsertHighScore)) as InsertHighScore;
		RecalculateWindowRect();
		
		// GUI rect near the "flag" object. y is flipped from WorldToScreenPoint's bottom-up space
		// to GUI's top-down space, then offset by hello_user_label_rect; with pixelHeight 768 and
		// screen y 600 that gives 168 - 13 = 155.
		flag_orange = GameObject.Find("flag");
		Vector3 flag_screen_pos = flag_orange.transform.position;
		flag_screen_pos = Camera.main.WorldToScreenPoint(flag_screen_pos);
		orange_flag_rect = new Rect(
			flag_screen_pos.x + hello_user_label_rect.x,
			Camera.main.pixelHeight - flag_screen_pos.y + hello_user_label_rect.y,
			hello_user_label_rect.width,
			hello_user_label_rect.height);
		
		music_control = (MusicControl)GameObject.Find("Music").GetComponent(typeof(MusicControl));
		flag_go = maine_map_map_go.Find("Flags_Layer").gameObject;
		
		// Returning from a level straight into artefacts or rewards skips the splash.
		if (entered_from_game_into_artefacts)
		{
			main_menu_mode = false;
			BottleLogic.art_flag = true;
			ProcessPurposeMapArtefacts();
		}
		if (entered_from_game_into_rewards)
		{
			main_menu_mode = false;
			ProcessPurposeMapRewards();
		}
		new_game = !InsertHighScore.GetAlreadyLaunchedFlag();
		// A plain return from a game reopens the map through ProcessPurposePlay.
		if (!entered_from_game_into_artefacts && !entered_from_game_into_rewards && entered_from_game && !entered_from_game_into_menu)
		{
			ProcessPurposePlay();
		}
		SetAmbientLight(InsertHighScore.GetOptionsBrightnessValue());
		
		string[] players;
		// Rebuilds player_list from storage and finds the slot of the last active player; if the
		// stored list cannot be read, the old static list is kept.
		if (InsertHighScore.GetPlayersList(out players))
		{
			string last_player = InsertHighScore.GetLastActivePlayer();
			player_list = new ArrayList();
			for (int i = 0; i < players.Length; i++)
			{
				player_list.Add(players[i]);
				if (players[i] == last_player)
				{
					current_player_num = i;
					current_player = players[i];
				}
			}
		}
		else
		{
			Debug.Log("Bad PlayerList");
		}
		
		GameSettings.flag_show_dialogues = InsertHighScore.GetOptionsShowDialogues();
		sound_volume = InsertHighScore.GetOptionsSoundVolume();
		music_volume = InsertHighScore.GetOptionsMusicVolume();
		brightness_value = InsertHighScore.GetOptionsBrightnessValue();
		SetAmbientLight(brightness_value);
		music_control.SetMusicAndSoundVolume();
		UpdatePL(InsertHighScore.GetLastLevelEasy());
		profile_text_field_string = gt.enter_your_name;
		Screen.lockCursor = false;
		if (gfh == null)
		{
			Debug.Log("GFont_Hello script is null");
		}
		
		GameObject language_go = GameObject.Find("Language");
		language_manager = null;
		if (language_go != null)
		{
			language_manager = language_go.GetComponent<LanguageManager>();
		}
		// Runs after button3d_scripts exists, since UpdateButtons writes into it.
		ChangeSplashSeason();
		StartCoroutine("Lang");
	}
	
	/// <summary>
	/// For non-English languages, waits for LanguageManager and its button texture array until
	/// element 28 is loaded or loading fails. It then copies localised textures onto matching menu
	/// buttons and the continue, new-game, artefacts and rewards fields. After that it sets the New
	/// Game/Continue texture and, on a first run, prepares the welcome prompt. As a coroutine it
	/// lets Start finish while textures load.
	/// </summary>
	IEnumerator Lang()
	{
		if (LanguageManager.GetLang() != "English")
		{
			while (language_manager == null)
			{
				yield return null;
			}
			while (language_manager.button_textures == null)
			{
				yield return null;
			}
			while (language_manager.button_textures[28] == null && !language_manager.fail)
			{
				yield return null;
			}
			
			if (language_manager != null && language_manager.button_textures != null)
			{
				var textures = language_manager.button_textures;
				// Parallel arrays: button slot button_ids[i] gets texture texture_ids[i], so the
				// first pair puts texture 2 on slot 1; a null texture leaves that button
				// unchanged.
				int[] button_ids = { 1, 3, 2, 0, 4, 5, 6, 9 };
				int[] texture_ids = { 2, 0, 1, 3, 4, 5, 6, 7 };
				string[] states = { "N", "H", "P" };
				
				for (int i = 0; i < button_ids.Length; i++)
				{
					Texture tx = textures[texture_ids[i]];
					if (tx == null)
					{
						continue;
					}
					// The texture goes on the N, H and P siblings under the button's parent, so
					// all three states show the same localised image.
					Transform button_parent = button3d_gos[button_ids[i]].transform.parent;
					for (int s = 0; s < states.Length; s++)
					{
						button_parent.Find(states[s]).renderer.material.mainTexture = tx;
					}
				}
				
				if (textures[8] != null)
				{
					tx_continue_n = textures[8];
				}
				if (textures[0] != null)
				{
					tx_newgame_n = textures[0];
				}
				if (textures[6] != null)
				{
					tx_artefacts_n = textures[6];
				}
				if (textures[7] != null)
				{
					tx_rewards_n = textures[7];
				}
			}
		}
		
		if (!new_game)
		{
			if (InsertHighScore.GetLastLevelEasy() < 1)
			{
				SetNewGameButton(true);
			}
			else
			{
				SetNewGameButton(false);
			}
		}
		
		// First run: store defaults (sound 100, music 50, both toggles on, brightness 0.8), offer
		// the account name and keep the splash buttons inactive until a name is entered.
		if (!entered_from_game && !entered_from_game_into_artefacts && !entered_from_game_into_artefacts && !entered_from_game_into_menu && new_game)
		{
			InsertHighScore.SetFirstLaunchFlag(true);
			InsertHighScore.SetOptionsFromDisc(100f, 50f, true, true, 0.8f);
			profile_text_field_string = user_name;
			main_menu_mode = false;
		}
		
		// On a new game the FPS test is requested, and BlurMenuAtStartUp waits for it before
		// showing the name prompt.
		if (new_game)
		{
			showFPS.need_test = true;
			StartCoroutine(BlurMenuAtStartUp());
		}
		else
		{
			showFPS.need_test = false;
		}
	}
	
	/// <summary>
	/// Waits until showFPS.need_test is cleared elsewhere, then one more second, then opens the
	/// name window in welcome mode over the backdrop.
	/// </summary>
	IEnumerator BlurMenuAtStartUp()
	{
		while (showFPS.need_test)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		ShowMenu(target_3, true);
		type_in_your_name_window_show = true;
		welcome_type_in_your_name_mode = true;
	}
	
	void Awake()
	{
		I = this;
		Level.light_color_current = Color.white;
		RenderSettings.fog = false;
	}
	#endregion
	
	#region mode changes
	/// <summary>
	/// Applied by OnGUI at the fade's switch point: hides the map and splash, moves the camera
	/// object to the fixed artefacts spot and removes any tutorial fairy.
	/// </summary>
	void ChangeToArtefactsMode()
	{
		cur_fade_pause = fade_pause;
		change_to_artefacts_mode = false;
		maine_map_go.SetActiveRecursively(false);
		splash_go.SetActiveRecursively(false);
		artefacts_mode = true;
		transform.position = new Vector3(1027f, original_camera_position.y, 129f);
		RemoveFairy();
	}
	
	void RemoveFairy()
	{
		if (fairy != null)
		{
			Destroy(fairy.gameObject);
			dialogue_script.CloseDialogue();
			RemoveArrow();
		}
	}
	
	void RemoveArrow()
	{
		if (created_arrow != null)
		{
			foreach (FadeController fc in created_arrow.GetComponentsInChildren<FadeController>())
			{
				fc.Hide();
			}
			foreach (ParticleEmitter pe in created_arrow.GetComponentsInChildren<ParticleEmitter>())
			{
				pe.emit = false;
			}
		}
		arrow_show = false;
	}
	
	/// <summary>
	/// Same pattern as the artefacts switch, with the rewards camera position.
	/// </summary>
	void ChangeToRewardsMode()
	{
		cur_fade_pause = fade_pause;
		change_to_rewards_mode = false;
		rewards_mode = true;
		maine_map_go.SetActiveRecursively(false);
		splash_go.SetActiveRecursively(false);
		transform.position = new Vector3(-1025f, original_camera_position.y, original_camera_position.z);
		RemoveFairy();
	}
	
	/// <summary>
	/// Shows the splash again, resets every mode flag to the main menu and puts the camera object
	/// back at its start position.
	/// </summary>
	void ChangeToMainMode()
	{
		if (splash_go != null)
		{
			splash_go.SetActiveRecursively(true);
		}
		cur_fade_pause = fade_pause;
		change_to_main_mode = false;
		main_menu_mode = true;
		rewards_mode = false;
		artefacts_mode = false;
		maine_map_go.SetActiveRecursively(false);
		transform.position = original_camera_position;
		RemoveFairy();
	}
	
	/// <summary>
	/// Shows the map and moves the camera to the map's z. It then finds the flags of the last
	/// reached level and the one before, and scrolls the map to centre the last flag. Finally it
	/// either starts the fairy rally between them or sets the flag states directly.
	/// </summary>
	void ChangeToMapMode()
	{
		if (splash_go != null)
		{
			splash_go.SetActiveRecursively(false);
		}
		waypoint_map_fairy.particleEmitter.emit = false;
		waypoint_map_fairy.particleEmitter.useWorldSpace = false;
		cur_fade_pause = fade_pause;
		change_to_map_mode = false;
		map_mode = true;
		maine_map_go.SetActiveRecursively(true);
		transform.position = new Vector3(original_camera_position.x, original_camera_position.y, -1114f);
		
		last_level_transform = null;
		prelast_level_transform = null;
		
		int last_level = InsertHighScore.GetLastLevelEasy();
		int last_pack_id = InsertHighScore.GetPackNum(last_level);
		int last_level_id = InsertHighScore.GetLevelInPackNum(last_level);
		int prelast_pack_id = 0;
		int prelast_level_id = 0;
		// The previous-level ids stay 0 when last_level is 0, and they are compared only when
		// last_level is positive.
		if (last_level > 0)
		{
			prelast_pack_id = InsertHighScore.GetPackNum(last_level - 1);
			prelast_level_id = InsertHighScore.GetLevelInPackNum(last_level - 1);
		}
		
		foreach (MapFlagLogic mf in maine_map_map_go.GetComponentsInChildren<MapFlagLogic>())
		{
			if (last_level > 0 && mf.level_id == prelast_level_id && mf.pack_id == prelast_pack_id)
			{
				prelast_level_transform = mf.transform;
			}
			if (mf.level_id == last_level_id && mf.pack_id == last_pack_id)
			{
				last_level_transform = mf.transform;
				// The loop stops at the last level's flag, so the previous level's flag is found
				// only if it comes earlier in hierarchy order.
				break;
			}
		}
		
		// Both flags are first put in their instant ("Rude") states, previous on and last off,
		// before the rally or the direct reset below changes them again.
		if (prelast_level_transform != null)
		{
			prelast_level_transform.gameObject.SendMessage("ChangeCurrentFlagStateRude", true);
		}
		if (last_level_transform != null)
		{
			last_level_transform.gameObject.SendMessage("ChangeCurrentFlagStateRude", false);
		}
		
		if (last_level_transform != null)
		{
			// Shift that centres the last flag: its x distance from the world point at screen
			// centre, negated when the flag lies left of centre. With centre x 0 and flag x -300,
			// shift is -300 and the map target moves 300 to the right before clamping to -1525..0.
			Vector3 flag_world_pos = last_level_transform.TransformPoint(0f, 0f, 0f);
			Vector3 screen_center = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 50f));
			Vector3 flag_on_center_line = new Vector3(flag_world_pos.x, screen_center.y, screen_center.z);
			float shift = Vector3.Distance(screen_center, flag_on_center_line);
			if (screen_center.x > flag_world_pos.x)
			{
				shift = -shift;
			}
			Vector3 map_pos = maine_map_map_go.position;
			tmp_pos = new Vector3(map_pos.x - shift, map_pos.y, map_pos.z);
			if (tmp_pos.x < -1525f)
			{
				tmp_pos = new Vector3(-1525f, map_pos.y, map_pos.z);
			}
			if (tmp_pos.x > 0f)
			{
				tmp_pos = new Vector3(0f, map_pos.y, map_pos.z);
			}
			maine_map_map_go.position = tmp_pos;
		}
		
		// rally_flag is set by ProcessPurposePlay and CheckEnteredIntoArtRew. If either flag
		// transform is missing, the rally is skipped and rally_flag stays set for the next visit.
		if (last_level > 0)
		{
			if (rally_flag)
			{
				if (last_level_transform != null && prelast_level_transform != null)
				{
					allow_scroll = false;
					fairy_rally_start = prelast_level_transform.position;
					fairy_rally_end = last_level_transform.position;
					fairy_rally_start.y += 100f;
					fairy_rally_end.y += 100f;
					waypoint_map_fairy.transform.position = fairy_rally_start;
					waypoint_map_fairy.particleEmitter.useWorldSpace = true;
					waypoint_map_fairy.particleEmitter.emit = true;
					StartCoroutine(RallyFairy());
					rally_flag = false;
				}
			}
			else
			{
				prelast_level_transform.gameObject.SendMessage("ChangeCurrentFlagStateRude", false, SendMessageOptions.DontRequireReceiver);
				last_level_transform.gameObject.SendMessage("ChangeCurrentFlagStateRude", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		CheckArtRewButtonStates();
		flag_go.SendMessage("Broadcast");
		RemoveFairy();
	}
	
	/// <summary>
	/// Moves the waypoint fairy linearly from start to end; t grows by fairy_rally_speed per
	/// second, so 0.25 takes 4 s. At the end it switches both flags with the animated
	/// ChangeCurrentFlagState, plays a sound, spawns the finish effect and schedules
	/// StopFairyRally.
	/// </summary>
	IEnumerator RallyFairy()
	{
		float t = 0f;
		while (t < 1f)
		{
			waypoint_map_fairy.transform.position = Vector3.Lerp(fairy_rally_start, fairy_rally_end, t);
			yield return 0;
			t += fairy_rally_speed * Time.deltaTime;
		}
		prelast_level_transform.gameObject.SendMessage("ChangeCurrentFlagState", false, SendMessageOptions.DontRequireReceiver);
		last_level_transform.gameObject.SendMessage("ChangeCurrentFlagState", true, SendMessageOptions.DontRequireReceiver);
		sound_control.PlaySound("map_level_activate", Vector3.zero, waypoint_map_fairy.transform);
		Invoke("StopFairyRally", fairy_rally_stop_delay);
		SpawnFairyExplodeEffect();
	}
	
	/// <summary>
	/// Returns the particles to local space and, if the map is still shown, advances them by 20
	/// steps of 0.1 s (2 s in total); scrolling is allowed again.
	/// </summary>
	void StopFairyRally()
	{
		waypoint_map_fairy.particleEmitter.useWorldSpace = false;
		if (map_mode && maine_map_go.active)
		{
			for (int i = 0; i < 20; i++)
			{
				waypoint_map_fairy.particleEmitter.Simulate(0.1f);
			}
		}
		allow_scroll = true;
	}
	
	/// <summary>
	/// The effect is parented to the fairy, so it follows the fairy's later moves.
	/// </summary>
	void SpawnFairyExplodeEffect()
	{
		if (fairy_finish_effect != null)
		{
			fairy_fe_tmp = Instantiate(fairy_finish_effect, waypoint_map_fairy.transform.position, Quaternion.identity) as GameObject;
			fairy_fe_tmp.transform.parent = waypoint_map_fairy.transform;
		}
	}
	#endregion
	
	#region GUI
	/// <summary>
	/// Runs the deferred parts of launches and screen changes, then draws the windows. Screen
	/// changes wait for SceneManager.can_switch_screens, and switched_screens makes them apply once
	/// per FadeScreen. Outside the editor, the GUI is scaled by CheckResolutions.k about the screen
	/// centre.
	/// </summary>
	void OnGUI()
	{
		if (fairy_gui_skin != null)
		{
			GUI.skin = fairy_gui_skin;
		}
		if (fade_texture == null)
		{
			fade_texture = (Texture)Resources.Load("_GUI/tx_for_fade");
		}
		GamePausedWindow.AdditionalGUI1();
		
		if (show_loading)
		{
			// pause_loading keeps counting down from its last value; the launch completes once it
			// is negative and fade_alpha is exactly 0, as LaunchGame left it.
			pause_loading -= Time.deltaTime;
			if (pause_loading < 0f && fade_alpha == 0f)
			{
				can_lunch = true;
				LaunchGame(buy_level);
				pause_loading = pause_after_fade;
			}
		}
		else
		{
			// show_level stays false while a change is pending or cur_fade_pause is still above 0.
			if (change_to_artefacts_mode || change_to_rewards_mode || change_to_map_mode || change_to_main_mode || cur_fade_pause > 0f)
			{
				cur_fade_pause -= Time.deltaTime;
				if (cur_fade_pause < 0f)
				{
					cur_fade_pause = 0f;
				}
				show_level = false;
			}
			else
			{
				show_level = true;
			}
			
			if (!switched_screens && SceneManager.can_switch_screens)
			{
				switched_screens = true;
				if (save_music_volume == -1f)
				{
					save_music_volume = music_control.GetMusicVolume();
					save_sound_volume = AudioListener.volume;
				}
				if (change_to_artefacts_mode)
				{
					ChangeToArtefactsMode();
				}
				if (change_to_rewards_mode)
				{
					ChangeToRewardsMode();
				}
				if (change_to_main_mode)
				{
					ChangeToMainMode();
				}
				if (change_to_map_mode)
				{
					ChangeToMapMode();
					// Runs after ChangeToMapMode, so the layer it turns off is deactivated once
					// the map is active.
					if (func_change_menu != null)
					{
						func_change_menu();
						func_change_menu = null;
					}
				}
			}
		}
		
		if (!Application.isEditor)
		{
			GUIUtility.ScaleAroundPivot(new Vector2(CheckResolutions.k, CheckResolutions.k), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
		}
		
		if (options_window_show)
		{
			ShowOptionsWindow();
		}
		if (briefing_window_show)
		{
			windowRect = GUILayout.Window(6, windowRect, DoBriefingWindow, string.Empty);
		}
		if (highscores_window_show)
		{
			windowRect_5 = GUILayout.Window(7, windowRect_5, DoHighScoresWindow, string.Empty);
		}
		if (are_you_sure_window_show)
		{
			windowRect_2 = GUILayout.Window(100, windowRect_2, DoAreYouSureWindow, string.Empty, "yesnoWindow");
		}
		if (profile_window_show)
		{
			windowRect = GUILayout.Window(2, windowRect, DoPlayerProfileWindow, string.Empty, "splashChangePlayers");
		}
		if (nomoney_window_show)
		{
			windowRect_2 = GUILayout.Window(2, windowRect_2, DoNoMoneyWindow, string.Empty, "yesnoWindow");
		}
		if (help_window_show)
		{
			windowRect_4 = GUILayout.Window(4, windowRect_4, DoHelpWindow, string.Empty, "helpWindow");
		}
		
		GUI.depth -= 10;
		if (type_in_your_name_window_show)
		{
			windowRect_3 = GUILayout.Window(3, windowRect_3, DoTypeInYourNameWindow, string.Empty, "yesnoWindow");
			// For the first five passes after focus_counter is reset, focus and keyboard focus are
			// forced onto the name window and its field.
			if (focus_counter < 5)
			{
				GUI.FocusWindow(3);
				GUI.BringWindowToFront(3);
				GUI.FocusControl("textfield");
				focus_counter++;
			}
		}
		GamePausedWindow.AdditionalGUI2();
	}
	
	/// <summary>
	/// Draws the options with GUI calls placed from windowRect. Slider changes apply live to
	/// ambient light and volumes, and fullscreen and custom-cursor changes are saved at once. OK
	/// saves tips and brightness now and the rest 0.5 s later in OptionsOKSettings; Cancel reloads
	/// values from InsertHighScore. Volumes are cast to whole numbers in 0..100.
	/// </summary>
	void ShowOptionsWindow()
	{
		float wx = windowRect.x;
		float wy = windowRect.y;
		
		GUI.Box(new Rect(wx, wy - 116f, windowRect.width, windowRect.height), string.Empty, "window");
		GUI.Label(new Rect(wx + option_title_offset.x, wy + option_title_offset.y, windowRect.width, windowRect.height), gt.options_window_text, "windowTitle2");
		
		GUI.Label(new Rect(wx + option_title_brightness_offset.x, wy + option_title_brightness_offset.y, windowRect.width, windowRect.height), gt.brightness, "escapeOptionsLabel2");
		brightness_value = GUI.HorizontalSlider(new Rect(wx + option_brightness_offset.x, wy + option_brightness_offset.y, 225f, 35f), brightness_value, 0f, 1f);
		SetAmbientLight(brightness_value);
		
		GUI.Label(new Rect(wx + option_title_sound_offset.x, wy + option_title_sound_offset.y, windowRect.width, windowRect.height), gt.sound, "escapeOptionsLabel");
		sound_volume = (int)GUI.HorizontalSlider(new Rect(wx + option_sound_offset.x, wy + option_sound_offset.y, 225f, 35f), sound_volume, 0f, 100f);
		
		GUI.Label(new Rect(wx + option_title_music_offset.x, wy + option_title_music_offset.y, 225f, 50f), gt.music, "escapeOptionsLabel");
		// old_sound_volume is updated only on mouse release in Update, so boom_click stays set
		// during a drag.
		if (old_sound_volume != sound_volume)
		{
			boom_click = true;
		}
		music_volume = (int)GUI.HorizontalSlider(new Rect(wx + option_music_offset.x, wy + option_music_offset.y, 225f, 35f), music_volume, 0f, 100f);
		
		if (GUI.changed)
		{
			SetAmbientLight(brightness_value);
			if (music_control != null)
			{
				music_control.SetMusicAndSoundVolume(music_volume, sound_volume);
			}
		}
		
		fullscreen_toggle = GUI.Toggle(new Rect(wx + option_toggle_offset.x, wy + option_toggle_offset.y + 10f - 5f, 300f, 30f), fullscreen_toggle, gt.options_window_fullscreen_toggle_text);
		CheckResolutions.toggle = fullscreen_toggle;
		// The fullscreen change is saved and applied only on the pass where the toggle differs
		// from its previous value.
		if (fullscreen_toggle_old != fullscreen_toggle)
		{
			InsertHighScore.SetOptionsFullscreen(fullscreen_toggle);
			CheckResolutions.SetFullScreenResolution();
		}
		fullscreen_toggle_old = fullscreen_toggle;
		
		GameSettings.flag_show_dialogues = GUI.Toggle(new Rect(wx + option_dialogue_toggle_offset.x, wy + option_dialogue_toggle_offset.y + 10f - 5f, 300f, 30f), GameSettings.flag_show_dialogues, gt.show_dialogues);
		GameSettings.flag_showtips = GUI.Toggle(new Rect(wx + option_hq_toggle_offset.x, wy + option_hq_toggle_offset.y + 10f - 5f, 300f, 30f), GameSettings.flag_showtips, gt.show_tips_text);
		
		bool old_show_cursor = GameSettings.flag_show_cursor;
		GameSettings.flag_show_cursor = GUI.Toggle(new Rect(wx + option_hq_toggle_offset.x, wy + option_hq_toggle_offset.y + 40f - 5f, 300f, 30f), GameSettings.flag_show_cursor, gt.options_window_custom_cursor_toggle_text);
		if (GameSettings.flag_show_cursor != old_show_cursor)
		{
			InsertHighScore.SetOptionsCustomCursor(GameSettings.flag_show_cursor);
		}
		
		// Recomputed before the buttons so they follow the window's current centre.
		RecalculateWindowRect();
		
		if (GUI.Button(new Rect(windowRect.x + option_button_1_offset.x, windowRect.y + option_button_1_offset.y, 153f, 49f), gt.options_window_button_ok_text))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target);
			main_menu_mode = true;
			InsertHighScore.SetOptionsShowDialogueTips(GameSettings.flag_showtips);
			InsertHighScore.SetOptionsBrightnessValue(brightness_value);
			StartCoroutine(OptionsOKSettings());
		}
		if (GUI.Button(new Rect(windowRect.x + option_button_2_offset.x, windowRect.y + option_button_2_offset.y, 153f, 49f), gt.options_window_button_cancel_text))
		{
			sound_control.PlaySound("button_press", Vector3.zero, null);
			HideMenu(target);
			main_menu_mode = true;
			if (music_control != null)
			{
				music_control.SetMusicAndSoundVolume();
			}
			brightness_value = InsertHighScore.GetOptionsBrightnessValue();
			GameSettings.flag_show_dialogues = InsertHighScore.GetOptionsShowDialogues();
			GameSettings.FlagHQ = InsertHighScore.GetOptionsHQ();
			SetAmbientLight(brightness_value);
		}
	}
	
	/// <summary>
	/// Writes the remaining options half a second after OK.
	/// </summary>
	IEnumerator OptionsOKSettings()
	{
		yield return new WaitForSeconds(0.5f);
		InsertHighScore.SetOptionsFromDisc(sound_volume, music_volume, fullscreen_toggle, GameSettings.flag_show_cursor, brightness_value);
		InsertHighScore.SetOptionsShowDialogues(GameSettings.flag_show_dialogues);
		InsertHighScore.SetOptionsHQ(GameSettings.FlagHQ);
	}
	
	/// <summary>
	/// Projects the three targets to screen and flips y so 0 is the top, as GUI expects; on a
	/// 768-pixel screen, y 600 becomes 168. It returns early only when target is missing; target_2
	/// and target_3 are used without checks.
	/// </summary>
	void UpdateScreenPosition()
	{
		if (target == null)
		{
			return;
		}
		screen_position = Camera.main.WorldToScreenPoint(target.position);
		screen_position.y = Screen.height - screen_position.y;
		func_rect.x = screen_position.x;
		func_rect.y = screen_position.y;
		
		screen_position_2 = Camera.main.WorldToScreenPoint(target_2.position);
		screen_position_2.y = Screen.height - screen_position_2.y;
		func_rect_2.x = screen_position_2.x;
		func_rect_2.y = screen_position_2.y;
		
		screen_position_3 = Camera.main.WorldToScreenPoint(target_3.position);
		screen_position_3.y = Screen.height - screen_position_3.y;
		func_rect_3.x = screen_position_3.x;
		func_rect_3.y = screen_position_3.y;
	}
	
	void ShowMap()
	{
		map_fader.minimum = 1f;
		map_fader.maximum = 0f;
		map_fader.mega_flag = true;
		map_shown = true;
		map_fader.Play();
	}
	
	/// <summary>
	/// Does nothing unless the map is marked shown and the fader's first colour alpha is
	/// approximately 1.
	/// </summary>
	void HideMap()
	{
		if (!map_shown)
		{
			return;
		}
		if (!Mathf.Approximately(map_fader.fade_c[0].a, 1f))
		{
			return;
		}
		map_fader.minimum = 0f;
		map_fader.maximum = 1f;
		map_shown = false;
		map_fader.Play();
	}
	
	/// <summary>
	/// Used as func_change_menu after leaving artefacts: deactivates the layer and refreshes the
	/// hover state of slot 6.
	/// </summary>
	void DisableArtefacts()
	{
		artefacts_go.SetActiveRecursively(false);
		button3d_scripts[6].FixHover();
	}
	
	void DisableRewards()
	{
		rewards_go.SetActiveRecursively(false);
		button3d_scripts[9].FixHover();
	}
	
	void DelayedFixHover()
	{
		foreach (UIControl3D button in button3d_scripts)
		{
			button.FixHover();
		}
	}
	#endregion
	
	#region update
	/// <summary>
	/// Per-frame work, in this order: backdrop visibility, clearing window flags once the windows
	/// are off screen, tutorial arrow and dialogue state, Return in the name prompt, edge scrolling
	/// and Escape. It then refreshes screen positions, polls buttons and eases the map.
	/// </summary>
	void Update()
	{
		if (menu_window_collider_go == null)
		{
			menu_window_collider_go = GameObject.Find("menu_window_collider");
		}
		if (menu_window_collider_go != null)
		{
			if (menu_window_collider_go.renderer.material.color.a < 0.05f)
			{
				menu_window_collider_go.renderer.enabled = false;
			}
			else
			{
				menu_window_collider_go.renderer.enabled = true;
			}
		}
		
		ui_timer += Time.deltaTime;
		// camera is this object's Camera. Each window rect's bottom must be below pixelRect.y,
		// which is 0 for a full-screen camera, meaning every window is above the top edge.
		if (windowRect.yMax < camera.pixelRect.y
			&& windowRect_2.yMax < camera.pixelRect.y
			&& windowRect_3.yMax < camera.pixelRect.y
			&& ui_timer > 1f)
		{
			ResetGUI();
		}
		
		// Shows the arrow once a dialogue is running and past its first screen, or when
		// need_show_arrow asks for it straight away.
		if (!arrow_show && dialog_started && dialogue_script.CheckStartedDialogue() != 0)
		{
			if (dialogue_script.dialogue_screen_number != 0 || need_show_arrow)
			{
				if (created_arrow != null)
				{
					arrow_show = true;
					foreach (FadeController fc in created_arrow.GetComponentsInChildren<FadeController>())
					{
						fc.Show();
					}
					foreach (ParticleEmitter pe in created_arrow.GetComponentsInChildren<ParticleEmitter>())
					{
						pe.emit = true;
					}
				}
				need_show_arrow = false;
			}
		}
		
		if (hide_dialog)
		{
			if (dialogue_script.CheckStartedDialogue() != 0)
			{
				dialogue_script.CloseDialogue();
			}
			hide_dialog = false;
		}
		
		// When the tutorial dialogue ends, the fairy flies off to the left, past the screen edge,
		// and the arrow fades out.
		if (dialog_started && dialogue_script.CheckStartedDialogue() == 0)
		{
			if (fairy != null)
			{
				fairy.ComeOut();
				fairy.pos_after_come_out = GetFairyPos();
			}
			RemoveArrow();
			dialog_started = false;
		}
		
		// Plays a sample sound at the new volume once, when the slider drag ends.
		if (boom_click && Input.GetMouseButtonUp(0))
		{
			boom_click = false;
			sound_control.PlaySound("block_select", Vector3.zero, null);
			old_sound_volume = sound_volume;
		}
		
		Level.game_delta_time = Time.deltaTime;
		
		if (type_in_your_name_window_show || welcome_type_in_your_name_mode)
		{
			// Holding Return calls this every frame. After the first call the name is in
			// player_list, so later calls change nothing.
			if (Input.GetKey(KeyCode.Return) && profile_text_field_string.Length != 0)
			{
				ProcessEnterYourNameOk(profile_text_field_string);
			}
		}
		
		mx = Input.mousePosition.x;
		if (allow_scroll_on_map)
		{
			// The cursor in the leftmost or rightmost 5% of the viewport highlights slot 13 or 14
			// and scrolls; the scroll methods return unless map_mode is on.
			Vector3 viewport_pos = Camera.main.ScreenToViewportPoint(new Vector3(mx, Input.mousePosition.y, 10f));
			if (viewport_pos.x < 0.05f)
			{
				button3d_scripts[13].SetHoverState(true);
				if (allow_scroll)
				{
					ProcessPurposeMapLeft();
				}
			}
			else
			{
				button3d_scripts[13].SetHoverState(false);
			}
			if (viewport_pos.x > 0.95f)
			{
				button3d_scripts[14].SetHoverState(true);
				if (allow_scroll)
				{
					ProcessPurposeMapRight();
				}
			}
			else
			{
				button3d_scripts[14].SetHoverState(false);
			}
		}
		
		// Ignored during the glade tutorial. Outside the map, an open yes/no dialog runs its
		// cancel action; other windows close and restore options from storage. Escape also leaves
		// artefacts, rewards or the map.
		if (Input.GetKeyDown(KeyCode.Escape) && menu_window_collider_go.renderer.material.mainTexture != glade_tutorial_darken_tx)
		{
			Invoke("DelayedFixHover", 1f);
			if (!main_menu_mode && !map_mode && !type_in_your_name_window_show)
			{
				if (yesno_mode && func_cancel != null)
				{
					func_cancel();
					return;
				}
				HideMenu(target);
				brightness_value = InsertHighScore.GetOptionsBrightnessValue();
				SetAmbientLight(InsertHighScore.GetOptionsBrightnessValue());
				GameSettings.flag_show_dialogues = InsertHighScore.GetOptionsShowDialogues();
				GameSettings.FlagHQ = InsertHighScore.GetOptionsHQ();
				if (music_control != null)
				{
					music_control.SetMusicAndSoundVolume();
				}
				main_menu_mode = true;
			}
			if (artefacts_mode)
			{
				dialogue_script.RudeHideReset();
				ProcessPurposeArtefactsExit();
			}
			if (rewards_mode)
			{
				CheckEnteredIntoArtRew();
				dialogue_script.HideHint(2f);
				change_to_map_mode = true;
				func_change_menu = DisableRewards;
				rewards_mode = false;
			}
			if (map_mode)
			{
				dialogue_script.HideHint(0.5f);
				ProcessPurposeMapBack();
			}
		}
		
		// Positions are refreshed before the buttons are polled, so windows opened this frame use
		// current rects.
		UpdateScreenPosition();
		RecalculateWindowRect();
		ShowMainMenuPage();
		
		if (map_mode)
		{
			Vector3 map_pos = maine_map_map_go.position;
			// Eases the map's x toward tmp_pos by scroll_damping times the frame time.
			maine_map_map_go.position = new Vector3(Mathf.Lerp(map_pos.x, tmp_pos.x, scroll_damping * Time.deltaTime), map_pos.y, map_pos.z);
		}
	}
	
	void CheckEnteredIntoArtRew()
	{
		if (entered_from_game_into_artefacts || entered_from_game_into_rewards)
		{
			rally_flag = true;
		}
	}
	
	/// <summary>
	/// Scales white by br, so 0.8 gives an ambient colour of (0.8, 0.8, 0.8).
	/// </summary>
	void SetAmbientLight(float br)
	{
		RenderSettings.ambientLight = new Color(Color.white.r * br, Color.white.g * br, Color.white.b * br);
	}
	#endregion
	
	#region main menu purposes
	/// <summary>
	/// Opens the yes/no dialog with ExitGame and SetMainMenuModeTrue, and turns off the splash
	/// buttons until one of them runs.
	/// </summary>
	void ProcessPurposeExit()
	{
		sound_control.PlaySound("button_tree_press", Vector3.zero, null);
		func_yes = ExitGame;
		func_cancel = SetMainMenuModeTrue;
		are_you_sure_message = gt.want_to_leave_the_game;
		ShowMenu(target_2, true);
		main_menu_mode = false;
		yesno_mode = true;
		are_you_sure_window_show = true;
	}
	
	void SetMainMenuModeTrue()
	{
		HideMenu(target_2);
		main_menu_mode = true;
		yesno_mode = false;
	}
	
	/// <summary>
	/// In survey builds the promo scene loads instead of quitting.
	/// </summary>
	void ExitGame()
	{
		if (SceneManager.survey)
		{
			SceneManager.LoadLevel("_Promo");
		}
		else
		{
			Application.Quit();
		}
	}
	
	/// <summary>
	/// Loads stored options into the fields before the window draws, and records the fullscreen
	/// state so ShowOptionsWindow saves it only when changed.
	/// </summary>
	void ProcessPurposeOptions()
	{
		ShowMenu(target);
		main_menu_mode = false;
		options_window_show = true;
		music_volume = InsertHighScore.GetOptionsMusicVolume();
		brightness_value = InsertHighScore.GetOptionsBrightnessValue();
		sound_volume = InsertHighScore.GetOptionsSoundVolume();
		fullscreen_toggle = InsertHighScore.GetOptionsFullscreen();
		GameSettings.flag_showtips = InsertHighScore.GetOptionsShowDialogueTips();
		fullscreen_toggle_old = fullscreen_toggle;
		GameSettings.flag_show_cursor = InsertHighScore.GetOptionsCustomCursor();
	}
	
	void ProcessPurposeChangePlayers()
	{
		ShowMenu(target);
		main_menu_mode = false;
		profile_window_show = true;
		map_mode = false;
	}
	
	void ProcessPurposeHelp()
	{
		ShowMenu(target);
		main_menu_mode = false;
		help_window_show = true;
	}
	
	void ProcessPurposeHighScores()
	{
		ShowMenu(target);
		main_menu_mode = false;
		highscores_window_show = true;
	}
	
	void SetArtefactsAndRewardsButtons(bool artefacts_enabled, bool rewards_enabled)
	{
		StartCoroutine(WaitForTexturesAndSetArtefactsAndRewardsButtons(artefacts_enabled, rewards_enabled));
	}
	
	/// <summary>
	/// For non-English languages it shows the disabled textures first, then waits for localised
	/// textures the same way Lang does. It then puts the enabled texture on each button (localised
	/// index 6 or 7, or the inspector one in English) or the disabled one. If a field is missing it
	/// only logs.
	/// </summary>
	IEnumerator WaitForTexturesAndSetArtefactsAndRewardsButtons(bool artefacts_enabled, bool rewards_enabled)
	{
		Transform artefacts_n = tr_artefacts_button.parent.Find("N");
		Transform rewards_n = tr_rewards_button.parent.Find("N");
		
		if (LanguageManager.GetLang() != "English")
		{
			artefacts_n.renderer.material.mainTexture = tx_artefacts_n_disabled;
			rewards_n.renderer.material.mainTexture = tx_rewards_n_disabled;
			while (language_manager == null)
			{
				yield return null;
			}
			while (language_manager.button_textures == null)
			{
				yield return null;
			}
			while (language_manager.button_textures[28] == null && !language_manager.fail)
			{
				yield return null;
			}
		}
		
		if (tr_rewards_button == null || tr_artefacts_button == null
			|| tx_artefacts_n == null || tx_artefacts_n_disabled == null
			|| tx_rewards_n == null || tx_rewards_n_disabled == null)
		{
			Debug.Log("FAIRYERROR: bad 'artefacts & rewards disabling button' params!");
		}
		else
		{
			bool english = LanguageManager.GetLang() == "English";
			if (artefacts_enabled)
			{
				if (english)
				{
					artefacts_n.renderer.material.mainTexture = tx_artefacts_n;
				}
				else
				{
					artefacts_n.renderer.material.mainTexture = language_manager.button_textures[6];
				}
			}
			else
			{
				artefacts_n.renderer.material.mainTexture = tx_artefacts_n_disabled;
			}
			
			if (rewards_enabled)
			{
				if (english)
				{
					rewards_n.renderer.material.mainTexture = tx_rewards_n;
				}
				else
				{
					rewards_n.renderer.material.mainTexture = language_manager.button_textures[7];
				}
			}
			else
			{
				rewards_n.renderer.material.mainTexture = tx_rewards_n_disabled;
			}
		}
	}
	
	/// <summary>
	/// true shows tx_newgame_n and false tx_continue_n on the N, H and P siblings of
	/// tr_newgame_button; N is also cached in continueButtonN.
	/// </summary>
	void SetNewGameButton(bool value)
	{
		if (tx_continue_n == null || tx_newgame_n == null || tr_newgame_button == null)
		{
			Debug.Log("FAIRYERROR: bad 'newgame button' params!");
			return;
		}
		Transform normal_tr = tr_newgame_button.parent.Find("N");
		continueButtonN = normal_tr;
		Transform hover_tr = tr_newgame_button.parent.Find("H");
		Transform pressed_tr = tr_newgame_button.parent.Find("P");
		
		Texture tx = value ? tx_newgame_n : tx_continue_n;
		normal_tr.renderer.material.mainTexture = tx;
		hover_tr.renderer.material.mainTexture = tx;
		pressed_tr.renderer.material.mainTexture = tx;
	}
	#endregion
	
	#region map tutorial fairy
	/// <summary>
	/// Each StartFairyForMap variant loads the fairy and arrow if needed, brings the fairy to a
	/// screen point, starts a dialogue after 0.7 s and places the arrow; the variants differ in
	/// dialogue ids and arrow placement.
	/// </summary>
	void StartFairyForMap()
	{
		if (fairy == null)
		{
			LoadFairy();
		}
		if (fairy != null)
		{
			fairy.ComeIn(GetFairyPos2());
			StartCoroutine(WaitAndStartFairyDialog(0.7f, 1, 1, 6, 4, true, fairy.transform, new Vector2(0f, 0f)));
			created_arrow.transform.parent = maine_map_go.transform;
		}
	}
	
	void StartFairyForMap2()
	{
		if (fairy == null)
		{
			LoadFairy();
		}
		if (fairy != null)
		{
			fairy.ComeIn(GetFairyPos3());
			StartCoroutine(WaitAndStartFairyDialog(0.7f, 1, 2, 5, 2, true, fairy.transform, new Vector2(0f, 0f)));
			need_show_arrow = true;
			created_arrow.transform.parent = maine_map_map_go;
			created_arrow.transform.localPosition = new Vector3(-17f, 350f, 320f);
			arrow_on_gray_level = true;
			Invoke("ChangeArrowPosForMap2", 2f);
		}
	}
	
	/// <summary>
	/// Switches the arrow between the gray level spot and the map point every 2 s by re-invoking
	/// itself, and stops once the arrow is hidden. The old arrow is faded out and a new instance is
	/// made instead of moving it.
	/// </summary>
	void ChangeArrowPosForMap2()
	{
		if (created_arrow == null || !arrow_show)
		{
			return;
		}
		RemoveArrow();
		
		created_arrow = (GameObject)Instantiate(arrow, new Vector3(-6.617812f, 87.71838f, -1396.151f), Quaternion.identity);
		if (arrow_on_gray_level)
		{
			created_arrow.transform.position = new Vector3(-404f, 387f, -1400f);
			created_arrow.transform.parent = maine_map_go.transform;
		}
		else
		{
			created_arrow.transform.parent = maine_map_map_go;
			created_arrow.transform.localPosition = new Vector3(-17f, 350f, 320f);
		}
		arrow_on_gray_level = !arrow_on_gray_level;
		need_show_arrow = true;
		Invoke("ChangeArrowPosForMap2", 2f);
	}
	
	void StartFairyForMap3()
	{
		if (fairy == null)
		{
			LoadFairy();
		}
		if (fairy != null)
		{
			fairy.ComeIn(GetFairyPos4());
			StartCoroutine(WaitAndStartFairyDialog(0.7f, 1, 2, 6, 4, true, fairy.transform, new Vector2(0f, 0f)));
			need_show_arrow = true;
			created_arrow.transform.position = new Vector3(-302f, 187f, -1040f);
			created_arrow.transform.parent = maine_map_map_go;
		}
	}
	
	/// <summary>
	/// Glade tutorial: besides the fairy and arrow, it darkens the backdrop with
	/// glade_tutorial_darken_tx and turns off edge scrolling.
	/// </summary>
	void StartFairyForMap4()
	{
		if (fairy == null)
		{
			LoadFairy();
		}
		if (fairy != null)
		{
			fairy.ComeIn(GetFairyPos6());
			StartCoroutine(WaitAndStartFairyDialog(0.7f, 1, 1, 3, 4, false, fairy.transform, new Vector2(0f, 0f)));
			need_show_arrow = true;
			created_arrow.transform.parent = maine_map_go.transform;
			created_arrow.transform.localPosition = new Vector3(-294f, 309f, -153f);
			created_arrow.transform.Translate(0f, 700f, 0f);
			menu_window_collider_go.renderer.material.mainTexture = glade_tutorial_darken_tx;
			ShowMenuWindowCollider();
			allow_scroll_on_map = false;
		}
	}
	
	void StartFairyForMap5()
	{
		if (fairy == null)
		{
			LoadFairy();
		}
		if (fairy != null)
		{
			fairy.ComeIn(GetFairyPos3());
			StartCoroutine(WaitAndStartFairyDialog(0.7f, 1, 2, 4, 2, true, fairy.transform, new Vector2(0f, 0f)));
			need_show_arrow = true;
			created_arrow.transform.parent = maine_map_map_go;
			created_arrow.transform.localPosition = new Vector3(-17f, 350f, 320f);
		}
	}
	
	IEnumerator WaitAndNextFrameWithArrow(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		if (dialogue_script.dialogue_screen_number == 0)
		{
			dialogue_script.NextPhrase();
			if (created_arrow != null)
			{
				foreach (FadeController fc in created_arrow.GetComponentsInChildren<FadeController>())
				{
					fc.Show();
				}
				foreach (ParticleEmitter pe in created_arrow.GetComponentsInChildren<ParticleEmitter>())
				{
					pe.emit = true;
				}
			}
		}
	}
	#endregion
	
	#region map
	/// <summary>
	/// In cheat mode both buttons are enabled. Otherwise artefacts needs a found artefact and
	/// rewards needs found gems. Slots 6 and 9 follow the same result.
	/// </summary>
	void CheckArtRewButtonStates()
	{
		bool artefacts_enabled = true;
		bool rewards_enabled = true;
		if (!cheat_mode)
		{
			int last_art = 0;
			artefacts_enabled = InsertHighScore.GetLastFoundArtefact(out last_art);
			rewards_enabled = InsertHighScore.GetIfFoundGems();
		}
		SetArtefactsAndRewardsButtons(artefacts_enabled, rewards_enabled);
		button3d_scripts[6].enabled = artefacts_enabled;
		button3d_scripts[9].enabled = rewards_enabled;
	}
	
	/// <summary>
	/// Turns a global last-level index into GameSettings' pack and a level one below
	/// GetLevelInPackNum's result, matching the +1 in GetNextLevelSceneName.
	/// </summary>
	public static void UpdatePL(int last_level)
	{
		GameSettings.pack_to_launch = InsertHighScore.GetPackNum(last_level);
		GameSettings.level_to_launch = InsertHighScore.GetLevelInPackNum(last_level) - 1;
	}
	
	/// <summary>
	/// The glade button is active if any character in the shown-items string is '1' or '2'. In that
	/// case it checks for new items, adds new items with flag true, checks again to decide on the
	/// text, and processes the shown items. It then starts StartGladeButtonEffects with the
	/// results.
	/// </summary>
	void CheckGladeButton(bool disable_new_item_text)
	{
		// Re-runs the text object's Awake by message before the effect uses it.
		gfont_new_items_available.SendMessage("Awake", SendMessageOptions.DontRequireReceiver);
		InsertHighScore.AddNewGladeItems(glade_data, false);
		
		bool glade_button_active = false;
		bool has_new_items = false;
		bool show_new_items_text = false;
		
		string items_shown = InsertHighScore.GetGladeItemsShown();
		bool nothing_shown = true;
		for (int i = 0; i < items_shown.Length; i++)
		{
			if (items_shown[i] == '1' || items_shown[i] == '2')
			{
				nothing_shown = false;
				break;
			}
		}
		
		if (!nothing_shown)
		{
			glade_button_active = true;
			if (InsertHighScore.CheckNewGladeItems(false))
			{
				has_new_items = true;
			}
			InsertHighScore.AddNewGladeItems(glade_data, true);
			if (InsertHighScore.CheckNewGladeItems(true))
			{
				show_new_items_text = true;
			}
			InsertHighScore.ProcessShownGladeItems(true);
		}
		StartCoroutine(StartGladeButtonEffects(glade_button_active, has_new_items, disable_new_item_text, show_new_items_text));
	}
	
	/// <summary>
	/// Restarts SceneManager's FadeScreen coroutine by name and clears switched_screens, so OnGUI
	/// applies the pending change when the fade allows.
	/// </summary>
	void FadeScreen()
	{
		SceneManager.I.StopCoroutine("FadeScreen");
		switched_screens = false;
		SceneManager.I.StartCoroutine("FadeScreen");
	}
	
	/// <summary>
	/// With a last easy level below 2, or a first hidden-object result of 0, and cheat mode off,
	/// Play launches a level directly, unless play_pressed is set. Otherwise it fades to the map,
	/// schedules first-time map tutorials, activates the map and queues the glade and intro-end
	/// checks.
	/// </summary>
	void ProcessPurposePlay()
	{
		bool disable_new_item_text = false;
		UpdatePL(InsertHighScore.GetLastLevelEasy());
		
		if ((InsertHighScore.GetLastLevelEasy() < 2 || InsertHighScore.GetHidden0Result() == 0) && !cheat_mode)
		{
			if (play_pressed)
			{
				return;
			}
			LaunchGame();
		}
		else
		{
			ResetPressedPlay();
			FadeScreen();
			
			if (!InsertHighScore.GetAlreadyViewedMap())
			{
				InsertHighScore.SetAlreadyViewedMap(true);
				Invoke("StartFairyForMap", 1f);
			}
			// These tests are independent, so several tutorials can be scheduled by one call, each
			// firing after 1 s.
			if (InsertHighScore.GetLastLevelEasy() > 2 && !InsertHighScore.GetAlreadyViewedMap4())
			{
				InsertHighScore.SetAlreadyViewedMap4(true);
				// For the glade tutorial the backdrop goes to layer 0 and the glade button is
				// raised 330 units; the letter animation is skipped.
				menu_window_collider_go.layer = 0;
				Vector3 glade_pos = glade_tutorial_button.position;
				glade_pos.y += 330f;
				glade_tutorial_button.position = glade_pos;
				disable_new_item_text = true;
				Invoke("StartFairyForMap4", 1f);
			}
			if (InsertHighScore.GetLastLevelEasy() > 3 && !InsertHighScore.GetAlreadyViewedMap2())
			{
				InsertHighScore.SetAlreadyViewedMap2(true);
				Invoke("StartFairyForMap2", 1f);
			}
			if (InsertHighScore.GetLastLevelEasy() > 4 && !InsertHighScore.GetAlreadyViewedMap3())
			{
				InsertHighScore.SetAlreadyViewedMap3(true);
				Invoke("StartFairyForMap3", 1f);
			}
			if (InsertHighScore.GetTotalCoinsQuantity() >= 12 && !InsertHighScore.GetAlreadyViewedMap5())
			{
				InsertHighScore.SetAlreadyViewedMap5(true);
				Invoke("StartFairyForMap5", 1f);
			}
			
			maine_map_go.SetActiveRecursively(true);
			CheckArtRewButtonStates();
			
			if (entered_from_game)
			{
				int[] progress;
				if (InsertHighScore.GetLevelProgress(out progress))
				{
					// For packs 10 and 11 the launch target is recomputed from the saved last
					// level.
					if (GameSettings.pack_to_launch == 10 || GameSettings.pack_to_launch == 11)
					{
						UpdatePL(InsertHighScore.GetLastLevelEasy());
					}
				}
			}
			flag_go.SendMessage("Broadcast");
			
			change_to_map_mode = true;
			rally_flag = true;
			main_menu_mode = false;
			CheckGladeButton(disable_new_item_text);
			Invoke("CheckExtraContentButton", 0.75f);
			Invoke("HideIntroEndButton", 0.55f);
		}
		Invoke("DelayedFixHover", 0.5f);
	}
	
	void CheckExtraContentButton()
	{
	}
	
	void ResetPressedPlay()
	{
		play_pressed = false;
	}
	
	public void HideIntroEndButton()
	{
		if (!InsertHighScore.GetGameComplete())
		{
			StartCoroutine("IntroEndFix");
		}
	}
	
	/// <summary>
	/// Deactivates the parent of slot 15 on every frame for 3 s, overriding anything that
	/// re-enables it during that time.
	/// </summary>
	IEnumerator IntroEndFix()
	{
		float t = 0f;
		while (t < 3f)
		{
			button3d_scripts[15].transform.parent.gameObject.SetActiveRecursively(false);
			yield return null;
			t += Time.deltaTime;
		}
	}
	
	void ProcessPurposeMapIntro()
	{
		if (mapmenu_mode_on)
		{
			return;
		}
		HideMap();
		watch_intro_again_mode = true;
		entered_from_game_into_artefacts = false;
		entered_from_game_into_rewards = false;
		SceneManager.LoadLevel("_Intro_start");
	}
	
	/// <summary>
	/// In the glade tutorial the fairy and arrow are dismissed, loading shows after 0.25 s and the
	/// scene loads after 1.75 s. Otherwise loading shows at once and the scene loads after 0.75 s.
	/// </summary>
	void ProcessPurposeMapGlade()
	{
		if (mapmenu_mode_on)
		{
			return;
		}
		HideMap();
		entered_from_game_into_artefacts = false;
		entered_from_game_into_rewards = false;
		
		float time_shift = 0.75f;
		if (menu_window_collider_go.renderer.material.mainTexture == glade_tutorial_darken_tx)
		{
			if (fairy != null)
			{
				fairy.ComeOut();
				fairy.pos_after_come_out = GetFairyPos();
			}
			dialogue_script.Restart();
			if (created_arrow != null)
			{
				FadeController fader = created_arrow.GetComponentInChildren<FadeController>();
				if (fader != null)
				{
					Destroy(fader.transform.parent.gameObject);
				}
			}
			else
			{
				Debug.Log("fader null!");
			}
			Invoke("ShowGladeLoading", 1f - time_shift);
			Invoke("LaunchGlade", 2.5f - time_shift);
		}
		else
		{
			ShowGladeLoading();
			Invoke("LaunchGlade", 1.5f - time_shift);
		}
	}
	
	void ShowGladeLoading()
	{
		show_glade_loading = true;
	}
	
	void LaunchGlade()
	{
		SceneManager.LoadLevel("_Glade");
	}
	
	void ProcessPurposeMapIntroEnd()
	{
		if (mapmenu_mode_on)
		{
			return;
		}
		HideMap();
		watch_intro_again_mode = true;
		entered_from_game_into_artefacts = false;
		entered_from_game_into_rewards = false;
		SceneManager.LoadLevel("_Room_end");
	}
	
	void ProcessPurposeMapPlay()
	{
		if (mapmenu_mode_on)
		{
			return;
		}
		SceneManager.I.StopAllCoroutines();
		dialogue_script.HideHint(hint_hide_speed);
		HideMap();
		LaunchGame();
	}
	
	void LaunchGame()
	{
		LaunchGame(false);
	}
	
	/// <summary>
	/// The first call only arms the loading state and returns; OnGUI calls it again with can_lunch
	/// set. Unless _buy_level is set, the target is recomputed from progress. From the splash, the
	/// intro plays once; after that, or when returning from a game, a first hidden-object result of
	/// 0 forces that scene, otherwise GetNextLevelSceneName decides.
	/// </summary>
	public void LaunchGame(bool _buy_level)
	{
		if (text_effects != null)
		{
			text_effects.StopAllCoroutines();
		}
		dialogue_script.Restart();
		fade_alpha = 0f;
		show_loading = true;
		buy_level = _buy_level;
		if (!can_lunch)
		{
			return;
		}
		show_loading = false;
		
		if (!_buy_level)
		{
			UpdatePL(InsertHighScore.GetLastLevelEasy());
		}
		
		if (!entered_from_game && !entered_from_game_into_artefacts && !entered_from_game_into_rewards && !entered_from_game_into_menu)
		{
			if (!InsertHighScore.GetViewedIntroFlag())
			{
				InsertHighScore.SetViewedIntroFlag(true);
				SceneManager.LoadLevel("_Intro_start");
			}
			else
			{
				ClearEnteredFlags();
				if (InsertHighScore.GetHidden0Result() == 0)
				{
					Hidden.minigameNumber = 1;
					SceneManager.LoadLevel("_Hidden");
					return;
				}
				SceneManager.LoadLevel(GetNextLevelSceneName(GameSettings.pack_to_launch, GameSettings.level_to_launch, true));
			}
		}
		else
		{
			if (InsertHighScore.GetHidden0Result() == 0)
			{
				Hidden.minigameNumber = 1;
				SceneManager.LoadLevel("_Hidden");
				return;
			}
			ClearEnteredFlags();
			SceneManager.LoadLevel(GetNextLevelSceneName(GameSettings.pack_to_launch, GameSettings.level_to_launch, true));
		}
	}
	
	/// <summary>
	/// Sets the target one scrollSpeedX step left of the map's current x, with a floor of -1525; at
	/// x -1400 with the default 200, -1600 is clamped to -1525.
	/// </summary>
	void ProcessPurposeMapRight()
	{
		if (mapmenu_mode_on || maine_map_map_go == null || !map_mode)
		{
			return;
		}
		deltapos_x = scrollSpeedX;
		Vector3 map_pos = maine_map_map_go.position;
		tmp_pos = new Vector3(map_pos.x - deltapos_x, map_pos.y, map_pos.z);
		if (tmp_pos.x < -1525f)
		{
			tmp_pos = new Vector3(-1525f, map_pos.y, map_pos.z);
			if (maine_map_map_go.position.x < -1525f + map_arrow_scroll_limit)
			{
				if (map_right_go == null)
				{
					Debug.Log("map_right_go == null");
				}
				tmp_map_right_flag = false;
			}
		}
		else
		{
			if (!tmp_map_left_flag)
			{
				tmp_map_left_flag = true;
			}
			if (!tmp_map_right_flag)
			{
				tmp_map_right_flag = true;
			}
		}
	}
	
	/// <summary>
	/// Mirror of the right scroll with a ceiling of 0; at x -100, -100 + 200 = 100 is clamped to 0.
	/// </summary>
	void ProcessPurposeMapLeft()
	{
		if (mapmenu_mode_on || maine_map_map_go == null || !map_mode)
		{
			return;
		}
		deltapos_x = scrollSpeedX;
		Vector3 map_pos = maine_map_map_go.position;
		tmp_pos = new Vector3(map_pos.x + deltapos_x, map_pos.y, map_pos.z);
		if (tmp_pos.x > 0f)
		{
			tmp_pos = new Vector3(0f, map_pos.y, map_pos.z);
			if (maine_map_map_go.position.x > 0f + map_arrow_scroll_limit)
			{
				tmp_map_left_flag = false;
			}
		}
		else
		{
			if (!tmp_map_left_flag)
			{
				tmp_map_left_flag = true;
			}
			if (!tmp_map_right_flag)
			{
				tmp_map_right_flag = true;
			}
		}
	}
	
	void FixFairy()
	{
		if (fairy != null)
		{
			fairy.ComeOut();
			fairy.pos_after_come_out = GetFairyPos();
		}
		dialogue_script.Restart();
	}
	
	/// <summary>
	/// Sends the fairy away, fades back to the splash, resets the New Game/Continue texture and
	/// clears entered_from_game before main mode is applied.
	/// </summary>
	void ProcessPurposeMapBack()
	{
		if (mapmenu_mode_on)
		{
			return;
		}
		FixFairy();
		FadeScreen();
		dialogue_script.HideHint(2f);
		if (InsertHighScore.GetLastLevelEasy() < 1)
		{
			SetNewGameButton(true);
		}
		else
		{
			SetNewGameButton(false);
		}
		entered_from_game = false;
		change_to_main_mode = true;
		Invoke("DelayedFixHover", 0.5f);
	}
	#endregion
	
	#region fairy positions
	/// <summary>
	/// Fairy spots are screen fractions at depth 100 converted to world space; GetFairyPos2 is 40%
	/// across and 60% up the screen.
	/// </summary>
	Vector3 GetFairyPos2()
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.4f, Screen.height * 0.6f, 100f));
	}
	
	Vector3 GetFairyPos3()
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.6f, Screen.height * 0.4f, 100f));
	}
	
	Vector3 GetFairyPos4()
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.3f, Screen.height * 0.8f, 100f));
	}
	
	Vector3 GetFairyPos6()
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.3f, Screen.height * 0.5f, 100f));
	}
	
	Vector3 GetFairyPos()
	{
		// x is 0.4 - 0.5 = -0.1 of the screen width, which places the fairy left of the visible
		// area; the exit paths send it there.
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.4f - Screen.width * 0.5f, Screen.height * 0.6f, 100f));
	}
	
	Vector3 GetFairyPos5()
	{
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.6f, 100f));
	}
	
	/// <summary>
	/// Spawns the fairy at its off-screen spot, and creates the tutorial arrow if there is none
	/// yet.
	/// </summary>
	void LoadFairy()
	{
		Vector3 pos = GetFairyPos();
		GameObject fairy_go = (GameObject)Instantiate(fairy_prefab, pos, Quaternion.identity);
		fairy = fairy_go.GetComponent<Fairy>();
		fairy_go.transform.position = pos;
		if (created_arrow == null)
		{
			created_arrow = (GameObject)Instantiate(arrow, new Vector3(-6.617812f, 87.71838f, -1396.151f), Quaternion.identity);
		}
	}
	#endregion
	
	#region artefacts and rewards
	void StartFairyForArtefacts2()
	{
		StartFairyForArtefacts(1, 1, 5, true);
	}
	
	/// <summary>
	/// P, L and D are passed to the dialogue as pack_num, lev_num and dial_num. With show_arrow, a
	/// separate arrow is spawned at last_art_pos, and skip_flag1 is set either way.
	/// </summary>
	void StartFairyForArtefacts(int P = 1, int L = 1, int D = 5, bool show_arrow = true)
	{
		if (fairy == null)
		{
			LoadFairy();
		}
		if (fairy != null)
		{
			fairy.ComeIn(GetFairyPos5());
			StartCoroutine(WaitAndStartFairyDialog(0.5f, P, L, D, 4, true, fairy.transform, new Vector2(0f, 0f)));
			
			FadeController fader = null;
			if (show_arrow)
			{
				created_skip_arrow = (GameObject)Instantiate(arrow, last_art_pos, Quaternion.identity);
				fader = created_skip_arrow.transform.GetComponentInChildren<FadeController>();
			}
			skip_flag1 = true;
			if (fader != null)
			{
				Debug.Log("fader null!");
				fader.delay_before_start = 0f;
				fader.play_automatically = true;
			}
		}
	}
	
	/// <summary>
	/// Moves the tutorial from the first arrow to a second one, registers RemoveSkipArrow2 as the
	/// dialogue's close action and advances past the first phrase. It does nothing unless
	/// skip_flag1 is set.
	/// </summary>
	void OnSecondDialogueMessageSkip()
	{
		if (!skip_flag1)
		{
			return;
		}
		RemoveSkipArrow1();
		
		created_skip_arrow2 = (GameObject)Instantiate(arrow, new Vector3(662f, 315f, 348f), Quaternion.identity);
		FadeController fader = created_skip_arrow2.transform.GetComponentInChildren<FadeController>();
		if (fader != null)
		{
			Debug.Log("fader null!");
			fader.delay_before_start = 0f;
			fader.play_automatically = true;
		}
		skip_flag2 = true;
		dialogue_script.func_close = new DialogueScript.DialogueActionDelegate(RemoveSkipArrow2);
		if (dialogue_script.dialogue_screen_number == 0)
		{
			dialogue_script.NextPhrase();
		}
	}
	
	void RemoveSkipArrow1()
	{
		if (skip_flag1)
		{
			skip_flag1 = false;
			RemoveSkipArrow0(created_skip_arrow);
		}
	}
	
	void RemoveSkipArrow2()
	{
		if (skip_flag2)
		{
			skip_flag2 = false;
			RemoveSkipArrow0(created_skip_arrow2);
			hide_dialog = true;
		}
	}
	
	/// <summary>
	/// Fades the arrow out and stops its particles without destroying the object.
	/// </summary>
	void RemoveSkipArrow0(GameObject go)
	{
		if (go != null)
		{
			foreach (FadeController fc in go.GetComponentsInChildren<FadeController>())
			{
				fc.Hide();
			}
			foreach (ParticleEmitter pe in go.GetComponentsInChildren<ParticleEmitter>())
			{
				pe.emit = false;
			}
		}
	}
	
	/// <summary>
	/// After the delay, sets the OK text and bubble style, then starts the dialogue and marks it
	/// started so Update can react when it ends.
	/// </summary>
	IEnumerator WaitAndStartFairyDialog(float _time, int pack_num, int lev_num, int dial_num, int mode, bool show_button, Transform target, Vector2 pos)
	{
		yield return new WaitForSeconds(_time);
		dialogue_script.ChangeFairyButtonText(gt.fairy_button_ok);
		dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
		dialogue_script.StartFairyDialogue(pack_num, lev_num, dial_num, mode, show_button, target, pos, true, false);
		dialog_started = true;
	}
	
	/// <summary>
	/// Records the last found artefact and passes it to the layer's "StartScaleDisco"; the first
	/// visit schedules the artefacts tutorial.
	/// </summary>
	void ProcessPurposeMapArtefacts()
	{
		if (mapmenu_mode_on)
		{
			return;
		}
		FixFairy();
		FadeScreen();
		
		int last_art = 0;
		InsertHighScore.GetLastFoundArtefact(out last_art);
		last_found_art_id = last_art;
		
		if (!InsertHighScore.GetAlreadyViewedArts())
		{
			InsertHighScore.SetAlreadyViewedArts(true);
			Invoke("StartFairyForArtefacts2", 2f);
		}
		artefacts_go.SetActiveRecursively(true);
		artefacts_go.BroadcastMessage("StartScaleDisco", last_art);
		button3d_scripts[12].FixHover();
		change_to_artefacts_mode = true;
		map_mode = false;
	}
	
	/// <summary>
	/// Leaves rewards for the map: func_change_menu deactivates the rewards layer after the switch,
	/// and the glade button is rechecked 0.5 s later.
	/// </summary>
	void ProcessPurposeRewardsExit()
	{
		if (rewards_mode)
		{
			FixFairy();
			FadeScreen();
			dialogue_script.HideHint(2f);
			CheckEnteredIntoArtRew();
			change_to_map_mode = true;
			func_change_menu = DisableRewards;
			rewards_mode = false;
			Invoke("CheckGladeButtonDelayed", 0.5f);
			HideIntroEndButton();
		}
	}
	
	void CheckGladeButtonDelayed()
	{
		CheckGladeButton(false);
		CheckExtraContentButton();
	}
	
	void DelayedFixBottlePositions()
	{
		artefacts_go.SendMessage("FixBottlePositions", SendMessageOptions.DontRequireReceiver);
	}
	
	void ProcessPurposeArtefactsHelp()
	{
		StartFairyForArtefacts(1, 4, 7, false);
	}
	
	void ProcessPurposeRewardsHelp()
	{
		StartFairyForRewards(1, 3, 7);
	}
	
	/// <summary>
	/// Same exit pattern as rewards; it also returns bottles and artefacts to their places and
	/// saves the first three player artefact values.
	/// </summary>
	void ProcessPurposeArtefactsExit()
	{
		if (artefacts_mode)
		{
			FixFairy();
			FadeScreen();
			Invoke("DelayedFixBottlePositions", 1f);
			ChickaFun();
			dialogue_script.HideHint(2f);
			InsertHighScore.SetArtefacts(ArtefactsManager.player_artefacts[0], ArtefactsManager.player_artefacts[1], ArtefactsManager.player_artefacts[2]);
			CheckEnteredIntoArtRew();
			change_to_map_mode = true;
			func_change_menu = DisableArtefacts;
			artefacts_mode = false;
			Invoke("CheckGladeButtonDelayed", 0.5f);
			HideIntroEndButton();
		}
	}
	
	void ChickaFun()
	{
		for (int i = 0; i < ArtefactsManager.I.artefact_gos.Length; i++)
		{
			ArtefactsManager.I.artefact_gos[i].SendMessage("CheckReturnPositionFast");
		}
	}
	
	/// <summary>
	/// Unlike the other fairy starters, it spawns an arrow at a fixed spot only when none exists
	/// and does not keep a reference to it.
	/// </summary>
	void StartFairyForRewards(int P = 1, int L = 1, int D = 4)
	{
		Debug.Log("StartFairyForRewards!");
		if (fairy == null)
		{
			LoadFairy();
		}
		if (fairy != null)
		{
			fairy.ComeIn(GetFairyPos2());
			StartCoroutine(WaitAndStartFairyDialog(0.6999999f, P, L, D, 4, true, fairy.transform, new Vector2(0f, 0f)));
			if (created_arrow == null)
			{
				Instantiate(arrow, new Vector3(-597f, 88f, -150f), Quaternion.identity);
			}
		}
	}
	
	void StartFairyForRewards2()
	{
		StartFairyForRewards(1, 1, 4);
	}
	
	/// <summary>
	/// The first visit schedules the rewards tutorial; the layer is told to "CheckGems" before the
	/// switch.
	/// </summary>
	void ProcessPurposeMapRewards()
	{
		if (mapmenu_mode_on)
		{
			return;
		}
		FixFairy();
		FadeScreen();
		if (!InsertHighScore.GetAlreadyViewedRews())
		{
			InsertHighScore.SetAlreadyViewedRews(true);
			Invoke("StartFairyForRewards2", 1f);
		}
		rewards_go.SetActiveRecursively(true);
		rewards_go.SendMessage("CheckGems");
		change_to_rewards_mode = true;
		button3d_scripts[10].FixHover();
		map_mode = false;
	}
	#endregion
}

/*
 * Runs the game's character dialogues, queued on-screen messages, hints and small world-space
 * speech bubbles from one scene component that other code reaches through the static I. Dialogue
 * text comes from one flat phrase array in GameText, split into fixed blocks per pack, level and
 * dialogue. StartDialogue or StartFairyDialogue picks a block, NextPhrase walks through it, and
 * CloseDialogue starts a fade-out after which Update calls Restart. Drawing happens only in
 * _OnGUI, which must be called on each GUI pass from outside this class; it draws either the
 * centred window with portraits or the fairy speech bubble. Start must run before any of this,
 * since it looks up the camera, faders, text and skin sizes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;
using UnityEngine;

/// <summary>
/// Awake registers the instance as I, so the last instance to wake is the one other code reaches.
/// </summary>
public class DialogueScript : BaseObj {

	public GameObject message_prefab;

	public GameObject message_prefab_normal;

	/// <summary>
	/// Set on the first quit attempt while SceneManager.survey is true, so only that first attempt
	/// is cancelled and sent to the _Promo scene; a second quit goes through.
	/// </summary>
	private bool quited;

	public EasingCurves.EaseType pshtoscore_curve_type = EasingCurves.EaseType.linear;

	private Vector3[] points_arr_right;

	private Vector3[] points_arr_left;

	private List<Vector3> points_right;

	private List<Vector3> points_left;

	public bool draw_gizmos;

	/// <summary>
	/// When true, reaching the second screen of a dialogue (screen 1) calls SendEvents, whether
	/// StartDialogue skips a leading # or NextPhrase steps onto screen 1.
	/// </summary>
	public bool notificate_on_second_and_third_message;

	public Texture tx_glowworm_tutorial;

	/// <summary>
	/// Phrases are stored in fixed blocks, 16 lines per dialogue, 8 dialogues per level and 10
	/// levels per pack as set in the constructor, so one pack spans 1280 lines of the phrase array.
	/// </summary>
	private int dialogues_per_level;

	private int lines_per_dialogue;

	private int levels_per_pack;

	/// <summary>
	/// Inspector value of show_dialogue_checkbox captured in Awake; StartDialogue restores it every
	/// time, undoing any change a caller made for an earlier dialogue.
	/// </summary>
	private bool original_show_dialogue_checkbox;

	private int level_number;

	private int dialogue_number;

	/// <summary>
	/// Character ids of the two speakers, set by GetPersonTagsInFirstLineInDialogue from tags at
	/// the start of the first line and turned into portraits by GetIconFromId.
	/// </summary>
	private int id_first;

	private int id_second;

	private Texture2D icon_id_first;

	private Texture2D icon_id_second;

	/// <summary>
	/// Portrait shown now: even screen numbers show the first speaker, odd ones the second. _OnGUI
	/// compares it with icon_id_first to choose left or right placement, so when both speakers
	/// share one texture the portrait stays on the left.
	/// </summary>
	private Texture2D icon_id_current;

	public float icon_width;

	public float icon_height;

	public Texture2D icon_character_hare_postman;

	public Texture2D icon_character_hare_super;

	public Texture2D icon_character_nexus;

	public Texture2D icon_character_hare;

	public Texture2D icon_character_goblin_mag;

	public Texture2D icon_character_wood;

	public Texture2D icon_character_goblin;

	public Texture2D icon_character_hero;

	public Texture2D icon_character_fairy;

	public Texture2D icon_character_scarecrow;

	/// <summary>
	/// True while a dialogue runs, including fairy dialogues, which start through StartDialogue;
	/// only Restart clears it.
	/// </summary>
	private bool dialogue_started;

	public bool special_dialogue_mode;

	public DialogueActionDelegate func_restart;

	public DialogueActionDelegate func_skip;

	/// <summary>
	/// Spawned message objects keyed by goid_counter; each close coroutine removes its own entry
	/// when it finishes.
	/// </summary>
	private Dictionary<int, GameObject> go_message;

	private float temp_speed_in;

	private float temp_speed_out;

	private bool show_dialogz;

	private bool dialogue_window_show;

	private float window_width;

	private float window_height;

	private Color tmp_color;

	private string dialogue_line_current;

	private TextTmp gte;

	public GameText gt;

	private GameObject global;

	private CheckResolutions check_res;

	private Rect windowRect;

	private float bubble_width;

	private float bubble_height;

	private float bubble_tip_width;

	private float bubble_tip_height;

	public float button_width;

	public float button_height;

	public float dialogue_button_fairy_offset_x;

	public float dialogue_button_fairy_offset_y;

	private int goid_counter;

	/// <summary>
	/// Main fader found on this object in Start; its gui_alpha drives the window dialogue, and
	/// Update waits for it to fall below 0.05 after CloseDialogue before calling Restart.
	/// </summary>
	private FadeGUI f;

	/// <summary>
	/// Second fader added in Start with f's settings copied; _OnGUI applies its alpha to the fairy
	/// bubble and the hint, and it is restarted together with f.
	/// </summary>
	private FadeGUI fairy_personal_fader;

	/// <summary>
	/// Pending MessageStruct entries from StartMessage. Update shows the last entry and the close
	/// coroutines remove the last entry, so newer messages go first.
	/// </summary>
	private ArrayList message_list;

	private GText[] script_message;

	private SoundControl sound_control;

	private GFontXmlConfigHandler font_handler;

	private Camera camera;

	public float new_item_sideoffset_power;

	public float new_item_flytime;

	public float new_item_offsetpower_in_curve;

	public float new_item_offsetpower_out_curve;

	private Material new_item_mat;

	public float new_item_delay;

	public float new_item_start_delay;

	public float new_item_in_time;

	public float new_item_out_time;

	private float btnw;

	private float btnh;

	public GUISkin fairy_gui_skin;

	public bool closing_dialogue;

	public DialogueActionDelegate func_close;

	private bool dialogue_fairy_started;

	/// <summary>
	/// Bubble placement mode. SetFairyMode keeps 1 to 4 and turns anything else into 0, and
	/// ShowFairyDialogue then turns 0, 1 and 3 into 4, so only modes 2 and 4 are drawn.
	/// </summary>
	private int dialogue_fairy_mode;

	private bool dialogue_fairy_show_button;

	/// <summary>
	/// World object the fairy bubble follows; when null, dialogue_fairy_position_2d is used
	/// directly as a GUI position with y counted from the top.
	/// </summary>
	public Transform dialogue_fairy_target;

	private Vector2 dialogue_fairy_position_2d;

	/// <summary>
	/// Lets only one queued message be spawned at a time. Update sets it, and each close coroutine
	/// clears it partway through, so the next message can appear while the old one is still fading.
	/// </summary>
	private bool message_shown;

	private bool freeze;

	public Transform target_msg_pos_transform;

	public GameObject target_to_fly_explosion;

	public bool new_item_use_razlet;

	public AnimationCurve new_item_side_offset_curve;

	public AnimationCurve new_item_offset_in_curve;

	public AnimationCurve new_item_offset_out_curve;

	public Material new_item_mat_template;

	public GameObject new_item_particle_template;

	public AnimationCurve new_item_flyoffset_curve;

	private int go_id;

	private Vector2 backup_pos;

	/// <summary>
	/// Shows a button labelled with the default next text when show_button is false; it is cleared
	/// on the first press, so later screens show no button.
	/// </summary>
	private bool dialogue_fairy_show_first_ok_button;

	private string bubble_style;

	private Rect bubble_rect;

	/// <summary>
	/// Cleared by CloseDialogue, which disables the dialogue buttons and the Space key while the
	/// fade-out plays.
	/// </summary>
	private bool is_enabled;

	private string bubble_button_style;

	public Vector2 bubble_tip_top_offset;

	public Vector2 bubble_tip_right_offset;

	public Vector2 bubble_tip_bottom_offset;

	public Vector2 bubble_tip_left_offset;

	private Rect hint_rect;

	private GUIStyle hint_style;

	private GUIStyle hint_style_normal;

	private GUIStyle hint_style_medium;

	private GUIStyle hint_style_big;

	private float hint_width;

	private float hint_height;

	private float hint_width_normal;

	private float hint_height_normal;

	private float hint_width_medium;

	private float hint_height_medium;

	private float hint_width_big;

	private float hint_height_big;

	private Vector3 hint_position;

	private string hint_line;

	private bool show_hint;

	public Texture2D[] blocks;

	private Texture2D hint_picture;

	private Color hint_color;

	/// <summary>
	/// Hint opacity, raised by HintShowing and lowered by HintHiding; Hint clamps negative values
	/// to zero before drawing.
	/// </summary>
	private float hint_alpha;

	private bool stretch_hint_mode;

	private bool stretch_tut_mode;

	/// <summary>
	/// Static, so one value is shared by every instance; this class only stores and returns it.
	/// </summary>
	private static bool is_over_fairy_dialogue;

	/// <summary>
	/// Rate per second at which HintShowing and HintHiding change hint_alpha; a value of 1 makes a
	/// full fade take about one second.
	/// </summary>
	private float the_speed;

	private float bubble_delta_x;

	private float bubble_delta_y;

	private string fairy_button_text_default;

	private string fairy_button_text;

	public bool show_tips_checkbox;

	private bool show_tips_flag;

	public bool show_dialogue_checkbox;

	private bool show_dialogues_flag;

	private bool show_dialogues_flag_old;

	public Vector2 bubble_button_offset;

	private float ptichka_offset;

	private float ptichka_label_offset;

	private float dialogue_button_width;

	private float dialogue_button_height;

	public float id_first_window_offset_x;

	public float id_first_window_offset_y;

	public float id_second_window_offset_x;

	public float id_second_window_offset_y;

	private float message_width;

	private float message_height;

	public Vector2 lenta_krestik_offset;

	public Vector2 next_button_offset;

	public Vector2 ok_button_offset;

	/// <summary>
	/// Index in dialogue_phrases_pack1_text of the dialogue's first line; dialogue_screen_number is
	/// added to it to reach the current line.
	/// </summary>
	private int dialogue_start_line;

	/// <summary>
	/// Offset of the current line inside the dialogue block. Skipped # lines are counted too, so
	/// its parity, not the number of lines shown, picks the speaker.
	/// </summary>
	public int dialogue_screen_number;

	public Texture2D tx_bubble_tip_top;

	public Texture2D tx_bubble_tip_right;

	public Texture2D tx_bubble_tip_bottom;

	public Texture2D tx_bubble_tip_left;

	private Rect message_rect_base;

	private float old_sound_volume;

	private bool boom_click;

	/// <summary>
	/// Ratios of the camera's pixel size to a 1024 by 768 layout, refreshed on every _OnGUI pass.
	/// ShowHint uses the last values, so a hint placed before the first GUI pass gets no left shift
	/// because w_k is still 0.
	/// </summary>
	private float w_k;

	private float h_k;

	/// <summary>
	/// Hides the close ribbon in the window dialogue. StartDialogue resets it, so callers must set
	/// it after starting.
	/// </summary>
	[HideInInspector]
	public bool remove_krestik_in_dialogue;

	/// <summary>
	/// Replaces the next and OK buttons with skip and restart buttons that call func_skip or
	/// func_restart after CloseDialogue. StartDialogue resets it, so set it after starting.
	/// </summary>
	public bool override_buttons_mode;

	/// <summary>
	/// Current Windows account name with any domain part before a backslash removed; it replaces
	/// #name# in dialogue lines.
	/// </summary>
	private string user_name;

	public GameObject mini_bubble_template;

	public Texture2D[] background_pictures;

	/// <summary>
	/// Text object of the latest mini bubble, which LaterBubbleRoutine combines one second later. A
	/// second bubble made within that second overwrites it, so only the later text is combined.
	/// </summary>
	private GameObject bubble_g_temp;

	public static DialogueScript I;

	/// <summary>
	/// Defaults for public fields set here are replaced by any values serialized in the scene or
	/// prefab, so the inspector decides those values.
	/// </summary>
	public DialogueScript()
	{
		pshtoscore_curve_type = EasingCurves.EaseType.linear;
		points_right = new List<Vector3>();
		points_left = new List<Vector3>();
		dialogues_per_level = 8;
		lines_per_dialogue = 16;
		levels_per_pack = 10;
		original_show_dialogue_checkbox = true;
		icon_width = 256f;
		icon_height = 256f;
		go_message = new Dictionary<int, GameObject>();
		window_width = 623f;
		window_height = 442f;
		button_width = 125f;
		button_height = 50f;
		dialogue_button_fairy_offset_x = 150f;
		dialogue_button_fairy_offset_y = 150f;
		message_list = new ArrayList();
		new_item_sideoffset_power = 200f;
		new_item_flytime = 2f;
		new_item_offsetpower_in_curve = 500f;
		new_item_offsetpower_out_curve = 500f;
		new_item_delay = 2f;
		new_item_start_delay = 1f;
		new_item_in_time = 1.5f;
		new_item_out_time = 1f;
		bubble_style = "labelBubble";
		bubble_button_style = "dialogueMenuButton";
		the_speed = 1f;
		show_tips_checkbox = true;
		show_tips_flag = true;
		show_dialogue_checkbox = true;
		show_dialogues_flag = true;
		show_dialogues_flag_old = true;
		ptichka_offset = 395f;
		ptichka_label_offset = 340f;
		dialogue_button_width = 213f;
		dialogue_button_height = 55f;
		id_first_window_offset_x = -62f;
		id_first_window_offset_y = 50f;
		id_second_window_offset_x = -177f;
		id_second_window_offset_y = 50f;
		lenta_krestik_offset = new Vector2(470f, 25f);
		next_button_offset = new Vector2(225f, 312f);
		ok_button_offset = new Vector2(225f, 312f);
		message_width = 200f;
		message_height = 50f;
	}

	/// <summary>
	/// Without SceneManager.survey this does nothing. With it, the first quit is cancelled and
	/// _Promo is loaded, and quited stays true so later quits proceed.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (SceneManager.survey)
		{
			if (!quited)
			{
				Application.CancelQuit();
				SceneManager.LoadLevel("_Promo");
			}
			quited = true;
		}
	}

	private void Awake()
	{
		I = this;
		original_show_dialogue_checkbox = show_dialogue_checkbox;
	}

	public int GetDialoguesPerLevel()
	{
		return dialogues_per_level;
	}

	/// <summary>
	/// What CheckStartedDialogue reports besides the number of the running dialogue.
	/// </summary>
	public static class DIALOGUE_TYPE
	{
		public const int NONE = 0;
	}

	/// <summary>
	/// Returns the dialogue number, which starts at 1, while a window or fairy dialogue runs, and
	/// DIALOGUE_TYPE.NONE (0) otherwise. The number is still reported during the close fade, until
	/// Restart runs.
	/// </summary>
	public int CheckStartedDialogue()
	{
		if (dialogue_started || dialogue_fairy_started)
		{
			return dialogue_number;
		}
		return 0;
	}

	/// <summary>
	/// Public entry point for the window dialogue; it always pauses the level.
	/// </summary>
	public bool StartDialogue(int pack_num, int level_num, int dialogue_num)
	{
		return StartDialogue(pack_num, level_num, dialogue_num, _paused: true);
	}

	/// <summary>
	/// Resets the per-dialogue options, checks the numbers, locates the block and reads its first
	/// line. A pack, level or dialogue number below 1, a start index past the phrase array, or an
	/// empty first line returns false before anything is paused or shown. On success it pauses
	/// Level only when _paused is set, reads the speaker tags and starts both faders.
	/// </summary>
	private bool StartDialogue(int pack_num, int level_num, int dialogue_num, bool _paused)
	{
		show_dialogue_checkbox = original_show_dialogue_checkbox;
		special_dialogue_mode = false;
		remove_krestik_in_dialogue = false;
		override_buttons_mode = false;
		show_dialogues_flag = InsertHighScore.GetOptionsShowDialogues();
		bool result = true;
		if (pack_num <= 0)
		{
			UnityEngine.Debug.Log("FAIRYWARNING: (" + base.GetType() + ") pack number can't be zero!!!");
			result = false;
			UnityEngine.Debug.Log("start dialogue: " + result);
			return result;
		}
		if (level_num <= 0)
		{
			UnityEngine.Debug.Log("FAIRYWARNING: (" + base.GetType() + ") level number can't be zero!!!");
			result = false;
			UnityEngine.Debug.Log("start dialogue: " + result);
			return result;
		}
		if (dialogue_num <= 0)
		{
			UnityEngine.Debug.Log("FAIRYWARNING: (" + base.GetType() + ") dialogue number can't be zero!!!");
			result = false;
			UnityEngine.Debug.Log("start dialogue: " + result);
			return result;
		}
		level_number = level_num;
		dialogue_number = dialogue_num;
		// Example: pack 1, level 2, dialogue 3 gives 0 + 1*8*16 + 2*16 = 160; pack 2, level 1,
		// dialogue 1 gives 1*10*8*16 = 1280.
		dialogue_start_line = (pack_num - 1) * levels_per_pack * dialogues_per_level * lines_per_dialogue;
		dialogue_start_line += (level_number - 1) * dialogues_per_level * lines_per_dialogue + (dialogue_number - 1) * lines_per_dialogue;
		// Only the start index is checked here; NextPhrase and _OnGUI read later lines on the
		// assumption that the block stays inside the array.
		if (dialogue_start_line >= gt.dialogue_phrases_pack1_text.Length)
		{
			UnityEngine.Debug.Log("!!!!!!!!!!!!!!!!!!!Dialogue does not exist");
			return false;
		}
		dialogue_line_current = gt.dialogue_phrases_pack1_text[dialogue_start_line];
		string text = dialogue_line_current;
		// An empty first line marks a dialogue slot with no content.
		if (text == string.Empty)
		{
			result = false;
			UnityEngine.Debug.Log("start dialogue!: " + result + " dialogue_start_line " + dialogue_start_line);
			return result;
		}
		if (_paused)
		{
			Level.paused = true;
		}
		is_enabled = true;
		dialogue_screen_number = 0;
		// A leading # skips to the next line, making screen 1 current, so the second speaker's
		// portrait is chosen below.
		if (dialogue_line_current == "#")
		{
			dialogue_screen_number++;
			dialogue_line_current = gt.dialogue_phrases_pack1_text[dialogue_start_line + dialogue_screen_number];
			if (notificate_on_second_and_third_message)
			{
				SendEvents();
			}
		}
		dialogue_line_current = ReplaceNameTagInDialogueLine(dialogue_line_current);
		// Tags are read only from this first shown line, so the same two speakers hold for the
		// whole dialogue.
		dialogue_line_current = GetPersonTagsInFirstLineInDialogue(dialogue_line_current);
		icon_id_first = GetIconFromId(id_first);
		icon_id_second = GetIconFromId(id_second);
		icon_id_current = icon_id_first;
		// Odd screen numbers belong to the second speaker.
		if (dialogue_screen_number % 2 != 0)
		{
			icon_id_current = icon_id_second;
		}
		dialogue_started = true;
		dialogue_window_show = true;
		// maximum 0 and minimum 1 run the fade the opposite way from CloseDialogue, bringing the
		// window and the fairy bubble in from transparent.
		f.flipflop = false;
		f.maximum = 0f;
		f.minimum = 1f;
		f.Restart();
		f.Play();
		fairy_personal_fader.flipflop = false;
		fairy_personal_fader.maximum = 0f;
		fairy_personal_fader.minimum = 1f;
		fairy_personal_fader.Restart();
		fairy_personal_fader.Play();
		if (text != string.Empty)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Fades f from the current GUI alpha to zero at speed 1.2; TempShow brings it back to full at
	/// twice that speed.
	/// </summary>
	private void TempHide()
	{
		f.speed_in = 1.2f;
		f.speed_out = 1.2f;
		f.flipflop = false;
		f.maximum = GUI.color.a;
		f.minimum = 0f;
		f.Restart();
		f.Play();
	}

	public float DDebug()
	{
		return f.gui_alpha;
	}

	private void TempShow()
	{
		f.speed_in = 2.4f;
		f.speed_out = 2.4f;
		f.flipflop = false;
		f.maximum = 0f;
		f.minimum = 1f;
		f.Restart();
		f.Play();
	}

	/// <summary>
	/// Maps a speaker id to its portrait texture. Ids 248 and 255 both give the hero portrait, and
	/// ids not listed give null, so every tag must map to a listed id.
	/// </summary>
	private Texture2D GetIconFromId(int id)
	{
		switch (id)
		{
		case 249:
			return icon_character_hare_postman;
		case 256:
			return icon_character_hare_super;
		case 250:
			return icon_character_nexus;
		case 251:
			return icon_character_hare;
		case 252:
			return icon_character_goblin_mag;
		case 253:
			return icon_character_wood;
		case 254:
			return icon_character_goblin;
		case 255:
			return icon_character_hero;
		case 999:
			return icon_character_fairy;
		case 248:
			return icon_character_hero;
		default:
			return null;
		}
	}

	public bool DialogueWindowShow
	{
		get
		{
			return dialogue_window_show;
		}
	}

	public void SetShowHint(bool value)
	{
		show_hint = value;
	}

	public void SetDialogueWindowShow(bool value)
	{
		dialogue_window_show = value;
	}

	/// <summary>
	/// Puts user_name in place of every #name# in the line.
	/// </summary>
	private string ReplaceNameTagInDialogueLine(string line)
	{
		if (line.Contains("#name#"))
		{
			line = line.Replace("#name#", user_name);
		}
		return line;
	}

	/// <summary>
	/// Reads up to two speaker tags from the front of the line, first speaker then second, and
	/// removes each one found so the next tag moves to the front. The defaults 251 and
	/// CHARACTER_FAIRY stay when a slot has no tag. Example: "[E][N]Hello" gives first 255, second
	/// 250 and text "Hello". The line needs at least three characters because Substring(0, 3) is
	/// taken on each pass, and Replace removes every copy of a tag, including any later in the
	/// text.
	/// </summary>
	private string GetPersonTagsInFirstLineInDialogue(string line)
	{
		if (line == string.Empty)
		{
			return string.Empty;
		}
		id_first = 251;
		id_second = CHARACTER_FAIRY;
		string text = string.Empty;
		for (int i = 0; i < 2; i++)
		{
			text = line.Substring(0, 3);
			if (text.Contains("[E]"))
			{
				line = line.Replace("[E]", string.Empty);
				if (i == 0)
				{
					id_first = 255;
				}
				else
				{
					id_second = 255;
				}
			}
			else if (text.Contains("[N]"))
			{
				line = line.Replace("[N]", string.Empty);
				if (i == 0)
				{
					id_first = 250;
				}
				else
				{
					id_second = 250;
				}
			}
			else if (text.Contains("[R]"))
			{
				line = line.Replace("[R]", string.Empty);
				if (i == 0)
				{
					id_first = 251;
				}
				else
				{
					id_second = 251;
				}
			}
			else if (text.Contains("[G]"))
			{
				line = line.Replace("[G]", string.Empty);
				if (i == 0)
				{
					id_first = 254;
				}
				else
				{
					id_second = 254;
				}
			}
			else if (text.Contains("[M]"))
			{
				line = line.Replace("[M]", string.Empty);
				if (i == 0)
				{
					id_first = 252;
				}
				else
				{
					id_second = 252;
				}
			}
			else if (text.Contains("[L]"))
			{
				line = line.Replace("[L]", string.Empty);
				if (i == 0)
				{
					id_first = CHARACTER_FAIRY;
				}
				else
				{
					id_second = CHARACTER_FAIRY;
				}
			}
			else if (text.Contains("[S]"))
			{
				line = line.Replace("[S]", string.Empty);
				if (i == 0)
				{
					id_first = 248;
				}
				else
				{
					id_second = 248;
				}
			}
			else if (text.Contains("[P]"))
			{
				line = line.Replace("[P]", string.Empty);
				if (i == 0)
				{
					id_first = 249;
				}
				else
				{
					id_second = 249;
				}
			}
			else if (text.Contains("[U]"))
			{
				line = line.Replace("[U]", string.Empty);
				if (i == 0)
				{
					id_first = CHARACTER_HARE_SUPER;
				}
				else
				{
					id_second = CHARACTER_HARE_SUPER;
				}
			}
		}
		return line;
	}

	/// <summary>
	/// Window callback for GUILayout.Window in _OnGUI; the flexible spaces above and below centre
	/// the current line vertically.
	/// </summary>
	private void DoDialogueWindow(int windowID)
	{
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		if (icon_id_current == icon_id_first)
		{
			GUILayout.Label(dialogue_line_current, (GUIStyle)"label");
		}
		else
		{
			GUILayout.Label(dialogue_line_current, (GUIStyle)"label");
		}
		GUILayout.EndHorizontal();
		GUILayout.FlexibleSpace();
	}

	/// <summary>
	/// Tells whichever minigame, glade or MegaGUI singletons are live that the second dialogue
	/// screen was reached, each through SendMessage by method name.
	/// </summary>
	private void SendEvents()
	{
		if (GenericMinigameLogic.I != null)
		{
			GenericMinigameLogic.I.SendMessage("OnSecondDialogueMessageHelp");
			GenericMinigameLogic.I.SendMessage("OnSecondDialogueMessageSkip");
		}
		if (GladeLogic.I != null)
		{
			GladeLogic.I.SendMessage("OnSecondDialogueMessageSkip");
		}
		if (MegaGUI.I != null)
		{
			MegaGUI.I.SendMessage("OnSecondDialogueMessageSkip");
		}
	}

	public void NextPhrase()
	{
		if (!dialogue_fairy_started && !dialogue_started)
		{
			return;
		}
		if (gt.dialogue_phrases_pack1_text[dialogue_start_line + dialogue_screen_number + 1] == "##")
		{
			CloseDialogue();
			return;
		}
		dialogue_screen_number++;
		// The check runs before any # skip, so the event still fires when screen 1 is a # that is
		// skipped straight to 2.
		if (notificate_on_second_and_third_message && dialogue_screen_number == 1)
		{
			SendEvents();
		}
		// Sent to this object's components after the count has moved but before a # is skipped.
		gameObject.SendMessage("OnNextPhrase", SendMessageOptions.DontRequireReceiver);
		if (gt.dialogue_phrases_pack1_text[dialogue_start_line + dialogue_screen_number] == "#")
		{
			dialogue_screen_number++;
		}
		dialogue_line_current = gt.dialogue_phrases_pack1_text[dialogue_start_line + dialogue_screen_number];
		// Guards against two # lines in a row, in which case the portrait is left as it was.
		if (gt.dialogue_phrases_pack1_text[dialogue_start_line + dialogue_screen_number] != "#")
		{
			if (dialogue_screen_number % 2 == 0)
			{
				icon_id_current = icon_id_first;
			}
			else
			{
				icon_id_current = icon_id_second;
			}
		}
		// Later lines get name replacement but no tag parsing.
		dialogue_line_current = ReplaceNameTagInDialogueLine(dialogue_line_current);
	}

	private void Update()
	{
		// The window rectangle is recomputed every frame so it follows changes in camera size.
		windowRect = new Rect(camera.pixelRect.x + camera.pixelRect.width * 0.5f - window_width * 0.5f, camera.pixelRect.height * 0.5f - window_height * 0.5f, window_width, window_height);
		// Spawns at most one queued message per frame, and only when none is showing. Psh and
		// NextEnemyTurn use the normal prefab and the other types use message_prefab; the object
		// is parented to the main camera and centred at depth 300.
		if (!message_shown && message_list != null && message_prefab != null && message_prefab_normal != null)
		{
			int count = message_list.Count;
			if (count > 0)
			{
				message_shown = true;
				GameObject message_go = null;
				// Takes the last entry, which stays in the list until its close coroutine removes
				// the last entry.
				MessageStruct message = (MessageStruct)message_list[count - 1];
				if (message.type == GText.MessageType.Psh || message.type == GText.MessageType.NextEnemyTurn)
				{
					message_go = (GameObject)Object.Instantiate(message_prefab_normal);
				}
				else
				{
					message_go = (GameObject)Object.Instantiate(message_prefab);
				}
				message_go.transform.parent = Camera.main.transform;
				GText component = message_go.GetComponent<GText>();
				component.center_text = true;
				if (message.type == GText.MessageType.NextEnemyTurn)
				{
					component.combine_flag = true;
				}
				component.message_type = message.type;
				go_message.Add(goid_counter, message_go);
				component.gword = message.text;
				component.RewriteText(message.text);
				component.ScaleText(message.scale_factor);
				CenterPosition(message_go.transform, 0);
				// A time of 0 schedules no close, so message_shown stays true and no further
				// queued message appears while this one remains.
				if (message.time != 0f)
				{
					CloseMessageWithTimer(message.time, goid_counter);
				}
				goid_counter++;
			}
		}
		// Space advances window dialogues only, not fairy ones, and not while the pause window is
		// open or during the fade-out.
		if (dialogue_started && !dialogue_fairy_started && is_enabled && !GamePausedWindow.game_paused_window_show)
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				NextPhrase();
			}
		}
		// Completes a close: once the fade is almost invisible, the state flags are cleared.
		if (closing_dialogue && f.gui_alpha < 0.05f)
		{
			Restart();
		}
	}

	/// <summary>
	/// Clears every dialogue flag and the fairy target and restores the default fairy button text.
	/// Update calls it when the close fade ends, and calling it directly drops a dialogue without a
	/// fade.
	/// </summary>
	public void Restart()
	{
		closing_dialogue = false;
		dialogue_started = false;
		dialogue_window_show = false;
		dialogue_fairy_started = false;
		dialogue_fairy_target = null;
		fairy_button_text = fairy_button_text_default;
	}

	/// <summary>
	/// Gives the fairy fader f's alpha and timing so the two fade in step.
	/// </summary>
	private void CopyFadeSettings()
	{
		fairy_personal_fader.gui_alpha = f.gui_alpha;
		fairy_personal_fader.delay_before_start = f.delay_before_start;
		fairy_personal_fader.delay_in_between = f.delay_in_between;
		fairy_personal_fader.flipflop = f.flipflop;
		fairy_personal_fader.play_automatically = f.play_automatically;
		fairy_personal_fader.speed_in = f.speed_in;
		fairy_personal_fader.speed_out = f.speed_out;
		fairy_personal_fader.time_in_between = f.time_in_between;
	}

	/// <summary>
	/// Looks up what the other methods depend on: the main camera, the Music object's SoundControl,
	/// both faders, the GlobalGo text and font components and the resolution checker. It then reads
	/// bubble, hint, tip and button sizes from skin textures, so fairy_gui_skin's labelBubble,
	/// hint, hint_medium, hint_big and button styles must each have a background.
	/// </summary>
	private void Start()
	{
		// Works on an instantiated copy of the template material with alpha set to zero, leaving
		// the template asset unchanged.
		if (new_item_mat_template != null)
		{
			new_item_mat = (Material)Object.Instantiate(new_item_mat_template);
			Color color = new_item_mat.color;
			color.a = 0f;
			new_item_mat.color = color;
		}
		camera = Camera.main;
		GameObject music = GameObject.Find("Music");
		sound_control = (SoundControl)music.GetComponent(typeof(SoundControl));
		f = gameObject.GetComponent(typeof(FadeGUI)) as FadeGUI;
		// The fairy fader is added at runtime, so this object must already carry the FadeGUI used
		// as f.
		fairy_personal_fader = gameObject.AddComponent(typeof(FadeGUI)) as FadeGUI;
		CopyFadeSettings();
		// In the _Room scene the main fader component is disabled.
		if (SceneManager.CurrentScenePrefabName == "_Room")
		{
			f.enabled = false;
		}
		global = GameObject.Find("GlobalGo");
		font_handler = global.GetComponent(typeof(GFontXmlConfigHandler)) as GFontXmlConfigHandler;
		if (font_handler == null)
		{
			UnityEngine.Debug.Log("GFontXmlConfigHandler not found on font_handler");
		}
		gte = global.GetComponent(typeof(TextTmp)) as TextTmp;
		gt = gte.game_text;
		check_res = SceneManager.I.gameObject.GetComponent(typeof(CheckResolutions)) as CheckResolutions;
		windowRect = new Rect(camera.pixelRect.x + camera.pixelRect.width * 0.5f - window_width * 0.5f, camera.pixelRect.height * 0.5f - window_height * 0.5f, window_width, window_height);
		bubble_width = (float)fairy_gui_skin.FindStyle("labelBubble").normal.background.width;
		bubble_height = (float)fairy_gui_skin.FindStyle("labelBubble").normal.background.height;
		hint_style_normal = fairy_gui_skin.FindStyle("hint");
		hint_style_medium = fairy_gui_skin.FindStyle("hint_medium");
		hint_style_big = fairy_gui_skin.FindStyle("hint_big");
		hint_style = hint_style_normal;
		hint_width_normal = (float)hint_style_normal.normal.background.width;
		hint_height_normal = (float)hint_style_normal.normal.background.height;
		hint_width_medium = (float)hint_style_medium.normal.background.width;
		hint_height_medium = (float)hint_style_medium.normal.background.height;
		hint_width_big = (float)hint_style_big.normal.background.width;
		hint_height_big = (float)hint_style_big.normal.background.height;
		hint_width = hint_width_normal;
		// Hint height is fixed at 100 while its width follows the normal hint background.
		hint_height = 100f;
		bubble_tip_width = (float)tx_bubble_tip_top.width;
		bubble_tip_height = (float)tx_bubble_tip_top.height;
		// Names come as domain, backslash, user; everything after the first backslash is kept, and
		// a name without one stays whole because IndexOf returns -1 and Substring(0) is taken.
		user_name = WindowsIdentity.GetCurrent().Name;
		int slash_index = user_name.IndexOf("\\");
		user_name = user_name.Substring(slash_index + 1);
		// Base rectangle copied into every queued message, built from the screen size at Start.
		message_rect_base = new Rect((float)Screen.width * 0.5f, (float)Screen.height * 0.5f - message_height, message_width, message_height);
		if (global == null)
		{
			UnityEngine.Debug.Log("GlobalGo gameobject not found");
		}
		if (gt == null)
		{
			UnityEngine.Debug.Log("GameText.cs not found on GlobalGo gameobject");
		}
		if (check_res == null)
		{
			check_res = SceneManager.I.gameObject.GetComponent<CheckResolutions>();
			if (check_res == null)
			{
				UnityEngine.Debug.Log("CheckResolutions.cs not found on camera");
			}
		}
		// Default fairy button label, which Restart restores after ChangeFairyButtonText changes
		// it.
		fairy_button_text_default = gt.dialogue_button_next_text;
		fairy_button_text = gt.dialogue_button_next_text;
		btnw = (float)fairy_gui_skin.FindStyle("button").normal.background.width;
		btnh = (float)fairy_gui_skin.FindStyle("button").normal.background.height;
	}

	/// <summary>
	/// Starts the fade-out and unpauses Level and Game at once, while the dialogue flags stay set
	/// until Update sees the fade end. The tips choice is saved only when tips are currently
	/// enabled and the checkbox was shown. Then OnDialogueWasClosed is sent to this object's
	/// components and func_close is called.
	/// </summary>
	public void CloseDialogue()
	{
		UnityEngine.Debug.Log("close dialogue");
		is_enabled = false;
		closing_dialogue = true;
		f.flipflop = false;
		f.maximum = 1f;
		f.minimum = 0f;
		f.Restart();
		f.Play();
		fairy_personal_fader.flipflop = false;
		fairy_personal_fader.maximum = 1f;
		fairy_personal_fader.minimum = 0f;
		fairy_personal_fader.Restart();
		fairy_personal_fader.Play();
		Level.paused = false;
		Game.paused = false;
		if (InsertHighScore.GetOptionsShowDialogueTips() && show_tips_checkbox)
		{
			InsertHighScore.SetOptionsShowDialogueTips(show_tips_flag);
		}
		gameObject.SendMessage("OnDialogueWasClosed", SendMessageOptions.DontRequireReceiver);
		if (func_close != null)
		{
			func_close();
		}
	}

	public bool Dialogue_fairy_started_
	{
		get
		{
			return dialogue_fairy_started;
		}
	}

	public void SetFairyMode(int mode)
	{
		if (mode > 0 && mode < 5)
		{
			dialogue_fairy_mode = mode;
		}
		else
		{
			dialogue_fairy_mode = 0;
		}
	}

	/// <summary>
	/// Short form with no target, no tips and no first OK button; it logs the result.
	/// </summary>
	public bool StartFairyDialogue(int pack_num, int lev_num, int dial_num, int mode, bool show_button, Vector2 pos)
	{
		bool result = StartFairyDialogue(pack_num, lev_num, dial_num, mode, show_button, null, pos, show_the_tips: false, show_first_ok_button: false);
		UnityEngine.Debug.Log("start fairy dialogue: " + result);
		return result;
	}

	public void StartMessage(string text, float time, GText.MessageType type)
	{
		StartMessage(text, time, type, 1f, fly_to_score: false);
	}

	/// <summary>
	/// Only queues the message; Update spawns it later. The close routine is chosen by the type
	/// stored on the spawned GText, and fly_to_score is only stored.
	/// </summary>
	public void StartMessage(string text, float time, GText.MessageType type, float scale_factor, bool fly_to_score = false)
	{
		MessageStruct message = default(MessageStruct);
		message.text = text;
		message.time = time;
		message.rect = message_rect_base;
		message.scale_factor = scale_factor;
		message.type = type;
		message.fly_to_score = fly_to_score;
		message_list.Add(message);
	}

	public void CloseMessageWithTimer(float timer, int current_go_id)
	{
		StartCoroutine(CloseMessage(timer, current_go_id));
	}

	/// <summary>
	/// Removes the last queued entry, the one Update spawned; an empty queue is left as it is.
	/// </summary>
	private void RemoveCurrentMessageFromQueue()
	{
		if (message_list.Count > 0)
		{
			MessageStruct message = (MessageStruct)message_list[message_list.Count - 1];
			message_list.Remove(message);
		}
	}

	/// <summary>
	/// Runs the close routine chosen by the spawned object's GText type and waits for it: Psh fades
	/// in place at the centre, PshToScore flies its letters to the score target, Normal tweens in
	/// and out, and NextEnemyTurn fades while held near the bottom.
	/// </summary>
	public IEnumerator CloseMessage(float timer, int current_go_id)
	{
		GText script = go_message[current_go_id].GetComponent<GText>();
		switch (script.message_type)
		{
		case GText.MessageType.Psh:
			yield return StartCoroutine(CloseNormalMessageType(current_go_id));
			break;
		case GText.MessageType.PshToScore:
			yield return StartCoroutine(ClosePshToScoreMessageType(current_go_id));
			break;
		case GText.MessageType.Normal:
			yield return StartCoroutine(ClosePshMessageType(current_go_id));
			break;
		case GText.MessageType.NextEnemyTurn:
			yield return StartCoroutine(CloseNextEnemyTurnMessageType(current_go_id));
			break;
		default:
			UnityEngine.Debug.Log("strange message type!");
			break;
		}
	}

	/// <summary>
	/// Same timing as CloseNormalMessageType, but held at viewport point (0.5, 0.0735), near the
	/// bottom centre, instead of the middle.
	/// </summary>
	private IEnumerator CloseNextEnemyTurnMessageType(int current_go_id)
	{
		RemoveCurrentMessageFromQueue();
		StartFadingOtherMessagesImmediately(current_go_id);
		go_message[current_go_id].BroadcastMessage("RemoveLetterFly", SendMessageOptions.DontRequireReceiver);
		// Letters start fading 0.25 s before this 1.75 s mark, that is at 1.5 s.
		float some_delay = 1.75f;
		GText script = go_message[current_go_id].GetComponent<GText>();
		Renderer[] letterz = go_message[current_go_id].transform.GetComponentsInChildren<Renderer>();
		StartFadingLetterz(letterz, some_delay - 0.25f);
		Vector2 pos_to_hold = new Vector2(0.5f, 0.0735f);
		// The position is reapplied each frame with the current zid, so if a newer message pushes
		// this one back it moves deeper at once.
		yield return StartCoroutine(WaitAndHoldPosition(go_message[current_go_id].transform, 0.5f, script.zid, pos_to_hold));
		message_shown = false;
		yield return StartCoroutine(WaitAndHoldPosition(go_message[current_go_id].transform, 2.25f, script.zid, pos_to_hold));
		Object.Destroy(go_message[current_go_id]);
		go_message.Remove(current_go_id);
	}

	/// <summary>
	/// Removes the queue entry, pushes the other messages back and fades them at once, then fades
	/// this one's letters from 1.5 s while keeping it centred. After 0.5 s the next message may
	/// appear, and after 2.75 s in all the object is destroyed.
	/// </summary>
	private IEnumerator CloseNormalMessageType(int current_go_id)
	{
		RemoveCurrentMessageFromQueue();
		StartFadingOtherMessagesImmediately(current_go_id);
		go_message[current_go_id].BroadcastMessage("RemoveLetterFly", SendMessageOptions.DontRequireReceiver);
		float some_delay = 1.75f;
		GText script = go_message[current_go_id].GetComponent<GText>();
		Renderer[] letterz = go_message[current_go_id].transform.GetComponentsInChildren<Renderer>();
		StartFadingLetterz(letterz, some_delay - 0.25f);
		yield return StartCoroutine(WaitAndCenterPosition(go_message[current_go_id].transform, 0.5f, script.zid));
		message_shown = false;
		yield return StartCoroutine(WaitAndCenterPosition(go_message[current_go_id].transform, 2.25f, script.zid));
		Object.Destroy(go_message[current_go_id]);
		go_message.Remove(current_go_id);
	}

	/// <summary>
	/// Turns the letters into a TextEffects sequence: start delay, tween in, hold, tween out, then
	/// flight in left and right groups to target_msg_pos_transform. With the default fields the
	/// steps are given 1, 1.5, 2 and 1 seconds and the flight 2 × 0.4 = 0.8 s. message_shown is
	/// cleared only just before the flight.
	/// </summary>
	private IEnumerator ClosePshToScoreMessageType(int current_go_id)
	{
		RemoveCurrentMessageFromQueue();
		TextEffects text_effects = go_message[current_go_id].AddComponent<TextEffects>();
		text_effects.alpha_ratio = 0.8f;
		yield return new WaitForSeconds(new_item_start_delay);
		Transform[] ts = go_message[current_go_id].GetComponentsInChildren<Transform>();
		text_effects.InitEffectsData(ts, new_item_offsetpower_in_curve, new_item_offsetpower_out_curve, new_item_mat);
		text_effects.target_to_fly_explosion = target_to_fly_explosion;
		yield return StartCoroutine(text_effects.EffectTweenIn(ts, new_item_in_time, new_item_offset_in_curve, new_item_side_offset_curve, new_item_sideoffset_power, new_item_particle_template));
		yield return StartCoroutine(text_effects.EffectWait(new_item_delay, ts));
		yield return StartCoroutine(text_effects.EffectTweenOut(ts, new_item_out_time, new_item_use_razlet, new_item_offset_out_curve));
		EasingCurves.EaseType flyoffset_easetype = EasingCurves.EaseType.linear;
		bool use_easing = false;
		message_shown = false;
		bool split_flag = true;
		List<Vector3[]> list_left = text_effects.GetPointListForSequentialUletLeft(target_msg_pos_transform, ts, split_flag, new Vector2(35f, 25f), new Vector2(25f, 135f));
		List<Vector3[]> list_right = text_effects.GetPointListForSequentialUletRight(target_msg_pos_transform, ts, split_flag, new Vector2(35f, 25f), new Vector2(25f, 135f));
		yield return StartCoroutine(text_effects.EffectSequentialUletBukovok(list_left, list_right, split_flag, ts, new_item_flytime * 0.4f, new_item_flyoffset_curve, target_msg_pos_transform, new_item_particle_template, flyoffset_easetype, use_easing, true));
		// TextEffects was added to the message object itself, so this destroys the message.
		Object.Destroy(text_effects.gameObject);
		go_message.Remove(current_go_id);
	}

	/// <summary>
	/// Like the score routine without the flight: start delay, tween in, a plain wait of
	/// new_item_delay, tween out with the scatter option forced on, then destroy.
	/// </summary>
	private IEnumerator ClosePshMessageType(int current_go_id)
	{
		UnityEngine.Debug.Log("#######ClosePshMessageType");
		RemoveCurrentMessageFromQueue();
		TextEffects text_effects = go_message[current_go_id].AddComponent<TextEffects>();
		text_effects.alpha_ratio = 0.8f;
		yield return new WaitForSeconds(new_item_start_delay);
		Transform[] ts = go_message[current_go_id].GetComponentsInChildren<Transform>();
		text_effects.InitEffectsData(ts, new_item_offsetpower_in_curve, new_item_offsetpower_out_curve, new_item_mat);
		text_effects.target_to_fly_explosion = target_to_fly_explosion;
		yield return StartCoroutine(text_effects.EffectTweenIn(ts, new_item_in_time, new_item_offset_in_curve, new_item_side_offset_curve, new_item_sideoffset_power, new_item_particle_template));
		yield return new WaitForSeconds(new_item_delay);
		yield return StartCoroutine(text_effects.EffectTweenOut(ts, new_item_out_time, new_item_use_razlet: true, new_item_offset_out_curve));
		message_shown = false;
		Object.Destroy(text_effects.gameObject);
		go_message.Remove(current_go_id);
	}

	/// <summary>
	/// Every other live message gets its zid raised, which moves it 10 units farther from the
	/// camera, plus a FadeObject on each renderer with no delay.
	/// </summary>
	private void StartFadingOtherMessagesImmediately(int current_go_id)
	{
		foreach (GameObject current in go_message.Values)
		{
			if (current != go_message[current_go_id])
			{
				GText component = current.GetComponent<GText>();
				component.zid++;
				Renderer[] componentsInChildren = component.transform.GetComponentsInChildren<Renderer>();
				foreach (Renderer letter in componentsInChildren)
				{
					if (letter != null)
					{
						FadeObject fo = letter.gameObject.AddComponent<FadeObject>();
						SetFadeParams(fo, 0f);
					}
				}
			}
		}
	}

	private void StartFadingLetterz(Renderer[] letterz, float delay)
	{
		for (int i = 0; i < letterz.Length; i++)
		{
			Renderer letter = letterz[i];
			if (letter != null)
			{
				FadeObject fo = letter.gameObject.AddComponent<FadeObject>();
				SetFadeParams(fo, delay);
			}
		}
	}

	/// <summary>
	/// Settings for each added FadeObject: speed 2, no flip-flop, range 0 to 1, with the given
	/// start delay.
	/// </summary>
	private void SetFadeParams(FadeObject fo, float delay)
	{
		fo.speed = 2f;
		fo.delay_before_start = delay;
		fo.flipflop = false;
		fo.minimum = 0f;
		fo.maximum = 1f;
	}

	/// <summary>
	/// Reads zid from the GText on every frame, so a change made by
	/// StartFadingOtherMessagesImmediately takes effect during the wait.
	/// </summary>
	private IEnumerator WaitAndCenterPosition(Transform target, float delay, int zid)
	{
		GText script = target.GetComponent<GText>();
		float t = 0f;
		while (t < delay)
		{
			CenterPosition(target, script.zid);
			yield return null;
			t += Time.deltaTime;
		}
	}

	private IEnumerator WaitAndHoldPosition(Transform target, float delay, int zid, Vector2 pos_to_hold)
	{
		GText script = target.GetComponent<GText>();
		float t = 0f;
		while (t < delay)
		{
			HoldPosition(target, script.zid, pos_to_hold);
			yield return null;
			t += Time.deltaTime;
		}
	}

	/// <summary>
	/// Places the target at a viewport point 300 + 10 × zid units from the camera; zid 2 gives 320,
	/// so messages pushed back more often sit farther away.
	/// </summary>
	public static void HoldPosition(Transform target, int zid, Vector2 pos_to_hold)
	{
		target.position = Camera.main.ViewportToWorldPoint(new Vector3(pos_to_hold.x, pos_to_hold.y, 300f + (float)zid * 10f));
	}

	public static void CenterPosition(Transform target, int zid)
	{
		target.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 300f + (float)zid * 10f));
	}

	/// <summary>
	/// Same as StartFairyDialogue with show_first_ok_button set, which also switches the bubble
	/// button style to bubbleButton3 through Level.dialogue_script.
	/// </summary>
	public bool StartFairyDialogueWithFirstOkButton(int pack_num, int lev_num, int dial_num, int mode, bool show_button, Transform target, Vector2 pos, bool show_the_tips = false)
	{
		return StartFairyDialogue(pack_num, lev_num, dial_num, mode, show_button, target, pos, show_the_tips, show_first_ok_button: true);
	}

	/// <summary>
	/// Starts the dialogue without pausing Level but pauses Game once it succeeds. If StartDialogue
	/// fails, it returns false, with the first-OK flag, button style and show_dialogz already set.
	/// The tips checkbox shows only when requested and the saved option still allows tips.
	/// </summary>
	public bool StartFairyDialogue(int pack_num, int lev_num, int dial_num, int mode, bool show_button, Transform target, Vector2 pos, bool show_the_tips = false, bool show_first_ok_button = false)
	{
		dialogue_fairy_show_first_ok_button = show_first_ok_button;
		remove_krestik_in_dialogue = false;
		if (dialogue_fairy_show_first_ok_button)
		{
			Level.dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
		}
		show_dialogz = true;
		bool flag = StartDialogue(pack_num, lev_num, dial_num, _paused: false);
		if (!flag)
		{
			return flag;
		}
		Game.paused = true;
		dialogue_fairy_show_button = show_button;
		dialogue_fairy_target = target;
		dialogue_fairy_position_2d = pos;
		SetFairyMode(mode);
		dialogue_fairy_started = true;
		show_tips_checkbox = show_the_tips;
		if (show_tips_checkbox)
		{
			show_tips_checkbox = InsertHighScore.GetOptionsShowDialogueTips();
		}
		return flag;
	}

	public bool IsEnabled
	{
		get
		{
			return is_enabled;
		}
	}

	public void ChangeBubbleStyle(string str)
	{
		bubble_style = str;
	}

	public void ChangeBubbleButtonStyle(string str)
	{
		bubble_button_style = str;
	}

	public GUIStyle HintStyleMedium
	{
		get
		{
			return hint_style_medium;
		}
	}

	public bool Show_hint_
	{
		get
		{
			return show_hint;
		}
	}

	public void ShowHint(Vector3 pos, string line, float speed)
	{
		ShowHint(pos, line, speed, -1);
	}

	public void ChangeHintStyle(GUIStyle style)
	{
		hint_style = style;
	}

	/// <summary>
	/// Moves the current hint right by the same amount ShowHint moved it left.
	/// </summary>
	public void FixSlotHint()
	{
		hint_rect.x += hint_width * w_k;
	}

	/// <summary>
	/// Converts the world point to GUI coordinates with y from the top and places the hint left of
	/// it by hint_width × w_k; for example a 200-pixel hint at 1.25 scale moves 250 left. A block
	/// picture is added only for block_num 0 to 7 and only when blocks holds exactly eight
	/// textures. A non-zero delay schedules M, which hides the hint at speed 1.
	/// </summary>
	public void ShowHint(Vector3 pos, string line, float speed, int block_num, float delay)
	{
		hint_position = pos;
		hint_line = line;
		hint_picture = null;
		if (block_num > -1 && block_num < 8 && blocks != null && blocks.Length == 8)
		{
			hint_picture = blocks[block_num];
		}
		hint_position = camera.WorldToScreenPoint(hint_position);
		hint_position.y = (float)camera.pixelHeight - hint_position.y;
		hint_rect = new Rect(hint_position.x - hint_width * w_k, hint_position.y, hint_width, hint_height);
		show_hint = true;
		hint_alpha = 0f;
		the_speed = speed;
		// Started by name so that HideHint and MegaCor can stop it by name.
		StartCoroutine("HintShowing");
		if (delay != 0f)
		{
			Invoke("M", delay);
		}
	}

	public void ShowHint(Vector3 pos, string line, float speed, int block_num)
	{
		ShowHint(pos, line, speed, block_num, 0f);
	}

	/// <summary>
	/// Raises hint_alpha once per frame and starts itself again until alpha reaches 1. Example:
	/// speed 2 at 60 frames per second adds about 0.033 per frame, reaching 1 in about 30 frames.
	/// </summary>
	private IEnumerator HintShowing()
	{
		float speed = the_speed;
		hint_alpha += speed * Time.deltaTime;
		yield return new WaitForEndOfFrame();
		if (hint_alpha < 1f)
		{
			StartCoroutine("HintShowing");
		}
	}

	public void RudeHideReset()
	{
		StartCoroutine("MegaCor");
	}

	/// <summary>
	/// For about one second it stops HintShowing every frame, cutting off any fade-in started in
	/// that time; hint_alpha and show_hint are left as they are.
	/// </summary>
	private IEnumerator MegaCor()
	{
		float t = 0f;
		while (t < 1f)
		{
			StopCoroutine("HintShowing");
			yield return null;
			t += Time.deltaTime;
		}
	}

	/// <summary>
	/// Mirror of HintShowing. When alpha reaches zero or below, the hint is hidden and its style
	/// returns to normal, undoing ChangeHintStyle.
	/// </summary>
	private IEnumerator HintHiding()
	{
		float speed = the_speed;
		hint_alpha -= speed * Time.deltaTime;
		yield return new WaitForEndOfFrame();
		if (hint_alpha > 0f)
		{
			StartCoroutine("HintHiding");
		}
		else
		{
			show_hint = false;
			hint_style = hint_style_normal;
		}
	}

	/// <summary>
	/// Stops a running fade-in first so the two chains don't both change hint_alpha.
	/// </summary>
	public void HideHint(float speed)
	{
		StopCoroutine("HintShowing");
		the_speed = speed;
		StartCoroutine("HintHiding");
	}

	/// <summary>
	/// Draws the hint in the current colour at hint_alpha, in an area 400 pixels tall so long text
	/// fits, then restores GUI.color.
	/// </summary>
	public void Hint()
	{
		hint_color = GUI.color;
		if (hint_alpha < 0f)
		{
			hint_alpha = 0f;
		}
		GUI.color = new Color(hint_color.r, hint_color.g, hint_color.b, hint_alpha);
		Rect position = hint_rect;
		position.height = 400f;
		GUILayout.BeginArea(position);
		if (hint_picture == null)
		{
			GUILayout.Label(hint_line, hint_style);
		}
		else
		{
			GUILayout.Label(new GUIContent(hint_line, hint_picture), hint_style);
		}
		GUILayout.EndArea();
		GUI.color = hint_color;
	}

	/// <summary>
	/// Target of the delayed Invoke in ShowHint.
	/// </summary>
	private void M()
	{
		HideHint(1f);
	}

	/// <summary>
	/// Draws the fairy bubble beside the target's screen position or the stored 2D position, scaled
	/// from a 1024 by 768 layout around the bubble's corner. Mode 2 puts it left of the point and
	/// mode 4 to the right, and both raise it by 35% of its scaled height. Example: on a 1280 by
	/// 960 camera, mode 2 moves x left by 430 × 1.25 = 537.5 and y up by 400 × 1.25 × 0.35 = 175.
	/// </summary>
	public void ShowFairyDialogue()
	{
		string text = dialogue_line_current;
		Vector3 bubble_pos;
		if (dialogue_fairy_target == null)
		{
			bubble_pos = dialogue_fairy_position_2d;
		}
		else
		{
			// World to viewport to screen, then y is flipped because GUI coordinates start at the
			// top.
			bubble_pos = camera.WorldToViewportPoint(dialogue_fairy_target.position);
			bubble_pos = camera.ViewportToScreenPoint(bubble_pos);
			bubble_pos.y = (float)camera.pixelHeight - bubble_pos.y;
		}
		float scale_x = (float)camera.pixelWidth / 1024f;
		float scale_y = (float)camera.pixelHeight / 768f;
		if (dialogue_fairy_mode == 0 || dialogue_fairy_mode == 1 || dialogue_fairy_mode == 3)
		{
			dialogue_fairy_mode = 4;
		}
		Rect label_rect;
		Rect button_rect;
		// Rectangles start at 400 by 400, and the bubble size read in Start is overwritten here on
		// every draw.
		label_rect = (button_rect = new Rect(0f, 0f, 400f, 400f));
		bubble_width = (bubble_height = 400f);
		float button_shift = 0f;
		// In room scenes the bubble is 250 tall and stretches with its text, and the buttons shift
		// 13 pixels left.
		if (SceneManager.CurrentScenePrefabName.Contains("Room"))
		{
			bubble_height = 250f;
			fairy_gui_skin.FindStyle(bubble_style).stretchHeight = true;
			button_shift = 13f;
		}
		else
		{
			button_shift = 0f;
			fairy_gui_skin.FindStyle(bubble_style).stretchHeight = false;
		}
		if (dialogue_fairy_mode == 2)
		{
			bubble_pos.x -= (bubble_width + 30f) * scale_x;
			bubble_pos.y -= bubble_height * scale_y * 0.35f;
			bubble_rect = new Rect(bubble_pos.x, bubble_pos.y, bubble_width, bubble_height);
			GUIUtility.ScaleAroundPivot(new Vector2(scale_x, scale_y), new Vector2(bubble_pos.x, bubble_pos.y));
			GUILayout.BeginArea(bubble_rect);
			GUILayout.BeginVertical();
			GUILayout.Label(new GUIContent(text, "###"), (GUIStyle)bubble_style, GUILayout.MaxHeight(250f));
			label_rect = GUILayoutUtility.GetLastRect();
			GUILayout.EndVertical();
			if (dialogue_fairy_show_button)
			{
				GUI.enabled = is_enabled;
				if (GamePausedWindow.game_paused_window_show)
				{
					GUI.enabled = false;
				}
				// Centred under the label, overlapping its bottom by 75 pixels, sized from the
				// skin's button background.
				button_rect = new Rect(label_rect.x + label_rect.width * 0.5f - btnw * 0.5f - button_shift, label_rect.y + label_rect.height - 75f, btnw, btnh);
				if (GUI.Button(button_rect, fairy_button_text, (GUIStyle)bubble_button_style))
				{
					sound_control.PlaySound("button_press", Vector3.zero, null);
					NextPhrase();
				}
				GUI.enabled = true;
			}
			else if (dialogue_fairy_show_first_ok_button)
			{
				GUI.enabled = is_enabled;
				if (GamePausedWindow.game_paused_window_show)
				{
					GUI.enabled = false;
				}
				button_rect = new Rect(label_rect.x + label_rect.width * 0.5f - btnw * 0.5f - button_shift, label_rect.y + label_rect.height - 75f, btnw, btnh);
				if (GUI.Button(button_rect, gt.dialogue_button_next_text, (GUIStyle)bubble_button_style))
				{
					sound_control.PlaySound("button_press", Vector3.zero, null);
					dialogue_fairy_show_first_ok_button = false;
					NextPhrase();
				}
				GUI.enabled = true;
			}
			GUILayout.EndArea();
		}
		// Placed 30 unscaled pixels right of the point, unlike mode 2's scaled offset; the line
		// [GLOWWORM_TUTORIAL] shows tx_glowworm_tutorial in place of text.
		if (dialogue_fairy_mode == 4)
		{
			bubble_pos.x += 30f;
			bubble_pos.y -= bubble_height * scale_y * 0.35f;
			bubble_rect = new Rect(bubble_pos.x, bubble_pos.y, bubble_width, bubble_height);
			GUIUtility.ScaleAroundPivot(new Vector2(scale_x, scale_y), new Vector2(bubble_pos.x, bubble_pos.y));
			GUILayout.BeginArea(bubble_rect);
			GUILayout.BeginVertical();
			if (text == "[GLOWWORM_TUTORIAL]")
			{
				GUILayout.Label(tx_glowworm_tutorial, (GUIStyle)bubble_style, GUILayout.MaxHeight(250f));
			}
			else
			{
				GUILayout.Label(new GUIContent(text, "###"), (GUIStyle)bubble_style, GUILayout.MaxHeight(250f));
			}
			label_rect = GUILayoutUtility.GetLastRect();
			GUILayout.EndVertical();
			if (dialogue_fairy_show_button)
			{
				GUI.enabled = is_enabled;
				if (GamePausedWindow.game_paused_window_show)
				{
					GUI.enabled = false;
				}
				button_rect = new Rect(label_rect.x + label_rect.width * 0.5f - btnw * 0.5f - button_shift, label_rect.y + label_rect.height - 75f, btnw, btnh);
				if (GUI.Button(button_rect, fairy_button_text, (GUIStyle)bubble_button_style))
				{
					sound_control.PlaySound("button_press", Vector3.zero, null);
					NextPhrase();
				}
				GUI.enabled = true;
			}
			else if (dialogue_fairy_show_first_ok_button)
			{
				GUI.enabled = is_enabled;
				if (GamePausedWindow.game_paused_window_show)
				{
					GUI.enabled = false;
				}
				button_rect = new Rect(label_rect.x + label_rect.width * 0.5f - btnw * 0.5f - button_shift, label_rect.y + label_rect.height - 75f, btnw, btnh);
				if (GUI.Button(button_rect, gt.dialogue_button_next_text, (GUIStyle)bubble_button_style))
				{
					sound_control.PlaySound("button_press", Vector3.zero, null);
					dialogue_fairy_show_first_ok_button = false;
					NextPhrase();
				}
				GUI.enabled = true;
			}
			GUILayout.EndArea();
		}
	}

	public static void SetIsOverFairyDialogue(bool value)
	{
		is_over_fairy_dialogue = value;
	}

	public static bool IsOverFairyDialogue
	{
		get
		{
			return is_over_fairy_dialogue;
		}
	}

	/// <summary>
	/// Draws the show-dialogues label and toggle on the window; the option is saved only when the
	/// toggle differs from the last saved value.
	/// </summary>
	private void DialoguesCheckbox()
	{
		if (show_dialogue_checkbox)
		{
			GUILayout.BeginArea(new Rect(windowRect.x + 139f, windowRect.y + 64f, windowRect.width, 200f));
			GUILayout.BeginHorizontal();
			GUILayout.Label(gt.show_dialogues2, (GUIStyle)"tipsLabel");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			show_dialogues_flag = GUI.Toggle(new Rect(windowRect.x + lenta_krestik_offset.x - ptichka_offset, windowRect.y + lenta_krestik_offset.y + 3f, 72f, 89f), show_dialogues_flag, string.Empty, (GUIStyle)"showDialoguesToggle");
			if (show_dialogues_flag_old != show_dialogues_flag)
			{
				InsertHighScore.SetOptionsShowDialogues(show_dialogues_flag);
				show_dialogues_flag_old = show_dialogues_flag;
			}
		}
	}

	/// <summary>
	/// Draws the tips label and toggle inside the bubble area; CloseDialogue saves the choice.
	/// </summary>
	private void TipsCheckbox()
	{
		if (show_tips_checkbox)
		{
			GUILayout.BeginArea(new Rect(0f, 4f, bubble_width, 100f));
			GUILayout.BeginArea(new Rect(0f, -2f, 285f, 100f));
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(gt.show_tips_text2, (GUIStyle)"tipsLabel");
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			show_tips_flag = GUI.Toggle(new Rect(275f, -14f, 64f, 64f), show_tips_flag, string.Empty, (GUIStyle)"tipsToggle");
			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// Label for the fairy next button until Restart restores the default.
	/// </summary>
	public void ChangeFairyButtonText(string new_text)
	{
		fairy_button_text = new_text;
	}

	public int GetDialogueScreenNumber()
	{
		return dialogue_screen_number;
	}

	/// <summary>
	/// Makes the main fader fully transparent at once.
	/// </summary>
	public void FixRoom()
	{
		f.gui_alpha = 0f;
	}

	/// <summary>
	/// Draws one GUI pass: the fairy bubble and hint use the fairy fader's alpha, the window
	/// dialogue uses f's alpha, and GUI.color is restored at the end. It draws nothing until Start
	/// has found f.
	/// </summary>
	public void _OnGUI()
	{
		if (fairy_gui_skin != null)
		{
			GUI.skin = fairy_gui_skin;
		}
		if (f == null)
		{
			return;
		}
		Color color = GUI.color;
		GUI.color = new Color(color.r, color.g, color.b, fairy_personal_fader.gui_alpha);
		if (dialogue_fairy_started)
		{
			ShowFairyDialogue();
		}
		w_k = (float)camera.pixelWidth / 1024f;
		h_k = (float)camera.pixelHeight / 768f;
		if (show_hint)
		{
			// The scale is applied around the hint corner and then undone with its inverse, so
			// only the hint is scaled.
			GUIUtility.ScaleAroundPivot(new Vector2(w_k, h_k), new Vector2(hint_rect.x, hint_rect.y));
			Hint();
			GUIUtility.ScaleAroundPivot(new Vector2(1f / w_k, 1f / h_k), new Vector2(hint_rect.x, hint_rect.y));
		}
		// Window content is scaled around the screen centre, matching the centred windowRect.
		GUIUtility.ScaleAroundPivot(new Vector2(w_k, h_k), new Vector2((float)Screen.width * 0.5f, (float)Screen.height * 0.5f));
		GUI.color = new Color(color.r, color.g, color.b, f.gui_alpha);
		if (dialogue_window_show && !dialogue_fairy_started)
		{
			windowRect = GUILayout.Window(567, windowRect, DoDialogueWindow, string.Empty, (GUIStyle)"windowDialogue", GUILayout.MinWidth(window_width), GUILayout.MinHeight(window_height));
			DialoguesCheckbox();
			GUI.depth = -1;
			if (icon_id_current == icon_id_first)
			{
				// The first speaker's portrait sits left of the window, and the second speaker's
				// is offset from the window's right edge.
				GUI.Box(new Rect(windowRect.x + id_first_window_offset_x, windowRect.y + id_first_window_offset_y, (float)icon_id_current.width, (float)icon_id_current.height), icon_id_current);
			}
			else
			{
				GUI.Box(new Rect(windowRect.x + windowRect.width + id_second_window_offset_x, windowRect.y + id_second_window_offset_y, (float)icon_id_current.width, (float)icon_id_current.height), icon_id_current);
			}
			GUI.enabled = is_enabled;
			if (GamePausedWindow.game_paused_window_show)
			{
				GUI.enabled = false;
			}
			// The ribbon button closes without calling func_skip or func_restart.
			if (!remove_krestik_in_dialogue && GUI.Button(new Rect(windowRect.x + lenta_krestik_offset.x, windowRect.y + lenta_krestik_offset.y + 5f, 72f, 89f), string.Empty, (GUIStyle)"lentaKrestik"))
			{
				sound_control.PlaySound("button_press", Vector3.zero, null);
				CloseDialogue();
			}
			if (override_buttons_mode)
			{
				GUI.enabled = true;
				if (GUI.Button(new Rect(windowRect.x + ok_button_offset.x + dialogue_button_width * 0.5f - 10f, windowRect.y + ok_button_offset.y, 133f, 49f), gt.dialogue_button_skip_text))
				{
					sound_control.PlaySound("button_press", Vector3.zero, null);
					CloseDialogue();
					if (func_skip != null)
					{
						func_skip();
					}
				}
				if (GUI.Button(new Rect(windowRect.x + ok_button_offset.x - dialogue_button_width * 0.5f + 34f, windowRect.y + ok_button_offset.y, 133f, 49f), gt.dialogue_button_restart_text))
				{
					sound_control.PlaySound("button_press", Vector3.zero, null);
					CloseDialogue();
					if (func_restart != null)
					{
						func_restart();
					}
				}
			}
			else if (dialogue_started && gt.dialogue_phrases_pack1_text[dialogue_start_line + dialogue_screen_number + 1] != "##")
			{
				if (GUI.Button(new Rect(windowRect.x + next_button_offset.x, windowRect.y + next_button_offset.y, dialogue_button_width, dialogue_button_height), gt.dialogue_button_next_text))
				{
					sound_control.PlaySound("button_press", Vector3.zero, null);
					NextPhrase();
				}
			}
			else if (GUI.Button(new Rect(windowRect.x + ok_button_offset.x, windowRect.y + ok_button_offset.y, dialogue_button_width, dialogue_button_height), gt.dialogue_button_ok_text))
			{
				sound_control.PlaySound("button_press", Vector3.zero, null);
				CloseDialogue();
			}
			GUI.enabled = true;
		}
		GUI.color = color;
	}

	public void DialogueOff()
	{
		dialogue_window_show = false;
	}

	public void DialogueOn()
	{
		dialogue_window_show = true;
	}

	/// <summary>
	/// Builds a world-space bubble as a child of t: the template at t's position plus offset, with
	/// its renderers hidden for picture id -1 or given that background picture otherwise, plus an
	/// optional icon prefab and optional text. The text is built with GText at a fixed tilt and
	/// merged into one mesh a second later by LaterBubbleRoutine. A missing template, a bad picture
	/// id or a missing icon is only logged.
	/// </summary>
	public void CreateMiniBubble(Transform t, Vector3 offset, GameObject prefab, int background_picture_id, int mini_bubble_font_id, Vector3 prefab_scale, Vector3 prefab_offset, Vector3 text_offset, string text)
	{
		if (t == null)
		{
			UnityEngine.Debug.Log(GetType().ToString() + ": 'Transform t' parameter is null. ERROR");
			return;
		}
		GameObject bubble = null;
		GameObject bubble_icon = null;
		Texture2D background = null;
		if (mini_bubble_template != null)
		{
			bubble = Object.Instantiate(mini_bubble_template, t.position + offset, Quaternion.identity) as GameObject;
			bubble.transform.parent = t;
			if (bubble != null)
			{
				if (background_picture_id == -1)
				{
					if (bubble.renderer != null)
					{
						bubble.renderer.enabled = false;
					}
					Component[] renderer_components = bubble.GetComponentsInChildren(typeof(Renderer));
					int count = renderer_components.Length;
					Renderer[] renderers = new Renderer[count];
					for (int i = 0; i < count; i++)
					{
						renderers[i] = renderer_components[i] as Renderer;
						renderers[i].enabled = false;
					}
				}
				else if (background_pictures != null && background_picture_id < background_pictures.Length)
				{
					background = background_pictures[background_picture_id];
					if (bubble.renderer != null)
					{
						bubble.renderer.material.mainTexture = background;
					}
					Component[] renderer_components2 = bubble.GetComponentsInChildren(typeof(Renderer));
					int count2 = renderer_components2.Length;
					Renderer[] renderers2 = new Renderer[count2];
					for (int j = 0; j < count2; j++)
					{
						renderers2[j] = renderer_components2[j] as Renderer;
						renderers2[j].material.mainTexture = background;
					}
				}
				if (prefab != null)
				{
					bubble_icon = Object.Instantiate(prefab, bubble.transform.position + prefab_offset, Quaternion.identity) as GameObject;
					bubble_icon.transform.parent = bubble.transform;
					bubble_icon.transform.localScale = prefab_scale;
				}
				if (text != string.Empty)
				{
					GameObject bubble_text = Object.Instantiate(new GameObject("bubble_text"), bubble.transform.position + text_offset, Quaternion.identity) as GameObject;
					bubble_text.transform.eulerAngles = new Vector3(316.65f, 45f, 0f);
					bubble_text.transform.parent = bubble.transform;
					GText gText = bubble_text.AddComponent(typeof(GText)) as GText;
					gText.InitGText(in_hud: true, mini_bubble_font_id, text, center: true, update_flag: false, font_handler.gfont_letter);
					bubble_g_temp = bubble_text;
					Invoke("LaterBubbleRoutine", 1f);
					gText.RewriteText(text);
				}
			}
		}
		if (mini_bubble_template == null)
		{
			UnityEngine.Debug.Log(GetType().ToString() + ": mini_bubble_template==null");
		}
		if (background == null && background_picture_id != -1)
		{
			UnityEngine.Debug.Log(GetType().ToString() + ": background_picture_id error");
		}
		if (bubble_icon == null)
		{
			UnityEngine.Debug.Log(GetType().ToString() + ": [NOTE] bubble_icon null (not showing any prefab on bubble)");
		}
	}

	private void LaterBubbleRoutine()
	{
		if (bubble_g_temp != null)
		{
			CombineChildrenEx combineChildrenG = bubble_g_temp.AddComponent(typeof(CombineChildrenEx)) as CombineChildrenEx;
			combineChildrenG.Combine(_destroy_objects: false);
		}
	}

	public void CreateMiniBubble(Transform t, Vector3 offset, GameObject prefab, int background_picture_id, int mini_bubble_font_id, Vector3 prefab_scale, Vector3 prefab_offset, Vector3 text_offset)
	{
		CreateMiniBubble(t, offset, prefab, background_picture_id, mini_bubble_font_id, prefab_scale, prefab_offset, text_offset, string.Empty);
	}

	/// <summary>
	/// Finds the bubble among parent_go's direct children by Unity's "(Clone)" name, so only one
	/// bubble per parent is removed per call and a renamed bubble is not found.
	/// </summary>
	public void DestroyBubble(Transform parent_go)
	{
		if (parent_go == null)
		{
			UnityEngine.Debug.Log(GetType().ToString() + ": 'Transform parent_go' parameter is null. ERROR");
		}
		else
		{
			Transform bubble = parent_go.Find(mini_bubble_template.name + "(Clone)");
			if (bubble != null)
			{
				Object.Destroy(bubble.gameObject);
			}
			if (bubble == null)
			{
				UnityEngine.Debug.Log(GetType().ToString() + ": bubble for destroying was not found on this GO");
			}
		}
	}

	/// <summary>
	/// Signature of the close, skip and restart callbacks.
	/// </summary>
	public delegate void DialogueActionDelegate();
}

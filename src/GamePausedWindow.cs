/*
 * Runs the in-game pause menu, a yes/no confirmation box and an options panel, all drawn with
 * Unity's immediate-mode GUI from OnGUI. Each panel is anchored to a world-space Transform
 * (target, target_2, target_3). Update projects each one to screen space, and
 * RecalculateWindowRect centres a fixed-size rect on it, while ShowMenu and HideMenu cross-fade
 * "Take 001" or "Take 002" on that Transform to slide it in or out. The confirmation box is
 * generic: a caller stores func_yes, func_cancel and a message, and the Yes/No buttons or Escape
 * invoke them. ProcessEscape is the central switch that pauses Level and Game, hides dialogue, or
 * closes whichever panel is open. Settings are read from and written back through InsertHighScore.
 */
using UnityEngine;
using System.Security.Principal;
using System;

/// <summary>
/// One live instance registers itself in the static I, so static helpers such as AdditionalGUI2 can
/// read its panel flags.
/// </summary>
public class GamePausedWindow : MonoBehaviour
{
    public GUISkin fairy_gui_skin;
    /// <summary>
    /// Looked up in Start on SceneManager's object first, then on an object named
    /// "gamepausedwindow"; if both fail, it is only logged.
    /// </summary>
    private CheckResolutions check_res;
    string user_name;
    private Color tmp_color;
    private Font tmp_font;
    private GameText gt;
    private TextTmp gte;
    private GameObject glob;
    /// <summary>
    /// Only x and y are used: the target's screen position in GUI coordinates, with the origin at
    /// the top-left. RecalculateWindowRect centres windowRect on it.
    /// </summary>
    private Rect func_rect;
    private Vector3 screen_position;
    public Transform target;
    private Rect windowRect;
    private Rect func_rect_2;
    private Vector3 screen_position_2;
    public Transform target_2;
    private Rect windowRect_2;
    private Rect func_rect_3;
    private Vector3 screen_position_3;
    public Transform target_3;
    private Rect windowRect_3;
    private DialogueScript dialogue_script;
    SoundControl sound_control;
    Level level;
    Camera camera;
    private MouseMapScroll2 mms2;
    /// <summary>
    /// Static, so AdditionalGUI2 can test it through the class name as well as through I.
    /// </summary>
    public static bool game_paused_window_show = false;
    /// <summary>
    /// A 0..1 factor that SetAmbientLight multiplies into Level.light_color_current; the options
    /// slider edits it directly.
    /// </summary>
    public static float brightness_value;
    /// <summary>
    /// One size is shared by all three panels, so windowRect, windowRect_2 and windowRect_3 always
    /// have equal dimensions.
    /// </summary>
    private float window_width = 623f;
    private float window_height = 417f;
    public float short_button_width = 50f;
    public float short_button_height = 50f;
    public float stretch_button_size = 100f;
    private string are_you_sure_message = "";
    private float new_button_width = 213f;
    private float new_button_height = 49f;
    public float time_before_restart = 1f;
    public float time_before_going_back_to_main_menu = 1f;
    public delegate void FuncDelegate();
    /// <summary>
    /// Set by AreYouSureWantToSkip and called by YesSkip; it is null until AreYouSureWantToSkip has
    /// run once.
    /// </summary>
    private FuncDelegate action_fun;

    private bool fullscreen_toggle = true;
    /// <summary>
    /// Options offsets are added to windowRect_3's top-left corner, so they move with the animated
    /// options Transform.
    /// </summary>
    public Vector2 option_button_1_offset = new Vector2(153, 327);
    public Vector2 option_button_2_offset = new Vector2(310, 327);
    public Vector2 option_title_offset = new Vector2(-3, 18);
    public Vector2 option_title_brightness_offset = new Vector2(-50, -150);
    public Vector2 option_brightness_offset = new Vector2(193, 65);
    public Vector2 option_title_sound_offset = new Vector2(-63, -100);
    public Vector2 option_sound_offset = new Vector2(193, 110);
    public Vector2 option_title_music_offset = new Vector2(135, 130);
    public Vector2 option_music_offset = new Vector2(193, 160);
    /// <summary>
    /// These have no access modifier, so they are private and Unity does not expose them in the
    /// inspector like the public offsets above.
    /// </summary>
    Vector2 option_toggle_offset = new Vector2(130, 195);
    Vector2 option_hq_toggle_offset = new Vector2(130, 255);
    Vector2 option_showtips_toggle_offset = new Vector2(130, 285);
    Vector2 option_dialogue_toggle_offset = new Vector2(130, 225);
    public float speed_show = 1f;
    public float speed_hide = 1f;
    /// <summary>
    /// Gates only the Escape key check in Update; other code can still call ProcessEscape directly.
    /// </summary>
    public bool enable_escape = true;
    /// <summary>
    /// Returns silently on a null Transform. ResetGUI clears all three show flags before the
    /// cross-fade, so every caller sets the flags it wants after calling this. Resetting ui_timer
    /// gives Update one second before it may reset the GUI again.
    /// </summary>
    public void ShowMenu(Transform t)
    {
        if ((t)==null)
        {
            return;
        }
        if (sound_control != null)
        {
            sound_control.PlaySound("window_show", Vector3.zero, t);
        }
        ResetGUI();
        t.animation.CrossFade("Take 001");
        ui_timer=0;
    }

    /// <summary>
    /// WorldToScreenPoint measures y from the bottom, while GUI measures it from the top, hence the
    /// flip. For example, with Screen.height 1080 and a projected y of 800, the GUI y is 280. A
    /// null target leaves its rect at the last position.
    /// </summary>
    private void UpdateScreenPosition()
    {
        if (target != null)
        {
            screen_position = Camera.main.WorldToScreenPoint(target.transform.position);
            screen_position.y = Screen.height - screen_position.y;
            func_rect.x = screen_position.x;
            func_rect.y = screen_position.y;
        }
        if (target_2 != null)
        {
            screen_position_2 = Camera.main.WorldToScreenPoint(target_2.transform.position);
            screen_position_2.y = Screen.height - screen_position_2.y;
            func_rect_2.x = screen_position_2.x;
            func_rect_2.y = screen_position_2.y;
        }
        if (target_3 != null)
        {
            screen_position_3 = Camera.main.WorldToScreenPoint(target_3.transform.position);
            screen_position_3.y = Screen.height - screen_position_3.y;
            func_rect_3.x = screen_position_3.x;
            func_rect_3.y = screen_position_3.y;
        }
    }


    /// <summary>
    /// Unlike ShowMenu, this leaves the show flags set, so the panel keeps drawing while "Take 002"
    /// carries its Transform off screen; Update clears the flags later. Note that sound_control is
    /// used here without ShowMenu's null check.
    /// </summary>
    public void HideMenu(Transform t)
    {
        if((t)==null) {
        return;
        }
        sound_control.PlaySound("window_hide", Vector3.zero, null);
        t.animation.CrossFade("Take 002");
        tt = t;
    }
    Transform tt;
    public static GamePausedWindow I = null;
    private void OnDialogueWasClosed()
    {
        if (IsMinigame())
        {
            GenericMinigameLogic.I.DialogueFinished();
        }
    }
    /// <summary>
    /// Checks the scene currently loaded through SceneManager.
    /// </summary>
    public bool IsMinigame()
    {
        return IsMinigame(SceneManager.CurrentScenePrefabName);
    }
    /// <summary>
    /// Exact, case-sensitive match against nine scene prefab names, with a log line on a hit.
    /// "_Glade" is not in the list and gets its own branch in YesGoToMainMenu.
    /// </summary>
    public static bool IsMinigame(string s)
    {
        if (s == "_FindDiff" || s == "_FindObject" || s == "_Frog" || s == "_Glowworm" || s == "_Hidden" || s == "_Mail" || s == "_Match2" || s == "_SokoBan" || s == "_Frog_2")
        {
            Debug.Log("current scene name: " + s);
            return true;
        }
        return false;
    }
    void Awake()
    {
        I = this;
    }
    void Start()
    {
        camera = Camera.main;
        level = Level.instance;

        func_yes = null;
        func_cancel = null;

        // Keeps the part after the first backslash, so "DOMAIN\name" becomes "name"; with no
        // backslash, IndexOf gives -1 and Substring(0) keeps the whole string.
        user_name = WindowsIdentity.GetCurrent().Name;
        int i2 = user_name.IndexOf("\\");
        user_name = user_name.Substring(i2 + 1);

        dialogue_script = gameObject.GetComponent(typeof(DialogueScript)) as DialogueScript;
        // Start requires a "Music" object carrying SoundControl; Find returning null would throw
        // at the GetComponent call.
        GameObject _sound_control2 = GameObject.Find("Music");
        sound_control = (SoundControl)_sound_control2.GetComponent(typeof(SoundControl));
        GameSettings.flag_showtips = InsertHighScore.GetOptionsShowDialogueTips();
        check_res = SceneManager.I.gameObject.GetComponent(typeof(CheckResolutions)) as CheckResolutions;

        if (check_res == null)
        {
            GameObject newg = GameObject.Find("gamepausedwindow");
            if (newg != null)
            {
                check_res = newg.GetComponent<CheckResolutions>();
            }
            if (check_res == null)
            {
                Debug.Log("CheckResolutions.cs not found");
            }
        }

        glob = GameObject.Find("GlobalGo");

        if (glob != null)
        {
            gte = glob.GetComponent(typeof(TextTmp)) as TextTmp;

            if (gte != null)
            {
                gt = gte.game_text;

                if (gt == null)
                {
                    Debug.LogError("FAIRYERROR: 'GameText.cs' not found.");
                }
            }
        }
        else
        {
            Debug.LogError("FAIRYERROR: 'GlobalGO'-gameobject not found.");
        }

        // Builds the rects from whatever func_rect values exist now; they follow the targets once
        // Update starts running.
        RecalculateWindowRect();
        GameObject _music_control_go = GameObject.Find("Music");
        music_control = (MusicControl)_music_control_go.GetComponent(typeof(MusicControl));
        GameSettings.FlagHQ = InsertHighScore.GetOptionsHQ();
        GameSettings.flag_show_dialogues = InsertHighScore.GetOptionsShowDialogues();
        sound_volume = InsertHighScore.GetOptionsSoundVolume();
        music_volume = InsertHighScore.GetOptionsMusicVolume();

        // Applies the saved brightness at once, so the scene opens at the stored lighting rather
        // than the default.
        brightness_value = InsertHighScore.GetOptionsBrightnessValue();
        SetAmbientLight(brightness_value);

        if (music_control != null)
        {
            music_control.SetMusicAndSoundVolume();
        }
    }
    /// <summary>
    /// Waits time_before_restart seconds. ProcessResetLevel then reloads a minigame scene through
    /// SceneManager, or otherwise sets GameLoop.reset_level for the main game loop.
    /// </summary>
    public void FastRestart()
    {
        Invoke("ProcessResetLevel", time_before_restart);
    }
    void ProcessResetLevel()
    {
        if (IsMinigame())
        {
            SceneManager.LoadLevel(SceneManager.CurrentScenePrefabName);
        }
        else
        {
            GameLoop.reset_level = true;
        }
    }
    /// <summary>
    /// Clearing func_cancel first stops ProcessEscape from taking its confirmation branch and
    /// calling AreYouSureNo. With the pause menu enabled, ProcessEscape instead unpauses and hides
    /// the pause menu before the restart fires.
    /// </summary>
    private void YesRestartGame()
    {
        func_cancel = null;
        ProcessEscape();
        Invoke("ProcessResetLevel", time_before_restart);
    }
    /// <summary>
    /// Unpauses and slides the box out, but sets are_you_sure_window_show true so the box keeps
    /// drawing during the hide animation; Update's ResetGUI clears it once every panel is off
    /// screen.
    /// </summary>
    public void AreYouSureNo()
    {
        DialogueBugFixer();
        HideMenu(target_2);
        game_paused_window_enabled = false;
        are_you_sure_window_show = true;
        Level.paused = false;
        Game.paused = false;
    }
    /// <summary>
    /// Runs after each answer, so a second click or Escape cannot fire the same delegate again.
    /// </summary>
    void AreYouSureReset()
    {
        func_yes = null;
        func_cancel = null;
    }
    public string Are_you_sure_message
    {
        get { return are_you_sure_message; }
    }
    public bool are_you_sure_window_show = false;
    protected FuncDelegate func_yes;
    protected FuncDelegate func_cancel;
    /// <summary>
    /// The MegaGUI flag is set before the stored callback runs, so the callback already sees it.
    /// </summary>
    void YesSkip()
    {
        are_you_sure_window_show = false;
        MegaGUI.entered_from_game = true;
        action_fun();
    }
    /// <summary>
    /// Reuses the map message whatever the progress is; yesno_mode and the show flag come after
    /// ShowMenu because ShowMenu clears the flags.
    /// </summary>
    public void AreYouSureWantToSkip(FuncDelegate funYes)
    {
        action_fun = funYes;
        sound_control.PlaySound("button_press", Vector3.zero, null);
        func_yes = new FuncDelegate(YesSkip);
        func_cancel = new FuncDelegate(AreYouSureNo);
        are_you_sure_message = gt.want_to_go_to_map;
        ShowMenu(target_2);
        are_you_sure_window_show = true;
        yesno_mode = true;
    }
    /// <summary>
    /// Picks the wording from the last easy level. Pack 1 at level 0, 1 or 2 (below 3) asks about
    /// the main menu; for example, pack 1 level 3, or any pack 2 level, asks about the map. It sets
    /// no show flags itself, which is why Function and Function2 wrap it.
    /// </summary>
    public void SubFunc1()
    {
        int last_level = InsertHighScore.GetLastLevelEasy();
        int pack = InsertHighScore.GetPackNum(last_level);
        int level = InsertHighScore.GetLevelInPackNum(last_level);
        sound_control.PlaySound("button_press", Vector3.zero, null);
        func_yes = new FuncDelegate(YesGoToMainMenu);
        func_cancel = new FuncDelegate(AreYouSureNo);

        if(pack==1 && level < 3) {
            are_you_sure_message = gt.want_to_go_to_main_menu;
        }
        else {
            are_you_sure_message = gt.want_to_go_to_map;
        }

        HideMenu(target);
        ShowMenu(target_2);
    }
    public void Function()
    {
        SubFunc1();
        game_paused_window_show = true;
        are_you_sure_window_show = true;
        yesno_mode = true;
    }
    /// <summary>
    /// Same as Function but leaves game_paused_window_show unchanged, so the pause window is not
    /// forced to draw under the box.
    /// </summary>
    public void Function2()
    {
        SubFunc1();
        are_you_sure_window_show = true;
        yesno_mode = true;
    }

    /// <summary>
    /// ProcessEscape runs first to unpause and close the pause menu. If GetLevelProgress fails,
    /// lastLevelEver stays 0 and the "into menu" flag is set; levels above 3 set entered_from_game
    /// instead. Glade overrides both flags, minigames finish through GenericMinigameLogic, and
    /// every other scene leaves after a delay.
    /// </summary>
    public void YesGoToMainMenu()
    {
        ProcessEscape();
        int[] levelArray = new int[1];
        int lastLevelEver = 0;
        if (InsertHighScore.GetLevelProgress(out levelArray))
        {
            lastLevelEver = InsertHighScore.GetLastLevel(levelArray);
        }
        if (lastLevelEver > 3)
        {
            MegaGUI.entered_from_game = true;
        }
        else
        {
            MegaGUI.entered_from_game_into_menu = true;
        }
        if (IsMinigame() || SceneManager.CurrentScenePrefabName == "_Glade")
        {
            if (SceneManager.CurrentScenePrefabName == "_Glade")
            {
                MegaGUI.entered_from_game = true;
                MegaGUI.entered_from_game_into_menu = false;
                GladeLogic.I.GladeFinishGame0();
            }
            else
            {
                GenericMinigameLogic.I.ignore_level_switch = true;
                GenericMinigameLogic.I.FinishGame();
            }
        }
        else
        {
            Invoke("ProcessGoToMainMenu", time_before_going_back_to_main_menu);
        }
    }
    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the delayed exit without a compile
    /// error.
    /// </summary>
    private void ProcessGoToMainMenu()
    {
        GameLoop.go_to_main_menu = true;
    }
    /// <summary>
    /// The show flag only controls drawing and stays true during the hide animation; options_mode
    /// tells ProcessEscape that options is the open panel.
    /// </summary>
    public bool options_window_show = false;
    bool options_mode = false;
    /// <summary>
    /// Undoes the live preview by reloading the stored HQ, dialogue, volume and brightness values.
    /// The fullscreen and cursor toggles have already been saved the moment they changed, so cancel
    /// does not revert them.
    /// </summary>
    void OptionsCancel()
    {
        DialogueBugFixer();
        options_mode = false;
        HideMenu(target_3);
        options_window_show = true;
        game_paused_window_enabled = false;
        Level.paused = false;
        Game.paused = false;
        GameSettings.FlagHQ = InsertHighScore.GetOptionsHQ();
        GameSettings.flag_show_dialogues = InsertHighScore.GetOptionsShowDialogues();
        if (music_control != null)
        {
            music_control.SetMusicAndSoundVolume();
        }
        SetAmbientLight(InsertHighScore.GetOptionsBrightnessValue());
    }
    /// <summary>
    /// Both volumes run 0..100 in whole steps, because the sliders' results are cast to int.
    /// </summary>
    public float sound_volume = 0;
    public float music_volume = 0;
    private string but_text = "";
    bool yesno_mode = false;
    public bool Are_you_sure_window_show
    {
        get { return are_you_sure_window_show; }
    }
    private bool custom_cursor_toggle = false;
    /// <summary>
    /// Holds the volume a sample was last played for. boom_click marks a change, and Update plays
    /// one click on mouse release instead of one per frame of dragging.
    /// </summary>
    private float old_sound_volume = 50f;
    private bool boom_click = false;
    private MusicControl music_control;
    /// <summary>
    /// The inner BeginArea at (171, 32) is positioned inside the outer area, not the screen, so the
    /// buttons move with windowRect_2. On Yes, the box is hidden before func_yes runs.
    /// AreYouSureReset then clears the delegates, including any the callback itself installed.
    /// </summary>
    void ShowAreYouSureWindow()
    {

        GUI.depth++;
        GUI.Box(windowRect_2, string.Empty, "yesnoWindow");
        GUI.depth--;
        GUILayout.BeginArea(new Rect(
                windowRect_2.x - 3,
                windowRect_2.y + 100f,
                windowRect_2.width,
                windowRect_2.height));

        GUILayout.Label(gt.are_you_sure_window_text, "windowTitle2");
        GUILayout.BeginArea(new Rect(
            171,
            32,
            windowRect_2.width - 354,
            windowRect_2.height - 207));

        GUILayout.FlexibleSpace();
        GUILayout.Label(are_you_sure_message, "label");
        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();

        if (GUILayout.Button(gt.are_you_sure_window_button_yes_text
            , GUILayout.Width(139f), GUILayout.Height(67f)
            ))
        {
            sound_control.PlaySound("button_press", Vector3.zero, null);
            HideMenu(target_2);
            if (func_yes != null)
            {
                func_yes();
                AreYouSureReset();
            }
        }

        if (GUILayout.Button(gt.are_you_sure_window_button_no_text
            , GUILayout.Width(139f), GUILayout.Height(67f)
            ))
        {
            sound_control.PlaySound("button_press", Vector3.zero, null);
            DialogueBugFixer();
            HideMenu(target_2);
            if (func_cancel != null)
            {
                func_cancel();
                AreYouSureReset();
            }
        }

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
        GUILayout.EndArea();
    }
    /// <summary>
    /// The dialogue is drawn first with an identity matrix. Outside the editor, the panels are then
    /// scaled by CheckResolutions.k around the screen centre; for example, with k = 0.5, a panel
    /// centred at the middle keeps its centre but halves in size. The panels are drawn options,
    /// pause, then confirmation, so later ones lie on top. The cursor comes last.
    /// </summary>
    void OnGUI()
    {
        if(fairy_gui_skin!=null)
        GUI.skin = fairy_gui_skin;
        AdditionalGUI1();
        if (!Application.isEditor)
        {
            GUIUtility.ScaleAroundPivot(new Vector2(CheckResolutions.k, CheckResolutions.k), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
        }

        if (options_window_show)
        {
            ShowOptionsWindow();
        }
        if (game_paused_window_show)
        {
            ShowGamePausedWindow();
        }
        if (are_you_sure_window_show)
        {
            ShowAreYouSureWindow();
        }
        AdditionalGUI2();
    }
    /// <summary>
    /// Restart and exit each store delegates, hide the pause menu and show the box, keeping both
    /// show flags true so the pause window still draws while it slides away.
    /// </summary>
    private void ShowGamePausedWindow()
    {
        GUI.depth++;
        GUI.Box(windowRect, string.Empty, "windowEscape");
        GUI.depth--;
        GUILayout.BeginArea(new Rect(
            windowRect.x - 3,
            windowRect.y + 85f,
            windowRect.width,
            windowRect.height));
        GUILayout.Label(gt.game_paused_window_text, "windowTitle2");
        GUILayout.BeginArea(new Rect(
            206,
            36,
            windowRect.width,
            windowRect.height));
        if (GUILayout.Button(gt.game_paused_window_button_continue_text
            , "escapeMenuButton"
            , GUILayout.Width(new_button_width), GUILayout.Height(new_button_height)
            ))
        {
            sound_control.PlaySound("button_press", Vector3.zero, null);
            ProcessEscape();
        }

        if (GUILayout.Button(gt.game_paused_window_button_restart_level_text
            , "escapeMenuButton"
            , GUILayout.Width(new_button_width), GUILayout.Height(new_button_height)
            ))
        {
            sound_control.PlaySound("button_press", Vector3.zero, null);
            func_yes = new FuncDelegate(YesRestartGame);
            func_cancel = new FuncDelegate(AreYouSureNo);
            yesno_mode = true;
            are_you_sure_message = gt.want_to_restart_the_level;
            HideMenu(target);
            ShowMenu(target_2);
            game_paused_window_show = true;
            are_you_sure_window_show = true;
        }

        if (GUILayout.Button(gt.game_paused_window_button_options_text
            , "escapeMenuButton"
            , GUILayout.Width(new_button_width), GUILayout.Height(new_button_height)
            ))
        {
            sound_control.PlaySound("button_press", Vector3.zero, null);
            // Every option is reloaded from storage, so the sliders start from the saved values.
            // fullscreen_toggle_old is synced so the first options frame does not see a fullscreen
            // change and rewrite it.
            options_mode = true;
            HideMenu(target);
            ShowMenu(target_3);
            game_paused_window_show = true;
            options_window_show = true;
            music_volume = InsertHighScore.GetOptionsMusicVolume();
            sound_volume = InsertHighScore.GetOptionsSoundVolume();
            brightness_value = InsertHighScore.GetOptionsBrightnessValue();
            fullscreen_toggle = InsertHighScore.GetOptionsFullscreen();
            GameSettings.flag_showtips = InsertHighScore.GetOptionsShowDialogueTips();
            fullscreen_toggle_old = fullscreen_toggle;
            custom_cursor_toggle = InsertHighScore.GetOptionsCustomCursor();
            GameSettings.flag_show_dialogues = InsertHighScore.GetOptionsShowDialogues();
            GameSettings.FlagHQ = InsertHighScore.GetOptionsHQ();
        }

        // Evaluated on every GUI event to label the last button with the same pack/level rule as
        // SubFunc1.
        int last_level = InsertHighScore.GetLastLevelEasy();
        int pack = InsertHighScore.GetPackNum(last_level);
        int level = InsertHighScore.GetLevelInPackNum(last_level);

        if(pack==1 && level < 3) {
            but_text = gt.game_paused_window_button_main_menu_text;
        }
        else {
            but_text = gt.exit_to_map;
        }
        if (GUILayout.Button(but_text
            , "escapeMenuButton"
            , GUILayout.Width(new_button_width), GUILayout.Height(new_button_height)
            ))
        {
            sound_control.PlaySound("button_press", Vector3.zero, null);
            func_yes = new FuncDelegate(YesGoToMainMenu);
            func_cancel = new FuncDelegate(AreYouSureNo);

            if (pack == 1 && level < 3)
            {
                are_you_sure_message = gt.want_to_go_to_main_menu;
            }
            else
            {
                are_you_sure_message = gt.want_to_go_to_map;
            }

            HideMenu(target);
            ShowMenu(target_2);
            game_paused_window_show = true;
            are_you_sure_window_show = true;
            yesno_mode = true;
        }
        GUILayout.EndArea();
        GUILayout.EndArea();

    }
    bool fullscreen_toggle_old = false;
    /// <summary>
    /// Controls act as a live preview: slider changes go straight to the ambient light and audio,
    /// but are persisted only by the OK button.
    /// </summary>
    void ShowOptionsWindow()
    {
        GUI.Box(new Rect(
            windowRect_3.x,
            windowRect_3.y - 41,
            windowRect_3.width,
            windowRect_3.height
            ), string.Empty, "escapeOptions");
        GUI.Label(new Rect(
            windowRect_3.x + option_title_offset.x,
            windowRect_3.y + option_title_offset.y,
            windowRect_3.width,
            windowRect_3.height
            ), gt.options_window_text, "windowTitle2");

        GUI.Label(new Rect(
            windowRect_3.x + option_title_brightness_offset.x,
            windowRect_3.y + option_title_brightness_offset.y,
            windowRect_3.width,
            windowRect_3.height
            ), gt.brightness, "escapeOptionsLabel2");

        brightness_value = GUI.HorizontalSlider(new Rect(
            windowRect_3.x + option_brightness_offset.x,
            windowRect_3.y + option_brightness_offset.y,
            225, 35), brightness_value, 0f, 1f);

        GUI.Label(new Rect(
            windowRect_3.x + option_title_sound_offset.x,
            windowRect_3.y + option_title_sound_offset.y,
            windowRect_3.width,
            windowRect_3.height
            ), gt.sound, "escapeOptionsLabel");

        sound_volume = (int)GUI.HorizontalSlider(new Rect(
            windowRect_3.x + option_sound_offset.x,
            windowRect_3.y + option_sound_offset.y,
            225, 35), sound_volume, 0f, 100f);

        GUI.Label(new Rect(
            windowRect_3.x + option_title_music_offset.x,
            windowRect_3.y + option_title_music_offset.y,
            225, 50
            ), gt.music, "escapeOptionsLabel");

        // Compares against the volume a sample was last played for, right after the sound slider
        // is drawn, so a drag arms the release click.
        if (old_sound_volume != sound_volume)
        {
            boom_click = true;
        }
        music_volume = (int)GUI.HorizontalSlider(new Rect(
            windowRect_3.x + option_music_offset.x,
            windowRect_3.y + option_music_offset.y,
            225, 35), music_volume, 0f, 100f);

        // GUI.changed is set if any control drawn earlier in this pass changed, so brightness and
        // both volumes are pushed together.
        if (GUI.changed)
        {
            SetAmbientLight(brightness_value);
            if (music_control != null)
            {
                music_control.SetMusicAndSoundVolume(music_volume, sound_volume);
            }
        }

        fullscreen_toggle = GUI.Toggle(new Rect(
            windowRect_3.x + option_toggle_offset.x,
            windowRect_3.y + option_toggle_offset.y + 10f - 5f,
            300, 30
            ), fullscreen_toggle, gt.options_window_fullscreen_toggle_text);

        // CheckResolutions.toggle is written every pass, but saving and the resolution switch
        // happen only on the pass where the toggle differs from last frame's value.
        CheckResolutions.toggle = fullscreen_toggle;
        if (fullscreen_toggle_old != fullscreen_toggle)
        {
            InsertHighScore.SetOptionsFullscreen(fullscreen_toggle);
            CheckResolutions.SetFullScreenResolution();
        }

        fullscreen_toggle_old = fullscreen_toggle;
        GameSettings.flag_show_dialogues = GUI.Toggle(new Rect(
            windowRect_3.x + option_dialogue_toggle_offset.x,
            windowRect_3.y + option_dialogue_toggle_offset.y + 10f - 5f,
            300, 30
            ), GameSettings.flag_show_dialogues, gt.show_dialogues);
        // Tips and cursor both sit off option_hq_toggle_offset, with the cursor 30 px lower.
        // FlagHQ has no control here, so OK saves it as it was loaded.
        GameSettings.flag_showtips = GUI.Toggle(new Rect(
            windowRect_3.x + option_hq_toggle_offset.x,
            windowRect_3.y + option_hq_toggle_offset.y + 10f - 5f,
            300, 30
            ), GameSettings.flag_showtips, gt.show_tips_text);

        bool old_cur = GameSettings.flag_show_cursor;
        GameSettings.flag_show_cursor = GUI.Toggle(new Rect(
            windowRect_3.x + option_hq_toggle_offset.x,
            windowRect_3.y + option_hq_toggle_offset.y + 40f - 5f,
            300, 30
            ), GameSettings.flag_show_cursor, gt.options_window_custom_cursor_toggle_text);

        if (old_cur != GameSettings.flag_show_cursor)
        {
            InsertHighScore.SetOptionsCustomCursor(GameSettings.flag_show_cursor);
        }

        RecalculateWindowRect();

        // Saves everything shown and applies the stored volumes. The MusicButton gets mode 0 only
        // when both volumes are 0; for example, music 0 with sound 40 gives mode 2.
        if (GUI.Button(new Rect(
            windowRect_3.x + option_button_1_offset.x,
            windowRect_3.y + option_button_1_offset.y,
            133f,
            49f
            ), gt.options_window_button_ok_text))
        {
            sound_control.PlaySound("button_press", Vector3.zero, null);
            dialogue_script.Invoke("TempShow", 0f);
            DialogueBugFixer();
            HideMenu(target_3);
            options_window_show = true;
            options_mode = false;
            Level.paused = false;
            Game.paused = false;
            game_paused_window_enabled = false;
            // The cursor is saved as the live toggle above left it.
            InsertHighScore.SetOptionsFromDisc(
                sound_volume, music_volume, fullscreen_toggle, GameSettings.flag_show_cursor, brightness_value);
            MusicButton.max_volume = music_volume;
            MusicButton.max_volume_sounds = sound_volume;
            MusicButton mb = camera.GetComponentInChildren<MusicButton>();
            if (mb != null)
            {
                if (music_volume == 0f && sound_volume==0f)
                {
                    mb.StateMusicMode = 0;
                }
                else
                {
                    mb.StateMusicMode = 2;
                }
            }
            InsertHighScore.SetOptionsShowDialogues(GameSettings.flag_show_dialogues);
            InsertHighScore.SetOptionsHQ(GameSettings.FlagHQ);
            InsertHighScore.SetOptionsBrightnessValue(brightness_value);
            InsertHighScore.SetOptionsShowDialogueTips(GameSettings.flag_showtips);

            if (music_control != null)
            {
                music_control.SetMusicAndSoundVolume();
            }
        }


        if (GUI.Button(new Rect(
            windowRect_3.x + option_button_2_offset.x,
            windowRect_3.y + option_button_2_offset.y,
            133f,
            49f
            ), gt.options_window_button_cancel_text))
        {
            sound_control.PlaySound("button_press", Vector3.zero, null);
            OptionsCancel();
        }
    }

    /// <summary>
    /// The matrix is reset on both sides, so the dialogue ignores the resolution scaling and leaves
    /// no matrix of its own behind.
    /// </summary>
    public static void AdditionalGUI1()
    {
        GUI.matrix = Matrix4x4.identity;
        DialogueScript.I._OnGUI();
        GUI.matrix = Matrix4x4.identity;
    }
    /// <summary>
    /// A "###" tooltip marks the pointer as over the fairy dialogue. In "_Game_scene", any open
    /// panel reports the same. The cursor is drawn unscaled after everything else.
    /// </summary>
    public static void AdditionalGUI2()
    {
        if (GUI.tooltip == "###")
        {
            DialogueScript.SetIsOverFairyDialogue(true);
        }
        else
        {
            DialogueScript.SetIsOverFairyDialogue(false);
        }
        if (SceneManager.CurrentScenePrefabName == "_Game_scene" && I != null)
        {
            if (I.options_window_show || I.are_you_sure_window_show || GamePausedWindow.game_paused_window_show)
            {
                DialogueScript.SetIsOverFairyDialogue(true);
            }
        }
        GUI.matrix = Matrix4x4.identity;
        MouseCursor.I._OnGUI();
        GUI.matrix = Matrix4x4.identity;
    }
    private float ui_timer=0;
    /// <summary>
    /// The three nested checks reset the GUI only when every panel's rect bottom lies below
    /// camera.pixelRect.y and more than one second has passed since the last ShowMenu.
    /// </summary>
    void Update()
    {
        ui_timer += Time.deltaTime;
        if (windowRect.yMax < camera.pixelRect.y)
        {
            if (windowRect_2.yMax < camera.pixelRect.y)
            {
                if (windowRect_3.yMax < camera.pixelRect.y && ui_timer>1)
                {
                    ResetGUI();
                }
            }
        }
        // Plays a single sample when the mouse is released after a sound-volume change, then
        // records that volume.
        if (boom_click && Input.GetMouseButtonUp(0))
        {
            boom_click = false;
            sound_control.PlaySound("block_select", Vector3.zero, null);
            old_sound_volume = sound_volume;
        }
        if (Input.GetKeyDown(KeyCode.Escape)&&enable_escape)
        {
            ProcessEscape();
        }

        UpdateScreenPosition();
        RecalculateWindowRect();
    }
    /// <summary>
    /// Clears only the drawing flags; pause state, options_mode and delegates are left as they are.
    /// </summary>
    void ResetGUI()
    {
        options_window_show=false;
        are_you_sure_window_show=false;
        game_paused_window_show=false;
    }
    #region Tricks
    /// <summary>
    /// Each rect is centred on its anchor; for example, with func_rect at (960, 540), windowRect
    /// becomes x 648.5, y 331.5, size 623 by 417.
    /// </summary>
    void RecalculateWindowRect()
    {
        windowRect = new Rect(-window_width * 0.5f + func_rect.x,
                                                   -window_height * 0.5f + func_rect.y, window_width, window_height);
        windowRect_2 = new Rect(-window_width * 0.5f + func_rect_2.x,
                                           -window_height * 0.5f + func_rect_2.y, window_width, window_height);
        windowRect_3 = new Rect(-window_width * 0.5f + func_rect_3.x,
                                           -window_height * 0.5f + func_rect_3.y, window_width, window_height);
    }
    /// <summary>
    /// Asks whether to leave the game: Yes quits, No goes back to the level.
    /// </summary>
    public void ExitTmpAltF4()
    {
        func_yes = new FuncDelegate(Application.Quit);
        func_cancel = new FuncDelegate(AreYouSureNo);
        are_you_sure_message = gt.want_to_leave_the_game;
        Level.paused = true;
        Game.paused = true;
        game_paused_window_enabled = true;
        HideMenu(target);
        // Hiding target_2 and then showing it means the later "Take 001" cross-fade takes over, so
        // the box animates in even if it was sliding out.
        HideMenu(target_2);
        ShowMenu(target_2);
        game_paused_window_show = true;
        are_you_sure_window_show = true;
        yesno_mode = true;
    }
    #endregion
    #region Pause
    public void FixDialogueOff()
    {
        dialogue_script.DialogueOff();
    }
    public void FixDialogueOn()
    {
        dialogue_script.DialogueOn();
    }
    /// <summary>
    /// Escape handling has a fixed priority: open options close first, then an open confirmation is
    /// cancelled, and otherwise the pause state toggles.
    /// </summary>
    public void ProcessEscape()
    {
        if (options_mode)
        {
            OptionsCancel();
            return;
        }
        if (yesno_mode && func_cancel != null)
        {
            func_cancel();
            AreYouSureReset();
            return;
        }
        // Unpausing restores the stored brightness, dropping any unsaved slider preview.
        if (game_paused_window_enabled)
        {
            DialogueBugFixer();
            Level.paused = false;
            Game.paused = false;
            HideMenu(target);
            game_paused_window_enabled = false;
            SetAmbientLight(InsertHighScore.GetOptionsBrightnessValue());
        }
        else
        {
            // When pausing, the method records whether the dialogue window or the hint was
            // showing, so DialogueBugFixer can bring back exactly those on resume.
            dialogue_script.Invoke("TempHide", 0f);

            if (dialogue_script.DialogueWindowShow || dialogue_script.Show_hint_)
            {
                Invoke("FixDialogueOff", 0f);

                if (dialogue_script.DialogueWindowShow)
                {
                    dialogue_hidden_tmp_flag = true;
                }
                if (dialogue_script.Show_hint_)
                {
                    hint_hidden_tmp_flag = true;
                }
            }
            Level.paused = true;
            Game.paused = true;
            ShowMenu(target);
            game_paused_window_show = true;
            game_paused_window_enabled = true;
        }
    }
    bool dialogue_hidden_tmp_flag = false;
    bool hint_hidden_tmp_flag = false;

    /// <summary>
    /// Does nothing while the dialogue script is disabled. Otherwise it stops that script's
    /// coroutines, restores only what ProcessEscape hid, and clears each flag so the restore
    /// happens once.
    /// </summary>
    void DialogueBugFixer()
    {
        if (!dialogue_script.IsEnabled)
        {
            return;
        }
        dialogue_script.Invoke("TempShow", 0f);

        if (dialogue_hidden_tmp_flag || hint_hidden_tmp_flag)
        {
            dialogue_script.StopAllCoroutines();
            if (hint_hidden_tmp_flag)
            {
                dialogue_script.SetShowHint(true);
                hint_hidden_tmp_flag = false;
            }
            if (dialogue_hidden_tmp_flag)
            {
                dialogue_script.SetDialogueWindowShow(true);
                dialogue_hidden_tmp_flag = false;
            }
            Invoke("FixDialogueOn", 0f);
        }
    }

    /// <summary>
    /// Pauses like ProcessEscape's pause branch but without ShowMenu's animation and sound. It does
    /// nothing when already paused and never closes options or the confirmation box.
    /// </summary>
    public void ProcessEscape2()
    {
        if (!game_paused_window_enabled)
        {
            dialogue_script.Invoke("TempHide", 0f);

            if (dialogue_script.DialogueWindowShow || dialogue_script.Show_hint_)
            {
                Invoke("FixDialogueOff", 0f);

                if (dialogue_script.DialogueWindowShow)
                {
                    dialogue_hidden_tmp_flag = true;
                }
                if (dialogue_script.Show_hint_)
                {
                    hint_hidden_tmp_flag = true;
                }
                Debug.Log("нужно показать диалог!");
            }
            Level.paused = true;
            Game.paused = true;
            game_paused_window_show = true;
            game_paused_window_enabled = true;
        }
    }
    #endregion
    #region Ambient color
    /// <summary>
    /// Scales each channel of the level's light colour; for example, colour (0.8, 0.6, 0.4) at br
    /// 0.5 gives (0.4, 0.3, 0.2), and the three-argument Color constructor sets alpha to 1.
    /// </summary>
    private void SetAmbientLight(float br)
    {
        RenderSettings.ambientLight = new Color(
            (Level.light_color_current.r) * br,
            (Level.light_color_current.g) * br,
            (Level.light_color_current.b) * br);
    }
    #endregion

    public TextAsset xml_asset = null;
    /// <summary>
    /// True while this component holds the game paused; ProcessEscape toggles on it, separately
    /// from game_paused_window_show, which only drives drawing.
    /// </summary>
    private bool game_paused_window_enabled = false;
}

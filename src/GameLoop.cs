/*
 * Runs the in-game session frame by frame. Start gathers the score and secret-count text widgets
 * and the tagged panel and magic buttons into arrays, then resets mana. Update polls those arrays,
 * refreshes the counters, tracks the held magic through the static index num_mana_button, and
 * turns Level's completion flag into a next-level request. Level changes are requested through
 * flags that OnGUI carries out; the reset and next paths set inc_level, so Update starts a screen
 * fade and waits for SceneManager.can_switch_screens before rebuilding or advancing the level.
 * NextLevel stores gems, coins, progress and scores through InsertHighScore and chooses where play
 * goes next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLoop : MonoBehaviour
{
    /// <summary>
    /// Captured from Level.instance in Start; every level operation in this class goes through it.
    /// </summary>
    private Level level;
    /// <summary>
    /// Static request flag that other scripts and the 'r' and 's' keys can raise; OnGUI clears it
    /// and calls ResetLevel.
    /// </summary>
    public static bool reset_level = false;
    /// <summary>
    /// Raised when Level reports completion or by the skip input; OnGUI consumes it by calling
    /// NextLevel.
    /// </summary>
    private bool next_level = false;
    /// <summary>
    /// Raised only by the 'b' key in the key-shortcut mode; PreviousLevel clears it.
    /// </summary>
    private bool previous_level   = false;
    private GText text_scores;
    private GText text_secret_count;

    /// <summary>
    /// Stored player score loaded in Start and again after each level switch. The display shows it
    /// plus Level.this_level_score.
    /// </summary>
    private int scores = 0;
    /// <summary>
    /// Starts at -1 so the first Update writes the secret counter, unless the level itself reports
    /// -1.
    /// </summary>
    private int last_secret_count = -1;
    /// <summary>
    /// When false, only typed letter sequences are checked in UpdateCheats; when true, the
    /// single-key shortcuts work instead.
    /// </summary>
    [SerializeField] private bool cheat_enable;

    CheckResolutions check_res;

    private int button3d_quantity = 0;
    private int magic_button_quantity = 0;
    /// <summary>
    /// Index into magic_button_scripts of the button whose mana is held for the active magic. A
    /// value of -1 means no button holds mana. It is shared with IsThisMagicButton.
    /// </summary>
    public static int num_mana_button = -1;

    /// <summary>
    /// Pause window on the main camera; the door button forwards to it.
    /// </summary>
    private GamePausedWindow gpw;
    public int offset_from_right_sreen_edge = 66;

    [SerializeField] private GameObject selected_magic;//объект - который позади курсора может крутиться для обозначения волшебства
    /// <summary>
    /// Single live cursor effect. Update destroys it whenever magic mode is off, and the next
    /// selection instantiates it again.
    /// </summary>
    private GameObject created_selected_magic = null;
    //заполняется в start: берется объект из тэга Button3d , Purpose in menu = "game help"
    public static Transform help_transform;
    //настройки языка, текстуры языка для кнопки в 3д меню
    private GameText game_text;

    /// <summary>
    /// Recomputed by CheckDisableHelp in Start and on every reset. While true, Update keeps the
    /// help button disabled.
    /// </summary>
    public static bool disable_help = false;

    /// <summary>
    /// Last total written to the score text. It starts at 0, so a total of 0 is never written until
    /// the total changes.
    /// </summary>
    private int last_scores;
    /// <summary>
    /// True from the start of a fade until SceneManager allows the switch; Update then performs the
    /// pending rebuild or increment.
    /// </summary>
    private bool wait_inc = false;
    private bool show_dialog_once = true;

    /// <summary>
    /// Set by IsThisMagicButton on a match; nothing in this class clears it.
    /// </summary>
    public static bool cursor_on_magic_colb = false;

    public GUISkin fairy_gui;

    /// <summary>
    /// Buffer of typed characters scanned for key sequences while cheat_enable is false.
    /// </summary>
    private string input_string = string.Empty;

    public static bool go_to_main_menu = false;
    /// <summary>
    /// Read and cleared only on the side-level path of NextLevel. When set, a full completion there
    /// is recorded as 1 instead of 2.
    /// </summary>
    public static bool skip_secret_level = false;

    /// <summary>
    /// One-frame request: the next Update starts the fade, clears this flag and sets wait_inc.
    /// </summary>
    private bool inc_level = false;

    /// <summary>
    /// Makes ResetLevel save progress and load the end scene instead of restarting.
    /// </summary>
    public static bool end_game = false;
    /// <summary>
    /// Chooses what happens after the fade: true rebuilds the same pack and level, false calls
    /// IncrementLevel.
    /// </summary>
    private bool inc_reset = false;

    //slow/pause mode
    private int slow_mode = 0;
    /// <summary>
    /// Frame-step mode toggled by 't' and 'y' in the key-shortcut mode; while on, UpdateCheats sets
    /// timeScale each frame.
    /// </summary>
    private bool one_frame_mode = false;

    /// <summary>
    /// Makes NextLevel take the immediate-increment branch without a fade; the skip input sets it
    /// together with next_level.
    /// </summary>
    private bool cheat_next = false;

    /// <summary>
    /// Delay in seconds between the fairy appearing and its help dialogue starting.
    /// </summary>
    public float time_help_appear = 0.5f;

    /// <summary>
    /// Set once the help dialogue has started; Update hides the fairy as soon as no dialogue is
    /// running, then clears it.
    /// </summary>
    public static bool wait_end_hint_dialog = false;

    /// <summary>
    /// Static flag that starts true, so the first Update applies costs, bottle state and auto-fill
    /// to the magic buttons. SetMagicButtonManaCost sets it again.
    /// </summary>
    static bool need_set_magic_cost = true;

    private UIControl3D[] button3d_scripts;
    /// <summary>
    /// Static so the static helpers can reach the buttons; each Start replaces the array with the
    /// buttons found in the current scene.
    /// </summary>
    private static MagicButton[] magic_button_scripts;

    private static Dictionary<string, int> hf;
    private static Dictionary<string, int> hg;

    /// <summary>
    /// Caches scene objects and buttons. ResetMana must run after magic_button_scripts is filled,
    /// because it loops over that array.
    /// </summary>
    void Start()
    {
        // The static flag may keep a value from an earlier instance, so it is cleared before play
        // starts.
        wait_end_hint_dialog = false;

        game_text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text;
        level = Level.instance;
        GameObject go = GameObject.Find("Game");

        //scores
        go = GameObject.Find("gfont_scores");
        text_scores = go.GetComponent<GText>();

        //counriki
        go = GameObject.Find("gfont_secret_count");
        text_secret_count = go.GetComponent<GText>();
        
        // Only logged when missing; the door button calls into it without a null check.
        gpw = Camera.main.GetComponent(typeof(GamePausedWindow)) as GamePausedWindow;
        if (gpw == null) { Debug.Log("GamePausedWindow.cs not found on camera"); }

        scores = InsertHighScore.GetCurrentPlayerScore();

        check_res = (SceneManager.I.gameObject.GetComponent(typeof(CheckResolutions)) as CheckResolutions);
        if (check_res == null) { Debug.Log("CheckResolutions.cs not found"); }

        //кнопочки на панельке управления
        GameObject[] button3d = GameObject.FindGameObjectsWithTag("Button3d");
        // Arrays are sized from the tag search; Update later loops over button3d_scripts and
        // magic_button_scripts every frame.
        button3d_quantity = button3d.Length;
        button3d_scripts = new UIControl3D[button3d_quantity];
        for (int i = 0; i < button3d.Length; i++)
        {
            button3d_scripts[i] = button3d[i].GetComponent(typeof(UIControl3D)) as UIControl3D;
            // If several buttons have the "game help" purpose, the last one found becomes
            // help_transform.
            if (button3d_scripts[i].purpose_in_menu == "game help")
            {
                help_transform = button3d_scripts[i].transform;
            }

            //скриншот не работает на маках
            if (SceneManager.s_mac_version)
            {
                // On the Mac build the screenshot button is disabled, and its sibling objects
                // named H and P are destroyed if they exist.
                if (button3d_scripts[i].purpose_in_menu == "game screenshot")
                {
                    button3d_scripts[i].enabled = false;
                    Transform h = button3d_scripts[i].transform.parent.Find("H");
                    Transform p = button3d_scripts[i].transform.parent.Find("P");
                    if (h)
                    {
                        Destroy(h.gameObject);
                    }
                    if (p)
                    {
                        Destroy(p.gameObject);
                    }
                }
            }
        }

        //кнопочки на панельке управления
        GameObject[] magic_button = GameObject.FindGameObjectsWithTag("MagicButton");
        // Same collection step for magic buttons; their order in the array defines the indices
        // stored in num_mana_button.
        magic_button_quantity = magic_button.Length;
        magic_button_scripts = new MagicButton[magic_button_quantity];
        for (int i = 0; i < magic_button.Length; i++)
        {
            magic_button_scripts[i] = magic_button[i].GetComponent(typeof(MagicButton)) as MagicButton;
        }

        // Resets mana and enables only the buttons that the current level allows.
        ResetMana();

        CheckDisableHelp();

        Debug.Log("disable_help " + disable_help);
    }

    /// <summary>
    /// Turns help off for packs 5 and 6 and for the first ten levels of pack 1, using a 1-based
    /// level number.
    /// </summary>
    void CheckDisableHelp()
    {
        int pack = GameSettings.pack_to_launch;
        // Example: level_to_launch 9 gives lev 10, so help is off in pack 1; level_to_launch 10
        // gives lev 11, so help stays on.
        int lev = GameSettings.level_to_launch + 1;
        if (pack == 5 || pack == 6
            || (pack == 1 && (lev >= 1 && lev <= 10))
            )
        {
            disable_help = true;
        }
        else
        {
            disable_help = false;
        }
    }

    /// <summary>
    /// Runs only on pack 1 level 1 while the PlayerPrefs key "BugFlag_TurnOffFog" is absent. It
    /// samples an 8×8 block of the current screen image and turns fog off when the block is mostly
    /// uniform.
    /// </summary>
    public static void TestFogBug()
    {
        if (Level.instance.pack_num == 1 && Level.instance.level_num == 1)
        {
            if (PlayerPrefs.HasKey("BugFlag_TurnOffFog"))
            {
                Debug.Log("dont test fog");
                return;
            }
            Debug.Log("do test fog");
            InsertHighScore.SetBugFlag_TurnOffFog(0);

            Texture2D test_texture = new Texture2D(8, 8, TextureFormat.ARGB32, false);
            // ReadPixels copies from the active render target, so the result depends on what has
            // already been drawn when this is called. The block starts at half the screen width,
            // 20 pixels below the top.
            test_texture.ReadPixels(new Rect(Screen.width * 0.5f, Screen.height - 20, 8.0f, 8.0f), 0, 0);
            test_texture.Apply();
            Color[] pixels = test_texture.GetPixels();
            bool turn_off_fog = false;
            int diff_count = 0;
            // Counts how many of pixels 1..63 differ from pixel 0, so diff_count ranges from 0 to
            // 63.
            for (int i = 1; i < 64; i++)
            {
                if (pixels[i] != pixels[0])
                {
                    diff_count++;
                }
            }
            // Example: 50 differing pixels keeps fog on; 40 turns fog off and stores flag value 1.
            if (diff_count > 48)
            {
                turn_off_fog = false;
            }
            else
            {
                turn_off_fog = true;
                InsertHighScore.SetBugFlag_TurnOffFog(1);
            }

            if (turn_off_fog)
            {
                RenderSettings.fog = false;
                Debug.Log("turn off! " + diff_count);
            }
            else
            {
                Debug.Log("dont turn off!");
            }
            // Texture2D objects made with new are Unity objects and are freed with Destroy, not by
            // garbage collection.
            Destroy(test_texture);
        }
    }

    /// <summary>
    /// Order per frame: pending fade or switch, hint cleanup, counters, cheats, completion, magic
    /// reset, panel buttons, magic buttons, then the one-time cost setup.
    /// </summary>
    void Update()
    {
        // First half of a level switch: raise SceneManager.wait_between and run its FadeScreen
        // coroutine. The switch itself is deferred until can_switch_screens is true.
        if (inc_level)
        {
            SceneManager.wait_between = true;
            SceneManager.I.StartCoroutine("FadeScreen");
            wait_inc = true;
            inc_level = false;
        }
        if (wait_inc && SceneManager.can_switch_screens)
        {
            SceneManager.wait_between = false;
            wait_inc = false;
            // For a reset, each button saves its mana count before BeginLevel rebuilds the same
            // pack and level; otherwise the level advances.
            if (inc_reset)
            {
                inc_reset = false;
                for (int i = 0; i < magic_button_scripts.Length; i++)
                {
                    magic_button_scripts[i].SetSaveManaCount();
                }
                level.BeginLevel(level.pack_num, level.level_num);
            }
            else
            {
                level.IncrementLevel();
            }
            // Reloads the stored score, because NextLevel and ResetLevel write the updated total
            // before the switch.
            scores = InsertHighScore.GetCurrentPlayerScore();
            ResetMana();
        }
        // Ends the help sequence once the dialogue system reports no running dialogue (0).
        if (wait_end_hint_dialog && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            Level.hero_script.HideFairy();
            wait_end_hint_dialog = false;
        }

        if (text_scores != null)
        {
            // Rewrites the text only when the total changes. It is padded to six digits, for
            // example 1234 → "001234"; longer totals are shown unpadded.
            int sc = scores + Level.this_level_score;
            if (sc != last_scores)
            {
                last_scores = sc;
                string str = sc.ToString();
                while (str.Length < 6)
                {
                    str = "0" + str;
                }
                text_scores.RewriteText(str);
            }
        }
        if (text_secret_count != null)
        {
            if (level.secret_count_on_level != last_secret_count)
            {
                last_secret_count = level.secret_count_on_level;
                string str = last_secret_count.ToString();
                // Pads to two digits, for example 7 → "07".
                while (str.Length < 2)
                {
                    str = "0" + str;
                }
                text_secret_count.RewriteText(str);
            }
        }

        // Runs before the completion check, so a skip request raised here is handled by this
        // frame's OnGUI.
        UpdateCheats();

        // Level's static completion flag is turned into a local request so that NextLevel runs
        // from OnGUI.
        if (Level.level_complete == true)
        {
            Level.level_complete = false;
            next_level = true;
        }

        // External request to cancel magic: the held button gets its mana back and the selection
        // is cleared.
        if (Level.reset_magic_mode == true)
        {
            if (num_mana_button >= 0)
            {
                magic_button_scripts[num_mana_button].ReturnMana();
            }
            Level.magic_mode = false;
            Level.reset_magic_mode = false;
            num_mana_button = -1;
        }

        if (Input.GetKeyDown(KeyCode.F12))
        {
            ProcessPurposeGameScreenshot();
        }

        // Panel buttons are polled every frame. Each press is dispatched by its purpose string
        // before TempResetPressedState is called on that button.
        for (int i = 0; i < button3d_scripts.Length; i++)
        {
            if (button3d_scripts[i].ButtonDown())
            {
                switch (button3d_scripts[i].purpose_in_menu)
                {
                    case "game screenshot":
                        ProcessPurposeGameScreenshot();
                        break;
                    case "game door":
                        ProcessPurposeGameDoor();
                        break;
                    case "game help":
                        ProcessPurposeGameHelp();
                        break;
                }
                button3d_scripts[i].TempResetPressedState();
            }

            // The help button's enabled state is recomputed every frame from disable_help and
            // whether the hero's fairy is in the game.
            if (button3d_scripts[i].purpose_in_menu == "game help")
            {
                if (disable_help || (Level.hero_script != null && Level.hero_script.CheckFairyInGame() == false))
                {
                    button3d_scripts[i].EnableButton(false);
                }
                else
                {
                    button3d_scripts[i].EnableButton(true);
                }
            }
        }

        if (Level.magic_mode == false)
        {
            if (created_selected_magic != null)
            {
                Destroy(created_selected_magic);
            }
        }

        //выключить Magic Mode, если он включен при нажатии на кнопку с сылкой на этот волшебный блок и заскриптить изменеия в таком же прородке в других волшебных кнопках (чтобы уже была выюранная кнопка), которые сбрасывают состояние Magic Mode
        bool disable_magic_mode = false;
        // Magic selection toggles. Clicking the held button, or pressing it again, refunds its
        // mana and leaves magic mode. Pressing another button refunds the held one and selects the
        // new magic. Once disable_magic_mode is set it stays set for the rest of the loop, so no
        // later button starts a magic this frame.
        for (int i = 0; i < magic_button_scripts.Length; i++)
        {
            if (Level.magic_mode == true)
            {
                // The early break skips the hit_in_button reset and the press check for this and
                // every later button this frame.
                if (num_mana_button >= 0 && magic_button_scripts[i].hit_in_button == true && num_mana_button == i)
                {
                    magic_button_scripts[num_mana_button].ReturnMana();
                    Level.magic_mode = false;
                    disable_magic_mode = true;
                    num_mana_button = -1;
                    break;
                }
            }
            magic_button_scripts[i].hit_in_button = false;

            // Example: with button 2 held, pressing button 5 refunds 2 and then selects 5.
            // Pressing button 2 again refunds it and turns magic mode off without selecting
            // anything.
            if (magic_button_scripts[i].ButtonDown())
            {
                if (Level.magic_mode == true)
                {
                    if (num_mana_button >= 0)
                    {
                        magic_button_scripts[num_mana_button].ReturnMana();
                        if (num_mana_button == i)
                        {
                            Level.magic_mode = false;
                            disable_magic_mode = true;
                        }
                        num_mana_button = -1;
                    }
                }
                
                if (disable_magic_mode == false)
                {
                    // Each case stores the index, takes mana and calls the matching Level
                    // selection. Earthquake and gift do not create the cursor effect.
                    switch (magic_button_scripts[i].purpose_in_menu)
                    {
                        case "game chain":
                            num_mana_button = i;
                            magic_button_scripts[i].GetManaForMagic();
                            CreateSelectedMagicEffect(i);
                            ProcessPurposeGameChain();
                            break;
                        case "game bomb":
                            num_mana_button = i;
                            magic_button_scripts[i].GetManaForMagic();
                            CreateSelectedMagicEffect(i);
                            ProcessPurposeGameBomb();
                            break;
                        case "game earthquake":
                            num_mana_button = i;
                            magic_button_scripts[i].GetManaForMagic();
                            ProcessPurposeGameEarthquake();
                            break;
                        case "game tile":
                            num_mana_button = i;
                            magic_button_scripts[i].GetManaForMagic();
                            CreateSelectedMagicEffect(i);
                            ProcessPurposeGameTiles();
                            break;
                        case "game teleport":
                            num_mana_button = i;
                            magic_button_scripts[i].GetManaForMagic();
                            CreateSelectedMagicEffect(i);
                            ProcessPurposeGameTeleport();
                            break;
                        case "game impuls":
                            num_mana_button = i;
                            magic_button_scripts[i].GetManaForMagic();
                            CreateSelectedMagicEffect(i);
                            ProcessPurposeGameImpuls();
                            break;
                        case "game clone":
                            num_mana_button = i;
                            magic_button_scripts[i].GetManaForMagic();
                            CreateSelectedMagicEffect(i);
                            ProcessPurposeGameClone();
                            break;
                        case "game gift":
                            num_mana_button = i;
                            magic_button_scripts[i].GetManaForMagic();
                            ProcessPurposeGameGift();
                            break;
                    }
                }
                magic_button_scripts[i].TempResetPressedState();
            }
        }

        // Runs once after each request. The magic block number is 1-based, so subtracting 1 gives
        // a slot 0..7; the artefact check uses slot+7.
        if (need_set_magic_cost)
        {
            need_set_magic_cost = false;
            for (int i = 0; i < magic_button_scripts.Length; i++)
            {
                // Example: block number 3 gives slot 2, which uses artefact 9,
                // artefact_magic_cost[2], dirty_bottles[2] and auto_fill_magic_bottles[2].
                // Purposes giving a slot outside 0..7 are skipped.
                int nom_block = Level.GetMagicBlockNumber(magic_button_scripts[i].purpose_in_menu) - 1;
                if (nom_block >= 0 && nom_block <= 7)
                {
                    magic_button_scripts[i].SetCurrentMagicCost(Level.CheckUseArtefact(nom_block + 7) && Level.artefact_magic_cost[nom_block]);
                    magic_button_scripts[i].IsOil = Level.dirty_bottles[nom_block];
                    magic_button_scripts[i].auto_fill = Level.auto_fill_magic_bottles[nom_block];
                }
            }
        }
    }

    private void ExitFromGame()
    {
        Application.Quit();
    }

    //создает эффект выбранной магии за курсором и красит его в цвета нажатой волшебной кнопки
    private void CreateSelectedMagicEffect(int _num_button)
    {
        // Reuses the existing cursor effect if there is one, so repeated selections only recolour
        // it.
        if (created_selected_magic == null)
        {
            created_selected_magic = (GameObject)Instantiate(selected_magic, new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity);
        }

        // Only drag scripts under the main camera that have no target are attached to the effect;
        // those already following something are left alone.
        DragObjectWithMouse[] drag_scripts = Camera.mainCamera.GetComponentsInChildren<DragObjectWithMouse>();
        foreach (var temp_script in drag_scripts)
        {
            if (temp_script.target == null)
            {
                temp_script.SetTarget(created_selected_magic.transform);
                temp_script.DragLoop();
            }
        }

        //spudr on button (color get)
        Color spudr_color = magic_button_scripts[_num_button].fx_magic_get_color;
        //cursor magic (color in)
        Color cursor_color = magic_button_scripts[_num_button].fx_magic_in_color;

        //change color glow sun for cursor
        MeshRenderer[] renderer_array = created_selected_magic.GetComponentsInChildren<MeshRenderer>();
        // Recolours only renderers using one of the two named shaders. RGB comes from the button's
        // get colour, and the material's existing alpha is kept.
        for (int i = 0; i < renderer_array.Length; i++)
        {
            MeshRenderer cur_renderer = (MeshRenderer)renderer_array[i];
            if (cur_renderer.material.shader.name == "fairy/Particles/Additive" || cur_renderer.material.shader.name == "fairy/Transparent/VertexLit")
            {
                Color temp_color = cur_renderer.material.GetColor("_Color");
                temp_color.r = spudr_color.r;
                temp_color.g = spudr_color.g;
                temp_color.b = spudr_color.b;
                cur_renderer.material.SetColor("_Color", temp_color);
            }
        }

        //change color smoke around
        ParticleAnimator anim = created_selected_magic.GetComponentInChildren<ParticleAnimator>();
        // The smoke uses the button's in colour on the legacy ParticleAnimator's five colour keys.
        // The edited array is assigned back to the property to apply it.
        if (anim != null)
        {
            Color[] temp_color_array = anim.colorAnimation;
            temp_color_array[0].r = cursor_color.r;
            temp_color_array[0].g = cursor_color.g;
            temp_color_array[0].b = cursor_color.b;
            temp_color_array[1].r = cursor_color.r;
            temp_color_array[1].g = cursor_color.g;
            temp_color_array[1].b = cursor_color.b;
            temp_color_array[2].r = cursor_color.r;
            temp_color_array[2].g = cursor_color.g;
            temp_color_array[2].b = cursor_color.b;
            temp_color_array[3].r = cursor_color.r;
            temp_color_array[3].g = cursor_color.g;
            temp_color_array[3].b = cursor_color.b;
            temp_color_array[4].r = cursor_color.r;
            temp_color_array[4].g = cursor_color.g;
            temp_color_array[4].b = cursor_color.b;
            anim.colorAnimation = temp_color_array;
        }
    }

    /// <summary>
    /// Makes the next Update reapply costs and bottle settings to all magic buttons.
    /// </summary>
    public static void SetMagicButtonManaCost()
    {
        need_set_magic_cost = true;
    }

    /// <summary>
    /// Returns the first magic button whose purpose string equals the name, or null if none
    /// matches.
    /// </summary>
    public static MagicButton GetMagicButtonScript(string _name)
    {
        for (int i = 0; i < magic_button_scripts.Length; i++)
        {
            if (magic_button_scripts[i].purpose_in_menu == _name)
            {
                return magic_button_scripts[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false outside magic mode. Otherwise it compares the button against the held one and
    /// sets cursor_on_magic_colb on a match.
    /// </summary>
    public static bool IsThisMagicButton(MagicButton _but)
    {
        if (Level.magic_mode == false)
            return false;

        if (magic_button_scripts[num_mana_button] == _but)
        {
            cursor_on_magic_colb = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// True as soon as any button reports IsEnableMagic; false when none do, including an empty
    /// array.
    /// </summary>
    public static bool IsMagicButtonsHaveManaForMagic()
    {
        for (int i = 0; i < magic_button_scripts.Length; i++)
        {
            if (magic_button_scripts[i].IsEnableMagic() == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Carries out the transition requests. Any open dialogue is closed and the fairy hidden first.
    /// Each handler clears its own flag, so repeated OnGUI calls in the same frame do not run it
    /// twice.
    /// </summary>
    void OnGUI()
    {
        if (go_to_main_menu == true || reset_level == true || next_level == true || previous_level == true)
        {
            if (Level.dialogue_script.CheckStartedDialogue() != 0)
            {
                Level.dialogue_script.CloseDialogue();
                Level.dialogue_script.Restart();
                Level.hero_script.HideFairy();
            }
        }

        // Order matters: reset, next, previous, then main menu, all in the same call if several
        // flags are set.
        if (reset_level == true) ResetLevel();
        if (next_level == true) NextLevel();
        if (previous_level == true) PreviousLevel();

        if (go_to_main_menu == true) ToMainMenu();

        if (fairy_gui != null)
        {
            GUI.skin = fairy_gui;
        }
    }

    /// <summary>
    /// Clears the static flag before loading the splash scene, so the request is not repeated.
    /// </summary>
    void ToMainMenu()
    {
        go_to_main_menu = false;
        SceneManager.LoadLevel("_Splash");
    }

    /// <summary>
    /// Called after every level change, so button availability follows the new level's rules.
    /// </summary>
    private void ResetMana()
    {
        for (int i = 0; i < magic_button_scripts.Length; i++)
        {
            magic_button_scripts[i].ResetMana();
            magic_button_scripts[i].EnableButton(level.EnabledMagicButton(magic_button_scripts[i].purpose_in_menu));
        }
    }

    /// <summary>
    /// Finishes a completed level. It saves gems, coins and found-item counts, decides full
    /// completion, updates main or side progress and scores, then picks the next step: a faded
    /// switch, an immediate increment, a secret-door route, level 7-6, or the splash scene.
    /// </summary>
    private void NextLevel()
    {
        // Cleared first, so OnGUI does not call this again while it runs.
        next_level = false;
        /////save added gems
        if (level.add_gems1_count > 0 || level.add_gems2_count > 0 || level.add_gems3_count > 0 || level.add_gems4_count > 0)
        {
            // The first gems the player ever finds send them to the rewards screen.
            if (InsertHighScore.GetIfFoundGems() == false)
            {
                Level.go_to_rewards = true;
            }

            // Gem totals are read before and after adding, so crossing exactly 20 of any type in
            // this level also opens rewards. Example: 18 before, 2 added → 20, so rewards open; 20
            // before stays 20, so they do not.
            int[] gems_before;
            InsertHighScore.GetGems(out gems_before);
            for (int i = 0; i < level.add_gems1_count; i++)
            {
                InsertHighScore.AddGem(0);
            }
            for (int i = 0; i < level.add_gems2_count; i++)
            {
                InsertHighScore.AddGem(1);
            }
            for (int i = 0; i < level.add_gems3_count; i++)
            {
                InsertHighScore.AddGem(2);
            }
            for (int i = 0; i < level.add_gems4_count; i++)
            {
                InsertHighScore.AddGem(3);
            }
            int[] gems_after;
            InsertHighScore.GetGems(out gems_after);
            if ((gems_before[0] != 20 && gems_after[0] == 20)
                ||
                (gems_before[1] != 20 && gems_after[1] == 20)
                ||
                (gems_before[2] != 20 && gems_after[2] == 20)
                ||
                (gems_before[3] != 20 && gems_after[3] == 20)
                )
            {
                Level.go_to_rewards = true;
            }
        }
        // Each coin found is added with one call.
        for (int i = 0; i < level.add_coins_count; i++)
        {
            InsertHighScore.AddCoin();
        }
        if (Level.go_to_rewards)
        {
            MegaGUI.entered_from_game_into_rewards = true;
        }

        MegaGUI.entered_from_game = true;
        /////
        int[] founded;
        // The first four entries are coin counts and the next five are gem counts, stored per pack
        // and level.
        level.GetCountCoinsAndGems(out founded, true);
        InsertHighScore.SetFoundedCoinsOnLevel(level.pack_num, level.level_num, founded[0], founded[1], founded[2], founded[3]);
        InsertHighScore.SetFoundedGemsOnLevel(level.pack_num, level.level_num, founded[4], founded[5], founded[6], founded[7], founded[8]);
        
        bool is_full_complete = false;
        // Full completion needs all coins and all gems on the level.
        if (InsertHighScore.IsAllCoinsFoundOnLevel(level.pack_num, level.level_num)
            && InsertHighScore.IsAllGemsFoundOnLevel(level.pack_num, level.level_num)
            )
        {
            is_full_complete = true;
        }

        // On a level with a secret door that the hero did not leave through, the block on layer 1
        // at the door position must be type 18 for full completion; if no block is found there,
        // the flag is kept.
        if (is_full_complete
            && Level.level_have_secret_door
            && Level.hero_exit_in_secret_door == false)
        {
            Block blk = level.FindBlock(Level.secret_door_pos.column, Level.secret_door_pos.row, 1);
            if (blk != null)
            {
                if (blk.block_type != 18)
                {
                    is_full_complete = false;
                }
            }
        }

        int[] progress;
        // With no stored main progress, a fresh array is created with only entry 0 at 1. When it
        // is saved, the launch settings point to pack 1, level 0.
        if (InsertHighScore.GetLevelProgress(out progress) == false)
        {
            progress = new int[InsertHighScore.level_count];
            progress[0] = 1;
            if (InsertHighScore.SetLevelProgress(progress) == true)
            {
                GameSettings.pack_to_launch = 1;
                GameSettings.level_to_launch = 0;
            }
        }

        // Creates an all-zero side progress array of 15 entries when none is stored.
        if (InsertHighScore.GetLevelProgressSide(out progress) == false)
        {
            progress = new int[15];
            for (int i = 0; i < progress.Length; i++)
            {
                progress[i] = 0;
            }
            InsertHighScore.SetLevelProgressSide(progress);
        }

        // Packs 7 and up use the side progress array; level 7-6 leaves it unchanged.
        if (level.pack_num >= 7)
        {if (level.pack_num == 7 && level.level_num == 6)
            {
                //7-6 no updated state
            }
            else
            {
                int new_level_num = 0;
                if (level.pack_num == 7)
                {
                    // Slot mapping: pack 7 uses level_num-1 and other packs use 5+level_num-1.
                    // Example: pack 7 level 3 → slot 2; pack 8 level 4 → slot 8.
                    new_level_num = level.level_num - 1;
                }
                else
                {
                    new_level_num = 5 + level.level_num - 1;
                }

                // This branch rebuilds a zero array when no side progress can be read.
                // skip_secret_level is neither consulted nor cleared here.
                if (InsertHighScore.GetLevelProgressSide(out progress) == false)
                {
                    progress = new int[15];
                    for (int i = 0; i < progress.Length; i++)
                    {
                        progress[i] = 0;
                    }
                    if (is_full_complete)
                    {
                        // The bonus score and the last-played record are applied only when a slot
                        // first reaches 2.
                        if (progress[new_level_num] != 2)
                        {
                            InsertHighScore.SaveLastPackAndLevel(level.pack_num, level.level_num);
                            Level.this_level_score += level.scores_for_exelent_level;
                        }
                        progress[new_level_num] = 2;
                    }
                    else
                    {
                        progress[new_level_num] = 1;
                    }
                }
                else
                {
                    if (is_full_complete && !skip_secret_level)
                    {
                        if (progress[new_level_num] != 2)
                        {
                            InsertHighScore.SaveLastPackAndLevel(level.pack_num, level.level_num);
                            Level.this_level_score += level.scores_for_exelent_level;
                        }
                            progress[new_level_num] = 2;
                    }
                    else
                    {
                        // A slot already at 2 is never lowered to 1.
                        if (progress[new_level_num] != 2)
                        {
                            progress[new_level_num] = 1;
                        }
                    }
                    skip_secret_level = false;
                }

                InsertHighScore.SetLevelProgressSide(progress);
            }
        }
        else
        {
            // cur_line_num is 1-based: entry cur_line_num-1 is this level and entry cur_line_num
            // is the next one.
            InsertHighScore.GetLevelProgress(out progress);
            int last_level_easy = InsertHighScore.GetLastLevelEasy();
            int cur_line_num = InsertHighScore.GetLevelNumberLine(level.pack_num, level.level_num);
            
            if (is_full_complete)
            {
                if (progress[cur_line_num - 1] != 2)
                {
                    InsertHighScore.SaveLastPackAndLevel(level.pack_num, level.level_num);
                    Level.this_level_score += level.scores_for_exelent_level;
                }
                progress[cur_line_num - 1] = 2;
            }
            if (cur_line_num > last_level_easy && last_level_easy < (InsertHighScore.level_count - 1) && progress[cur_line_num] != 2)
            {
                progress[cur_line_num] = 1;
            }
            InsertHighScore.SetLevelProgress(progress);
        }
        // Saves the running score; Update reloads it after the switch.
        InsertHighScore.SetCurrentPlayerScore(scores + Level.this_level_score);

        // The total is increased by this level's score, and the old and new totals are passed to
        // the validity check.
        int pl_score = InsertHighScore.GetCurrentPlayerTotalScore();
        InsertHighScore.SetCurrentPlayerTotalScore(pl_score + Level.this_level_score);
        InsertHighScore.CheckHighScoreValidity(pl_score, pl_score + Level.this_level_score);

        // Normal path: update through MegaGUI, take level_num from the launch settings and request
        // a faded switch. The skip path increments at once, without a fade, and clears cheat_next.
        if (InsertHighScore.GetLastLevelEasy() < 2 || cheat_next)
        {
            if (cheat_next == false)
            {
                MegaGUI.UpdatePL(InsertHighScore.GetLastLevelEasy());
                level.level_num = GameSettings.level_to_launch;
                inc_level = true;
            }
            else
            {
                level.IncrementLevel();
                ResetMana();
                cheat_next = false;
            }
        }
        else if (Level.hero_exit_in_secret_door)
        {
            InsertHighScore.GetLevelProgressSide(out progress);

            // Route key from pack and level: (pack-1)*10+level. Example: pack 2 level 1 → 11,
            // which marks side slot 5 and targets pack 8 level 0 with a faded switch; the other
            // listed keys switch at once with IncrementLevel and ResetMana.
            int pack_lev = (level.pack_num - 1) * 10 + level.level_num;
            switch (pack_lev)
            {
                case 11:
                    if (progress[5] != 2)
                    {
                        progress[5] = 1;
                    }
                    GameSettings.pack_to_launch = 8;
                    GameSettings.level_to_launch = 0;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    inc_level = true;
                    break;
                case 17:
                    if (progress[0] != 2)
                    {
                        progress[0] = 1;
                    }
                    GameSettings.pack_to_launch = 7;
                    GameSettings.level_to_launch = 0;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    level.IncrementLevel();
                    ResetMana();
                    break;
                case 24:
                    if (progress[7] != 2)
                    {
                        progress[7] = 1;
                    }
                    GameSettings.pack_to_launch = 8;
                    GameSettings.level_to_launch = 2;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    level.IncrementLevel();
                    ResetMana();
                    break;
                case 28:
                    if (progress[3] != 2)
                    {
                        progress[3] = 1;
                    }
                    GameSettings.pack_to_launch = 7;
                    GameSettings.level_to_launch = 3;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    level.IncrementLevel();
                    ResetMana();
                    break;
                case 33:
                    if (progress[9] != 2)
                    {
                        progress[9] = 1;
                    }
                    GameSettings.pack_to_launch = 8;
                    GameSettings.level_to_launch = 4;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    level.IncrementLevel();
                    ResetMana();
                    break;
                case 37:
                    if (progress[10] != 2)
                    {
                        progress[10] = 1;
                    }
                    GameSettings.pack_to_launch = 8;
                    GameSettings.level_to_launch = 5;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    level.IncrementLevel();
                    ResetMana();
                    break;

                case 44:
                    if (progress[14] != 2)
                    {
                        progress[14] = 1;
                    }
                    GameSettings.pack_to_launch = 8;
                    GameSettings.level_to_launch = 9;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    level.IncrementLevel();
                    ResetMana();
                    break;
                case 51:
                    if (progress[11] != 2)
                    {
                        progress[11] = 1;
                    }
                    GameSettings.pack_to_launch = 8;
                    GameSettings.level_to_launch = 6;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    level.IncrementLevel();
                    ResetMana();
                    break;
                case 57:
                    if (progress[13] != 2)
                    {
                        progress[13] = 1;
                    }
                    GameSettings.pack_to_launch = 8;
                    GameSettings.level_to_launch = 8;
                    level.pack_num = GameSettings.pack_to_launch;
                    level.level_num = GameSettings.level_to_launch;
                    level.IncrementLevel();
                    ResetMana();
                    break;
                // Unlisted keys return to the splash scene instead of entering a side level.
                default:
                    MegaGUI.entered_from_game = true;
                    MegaGUI.entered_from_game_into_menu = false;
                    SceneManager.LoadLevel("_Splash");
                    break;
            }
            // Stores the side slot marked in the switch above; a slot that is already 2 keeps its
            // value.
            InsertHighScore.SetLevelProgressSide(progress);
        }
        else if (level.run_level_7_6)
        {
            GameSettings.pack_to_launch = 7;
            GameSettings.level_to_launch = 5;
            level.pack_num = GameSettings.pack_to_launch;
            level.level_num = GameSettings.level_to_launch;
            SceneManager.NeedWhite = true;
            ResetMana();
            for (int i = 0; i < magic_button_scripts.Length; i++)
            {
                magic_button_scripts[i].ManaCount = 0;
            }
            inc_level = true;
        }
        else
        { 
            MegaGUI.entered_from_game = true;
            MegaGUI.entered_from_game_into_menu = false;
            SceneManager.LoadLevel("_Splash");
        }
        System.GC.Collect();  //сборка мусора после обработки очередного уровня, чтобы все норм считалось
    }

    /// <summary>
    /// Rebuilds the preceding level number in the same pack at once, without a fade, then resets
    /// mana.
    /// </summary>
    private void PreviousLevel()
    {
        previous_level = false;
        level.BeginLevel(level.pack_num, level.level_num - 1);
        ResetMana();
    }

    /// <summary>
    /// With end_game set, it saves the score and totals and marks the current line fully complete,
    /// then loads the end scene with no loading screen. Otherwise it requests a faded rebuild of
    /// the same level.
    /// </summary>
    void ResetLevel()
    {
        reset_level = false;
        if (end_game)
        {
            InsertHighScore.SetCurrentPlayerScore(scores + Level.this_level_score);

            int pl_score = InsertHighScore.GetCurrentPlayerTotalScore();
            InsertHighScore.SetCurrentPlayerTotalScore(pl_score + Level.this_level_score);
            InsertHighScore.CheckHighScoreValidity(pl_score, pl_score + Level.this_level_score);

            int[] progress;
            if (InsertHighScore.GetLevelProgress(out progress) == true)
            {
                int cur_line_num = InsertHighScore.GetLevelNumberLine(level.pack_num, level.level_num);
                // The last-played record is saved only when this line first reaches 2.
                if (progress[cur_line_num - 1] != 2)
                {
                    InsertHighScore.SaveLastPackAndLevel(level.pack_num, level.level_num);
                }
                progress[cur_line_num - 1] = 2;
                InsertHighScore.SetLevelProgress(progress);
            }
            MegaGUI.new_game = false;
            SceneManager.NeedWhite = true;
            SceneManager.I.need_loading_screen = false;
            SceneManager.LoadLevel("_Room_end");
            end_game = false;
        }
        else
        {
            inc_reset = true;
            inc_level = true;
            CheckDisableHelp();
        }
    }

    /// <summary>
    /// With cheat_enable false, typed characters are collected and matched against fixed sequences;
    /// each match runs its action and clears the buffer. With it true, single keys work instead.
    /// </summary>
    void UpdateCheats()
    {
        if (cheat_enable == false)
        {
            if (Input.inputString != string.Empty)
            {
                input_string += Input.inputString;
            }

            // Matching starts once the buffer holds more than three characters; sequences are five
            // letters, so a shorter buffer cannot match.
            if (input_string.Length > 3)
            {
                if (input_string.Contains("nxtli"))
                {
                    next_level = true;
                    cheat_next = true;
                    input_string = string.Empty;
                }

                if (input_string.Contains("madab"))
                {
                    for (int i = 0; i < magic_button_scripts.Length; i++)
                    {
                        magic_button_scripts[i].AddMana(100, false);
                    }
                    input_string = string.Empty;
                }

                if (input_string.Contains("tbmoh"))//bomb
                {
                    level.ChooseBombMagic();
                    input_string = string.Empty;
                }

                if (input_string.Contains("eabac"))//cb
                {
                    level.DestroyLevel1Blocks();
                    input_string = string.Empty;
                }

                if (input_string.Contains("shfps"))//fps
                {
                    GameObject FPSContainer = GameObject.Find("FPSText");
                    showFPS sFPS = FPSContainer.GetComponent<showFPS>();
                    if (sFPS != null)
                    {
                        sFPS.update_gui = !sFPS.update_gui;
                    }

                    input_string = string.Empty;
                }

                // Beyond 10 characters only the last five are kept, so a sequence typed across
                // frames can still match. Example: 12 characters → Remove(0, 7) leaves 5.
                if (input_string.Length > 10)
                {
                    input_string = input_string.Remove(0, input_string.Length - 5);
                }
            }
            // Early return: the key shortcuts below never run unless cheat_enable is true.
            return;
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            InsertHighScore.CheatOpenAllLevels();
        }

        // In frame-step mode timeScale is 0 except in a frame where 't' was pressed. Since this
        // check runs before 't' turns the mode on, the first press only enables it.
        if (one_frame_mode == true)
        {
            if (Input.GetKeyDown("t"))
            {
                Time.timeScale = 1.0f;
            }
            else
            {
                Time.timeScale = 0.0f;
            }
        }
        // Toggles Level.magic_cheat and requests a reset so the level is rebuilt with the new
        // setting.
        if (Input.GetKeyDown("s"))
        {
            Level.magic_cheat = !Level.magic_cheat;
            reset_level = true;
        }

        if (Input.GetKeyDown("t"))
        {
            one_frame_mode = true;
        }
        if (Input.GetKeyDown("y"))
        {
            one_frame_mode = false;
            Time.timeScale = 1.0f;
        }

        // Each 'p' press steps timeScale 1 → 0.1 → 0.01 → 0 and then back to 1.
        if (Input.GetKeyDown("p"))
        {
            //Lower the time slowly
            if (slow_mode == 0)
            {
                Time.timeScale = 0.1f;
                slow_mode = 1;
            }
            else if (slow_mode == 1)
            {
                Time.timeScale = 0.01f;
                slow_mode = 2;
            }
            else if (slow_mode == 2)
            {
                Time.timeScale = 0.0f;
                slow_mode = 3;
            }
            else
            {
                Time.timeScale = 1.0f;
                slow_mode = 0;
            }
        }
        if (Input.GetKeyDown("f"))
        {
            // Toggles the FPS display on the object named FPSText.
            GameObject FPSContainer = GameObject.Find("FPSText");
            showFPS sFPS = FPSContainer.GetComponent<showFPS>();
            if (sFPS != null)
            {
                sFPS.update_gui = !sFPS.update_gui;
            }
        }
        if (Input.GetKeyDown("r"))
        {
            reset_level = true;
        }
        if (Input.GetKeyDown("n"))
        {
            next_level = true;
            cheat_next = true;
        }
        if (Input.GetKeyDown("b"))
        {
            previous_level = true;
        }
        if (Input.GetKeyDown("g"))
        {
            level.ChooseBombMagic();
        }
        if (Input.GetKeyDown("h"))
        {
            level.DestroyLevel1Blocks();
        }
        if (Input.GetKeyDown("l"))
        {
            GameSettings.FlagHQ = !GameSettings.FlagHQ;
        }
        if (Input.GetKeyDown("a"))
        {
            for (int i = 0; i < magic_button_scripts.Length; i++)
            {
                magic_button_scripts[i].AddMana(100, false);
            }
        }
    }

    /// <summary>
    /// These handlers forward the chosen magic to Level; Update has already stored the button index
    /// and taken its mana.
    /// </summary>
    private void ProcessPurposeGameChain()
    {
        level.ChooseLightningBoltMagic();
    }

    private void ProcessPurposeGameBomb()
    {
        level.ChooseBombMagic();
    }

    private void ProcessPurposeGameEarthquake()
    {
        level.ChooseEarthquake();
    }

    private void ProcessPurposeGameTiles()
    {
        level.ChooseCreateBackTile();
    }

    private void ProcessPurposeGameTeleport()
    {
        level.ChooseTeleportHero();
    }

    private void ProcessPurposeGameImpuls()
    {
        level.ChooseImpuls();
    }

    private void ProcessPurposeGameClone()
    {
        level.ChooseClone();
    }

    private void ProcessPurposeGameGift()
    {
        level.ChooseGift();
    }

    /// <summary>
    /// Does nothing on the Mac build. The file name is built from the month number, the weekday
    /// name and the time of day with ':' and '.' removed.
    /// </summary>
    private void ProcessPurposeGameScreenshot()
    {
        if (SceneManager.s_mac_version)
        {
            return;
        }

        System.DateTime currentDate = System.DateTime.Now;
        // Example: a TimeOfDay of 14:05:09.5 formats as "14:05:09.5000000", which becomes
        // "1405095000000".
        string temp_str = currentDate.TimeOfDay.ToString().Replace(":", string.Empty);
        temp_str = temp_str.Replace(".", string.Empty);
        string postfix = string.Empty + currentDate.Month + currentDate.DayOfWeek + temp_str;
        string screenshot_name = "TaldeVia2_screenshot" + postfix + ".png";
        string screenshot_folder_name = "TaldeVia2ScreenShot";

        string dev_path = string.Empty;
        string folder_path = Application.dataPath + "\\";
        // This capture uses the bare file name. On Windows the same shot is also captured into a
        // subfolder of Pictures and one of Documents.
        Application.CaptureScreenshot(screenshot_name);
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            folder_path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures) + "\\";
            // The folder is found by scanning subdirectory names and created if absent before
            // capturing into it.
            string[] directories = System.IO.Directory.GetDirectories(folder_path);
            bool is_dir_exists = false;
            foreach (var cur_fold in directories)
            {
                if (System.IO.Path.GetFileName(cur_fold) == screenshot_folder_name)
                {
                    is_dir_exists = true;
                }
            }
            dev_path = folder_path + screenshot_folder_name + "\\";
            if (is_dir_exists == false)
            {
                System.IO.Directory.CreateDirectory(dev_path);
                Debug.Log("final dir not found");
            }
            Application.CaptureScreenshot(dev_path + screenshot_name);
            Debug.Log(dev_path + screenshot_name);

            folder_path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\";
            directories = System.IO.Directory.GetDirectories(folder_path);
            is_dir_exists = false;
            foreach (var cur_fold in directories)
            {
                if (System.IO.Path.GetFileName(cur_fold) == screenshot_folder_name)
                {
                    is_dir_exists = true;
                }
            }
            dev_path = folder_path + screenshot_folder_name + "\\";
            if (is_dir_exists == false)
            {
                System.IO.Directory.CreateDirectory(dev_path);
            }
            Application.CaptureScreenshot(dev_path + screenshot_name);
        }

        Level.sound_control.PlaySound("screenshot");
        // The confirmation message is shown 0.2 s later through Invoke, which calls
        // LaunchScreenshotMessage by name.
        Invoke("LaunchScreenshotMessage", 0.2f);
    }

    void LaunchScreenshotMessage()
    {
        // Shows the localized screenshot text as a timed message.
        Level.dialogue_script.StartMessage(game_text.screenshot, 1.5f, GText.MessageType.Psh, 1.0f);
    }
    
    private void ProcessPurposeGameDoor()
    {
        gpw.ProcessEscape();
    }

    /// <summary>
    /// Help starts only when the game is not paused, the fairy is in the game and no dialogue is
    /// running.
    /// </summary>
    private void ProcessPurposeGameHelp()
    {
        if (Level.paused == false && Level.hero_script.CheckFairyInGame() && Level.dialogue_script.CheckStartedDialogue() == 0)
        {
            //вычислить точку в пространстве, где появится фея
            Vector3 show_point = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.4f, Screen.height * 0.6f, 700.0f));
            Level.hero_script.ShowFairy(show_point);
            StartCoroutine(WaitAndStartFairyHelp(time_help_appear));
        }
    }

    /// <summary>
    /// After the delay, wait_end_hint_dialog is set so that Update hides the fairy once this
    /// dialogue ends. The OK button text and bubble style are set before the dialogue starts.
    /// </summary>
    private IEnumerator WaitAndStartFairyHelp(float _time)
    {
        yield return new WaitForSeconds(_time);
        wait_end_hint_dialog = true;
        Level.dialogue_script.ChangeFairyButtonText(game_text.fairy_button_ok);
        Level.dialogue_script.ChangeBubbleButtonStyle("bubbleButton3");
        Level.dialogue_script.StartFairyDialogue(level.pack_num, level.level_num, Level.dialog_ok, Level.dialog_no, true, Level.hero_script.GetFairy().transform, new Vector2(), false);
    }
}

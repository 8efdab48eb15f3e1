/*
 * Swaps game content without loading Unity scenes: a persistent singleton destroys every scene
 * object outside its own hierarchy and instantiates a Resources prefab chosen by scene name.
 * LoadLevel starts Cor, which waits for any load already running, fades an overlay in, clears the
 * scene, shows an optional loading screen under its own camera, waits until the old objects are
 * gone, unloads assets, spawns the new prefab and fades back out. OnGUI draws that overlay at
 * fade_alpha while draw_fade_texture is set. FadeScreen is a separate fade in and out that leaves
 * the scene in place and opens can_switch_screens while the screen is fully covered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SceneManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; LoadLevel and GetFadeAlpha use it, so they need an instance to have woken
    /// first.
    /// </summary>
    public static SceneManager I;

    public bool load_splash;
    /// <summary>
    /// Enabled only while a loading screen is up, from its display until it is destroyed.
    /// </summary>
    private static Camera this_camera;
    /// <summary>
    /// Hidden from the inspector; TestRig1 loads these names in order, wrapping back to the first.
    /// </summary>
    [HideInInspector] public string[] scene_names_for_test_rig = new string[] {
            "_Game_scene", "_Hidden", "_Frog", "_Frog_2", "_FindDiff", "_FindObject",
            "_Glade", "_Glowworm", "_Mail", "_Match2", "_SokoBan", "_Intro_start", "_Intro_end",
            "_Room", "_Room_end", "_Promo", "_Splash"
        };

    public bool mac_version;

    /// <summary>
    /// A static copy of mac_version made in Awake, so other code can read it without an instance.
    /// </summary>
    public static bool s_mac_version;

    private void Awake()
    {
        s_mac_version = mac_version;
        // Places the manager at a fixed far-off point and tilts it 90 degrees about X; the loading
        // screen is parented under its camera.
        this.transform.position = new Vector3(0.5f, -1500f, 127f);
        this.transform.Rotate(new Vector3(90, 0, 0));
        // When the game starts in _LOADER, the name stays empty until the first load sets it.
        if (Application.loadedLevelName != "_LOADER")
        {
            current_scene_prefab_name = Application.loadedLevelName;
        }
        // Keeps the manager and its children across level loads; Clear and Cor's polling also skip
        // this hierarchy.
        DontDestroyOnLoad(this);
        I = this;
        this_camera = this.camera;
        this_camera.enabled = false;

        if (load_splash)
        {
            LoadLevel("_Splash");
        }
    }

    /// <summary>
    /// Destroys every scene object that is not this object or under it. Destroy takes effect at the
    /// end of the frame, which is why Cor polls afterwards until the objects are gone; the null
    /// test relies on Unity reporting destroyed objects as null.
    /// </summary>
    private void Clear()
    {
        Transform[] objs = (Transform[])FindSceneObjectsOfType(typeof(Transform));
        foreach (Transform obj in objs)
        {
            if (obj != null && obj != this.transform && obj.root != this.transform)
            {
                GameObject.Destroy(obj.gameObject);
            }
        }
    }

    private static string current_scene_prefab_name = string.Empty;

    public static string CurrentScenePrefabName
    {
        get { return current_scene_prefab_name; }
    }

    public static void RestartScene()
    {
        LoadLevel(current_scene_prefab_name);
    }

    /// <summary>
    /// Reassigning NeedWhite to its own value makes sure the texture for the chosen colour is
    /// loaded before OnGUI draws it. A call made while another load runs is queued by the start_cor
    /// wait in Cor.
    /// </summary>
    public static void LoadLevel(string scene_name)
    {
        NeedWhite = need_white;

        Debug.Log("try load " + scene_name);
        I.StartCoroutine(I.Cor(scene_name));
    }

    /// <summary>
    /// Runs only while the component is enabled; Cor disables it at the end of a load, which stops
    /// the overlay from drawing.
    /// </summary>
    private void OnGUI()
    {
        if (draw_fade_texture)
        {
            if (NeedWhite)
                GUI.color = Color.white;
            else
                GUI.color = Color.black;
            Color col = GUI.color;
            col.a = fade_alpha;
            GUI.color = col;
            //////////// fade texture
            if (NeedWhite)
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fade_white_texture);
            else
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fade_texture);
        }
    }

    /// <summary>
    /// The setter loads only the texture for the selected colour, and only once; with no instance
    /// the value is dropped.
    /// </summary>
    public static bool NeedWhite {
        get { return need_white; }

        set {
            if (I == null) return;

            need_white = value;
            if (value) {
                if (fade_white_texture == null) {
                    fade_white_texture = (Texture)Resources.Load("_GUI/tx_white_for_fade");
                }
            }
            else {
                if (fade_texture == null) {
                    fade_texture = (Texture)Resources.Load("_GUI/tx_for_fade");
                }
            }
        }
    }

    public static float GetFadeAlpha() {
        return I.fade_alpha;
    }

    public bool need_loading_screen = true;
    public GameObject loading_screen;
    private GameObject created_loading_screen;
    bool draw_fade_texture = false;
    /// <summary>
    /// Alpha change per second: a fade-in at 2 takes 0.5 s, a black fade-out at 1 takes 1 s and a
    /// white one at 0.3 takes about 3.3 s.
    /// </summary>
    private float black_screen_speed_appear = 2;
    private float black_screen_speed_disappear = 1;
    private float white_screen_speed_disappear = 0.3f;
    float fade_alpha = 0f;

    private static Texture fade_texture;
    private static Texture fade_white_texture;
    private static bool need_white = false;
    /// <summary>
    /// Random.Range(0, 10) with ints picks one of screen0 to screen9.
    /// </summary>
    int screenshot_count = 10;
    /// <summary>
    /// The minimum time the loading screen stays up; Cor counts it down and then resets it to 1.5.
    /// </summary>
    private float show_loading_pause = 1.5f;
    /// <summary>
    /// A static lock that lets only one Cor proceed past its opening wait at a time.
    /// </summary>
    private static bool start_cor = false;
    /// <summary>
    /// True only from the moment FadeScreen reaches full opacity until its fade-out ends.
    /// </summary>
    static public bool can_switch_screens = false;
    bool stop_fade = false;
    /// <summary>
    /// Adds a 0.35 s hold at full opacity in FadeScreen.
    /// </summary>
    public static bool wait_between = true;

    /// <summary>
    /// Fades the overlay up to 1 and back down to 0 without touching the scene, so it must be run
    /// as a coroutine.
    /// </summary>
    public IEnumerator FadeScreen() {
        stop_fade = true;
        can_switch_screens = false;
        NeedWhite = need_white;
        float speed_multiplier = 1;
        draw_fade_texture = true;
        this.enabled = true;
        while (fade_alpha < 1) {
            // When returning from the game into the splash with skipping allowed, alpha jumps to 1
            // and the wait is 1/(2*1) = 0.5 s, the time a normal fade-in would take.
            if (CheckIfEnteredSplash() && MegaGUI.I.can_skip_fade_after_entered_splash) {
                fade_alpha = 1;
                float delay = 1 / (black_screen_speed_appear * speed_multiplier);
                yield return new WaitForSeconds(delay);
            }
            fade_alpha += black_screen_speed_appear * speed_multiplier * Time.deltaTime;
            if (fade_alpha > 1) {
                fade_alpha = 1;
            }
            yield return null;
        }

        MegaGUI.ToggleTrail(false);

        // Callers can swap content now, while the overlay hides it.
        can_switch_screens = true;
        if (wait_between) yield return new WaitForSeconds(0.350f);
        while (fade_alpha > 0) {
            if (NeedWhite)
                fade_alpha -= white_screen_speed_disappear * speed_multiplier * Time.deltaTime;
            else
                fade_alpha -= black_screen_speed_disappear * speed_multiplier * Time.deltaTime;
            if (fade_alpha < 0) {
                fade_alpha = 0;
            }
            yield return null;
        }

        MegaGUI.ToggleTrail(true);

        GUI.color = Color.white;
        if (MegaGUI.I != null) {
            MegaGUI.I.can_skip_fade_after_entered_splash = false;
        }
        draw_fade_texture = false;
        can_switch_screens = false;
    }

    private IEnumerator Cor(string _scene_name) {
        // Coroutines run on the main thread, so the first waiter to see the flag clear takes the
        // lock before any other waiter can.
        while (start_cor) {
            yield return null;
        }
        start_cor = true;

        draw_fade_texture = true;
        this.enabled = true;
        while (fade_alpha < 1) {
            fade_alpha += black_screen_speed_appear * Time.deltaTime;
            if (fade_alpha > 1) {
                fade_alpha = 1;
            }
            yield return null;
        }

        GUI.color = Color.white;
        // Removes any loading screen still left from an earlier load before the scene is cleared.
        if (created_loading_screen != null) {
            GameObject.Destroy(created_loading_screen);
        }

        I.Clear();

        // The camera renders the loading screen; because the screen is parented under it, Clear
        // and the polling loop leave it alone.
        this_camera.enabled = true;
        if (need_loading_screen) {
            created_loading_screen = (GameObject)Instantiate(loading_screen);
            created_loading_screen.transform.parent = base.camera.transform;

            if (GamePausedWindow.IsMinigame(_scene_name))
            {
                // A random minigame screenshot appears only for minigame scenes and only while
                // GetLastLevelEasy returns 20 or less.
                if (InsertHighScore.GetLastLevelEasy() <= 20)
                {
                    GameObject screenshot = (GameObject)Instantiate( (GameObject)(Resources.Load("_minigame_screenshots/screen" + Random.Range(0, screenshot_count))));
                    screenshot.transform.parent = created_loading_screen.transform;
                    screenshot.transform.localPosition = Vector3.zero;
                    screenshot.transform.localEulerAngles = Vector3.zero;
                }
            }

            RenderSettings.fog = false;
            // Dropping the overlay to zero reveals the loading screen for the pause that follows,
            // for example about 90 frames at 60 fps.
            fade_alpha = 0;
            while (show_loading_pause > 0) {
                show_loading_pause -= Time.deltaTime;
                yield return null;
            }
        }

        // Resetting to true means setting need_loading_screen to false skips the screen for one
        // load only.
        need_loading_screen = true;
        show_loading_pause = 1.5f;
        // Because Destroy is deferred, this polls every 0.1 s until no scene object outside this
        // hierarchy remains.
        bool repeat = true;
        while (repeat) {
            repeat = false;
            Transform[] objs = (Transform[])FindSceneObjectsOfType(typeof(Transform));
            foreach (Transform obj in objs) {
                if (obj != null && obj != this.transform && obj.root != this.transform) {
                    repeat = true;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Runs only after the old objects are gone, so the assets they used are no longer
        // referenced and can be unloaded.
        System.GC.Collect();
        AsyncOperation async = Resources.UnloadUnusedAssets();
        yield return async;

        // Set before spawning, so CheckIfEnteredSplash below and RestartScene see the new scene.
        current_scene_prefab_name = _scene_name;

        // Each known name maps to one prefab under _common_pf; an unknown name is only logged and
        // nothing is spawned.
        if (_scene_name == "_Game_scene") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_GAME")));
        }
        else if (_scene_name == "_Hidden") {
            if (Hidden.minigameNumber == 1) {
                MegaGUI.SetHidden0Dialogues();
            }
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_HIDDEN")));
        }
        else if (_scene_name == "_ShowLogo") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_SHOWLOGO")));
        }
        else if (_scene_name == "_Frog") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_FROG")));
        }
        else if (_scene_name == "_Frog_2") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_FROG_2")));
        }
        else if (_scene_name == "_FindDiff") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_FINDIF")));
        }
        else if (_scene_name == "_FindObject") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_FINDOBJECT")));
        }
        else if (_scene_name == "_Glade") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_GLADE")));
        }
        else if (_scene_name == "_Glowworm") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_GLOWWORM")));
        }
        else if (_scene_name == "_Mail") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_MAIL")));
        }
        else if (_scene_name == "_Match2") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_MATCH2")));
        }
        else if (_scene_name == "_SokoBan") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_SOKOBAN")));
        }
        else if (_scene_name == "_Intro_start") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_INTRO")));
        }
        else if (_scene_name == "_Intro_end") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_INTRO_END")));
        }
        else if (_scene_name == "_Room") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_ROOM")));
        }
        else if (_scene_name == "_Room_end") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_ROOM_END")));
        }
        else if (_scene_name == "_Promo") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_PROMO")));
        }
        else if (_scene_name == "_Splash") {
            Instantiate((GameObject)(Resources.Load("_common_pf/PF_SPLASH")));
        } else {
            Debug.Log("wrong scene name: " + _scene_name);
        }

        CheckResolutions.SetBlackCamera();

        // Returning from the game into the splash sets stop_fade, which skips both fade loops
        // below.
        if (CheckIfEnteredSplash()) {
            stop_fade = true;
        } else {
            stop_fade = false;
        }

        if (InsertHighScore.GetOptionsCustomCursor()) {
            Screen.showCursor = false;
        } else {
            Screen.showCursor = true;
        }

        // Covers the loading screen again so that removing it and switching off the camera are not
        // seen.
        while (fade_alpha < 1f) {
            if (stop_fade) {
                break;
            }

            if (!(_scene_name == "_Splash" && showFPS.need_test)) {
                fade_alpha += black_screen_speed_appear * Time.deltaTime;
            }

            if (fade_alpha > 1) {
                fade_alpha = 1;
            }
            yield return null;
        }
        if (created_loading_screen != null) {
            GameObject.Destroy(created_loading_screen);
        }
        this_camera.enabled = false;

        while (fade_alpha > 0) {
            if (stop_fade) {
                break;
            }

            if (NeedWhite)
                fade_alpha -= white_screen_speed_disappear * Time.deltaTime;
            else
                fade_alpha -= black_screen_speed_disappear * Time.deltaTime;
            if (fade_alpha < 0) {
                fade_alpha = 0;
            }
            yield return null;
        }
        GUI.color = Color.white;
        draw_fade_texture = false;

        Debug.Log("Load " + _scene_name + " " + Time.time);

        // Disabling the component also stops OnGUI.
        this.enabled = false;

        if (_scene_name == "_Game_scene") {
            GameLoop.TestFogBug();
        }

        // Each load defaults to black unless a caller sets NeedWhite before calling LoadLevel.
        need_white = false;

        // Releases the lock so the next queued Cor can start.
        start_cor = false;
        stop_fade = false;
    }

    /// <summary>
    /// Returns true only when the current scene is _Splash and at least one of MegaGUI's three
    /// entered-from flags is set; on the splash with none set, it also clears
    /// can_skip_fade_after_entered_splash, which needs MegaGUI.I.
    /// </summary>
    private bool CheckIfEnteredSplash() {
        if (current_scene_prefab_name == "_Splash") {
            if (!MegaGUI.entered_from_game && !MegaGUI.entered_from_game_into_artefacts && !MegaGUI.entered_from_game_into_rewards) {
                MegaGUI.I.can_skip_fade_after_entered_splash = false;
            }
            if (MegaGUI.entered_from_game || MegaGUI.entered_from_game_into_artefacts || MegaGUI.entered_from_game_into_rewards) {
                return true;
            }
        }
        return false;
    }

    void OnApplicationQuit() {
        // On the mac build, stores windowed 800x600 settings and a locked flag in PlayerPrefs,
        // then tries to open a preferences file under HOME with no sharing, ignoring any failure.
        if (s_mac_version) {
            string homedir = System.Environment.GetEnvironmentVariable("HOME");
            string path = homedir + "/Library/Preferences/unity.LanvoMex.TaldeViaChristmas.plist";
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", 0);
            PlayerPrefs.SetInt("Screenmanager Resolution Width", 800);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", 600);
            PlayerPrefs.SetInt("locked", 1);
            try {
                System.IO.File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None);
            } catch {
            }
        }
        Application.Quit();
    }
    public static bool survey = false;
    private static Dictionary<string, int> ib = new Dictionary<string, int>();
}

using UnityEngine;

/// <summary>
/// Builds the objects a minigame scene holds and its scripts look up by name, as the scene would
/// hold them (fields set while inactive): the main camera over the 1024x768 picture, the loader
/// scene with the minigame scene opened as current, "Music", "GlobalGo" with the game text,
/// "Language", "gamepausedwindow" with the dialogue, the cursor, the exit button,
/// GenericMinigameLogic and the puzzle map. The player profile is the one the menu makes.
/// </summary>
public static class MinigameScene
{
    public static Camera camera;

    public static void Build(string scene, MinigameType type)
    {
        MegaGUI.current_player = "Tester";
        if (!PlayerPrefs.HasKey("LevelProgress@Tester"))
        {
            InsertHighScore.SetDefaultGameProgress();
        }
        Game.paused = false;
        Application.loadedLevelName = scene;
        GameObject cam = Begin("Main Camera");
        cam.tag = "MainCamera";
        camera = cam.AddComponent(typeof(Camera)) as Camera;
        camera.orthographic = true;
        camera.orthographicSize = 384f;
        camera.farClipPlane = 3000f;
        cam.transform.position = new Vector3(512f, 384f, -1000f);
        cam.active = true;
        LoaderScene.Build(false);
        // The scenes a minigame goes on to are engine scenes: empty prefabs stand for them.
        foreach (string pf in new[] { "PF_SPLASH", "PF_GAME", "PF_HIDDEN", "PF_FINDOBJECT", "PF_FINDIF" })
        {
            PlayerLoop.AddResource("_common_pf/" + pf, new GameObject(pf));
        }
        for (int i = 0; i < 10; i++)
        {
            PlayerLoop.AddResource("_minigame_screenshots/screen" + i, new GameObject("screen" + i));
        }
        GameObject voice = new GameObject("pf_sound");
        voice.AddComponent(typeof(AudioSource));
        voice.AddComponent(typeof(DestroySoundObject));
        PlayerLoop.AddResource("_common_pf/pf_sound", voice);
        GameObject music = Begin("Music");
        MegaGUI.sound_control = music.AddComponent(typeof(SoundControl)) as SoundControl;
        music.AddComponent(typeof(MusicControl));
        music.active = true;

        GameObject global = Begin("GlobalGo");
        (global.AddComponent(typeof(TextTmp)) as TextTmp).english = Resources.Load("_text/English/English") as TextAsset;
        global.active = true;
        GameObject language = Begin("Language");
        language.AddComponent(typeof(LanguageManager));
        language.active = true;

        GUISkin skin = new GUISkin();
        skin.button.normal.background = new Texture2D(125, 50);
        skin.customStyles = new GUIStyle[] { Style("labelBubble", 400, 400), Style("hint", 200, 100), Style("hint_medium", 250, 100), Style("hint_big", 300, 100), Style("windowDialogue", 623, 442), Style("lentaKrestik", 72, 89), Style("bubbleButton3", 125, 50) };
        skin.customStyles[0].fixedHeight = 250f;
        GameObject gpw = Begin("gamepausedwindow");
        gpw.AddComponent(typeof(FadeGUI));
        DialogueScript dialogue = gpw.AddComponent(typeof(DialogueScript)) as DialogueScript;
        dialogue.fairy_gui_skin = skin;
        dialogue.tx_bubble_tip_top = new Texture2D(40, 40);
        dialogue.icon_character_hero = dialogue.icon_character_fairy = dialogue.icon_character_hare = new Texture2D(256, 256);
        (gpw.AddComponent(typeof(GamePausedWindow)) as GamePausedWindow).fairy_gui_skin = skin;
        gpw.active = true;

        GameObject cursor = Begin("_customCursor");
        (cursor.AddComponent(typeof(MouseCursor)) as MouseCursor).my_skin = skin;
        cursor.active = true;

        GameObject exit = Button("button_exit", new Vector3(980f, 730f, -100f));
        GameObject hit = new GameObject("collider");
        hit.tag = "Button3d";
        hit.transform.parent = exit.transform;
        hit.transform.localPosition = Vector3.zero;
        (hit.AddComponent(typeof(BoxCollider)) as BoxCollider).size = new Vector3(60f, 60f, 10f);
        (hit.AddComponent(typeof(UIControl3D)) as UIControl3D).purpose_in_menu = "rewards exit";
        exit.active = true;

        GameObject logic = Begin("MinigameLogic");
        GenericMinigameLogic generic = logic.AddComponent(typeof(GenericMinigameLogic)) as GenericMinigameLogic;
        generic.current_type = type;
        generic.fairy_prefab = FairyPrefab();
        logic.active = true;

        GameObject map = Begin("PuzzleMap");
        map.AddComponent(typeof(MeshFilter));
        map.AddComponent(typeof(MeshRenderer));
        PuzzlePicture picture = map.AddComponent(typeof(PuzzlePicture)) as PuzzlePicture;
        picture.backgroundMaterial = new Material(Shader.Find("Transparent/Diffuse"));
        picture.puzzlePartMaterial = new Material(Shader.Find("Transparent/Diffuse"));
        picture.meshEmitter = Prefab("pf_puzzle_emitter").transform;
        map.active = true;
    }

    /// <summary>
    /// The menu's routing to the minigame that follows the level: its settings as the menu sets
    /// them, the level to launch, and the next level's data (only asked whether it exists).
    /// </summary>
    public static void Route(string scene, int pack, int level)
    {
        Xunit.Assert.Equal(scene, MegaGUI.GetNextLevelSceneName(pack, level));
        GameSettings.pack_to_launch = pack;
        GameSettings.level_to_launch = level;
        string next = "pack" + pack + "-level" + (level + 1);
        PlayerLoop.AddResource("_levels/" + next, new GameObject(next));
    }

    /// <summary>
    /// The win dialogue opens, the player reads it through with Space, and its closing takes the
    /// game on to the splash.
    /// </summary>
    public static bool WinDialogueLoadsTheSplash(int dialogue)
    {
        if (!GameTest.RunUntil(() => DialogueScript.I.CheckStartedDialogue() == dialogue, 10f))
        {
            return false;
        }
        for (int i = 0; i < 16 && DialogueScript.I.CheckStartedDialogue() != 0; i++)
        {
            PlayerLoop.TapKey(KeyCode.Space);
            PlayerLoop.Run(0.2f);
        }
        return GameTest.RunUntil(() => PlayerLoop.log.Contains("try load _Splash"), 5f) && Loads("_Splash");
    }

    /// <summary>An inactive scene object, to be filled and then activated.</summary>
    public static GameObject Begin(string name)
    {
        GameObject go = new GameObject(name);
        go.active = false;
        return go;
    }

    /// <summary>A built object taken out of the scene as a prefab asset.</summary>
    public static GameObject Prefab(string name)
    {
        return PlayerLoop.Prefab(new GameObject(name));
    }

    /// <summary>The hint button (HelpButton with its hover hint, HintNew) that sends "Hint" to the minigame.</summary>
    public static GameObject HelpButton(GameObject receiver)
    {
        GameObject help = Button("help_button", new Vector3(960f, 60f, -100f));
        (help.AddComponent(typeof(BoxCollider)) as BoxCollider).size = new Vector3(60f, 60f, 10f);
        HelpButton button = help.AddComponent(typeof(HelpButton)) as HelpButton;
        button.messages = new[] { new MessageSender { receiver = receiver.transform, text = "Hint" } };
        button.clickEffect = button.fullEffect = Prefab("pf_help_effect").transform;
        (help.AddComponent(typeof(HintNew)) as HintNew).hint = Prefab("pf_hint_use");
        help.active = true;
        return help;
    }

    /// <summary>The transparent and opaque material pair of each minigame variant.</summary>
    public static Materials[] Materials(int count)
    {
        Materials[] mats = new Materials[count];
        for (int i = 0; i < count; i++)
        {
            mats[i] = new Materials { transparent = new Material(Shader.Find("Transparent/Diffuse")), opaque = new Material(Shader.Find("Diffuse")) };
        }
        return mats;
    }

    /// <summary>The particle system prefab a found item falls apart into.</summary>
    public static Transform Particles()
    {
        GameObject particles = new GameObject("pf_particles");
        particles.AddComponent(typeof(ParticleEmitter));
        return PlayerLoop.Prefab(particles).transform;
    }

    /// <summary>A 3D button group (inactive) with its N, H, P, fx and cut parts.</summary>
    public static GameObject Button(string name, Vector3 position)
    {
        GameObject button = Begin(name);
        button.transform.position = position;
        foreach (string layer in new[] { "N", "H", "P", "fx", "cut" })
        {
            GameObject part = new GameObject(layer);
            part.transform.parent = button.transform;
            part.transform.localPosition = Vector3.zero;
            part.AddComponent(typeof(MeshRenderer));
            if (layer == "fx")
            {
                part.AddComponent(typeof(ParticleEmitter));
            }
        }
        return button;
    }

    /// <summary>Screen point of an object's collider centre, for a scripted click.</summary>
    public static Vector3 ScreenOf(GameObject go)
    {
        return camera.WorldToScreenPoint(go.collider.bounds.center);
    }

    /// <summary>Clicks an object's centre and lets 1.2 seconds pass, more than the minigames' click-rate limit.</summary>
    public static void ClickOn(GameObject go)
    {
        Vector3 p = ScreenOf(go);
        PlayerLoop.Click(p.x, p.y);
        PlayerLoop.Run(1.2f);
    }

    /// <summary>
    /// Clicks a point of the dialogue window's 1024x768 layout (y from the top), which the game
    /// scales by the camera's size (as CheckResolutions set it) around the screen centre.
    /// </summary>
    public static void ClickDialogue(float x, float y)
    {
        PlayerLoop.Click(Screen.width * 0.5f + (x - 512f) * camera.pixelWidth / 1024f, Screen.height * 0.5f - (y - 384f) * camera.pixelHeight / 768f);
    }

    /// <summary>
    /// Clicks the OK button of the fairy's bubble: the bubble starts 30 pixels right of the fairy,
    /// its 400x250 label rises 140 layout pixels above it, the button is centred 75 pixels above
    /// the label's bottom.
    /// </summary>
    public static void ClickFairyOk()
    {
        Vector3 fairy = camera.WorldToScreenPoint(((Fairy)Object.FindObjectOfType(typeof(Fairy))).transform.position);
        PlayerLoop.Click(fairy.x + 30f + 200f * camera.pixelWidth / 1024f, fairy.y - 60f * camera.pixelHeight / 768f);
        PlayerLoop.Run(0.5f);
    }

    /// <summary>Runs until SceneManager has loaded the scene (it was asked for it and has faded back).</summary>
    public static bool Loads(string scene)
    {
        if (!PlayerLoop.log.Contains("try load " + scene))
        {
            return false;
        }
        for (int i = 0; i < 300; i++)
        {
            if (PlayerLoop.log.Exists(l => l.StartsWith("Load " + scene + " ")))
            {
                return true;
            }
            PlayerLoop.Frame();
        }
        return false;
    }

    public static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
    }

    private static GUIStyle Style(string name, int width, int height)
    {
        GUIStyle style = new GUIStyle();
        style.name = name;
        style.normal.background = new Texture2D(width, height);
        return style;
    }

    /// <summary>The menu fairy: its pose prefabs hold the "fairy" and "glow" parts it turns.</summary>
    private static GameObject FairyPrefab()
    {
        GameObject pose = Begin("pf_fairy_pose");
        pose.AddComponent(typeof(AnimationControl));
        new GameObject("fairy").transform.parent = pose.transform;
        new GameObject("glow").transform.parent = pose.transform;
        PlayerLoop.Prefab(pose).active = true;
        GameObject fairy = Begin("pf_fairy");
        Fairy f = fairy.AddComponent(typeof(Fairy)) as Fairy;
        f.fairy_left = f.fairy_right = f.fairy_static_1 = f.fairy_static_2 = f.fairy_out = f.fairy_in = pose;
        PlayerLoop.Prefab(fairy).active = true;
        return fairy;
    }
}

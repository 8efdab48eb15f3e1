/*
 * Builds the room and intro prefabs in code, registers them as resources, loads them through
 * SceneManager and follows their run in simulated time. Quad makes a textured square, AddGlobal
 * adds the text, font and sound objects every scene holds, and BuildRoom and AddIntro add the
 * parts specific to each scene. The tests check the story room's zoom, fades and dialogue, the
 * Escape skip and where it leads, the intro's timing and skip, and that the end room records
 * completion.
 */
using UnityEngine;
using Xunit;

/// <summary>The intro, the story room and the end room.</summary>
public class RoomTests : GameTest
{
    static Renderer Quad(GameObject parent, string name)
    {
        GameObject go = GameScene.Child(parent, name);
        Mesh mesh = new Mesh();
        // The four corners of a unit square centred on the origin, with matching UVs so the whole
        // texture shows. Triangles 0,2,1 and 2,3,1 split the square along the diagonal from corner
        // 1 to corner 2.
        mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
        mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
        mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        (go.AddComponent(typeof(MeshFilter)) as MeshFilter).mesh = mesh;
        return go.AddComponent(typeof(MeshRenderer)) as Renderer;
    }

    /// <summary>The objects every scene prefab holds: GlobalGo with the game text and the bitmap font, Music with SoundControl.</summary>
    static void AddGlobal(GameObject scene)
    {
        GameObject global = GameScene.Child(scene, "GlobalGo");
        // The object stays inactive while its components are filled in, so their Awake runs only
        // after the text asset and font are in place.
        global.active = false;
        (global.AddComponent(typeof(TextTmp)) as TextTmp).english = (TextAsset)Resources.Load("_text/English/English");
        GFontXmlConfigHandler font = global.AddComponent(typeof(GFontXmlConfigHandler)) as GFontXmlConfigHandler;
        font.font_xml_asset = (TextAsset)Resources.Load("_fonts/font1");
        GameObject letter = Quad(scene, "gfont_letter").gameObject;
        letter.AddComponent(typeof(GCharUV));
        // The letter quad becomes the prefab the font clones for each character.
        font.gfont_letter = PlayerLoop.Prefab(letter);
        global.active = true;
        GameScene.Child(scene, "Music").AddComponent(typeof(SoundControl));
    }

    static GUIStyle Style(string name)
    {
        GUIStyle style = new GUIStyle();
        style.name = name;
        style.normal.background = new Texture2D(200, 100);
        return style;
    }

    /// <summary>The _Room prefab: its camera with RoomLogic, the escape text, the woman and girl, and the fairy's dialogue.</summary>
    static GameObject BuildRoom()
    {
        GameObject room = new GameObject("PF_ROOM");
        AddGlobal(room);
        GameObject cam = GameScene.Child(room, "Main Camera");
        // As in AddGlobal, the camera stays off until RoomLogic's references are set.
        cam.active = false;
        cam.tag = "MainCamera";
        cam.AddComponent(typeof(Camera));
        cam.camera.orthographic = true;
        // 384 is the starting zoom. The story test expects it to halve to 192 by the fairy's
        // arrival and to return to 384 before the next scene loads.
        cam.camera.orthographicSize = 384f;
        GameScene.Child(room, "gfont").AddComponent(typeof(GText));
        RoomLogic logic = cam.AddComponent(typeof(RoomLogic)) as RoomLogic;
        logic.press_escape_text = GameScene.Child(room, "press_escape").transform;
        logic.woman_renderer = Quad(room, "woman");
        logic.girl_renderer = Quad(room, "girl");
        logic.girl_renderer.gameObject.tag = "map_girl";
        logic.girl_renderer.material.mainTexture = new Texture2D(512, 512);
        logic.girl_renderer.gameObject.AddComponent(typeof(AnimatedTexture));
        MouseCursor cursor = GameScene.Child(room, "cursor").AddComponent(typeof(MouseCursor)) as MouseCursor;
        cursor.my_skin = new GUISkin();
        logic.conversion_fx = PlayerLoop.Prefab(new GameObject("conversion_fx"));
        logic.fairy_go = PlayerLoop.Prefab(new GameObject("fairy"));
        // Both curves run in a straight line from 0 to 1 over the key range 0 to 1.
        logic.ortho_change_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        logic.rotation_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        cam.active = true;

        GameObject dialogue = GameScene.Child(room, "dialogue");
        dialogue.active = false;
        dialogue.AddComponent(typeof(FadeGUI));
        DialogueScript script = dialogue.AddComponent(typeof(DialogueScript)) as DialogueScript;
        script.fairy_gui_skin = new GUISkin();
        script.fairy_gui_skin.customStyles = new[] { Style("labelBubble"), Style("labelBubble2"), Style("bubbleButton2"), Style("hint"), Style("hint_medium"), Style("hint_big") };
        script.fairy_gui_skin.button.normal.background = new Texture2D(120, 40);
        script.tx_bubble_tip_top = new Texture2D(32, 32);
        SequentialDialogueLogic sequence = dialogue.AddComponent(typeof(SequentialDialogueLogic)) as SequentialDialogueLogic;
        // A single dialogue step: a bubble over the girl after a 2 s delay, in mode 2, showing
        // dialogue 1 of pack 1, level 1. EnterRoom replaces the delay.
        sequence.bubble_transforms = new[] { logic.girl_renderer.transform };
        sequence.bubble_delays = new[] { 2f };
        sequence.bubble_modes = new[] { 2 };
        sequence.bubble_dialogues = new[] { 1 };
        sequence.pack_with_dialogues = 1;
        sequence.level_with_dialogues = 1;
        sequence.next_level_phrase_number = 1;
        sequence.girl_animation_frames_per_dialogue = new[] { 4 };
        dialogue.active = true;
        return room;
    }

    /// <summary>
    /// The RoomLogic of the loaded clone, set by EnterRoom; the tests read its renderers and escape
    /// text.
    /// </summary>
    RoomLogic logic;

    /// <summary>Loads the room through SceneManager and runs to its first frame; the story's dialogue moves on after bubble_delay.</summary>
    void EnterRoom(float bubble_delay, string next_scene)
    {
        SequentialDialogueLogic.use_update = false;
        MegaGUI.watch_intro_again_mode = false;
        LoaderScene.Build(false);
        GameObject room = BuildRoom();
        // The prefab is edited before it is registered, so the clone SceneManager spawns carries
        // these values.
        room.transform.Find("dialogue").GetComponent<SequentialDialogueLogic>().bubble_delays = new[] { bubble_delay };
        room.transform.Find("Main Camera").GetComponent<RoomLogic>().next_scene_name = next_scene;
        PlayerLoop.AddResource("_common_pf/PF_ROOM", room);
        SceneManager.LoadLevel("_Room");
        // SceneManager names the spawned copy "PF_ROOM(Clone)", and Find below relies on that
        // path.
        Assert.True(RunUntil(() => GameObject.Find("PF_ROOM(Clone)") != null, 3f));
        // The room brings its own main camera.
        GameObject.Find("_LOADER/Camera").tag = "Untagged";
        PlayerLoop.Frame();
        // Camera.main now returns the room's camera, because the loader's camera lost its tag a
        // frame earlier.
        logic = Camera.main.GetComponent<RoomLogic>();
    }

    GameObject Find(string name)
    {
        return GameObject.Find("PF_ROOM(Clone)/" + name);
    }

    [Fact]
    public void RoomWritesTextTwirlsTurnsWomanToGirlBringsFairyAndDialogueLeadsOn()
    {
        EnterRoom(2f, "_Splash");
        Assert.True(Find("gfont").transform.childCount > 0);
        Assert.False(logic.press_escape_text.gameObject.active);
        Assert.Equal(1, Hidden.minigameNumber);

        Assert.True(RunUntil(() => GameObject.Find("fairy(Clone)") != null, 7f));
        Assert.Equal(192f, Camera.main.orthographicSize, 0);
        // Alpha is compared to one decimal place, so a fade that ends a little short still passes.
        Assert.Equal(0f, logic.woman_renderer.material.color.a, 1);
        Assert.Equal(1f, logic.girl_renderer.material.color.a, 1);

        Assert.True(RunUntil(() => logic.press_escape_text.gameObject.active, 3f));
        Assert.True(RunUntil(() => PlayerLoop.log.Contains("try load _Splash"), 4f));
        Assert.Contains("close dialogue", PlayerLoop.log);
        Assert.Equal(384f, Camera.main.orthographicSize, 0);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// A plain _Splash target loads _Splash. _Game_scene in watch-again mode loads _Splash instead
    /// and leaves the mode off. _Intro_end loads in white and keeps the mode on.
    /// </summary>
    [Theory]
    [InlineData("_Splash", false, "_Splash", false)]
    [InlineData("_Game_scene", true, "_Splash", false)]
    [InlineData("_Intro_end", true, "_Intro_end", true)]
    public void EscapeSkipsOnlyOnceItsTextShows(string next_scene, bool watch_again, string loaded, bool white)
    {
        // A 99 s bubble delay stops the dialogue from moving on by itself, so only Escape can
        // close it.
        EnterRoom(99f, next_scene);
        // The mode is set after the room has started, so it is read at skip time rather than at
        // start-up.
        MegaGUI.watch_intro_again_mode = watch_again;
        PlayerLoop.Run(3f);
        // This press comes at 3 s, before the text shows, and closes nothing.
        PlayerLoop.TapKey(KeyCode.Escape);
        PlayerLoop.Run(2f);
        Assert.DoesNotContain("close dialogue", PlayerLoop.log);

        Assert.True(RunUntil(() => logic.press_escape_text.gameObject.active, 5f));
        PlayerLoop.TapKey(KeyCode.Escape);
        // One frame is enough for this press to close the dialogue; the load then follows within
        // 1.1 s.
        PlayerLoop.Frame();
        Assert.Contains("close dialogue", PlayerLoop.log);
        Assert.True(RunUntil(() => PlayerLoop.log.Contains("try load " + loaded), 1.1f));
        Assert.Equal(white, SceneManager.NeedWhite);
        Assert.Equal(watch_again && loaded != "_Splash", MegaGUI.watch_intro_again_mode);
    }

    /// <summary>The _Intro_start prefab: the intro animation with OnAnimationFinishedScript and its hidden target, and the intro music.</summary>
    static void AddIntro()
    {
        GameObject intro = new GameObject("PF_INTRO");
        intro.AddComponent(typeof(Animation));
        // The clip is 35 s long, yet the room is expected to load 31.3 to 31.6 s in, before the
        // clip ends.
        intro.animation.clip = new AnimationClip("Take 001", 35f);
        OnAnimationFinishedScript finish = intro.AddComponent(typeof(OnAnimationFinishedScript)) as OnAnimationFinishedScript;
        finish.target = GameScene.Child(intro, "logo").transform;
        (finish.target.gameObject.AddComponent(typeof(ParticleEmitter)) as ParticleEmitter).emit = false;
        finish.target.gameObject.active = false;
        GameObject music = GameScene.Child(intro, "intro_music");
        music.AddComponent(typeof(AudioSource));
        music.audio.clip = (AudioClip)Resources.Load("_sounds/music_intro");
        (music.AddComponent(typeof(IntroMusic)) as IntroMusic).stop_time = 0.5f;
        PlayerLoop.AddResource("_common_pf/PF_INTRO", intro);
        LoaderScene.Build(false);
        SceneManager.LoadLevel("_Intro_start");
        Assert.True(RunUntil(() => GameObject.Find("PF_INTRO(Clone)") != null, 3f));
    }

    [Fact]
    public void IntroStopsItsMusicThenShowsTargetAtEventTimeAndGoesToRoomInWhite()
    {
        AddIntro();
        float start = Time.time;
        AudioSource music = GameObject.Find("PF_INTRO(Clone)/intro_music").audio;
        Assert.True(music.isPlaying);
        PlayerLoop.Run(0.6f);
        Assert.False(music.isPlaying);
        Assert.True(RunUntil(() => PlayerLoop.log.Contains("try load _Room"), 33f));
        // This window falls before the clip's 35 s end, so the load comes from a point inside the
        // animation rather than at its finish.
        Assert.InRange(Time.time - start, 31.3f, 31.6f);
        Transform target = GameObject.Find("PF_INTRO(Clone)").GetComponent<OnAnimationFinishedScript>().target;
        Assert.True(target.gameObject.active);
        Assert.True(target.particleEmitter.particleCount > 0);
        Assert.True(SceneManager.NeedWhite);
        Assert.False(SceneManager.I.need_loading_screen);
    }

    [Fact]
    public void EscapeSkipsTheIntroOnceAndTheEventDoesNotLoadAgain()
    {
        AddIntro();
        PlayerLoop.TapKey(KeyCode.Escape);
        PlayerLoop.Frame();
        Assert.Contains("try load _Room", PlayerLoop.log);
        // A second press after the skip must not queue another load of the room.
        PlayerLoop.TapKey(KeyCode.Escape);
        PlayerLoop.Run(0.3f);
        Assert.Single(PlayerLoop.log, "try load _Room");
    }

    [Fact]
    public void EndRoomMarksTheGameCompleteForThePlayer()
    {
        MegaGUI.current_player = "Anna";
        // The component marks the game complete on its first frame for whoever is current. Ben's
        // flag stays false, so the mark is kept per player.
        new GameObject("PF_ROOM_END").AddComponent(typeof(RoomEndGameCompleteSetter));
        Assert.False(InsertHighScore.GetGameComplete());
        PlayerLoop.Frame();
        Assert.True(InsertHighScore.GetGameComplete());
        MegaGUI.current_player = "Ben";
        Assert.False(InsertHighScore.GetGameComplete());
    }
}

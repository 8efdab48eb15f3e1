using UnityEngine;

/// <summary>
/// Builds the game scene (Unity's "_Game_scene", the PF_GAME prefab) as Unity would load it: the
/// objects its scripts look up by name, tag and singleton, with their inspector fields set, and the
/// prefabs ResLoader loads by path, registered with PlayerLoop.AddResource under those paths. Each
/// prefab is a plain object carrying the component the real prefab carries (Block, Hero,
/// Character, Fairy, Hole, MagicFlyEffect, MeteoritMove, Rocket, ChainMoveEffect...) with the
/// fields its code reads, and the children its code finds by name. An animation is a sprite: a
/// renderer with a blank sheet texture, an AnimatedTexture and an AnimationControl, so the scripts
/// see it play and end. Art and sound are not shipped; nothing here is game logic.
///
/// Build(pack, level) sets the level to launch, builds the loader (SceneManager) and the scene and
/// returns the Level; Level.Start loads "_levels/pack{pack}-level{level}" on the first frame.
/// Asset, BlockPrefab, AnimationPrefab and Sprite make further prefabs of the same kind for a
/// caller to register with PlayerLoop.AddResource after Build and before the first frame (a path
/// registered again replaces the scene's prefab).
/// </summary>
public static class GameScene
{
    /// <summary>The magic buttons of the scene's panel, in the order GameLoop finds them.</summary>
    public static readonly string[] magic_buttons = { "game clone", "game gift", "game chain", "game teleport", "game bomb", "game earthquake", "game tile", "game impuls" };

    public static Level Build(int pack, int level)
    {
        GameSettings.pack_to_launch = pack;
        GameSettings.level_to_launch = level - 1;
        Application.loadedLevelName = "_Game_scene";
        RegisterPrefabs();

        // The loader stays under the scene; its black camera is not the main camera here, the
        // scene brings its own.
        GameObject loader = LoaderScene.Build(false);
        loader.transform.Find("Camera").gameObject.tag = "Untagged";

        Global();

        GameObject music = new GameObject("Music");
        music.AddComponent(typeof(SoundControl));
        music.AddComponent(typeof(MusicControl));

        new GameObject("Language").AddComponent(typeof(LanguageManager));
        GameObject cursor = new GameObject("customCursor");
        cursor.active = false;
        MouseCursor mouse_cursor = cursor.AddComponent(typeof(MouseCursor)) as MouseCursor;
        mouse_cursor.my_skin = new GUISkin();
        Art(mouse_cursor);
        cursor.active = true;
        new GameObject("maine_base_direct_light").AddComponent(typeof(Light));

        BuildCamera();
        BuildLevel();
        return Level.instance;
    }

    // ---- scene objects ----

    /// <summary>
    /// "GlobalGo" as the game scenes hold it for text: TextTmp with the English text asset and
    /// GFontXmlConfigHandler with font1, its placeholder texture (512x256 in the font XML) and the
    /// letter prefab, a quad with GCharUV.
    /// </summary>
    public static GameObject Global()
    {
        GameObject global = new GameObject("GlobalGo");
        global.active = false;
        TextTmp text = global.AddComponent(typeof(TextTmp)) as TextTmp;
        text.english = Resources.Load("_text/English/English") as TextAsset;
        global.AddComponent(typeof(MeshRenderer));
        GFontXmlConfigHandler fonts = global.AddComponent(typeof(GFontXmlConfigHandler)) as GFontXmlConfigHandler;
        fonts.font_xml_asset = Resources.Load("_fonts/font1") as TextAsset;
        fonts.font_texture = Resources.Load("_fonts/tx_font1", typeof(Texture2D)) as Texture2D;
        fonts.texture_width = 512f;
        fonts.texture_height = 256f;
        fonts.gfont_letter = Letter();
        global.active = true;
        return global;
    }

    private static void BuildCamera()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.active = false;
        cam.tag = "MainCamera";
        Camera c = cam.AddComponent(typeof(Camera)) as Camera;
        c.orthographic = true;
        c.orthographicSize = 300f;
        c.nearClipPlane = 1f;
        c.farClipPlane = 3000f;
        c.depth = 1f;
        // The isometric view Level sets on a new pack, over the point MouseMapScroll2 resets to.
        cam.transform.position = new Vector3(300f, 344f, 300f);
        cam.transform.eulerAngles = new Vector3(43.35f, 225f, 0f);

        GameObject back = new GameObject("Background");
        back.transform.parent = cam.transform;
        back.transform.position = new Vector3(0f, -2f, 0f);
        back.transform.rotation = Quaternion.identity;
        BoxCollider plane = back.AddComponent(typeof(BoxCollider)) as BoxCollider;
        plane.size = new Vector3(4000f, 2f, 4000f);
        BackgroundPlane background = back.AddComponent(typeof(BackgroundPlane)) as BackgroundPlane;
        background.Set("select_highlight_effect", Asset("fx_select_highlight"));
        background.Set("select_highlight_effect_2", Asset("fx_select_highlight_2"));

        GameObject point_light = new GameObject("maine_base_point_light");
        point_light.AddComponent(typeof(Light));
        point_light.transform.parent = cam.transform;

        // The HUD: score and secret counters, the magic buttons in front of the board.
        GameObject scores = Hud("gfont_scores", cam, new Vector3(-250f, 250f, 100f));
        Hud("gfont_secret_count", cam, new Vector3(250f, 250f, 100f));
        for (int i = 0; i < magic_buttons.Length; i++)
        {
            MagicButtonObject(magic_buttons[i], cam, new Vector3(-280f + 80f * i, -250f, 100f));
        }

        cam.AddComponent(typeof(FadeGUI));
        DialogueScript dialogue = cam.AddComponent(typeof(DialogueScript)) as DialogueScript;
        SetDialogueFields(dialogue, scores.transform);
        // The pause window draws the dialogue's GUI too; its three windows wait above the screen.
        GamePausedWindow pause = cam.AddComponent(typeof(GamePausedWindow)) as GamePausedWindow;
        pause.fairy_gui_skin = dialogue.fairy_gui_skin;
        pause.target = WindowTarget("target", cam);
        pause.target_2 = WindowTarget("target_2", cam);
        pause.target_3 = WindowTarget("target_3", cam);
        cam.AddComponent(typeof(MouseMapScroll2));
        TopDownCameraCharacterFollow follow = cam.AddComponent(typeof(TopDownCameraCharacterFollow)) as TopDownCameraCharacterFollow;
        follow.enabled = false;
        cam.active = true;
    }

    private static void BuildLevel()
    {
        GameObject go = new GameObject("Level");
        go.active = false;
        Level level = go.AddComponent(typeof(Level)) as Level;
        level.impuls_effect = Asset("fx_impuls");
        level.chain_light_effect = Prefab("fx_chain_light", typeof(ChainMoveEffect));
        level.Set("fx_chain_light_for_magic", Meteorit("fx_chain_light_for_magic", false, true));
        level.lock_for_door = LockPrefab("pf_lock");
        level.lock_for_door_1 = LockPrefab("pf_lock_1");
        level.lock_for_door_2 = LockPrefab("pf_lock_2");
        level.lock_for_door_3 = LockPrefab("pf_lock_3");
        level.tile_for_magic = Asset("pf_tile_for_magic");
        level.tile_collider = Asset("pf_tile_collider");
        level.girl_stop_effect = Asset("fx_girl_stop");
        level.broken_tile_destroy_effect = Asset("fx_broken_tile");
        level.magic_impuls_effect = Asset("fx_magic_impuls");
        level.chest_y_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f), new Keyframe(1.3f, 0f));
        level.Set("click_effect", Asset("fx_click"));
        level.Set("magic_click_effect", Asset("fx_magic_click"));
        level.Set("magic_impuls_effect_2", Asset("fx_magic_impuls_2"));
        level.Set("teleport_apply_effect", Asset("fx_teleport"));
        level.Set("earthquake_effect", Asset("fx_earthquake"));
        level.Set("create_tile_effect", Asset("fx_create_tile"));
        level.Set("meteorit", Meteorit("pf_meteorit", false, true));
        level.Set("meteorit_2", Meteorit("pf_meteorit_2", false, true));
        level.Set("meteorit_main", Meteorit("pf_meteorit_main", true, false));
        level.Set("meteorit_main_2", Meteorit("pf_meteorit_main_2", true, false));
        foreach (string name in new[] { "meteorit_center_effect", "meteorit_center_effect_2", "explode_center_bomb_effect", "explode_center_bomb_effect_2",
            "explode_child_bomb_effect", "explode_center_dynamite_effect", "explode_center_dynamite_effect_2", "explode_child_dynamite_effect" })
        {
            level.Set(name, Asset(name));
        }
        go.AddComponent(typeof(ShowWay));
        Tutorial tutorial = go.AddComponent(typeof(Tutorial)) as Tutorial;
        tutorial.arrow = Arrow("pf_arrow");
        tutorial.arrow_hor = Arrow("pf_arrow_hor");
        tutorial.arrow_ring = Arrow("pf_arrow_ring");
        go.active = true;

        GameObject game = new GameObject("Game");
        game.active = false;
        GameLoop loop = game.AddComponent(typeof(GameLoop)) as GameLoop;
        loop.Set("selected_magic", Asset("fx_selected_magic"));
        game.active = true;
    }

    private static GameObject Hud(string name, GameObject cam, Vector3 local)
    {
        GameObject go = new GameObject(name);
        go.active = false;
        go.transform.parent = cam.transform;
        go.transform.localPosition = local;
        go.AddComponent(typeof(GText));
        go.active = true;
        return go;
    }

    /// <summary>
    /// A magic button as the panel holds it: a root with the layers N, H, H2, P, oil, the three
    /// particle effects, the mana gauge (mana/mana_tx, mana/light/light) and the "button" child
    /// carrying MagicButton and its collider, tagged MagicButton.
    /// </summary>
    private static void MagicButtonObject(string purpose, GameObject cam, Vector3 local)
    {
        GameObject root = new GameObject(purpose);
        root.transform.parent = cam.transform;
        root.transform.localPosition = local;
        root.transform.localRotation = Quaternion.identity;
        foreach (string layer in new[] { "N", "H", "H2", "P", "oil" })
        {
            Child(root, layer).AddComponent(typeof(MeshRenderer));
        }
        foreach (string fx in new[] { "button_fx_magic_up", "button_fx_pressed_magic", "button_fx_magic_in" })
        {
            GameObject e = Child(root, fx);
            e.AddComponent(typeof(ParticleEmitter));
            e.AddComponent(typeof(ParticleAnimator));
        }
        GameObject mana = Child(root, "mana");
        Sprite("mana_tx", 1, 1, false, mana);
        Child(Child(mana, "light"), "light").AddComponent(typeof(MeshRenderer));

        GameObject button = Child(root, "button");
        button.active = false;
        button.tag = "MagicButton";
        BoxCollider box = button.AddComponent(typeof(BoxCollider)) as BoxCollider;
        box.size = new Vector3(60f, 60f, 10f);
        MagicButton script = button.AddComponent(typeof(MagicButton)) as MagicButton;
        script.purpose_in_menu = purpose;
        script.tint_color = new Color(0.5f, 0.7f, 1f, 1f);
        Art(script);
        button.active = true;
    }

    /// <summary>A window's target under the camera, with the show ("Take 001") and hide ("Take 002") clips.</summary>
    private static Transform WindowTarget(string name, GameObject cam)
    {
        GameObject go = Child(cam, name);
        go.transform.localPosition = new Vector3(0f, 400f, 100f);
        Animation anim = go.AddComponent(typeof(Animation)) as Animation;
        anim.AddClip(new AnimationClip("Take 001", 1f), "Take 001");
        anim.AddClip(new AnimationClip("Take 002", 1f), "Take 002");
        return go.transform;
    }

    private static void SetDialogueFields(DialogueScript dialogue, Transform scores)
    {
        GUISkin skin = new GUISkin();
        string[] styles = { "labelBubble", "hint", "hint_medium", "hint_big", "bubbleButton", "bubbleButton2", "bubbleButton3", "lentaKrestik" };
        skin.customStyles = new GUIStyle[styles.Length];
        for (int i = 0; i < styles.Length; i++)
        {
            skin.customStyles[i] = new GUIStyle();
            skin.customStyles[i].name = styles[i];
            skin.customStyles[i].normal.background = new Texture2D(256, 128);
        }
        // The bubble's label is as tall as the bubble lets it (MaxHeight 250), its button under it.
        skin.customStyles[0].fixedHeight = 250f;
        skin.button.normal.background = new Texture2D(128, 48);
        dialogue.fairy_gui_skin = skin;
        Art(dialogue);
        // The curves, picture and particles of the letters that fly to the score.
        dialogue.new_item_side_offset_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));
        dialogue.new_item_offset_in_curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
        dialogue.new_item_offset_out_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        dialogue.new_item_flyoffset_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        dialogue.new_item_mat_template = new Material(Shader.Find("fairy/Particles/Additive"));
        dialogue.new_item_particle_template = Asset("fx_letter_particles");
        dialogue.target_to_fly_explosion = Asset("fx_letter_explosion");
        dialogue.target_msg_pos_transform = scores;
        dialogue.mini_bubble_template = Asset("pf_mini_bubble");
        dialogue.message_prefab = Prefab("pf_message", typeof(GText));
        dialogue.message_prefab_normal = Prefab("pf_message_normal", typeof(GText));
    }

    // ---- prefabs loaded by path ----

    private static void RegisterPrefabs()
    {
        RegisterBlockMaterials();
        for (int i = 1; i <= 7; i++)
        {
            // Snow and ice over a block (ICE_BLOCK 0..6): a picture that melts away.
            GameObject ice = Asset("pf_block_ice_" + i);
            Sprite("ice", 1, 1, false, ice).AddComponent(typeof(FadeObject));
            PlayerLoop.AddResource("_game_art/blocks/block_ice/" + i, ice);
        }
        PlayerLoop.AddResource("_common_pf/pf_sound", SoundObject());
        PlayerLoop.AddResource("_game_art/background/green_tile_1/pf_highlight", HighlightPrefab());
        PlayerLoop.AddResource("_game_art/way/objects/pf_sphere_for_way", Asset("pf_sphere_for_way"));
        PlayerLoop.AddResource("_game_art/way/objects/pf_block_for_way", Asset("pf_block_for_way"));
        PlayerLoop.AddResource("_game_art/way/objects/pf_star_for_way", Asset("pf_star_for_way"));
        PlayerLoop.AddResource("_game_art/blocks/rocket/pf_small_rocket_1", Prefab("pf_small_rocket_1", typeof(Rocket)));
        PlayerLoop.AddResource("_game_art/blocks/rocket/pf_small_rocket_2", Prefab("pf_small_rocket_2", typeof(Rocket)));

        // Blocks: the common block for types 1..14 (CreateBlock sets its type), the others carry
        // the type their prefab is made for.
        PlayerLoop.AddResource("_game_art/blocks/common/prefabs/pf_block", BlockPrefab("pf_block", 0, true));
        PlayerLoop.AddResource("_game_art/blocks/stone/pf_stone", BlockPrefab("pf_stone", BaseObj.STONE, false));
        PlayerLoop.AddResource("_game_art/blocks/chest/chest/pf_chest", BlockPrefab("pf_chest", BaseObj.CHEST, true));
        PlayerLoop.AddResource("_game_art/blocks/metal_block/pf_metal_block", BlockPrefab("pf_metal_block", BaseObj.METAL_BLOCK, true));
        PlayerLoop.AddResource("_game_art/blocks/door/new_pf/pf_door", DoorPrefab("pf_door", BaseObj.DOOR));
        PlayerLoop.AddResource("_game_art/blocks/door/new_pf/pf_door_open_with_key_1", DoorPrefab("pf_door_open_with_key_1", BaseObj.DOOR_CLOSED_WITH_KEY_1));
        PlayerLoop.AddResource("_game_art/blocks/door/new_pf/pf_secret_door", DoorPrefab("pf_secret_door", BaseObj.DOOR));
        PlayerLoop.AddResource("_game_art/items/artefact/pf_artefact", ArtefactPrefab());
        PlayerLoop.AddResource("_game_art/items/keys/pf_key_2", BlockPrefab("pf_key_2", BaseObj.ITEM_KEY_1, false));
        PlayerLoop.AddResource("_game_art/items/coine_1/pf_coine_1", BlockPrefab("pf_coine_1", BaseObj.ITEM_COIN, false));
        PlayerLoop.AddResource("_game_art/items/coine_2/pf_coine_2", BlockPrefab("pf_coine_2", BaseObj.ITEM_COIN, false));
        PlayerLoop.AddResource("_game_art/items/coine_3/pf_coine_3", BlockPrefab("pf_coine_3", BaseObj.ITEM_COIN, false));
        PlayerLoop.AddResource("_game_art/items/jewel_1/pf_jewel_1", BlockPrefab("pf_jewel_1", BaseObj.ITEM_JEVEL, false));
        PlayerLoop.AddResource("_game_art/items/jewel_2/pf_jewel_2", BlockPrefab("pf_jewel_2", BaseObj.ITEM_JEVEL, false));
        PlayerLoop.AddResource("_game_art/items/jewel_3/pf_jewel_3", BlockPrefab("pf_jewel_3", BaseObj.ITEM_JEVEL, false));
        PlayerLoop.AddResource("_game_art/items/jewel_4/pf_jewel_4", BlockPrefab("pf_jewel_4", BaseObj.ITEM_JEVEL, false));

        PlayerLoop.AddResource("_game_art/characters/girl/pf_girl", HeroPrefab());
        PlayerLoop.AddResource("_game_art/characters/scarecrow/pf_scarecrow", CharacterPrefab("pf_scarecrow"));
        PlayerLoop.AddResource("_game_art/characters/nexus/pf_nexus", CharacterPrefab("pf_nexus"));
        PlayerLoop.AddResource("_game_art/characters/gob_mag/pf_gob_mag", CharacterPrefab("pf_gob_mag"));
        PlayerLoop.AddResource("_game_art/characters/gob/pf_gob", CharacterPrefab("pf_gob"));
        PlayerLoop.AddResource("_game_art/characters/hare/pf_hare", CharacterPrefab("pf_hare"));

        PlayerLoop.AddResource("_game_art/blocks/hole/pf_hole_1", HolePrefab("pf_hole_1"));
        PlayerLoop.AddResource("_game_art/blocks/hole/pf_hole_2", HolePrefab("pf_hole_2"));
        PlayerLoop.AddResource("_game_art/blocks/hole/pf_hole_3", HolePrefab("pf_hole_3"));
    }

    /// <summary>The tile highlight (background tile 0) with its emission and the cross it shows.</summary>
    private static GameObject HighlightPrefab()
    {
        GameObject go = Asset("pf_highlight");
        GameObject tile = Child(go, "highlight");
        tile.AddComponent(typeof(MeshRenderer));
        ChangeBackgroundEmission emission = tile.AddComponent(typeof(ChangeBackgroundEmission)) as ChangeBackgroundEmission;
        GameObject cross = Asset("pf_cross");
        Child(cross, "cross").AddComponent(typeof(MeshRenderer));
        emission.Set("cross_for_disabled", cross);
        return go;
    }

    private static GameObject SoundObject()
    {
        GameObject go = Asset("pf_sound");
        go.AddComponent(typeof(AudioSource));
        go.AddComponent(typeof(DestroySoundObject));
        return go;
    }

    /// <summary>
    /// A block prefab: the Block with its collider (the prefab stands turned 270 degrees about x on
    /// the board when CreateBlock turns it, so its local z is up then) and the effects its code
    /// instantiates without a null test. Items the hero takes and the artefact it opens have no
    /// collider: the board under them takes the clicks and the hover that send the hero there.
    /// </summary>
    public static GameObject BlockPrefab(string name, int type, bool turned)
    {
        GameObject go = Asset(name);
        if (!BaseObj.BlockCanTake(type) && type != BaseObj.ARTEFACT)
        {
            BoxCollider box = go.AddComponent(typeof(BoxCollider)) as BoxCollider;
            box.center = turned ? new Vector3(0f, 0f, 10f) : new Vector3(0f, 10f, 0f);
            box.size = turned ? new Vector3(26f, 26f, 20f) : new Vector3(26f, 20f, 26f);
        }
        Block block = go.AddComponent(typeof(Block)) as Block;
        block.block_type = type;
        block.block_9_destroy_effect = Asset("fx_block_9_destroy");
        block.bomb_destroy_effect = Asset("fx_bomb_destroy");
        block.chain_destroy_effect = Asset("fx_chain_destroy");
        block.rainbow_destroy_effect = Asset("fx_rainbow_destroy");
        block.rocket_destroy_effect = Asset("fx_rocket_destroy");
        block.destroy_effect = Asset("fx_destroy");
        block.destroy_snow_effect = Asset("fx_destroy_snow");
        block.destroy_ice_effect = Asset("fx_destroy_ice");
        block.destroy_frozen_effect = Asset("fx_destroy_frozen");
        block.magic_add_effect = MagicFly("fx_magic_add");
        block.magic_add_effect_4 = MagicFly("fx_magic_add_4");
        block.magic_add_effect_5 = MagicFly("fx_magic_add_5");
        block.magic_add_9_effect = MagicFly("fx_magic_add_9");
        block.deselect_effect = Asset("fx_deselect");
        block.block_up_effect = Asset("fx_block_up");
        block.take_block_effect = Asset("fx_take_block");
        block.metal_block_sparks_effect = Asset("fx_metal_sparks");
        block.snow_destroy_effect = Asset("fx_snow_destroy");
        block.parachute = Parachute();
        block.Set("block_main", BlockPicture("pf_block_main"));
        block.block_main_bomb = BlockPicture("pf_block_main_bomb");
        block.block_main_rocket = BlockPicture("pf_block_main_rocket");
        block.block_main_dynamite = BlockPicture("pf_block_main_dynamite");
        block.block_liquid = AnimationPrefab("pf_block_liquid", 8, true, false);
        block.block_from_newborn = AnimationPrefab("pf_block_from_newborn", 8, false, false);
        block.block_newborn = AnimationPrefab("pf_block_newborn", 8, true, false);
        block.block_over = AnimationPrefab("pf_block_over", 8, true, false);
        return go;
    }

    /// <summary>
    /// A block's resting picture: its shadow (the 64-pixel sheet), the main sprite with its
    /// animations and the cut sprite with the emission glow, in the order Block finds them.
    /// </summary>
    private static GameObject BlockPicture(string name)
    {
        GameObject go = Asset(name);
        Sprite("shadow", 8, 16, false, go).GetComponent<AnimatedTexture>().frame_size_x = 64;
        Sprite("main", 8, 16, false, go);
        Sprite("cut", 8, 16, true, go).AddComponent(typeof(ChangeEmmisionColor));
        return go;
    }

    /// <summary>
    /// The block materials ResLoader loads by path for the resting pictures (main, shadow and
    /// liquid), each with its sheet: a blank 1024x1024 texture of 128-pixel frames.
    /// </summary>
    private static void RegisterBlockMaterials()
    {
        string[] kinds = { "bomb/Materials/mt_bomb_gB", "chain_light/Materials/mt_chain_light_gB", "rocket/Materials/mt_rocket_gA",
            "dynamite/Materials/mt_dynamite_gA", "rainbow/Materials/mt_rainbow_gB", "chain_light/Materials_shadow/mt_chain_light_shadow",
            "rainbow/Materials_shadow/mt_rainbow_shadow", "bomb_liquid/Materials/mt_bomb_liquid_gC",
            "chain_light_liquid/Materials/mt_chain_light_liquid_gD", "rainbow_liquid/Materials/mt_rainbow_liquid_gE" };
        for (int i = 1; i <= 9 + kinds.Length; i++)
        {
            string path = "_game_art/blocks/" + (i <= 9 ? "block_" + i + "/Materials/mt_block_" + i : kinds[i - 10]);
            Material material = new Material(Shader.Find("fairy/Transparent/VertexLit"));
            material.name = path.Substring(path.LastIndexOf('/') + 1);
            material.mainTexture = new Texture2D(1024, 1024);
            PlayerLoop.AddResource(path, material);
        }
    }

    /// <summary>
    /// An artefact (map codes 144..158): a block with ArtefactLogic and its resting, shining and
    /// opening animations.
    /// </summary>
    private static GameObject ArtefactPrefab()
    {
        GameObject go = BlockPrefab("pf_artefact", BaseObj.ARTEFACT, false);
        ArtefactLogic artefact = go.AddComponent(typeof(ArtefactLogic)) as ArtefactLogic;
        artefact.Set("artefact_main", AnimationPrefab("artefact_main", 8, true, false));
        artefact.Set("artefact_static", AnimationPrefab("artefact_static", 8, false, false));
        artefact.Set("artefact_open", AnimationPrefab("artefact_open", 16, false, false));
        return go;
    }

    /// <summary>A door: a block whose main picture has the open (1) and close (2) animations.</summary>
    private static GameObject DoorPrefab(string name, int type)
    {
        GameObject go = BlockPrefab(name, type, false);
        go.GetComponent<Block>().Set("block_main", Sprite("pf_door_main", 8, 16, false, null));
        return go;
    }

    private static GameObject LockPrefab(string name)
    {
        GameObject go = Asset(name);
        Sprite("lock", 8, 16, false, go);
        return go;
    }

    private static GameObject Parachute()
    {
        GameObject go = Asset("pf_parachute");
        Sprite("parachute", 8, 16, false, go).AddComponent(typeof(FadeObject));
        return go;
    }

    /// <summary>
    /// The hero (characters 7, "pf_girl"): Hero with its collider, an animation for each of its
    /// states, the fairy, the doors it enters by and the life indicator.
    /// </summary>
    private static GameObject HeroPrefab()
    {
        GameObject go = Asset("pf_girl");
        BoxCollider box = go.AddComponent(typeof(BoxCollider)) as BoxCollider;
        box.center = new Vector3(0f, 0f, 15f);
        box.size = new Vector3(24f, 24f, 30f);
        Hero hero = go.AddComponent(typeof(Hero)) as Hero;
        hero.hero_main = AnimationPrefab("hero_main", 16, true, true);
        hero.hero_enter = AnimationPrefab("hero_enter", 8, false, false);
        hero.hero_exit = AnimationPrefab("hero_exit", 8, false, false);
        hero.hero_stand_hold = AnimationPrefab("hero_stand_hold", 8, false, false);
        hero.hero_over = AnimationPrefab("hero_over", 8, false, true);
        hero.hero_press = AnimationPrefab("hero_press", 8, false, false);
        hero.hero_rotate_in_air = AnimationPrefab("hero_rotate_in_air", 4, false, false);
        hero.hero_rotate_in_land = AnimationPrefab("hero_rotate_in_land", 40, false, false);
        hero.hero_deselect = AnimationPrefab("hero_deselect", 8, false, false);
        hero.hero_move = AnimationPrefab("hero_move", 8, true, false);
        hero.hero_select_block = AnimationPrefab("hero_select_block", 8, false, false);
        hero.hero_select_block_stand = AnimationPrefab("hero_select_block_stand", 8, true, false);
        hero.hero_move_block = AnimationPrefab("hero_move_block", 8, false, false);
        hero.hero_teleport_in = AnimationPrefab("hero_teleport_in", 8, false, false);
        hero.hero_teleport_out = AnimationPrefab("hero_teleport_out", 8, false, false);
        hero.hero_find_exit = AnimationPrefab("hero_find_exit", 8, false, false);
        hero.hero_see_under = AnimationPrefab("hero_see_under", 8, false, false);
        hero.portal_teleport_in = Asset("fx_portal_in");
        hero.portal_teleport_out = Asset("fx_portal_out");
        hero.door_in = AnimationPrefab("hero_door_in", 8, false, false);
        hero.door = Asset("hero_door");
        hero.door.AddComponent(typeof(Block));
        Sprite("hero_door_sprite", 16, 16, false, hero.door);
        hero.door_out = AnimationPrefab("hero_door_out", 16, false, false);
        hero.secret_door_out = AnimationPrefab("hero_secret_door_out", 16, false, false);
        hero.trace_effect = Asset("fx_trace");
        hero.deselect_effect = Asset("fx_hero_deselect");
        hero.life_indicator = LifeIndicatorPrefab();
        hero.fairy = FairyPrefab();
        return go;
    }

    /// <summary>An animation prefab: a root holding one sprite, with the emission glow if asked.</summary>
    public static GameObject AnimationPrefab(string name, int cells, bool loop, bool emission)
    {
        GameObject go = Asset(name);
        GameObject s = Sprite(name + "_sprite", cells, 16, loop, go);
        if (emission)
        {
            s.AddComponent(typeof(ChangeEmmisionColor));
        }
        return go;
    }

    private static GameObject FairyPrefab()
    {
        GameObject go = Asset("pf_fairy");
        Fairy fairy = go.AddComponent(typeof(Fairy)) as Fairy;
        GameObject in_game = Asset("fairy_in_game");
        GameObject body = Sprite("fairy", 8, 16, true, in_game);
        body.layer = 2;
        (body.AddComponent(typeof(BoxCollider)) as BoxCollider).size = new Vector3(10f, 10f, 10f);
        body.AddComponent(typeof(FadeController));
        fairy.fairy_in_game = in_game;
        fairy.fairy_in = AnimationPrefab("fairy_in", 8, false, false);
        fairy.fairy_out = AnimationPrefab("fairy_out", 8, false, false);
        fairy.fairy_left = AnimationPrefab("fairy_left", 8, false, false);
        fairy.fairy_right = AnimationPrefab("fairy_right", 8, false, false);
        fairy.fairy_static_1 = AnimationPrefab("fairy_static_1", 8, false, false);
        fairy.fairy_static_2 = AnimationPrefab("fairy_static_2", 8, false, false);
        return go;
    }

    private static GameObject LifeIndicatorPrefab()
    {
        GameObject go = Asset("pf_life_indicator");
        GameObject bar = Child(go, "life");
        bar.AddComponent(typeof(MeshRenderer));
        bar.AddComponent(typeof(FadeController));
        LifeIndicator life = bar.AddComponent(typeof(LifeIndicator)) as LifeIndicator;
        life.scale_curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.25f, 1.3f), new Keyframe(0.5f, 1f));
        return go;
    }

    /// <summary>
    /// A board character: Character with its collider, its idle, magic, appear and disappear
    /// animations, the doors it comes and goes by, its life indicator and the effects it spawns.
    /// </summary>
    private static GameObject CharacterPrefab(string name)
    {
        GameObject go = Asset(name);
        BoxCollider box = go.AddComponent(typeof(BoxCollider)) as BoxCollider;
        box.center = new Vector3(0f, 15f, 0f);
        box.size = new Vector3(24f, 30f, 24f);
        Character character = go.AddComponent(typeof(Character)) as Character;
        character.Set("character_static_1", AnimationPrefab(name + "_static_1", 8, false, false));
        character.Set("character_static_2", AnimationPrefab(name + "_static_2", 8, false, false));
        character.Set("character_magic", AnimationPrefab(name + "_magic", 8, false, false));
        character.Set("character_appear", AnimationPrefab(name + "_appear", 8, false, false));
        character.Set("character_disappear", AnimationPrefab(name + "_disappear", 8, false, false));
        character.door_in = AnimationPrefab(name + "_door_in", 8, false, false);
        character.door_out = AnimationPrefab(name + "_door_out", 8, false, false);
        character.life_indicator = LifeIndicatorPrefab();
        character.magic_effect = Asset("fx_character_magic");
        character.note = Asset("pf_note");
        character.all_gems_found = Asset("pf_all_gems_found");
        character.nexus_hint = Asset("pf_nexus_hint");
        character.nexus_hint_solve = Asset("pf_nexus_hint_solve");
        foreach (string effect in new[] { "nexus_bubbles", "nexus_violet_particles", "nexus_particles" })
        {
            GameObject e = Asset(effect);
            e.AddComponent(typeof(ParticleEmitter));
            e.AddComponent(typeof(ParticleAnimator));
            character.Set(effect, e);
        }
        return go;
    }

    private static GameObject HolePrefab(string name)
    {
        GameObject go = Asset(name);
        go.AddComponent(typeof(Animation));
        Hole hole = go.AddComponent(typeof(Hole)) as Hole;
        hole.height_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 20f), new Keyframe(0.5f, 0f));
        hole.move_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f));
        return go;
    }

    /// <summary>
    /// A tutorial arrow: a picture that plays its one-second animation and fades in to stay (its
    /// fade runs from maximum 0 to minimum 1; Tutorial's ClearArrows swaps them to fade it out).
    /// </summary>
    private static GameObject Arrow(string name)
    {
        GameObject go = Asset(name);
        GameObject arrow = Child(go, "arrow");
        arrow.AddComponent(typeof(MeshRenderer));
        FadeObject fade = arrow.AddComponent(typeof(FadeObject)) as FadeObject;
        fade.minimum = 1f;
        fade.maximum = 0f;
        fade.flipflop = false;
        fade.speed = 2f;
        (arrow.AddComponent(typeof(Animation)) as Animation).clip = new AnimationClip(name, 1f);
        return go;
    }

    /// <summary>The orb that flies mana to a magic button or takes life from a character.</summary>
    private static GameObject MagicFly(string name)
    {
        GameObject go = Asset(name);
        go.AddComponent(typeof(MagicFlyEffect));
        GameObject particles = Child(go, "particles");
        particles.AddComponent(typeof(ParticleEmitter));
        particles.AddComponent(typeof(ParticleAnimator));
        return go;
    }

    /// <summary>A meteor: a main one explodes the area, the others their own cell.</summary>
    private static GameObject Meteorit(string name, bool main, bool destroy_block)
    {
        GameObject go = Asset(name);
        MeteoritMove meteorit = go.AddComponent(typeof(MeteoritMove)) as MeteoritMove;
        meteorit.Set("is_main", main);
        meteorit.Set("destroy_block", destroy_block);
        meteorit.Set("effect", Asset(name + "_effect"));
        // Falls its 500 to 600 units in well under a second.
        meteorit.Set("speed_min", 800f);
        meteorit.Set("speed_max", 1000f);
        return go;
    }

    private static GameObject Prefab(string name, System.Type component)
    {
        GameObject go = Asset(name);
        go.AddComponent(component);
        return go;
    }

    /// <summary>
    /// A prefab asset: out of the scene, its scripts get no calls; Instantiate makes scene copies.
    /// An effect with nothing the scripts read back is just this.
    /// </summary>
    public static GameObject Asset(string name)
    {
        return PlayerLoop.Prefab(new GameObject(name));
    }

    /// <summary>
    /// An animated picture: a renderer with a blank 1024x1024 sheet of 128-pixel frames, an
    /// AnimatedTexture playing the given cells and an AnimationControl whose eight animations play
    /// the same cells. Without a parent it is a prefab asset of its own.
    /// </summary>
    public static GameObject Sprite(string name, int cells, int fps, bool loop, GameObject parent)
    {
        GameObject go = parent != null ? Child(parent, name) : Asset(name);
        MeshRenderer mr = go.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        mr.material.mainTexture = new Texture2D(1024, 1024);
        AnimatedTexture at = go.AddComponent(typeof(AnimatedTexture)) as AnimatedTexture;
        at.total_cells = cells;
        at.fps = fps;
        at.loop = loop;
        AnimationControl ac = go.AddComponent(typeof(AnimationControl)) as AnimationControl;
        ac.animation_1_cells = ac.animation_2_cells = ac.animation_3_cells = ac.animation_4_cells = cells;
        ac.animation_5_cells = ac.animation_6_cells = ac.animation_7_cells = ac.animation_8_cells = cells;
        ac.animation_1_fps = ac.animation_2_fps = ac.animation_3_fps = ac.animation_4_fps = fps;
        ac.animation_5_fps = ac.animation_6_fps = ac.animation_7_fps = ac.animation_8_fps = fps;
        ac.animation_1_loop = ac.animation_2_loop = ac.animation_3_loop = ac.animation_4_loop = loop;
        ac.animation_5_loop = ac.animation_6_loop = ac.animation_7_loop = ac.animation_8_loop = loop;
        return go;
    }

    private static GameObject Letter()
    {
        GameObject go = Asset("gfont_letter");
        Mesh mesh = new Mesh();
        mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
        mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
        mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
        (go.AddComponent(typeof(MeshFilter)) as MeshFilter).sharedMesh = mesh;
        go.AddComponent(typeof(MeshRenderer));
        go.AddComponent(typeof(GCharUV));
        return go;
    }

    /// <summary>A child object at the parent's place, with the components given.</summary>
    public static GameObject Child(GameObject parent, string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        foreach (System.Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>Gives each texture field left unset the blank placeholder of the art the scene names.</summary>
    private static void Art(Object target)
    {
        foreach (System.Reflection.FieldInfo f in target.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
        {
            if ((f.FieldType == typeof(Texture2D) || f.FieldType == typeof(Texture)) && f.GetValue(target) == null)
            {
                f.SetValue(target, new Texture2D(64, 64));
            }
        }
    }

    /// <summary>Sets an inspector field the class keeps private ([SerializeField]), as the scene file does.</summary>
    private static void Set(this Object target, string field, object value)
    {
        System.Reflection.FieldInfo f = null;
        for (System.Type t = target.GetType(); f == null && t != null; t = t.BaseType)
        {
            f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        }
        f.SetValue(target, value);
    }
}

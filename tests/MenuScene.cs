/*
 * Builds the splash menu scene as plain objects for menu tests. It sets up a camera carrying
 * InsertHighScore and MegaGUI, a splash tree holding the six title buttons, a map layer with level
 * flags and the remaining buttons, and the rewards and artefacts layers. All 3D buttons go into
 * one array indexed the same way as purposes. That array is handed to MegaGUI only once every slot
 * is filled, and the camera is activated last. Tests then reach buttons through Button(purpose),
 * which matches purpose_in_menu, and reach flags through FlagButton, which goes by child path.
 */
using UnityEngine;

/// <summary>
/// The splash (main menu) scene as the scene would hold it: the camera with MegaGUI, the splash
/// tree whose 3D buttons are the title menu, the map layer with its level flags and buttons, the
/// artefacts and rewards layers, and the window targets. Button indices follow MegaGUI's use of
/// button3d_gos (3 new game, 6 artefacts, 9 rewards, 13/14 map arrows, 15 intro end).
/// </summary>
public class MenuScene
{
    /// <summary>
    /// The position in this array is the button's index: Tree builds indices 0 to 5 and the
    /// constructor's loop builds 6 to 18, so reordering entries moves buttons between the tree, the
    /// map and the layers.
    /// </summary>
    public static readonly string[] purposes =
    {
        "exit", "options", "help", "play", "highscores", "change players",
        "map artefacts", "map play", "map back", "map rewards", "rewards exit", "rewards help",
        "artefacts exit", "map left", "map right", "map intro end", "map glade", "map intro", "artefacts help"
    };

    public MegaGUI gui;
    public GameObject cam;
    public Transform target;
    public Transform target_2;
    public Transform target_3;
    public GameObject map_map;

    /// <summary>Builds the scene with these flags on the map: regular ones as (pack, level),
    /// side ones as (pack, level, price, pack to appear after, level to appear after).</summary>
    public MenuScene(int[][] flags, int[][] side_flags)
    {
        SceneParts.Common("_Splash");
        cam = SceneParts.MainCamera("Main Camera");
        cam.AddComponent(typeof(InsertHighScore));
        gui = cam.AddComponent(typeof(MegaGUI)) as MegaGUI;
        gui.cheat_mode_on = false;
        gui.fairy_gui_skin = SceneParts.skin;
        gui.new_item_mat_template = new Material(Shader.Find("Diffuse"));
        gui.minigame_flag_texture_n = Named("minigame");
        gui.minigame_flag_star_texture_n = Named("minigame star");
        gui.help_pictures = new Texture2D[34];
        gui.help_pic_rects = new Rect[31];
        gui.help_text_rects = new Rect[31];
        target = SceneParts.WindowTarget(cam, "target");
        target_2 = SceneParts.WindowTarget(cam, "target_2");
        target_3 = SceneParts.WindowTarget(cam, "target_3");
        gui.target = target;
        gui.target_2 = target_2;
        gui.target_3 = target_3;
        gui.tx_newgame_n = new Texture2D(8, 8);
        gui.tx_continue_n = new Texture2D(8, 8);
        gui.tx_artefacts_n = new Texture2D(8, 8);
        gui.tx_artefacts_n_disabled = new Texture2D(8, 8);
        gui.tx_rewards_n = new Texture2D(8, 8);
        gui.tx_rewards_n_disabled = new Texture2D(8, 8);
        gui.glade_tutorial_darken_tx = new Texture2D(8, 8);

        // Sized to purposes (19 slots); Tree fills 0 to 5 and the loop below fills 6 to 18.
        GameObject[] buttons = new GameObject[purposes.Length];

        // The splash: the tree now in the scene and the season trees that replace it.
        GameObject splash = new GameObject("Splash");
        gui.root_holder = splash.transform;
        // Only this tree writes into buttons; the season tree gets its own throwaway array so its
        // copies cannot replace the scene tree's title buttons.
        GameObject tree = Tree("elka", buttons);
        tree.transform.parent = splash.transform;
        gui.elka_to_delete = tree;
        // One prefab stands in for all four season variants, so whichever one MegaGUI picks has
        // the same six buttons.
        GameObject season_tree = PlayerLoop.Prefab(Tree("elka_season", new GameObject[purposes.Length]));
        gui.elka_winter = season_tree;
        gui.elka_summer = season_tree;
        gui.elka_winter_with_woman = season_tree;
        gui.elka_summer_with_woman = season_tree;

        GameObject fps = new GameObject("fps");
        (fps.AddComponent(typeof(showFPS)) as showFPS).update_gui = false;
        GameObject hello = new GameObject("GFont_Hello");
        hello.AddComponent(typeof(GText));
        GameObject collider = new GameObject("menu_window_collider");
        collider.AddComponent(typeof(MeshRenderer));
        collider.AddComponent(typeof(FadeObject3));
        GameObject orange_flag = new GameObject("flag");
        orange_flag.transform.position = new Vector3(0f, 30f, 100f);

        // The map, seen by the camera at z -1114.
        GameObject map = new GameObject("MapMenu_Layer");
        map_map = GameScene.Child(map, "map_map");
        map_map.transform.position = new Vector3(0f, 0f, -1014f);
        GameObject flags_layer = GameScene.Child(map_map, "Flags_Layer");
        flags_layer.AddComponent(typeof(FlagsManagerLogic));
        foreach (int[] f in flags)
        {
            // Regular flags get price and wait pack/level 0, so Flag leaves them not purchasable;
            // the name has no "_s", so they take the regular row position.
            Flag(flags_layer, "flag_" + f[0] + "_" + f[1], f[0], f[1], 0, 0, 0);
        }
        foreach (int[] f in side_flags)
        {
            // The "flag_s_" prefix is what Flag tests to choose the side position, so side flags
            // must keep it.
            Flag(flags_layer, "flag_s_" + f[0] + "_" + f[1], f[0], f[1], f[2], f[3], f[4]);
        }
        GameObject map_gui = GameScene.Child(map, "gui");
        map_gui.transform.position = new Vector3(0f, 0f, -1014f);
        GameScene.Child(map_gui, "_map_left");
        GameScene.Child(map_gui, "_map_right");
        GameObject artefacts = new GameObject("Artefacts_Layer");
        GameObject rewards = new GameObject("Rewards_Layer");
        for (int i = 6; i < purposes.Length; i++)
        {
            // Indices 10 and 11 (rewards exit, rewards help) go to the rewards layer, 12 and 18
            // (artefacts exit, artefacts help) to the artefacts layer, and all others to the map
            // gui. The x position is -60 + 10·(i-6): i=6 gives -60 and i=18 gives 60, all at y
            // -40.
            GameObject parent = i == 10 || i == 11 ? rewards : (i == 12 || i == 18 ? artefacts : map_gui);
            buttons[i] = Button(parent, purposes[i], new Vector3(-60f + 10f * (i - 6), -40f, 0f));
        }
        gui.tr_artefacts_button = buttons[6].transform;
        gui.tr_rewards_button = buttons[9].transform;

        // The glade button on the map: its glow and the "new items" text.
        GameObject glade = buttons[16].transform.parent.gameObject;
        SceneParts.Quad(glade, "C");
        GameObject glow = SceneParts.Quad(glade, "glow");
        glow.AddComponent(typeof(Animation));
        gui.glade_button_glow_go = glow;
        gui.glade_tutorial_button = glade.transform;
        gui.glade_button_particle_fx = GameScene.Child(glade, "fx").AddComponent(typeof(ParticleEmitter)) as ParticleEmitter;
        GameObject new_items = GameScene.Child(map_gui, "GFont_new_items");
        new_items.AddComponent(typeof(GText));
        gui.gfont_new_items_available = new_items.transform;
        GameObject fairy_way = new GameObject("waypoint_map_fairy");
        fairy_way.AddComponent(typeof(ParticleEmitter));
        gui.waypoint_map_fairy = fairy_way;

        // Assigned only after both the tree and the loop have filled every slot, so no entry is
        // null.
        gui.button3d_gos = buttons;
        cam.active = true;
    }

    /// <summary>A splash tree carrying the title menu buttons 0 to 5.</summary>
    private static GameObject Tree(string name, GameObject[] buttons)
    {
        GameObject tree = new GameObject(name);
        tree.transform.position = new Vector3(0f, 0f, 100f);
        for (int i = 0; i < 6; i++)
        {
            // The six title buttons sit in a row at y -20: x = -50 + 20·i, from -50 for "exit" to
            // 50 for "change players".
            buttons[i] = Button(tree, purposes[i], new Vector3(-50f + 20f * i, -20f, 0f));
        }
        SeasonButtonHolder holder = tree.AddComponent(typeof(SeasonButtonHolder)) as SeasonButtonHolder;
        holder.buttons = new GameObject[6];
        // The holder gets its own array holding the same six button objects as the first six slots
        // of buttons.
        System.Array.Copy(buttons, holder.buttons, 6);
        return tree;
    }

    /// <summary>A 3D button: its N/H/P quads and the clickable child with UIControl3D.</summary>
    private static GameObject Button(GameObject parent, string purpose, Vector3 local_position)
    {
        // The group carries the position and the N/H/P quads; the returned object is the scaled
        // "button" child with the collider and UIControl3D, and its parent is the group.
        GameObject group = GameScene.Child(parent, purpose + " group");
        group.transform.localPosition = local_position;
        SceneParts.Quad(group, "N");
        SceneParts.Quad(group, "H");
        SceneParts.Quad(group, "P");
        GameObject button = GameScene.Child(group, "button");
        button.transform.localScale = new Vector3(8f, 8f, 1f);
        button.AddComponent(typeof(BoxCollider));
        UIControl3D control = button.AddComponent(typeof(UIControl3D)) as UIControl3D;
        control.purpose_in_menu = purpose;
        return button;
    }

    private static void Flag(GameObject layer, string name, int pack, int level, int price, int wait_pack, int wait_level)
    {
        GameObject flag = GameScene.Child(layer, name);
        // Side and regular flags are told apart only by "_s" in the name given by the constructor.
        bool side = name.Contains("_s");
        // x = 8·level - 40, so level 5 sits at 0. Regular flags step down by pack (pack 1 at y 0,
        // pack 3 at -20); side flags use 15·(pack - 6), so pack 6 sits at 0 and pack 7 at 15.
        flag.transform.localPosition = new Vector3(8f * level - 40f, side ? 15f * (pack - 6) : 10f * (1 - pack), 0f);
        flag.AddComponent(typeof(MeshRenderer));
        GameObject button = GameScene.Child(flag, "button");
        button.transform.localScale = new Vector3(4f, 4f, 1f);
        button.AddComponent(typeof(BoxCollider));
        (button.AddComponent(typeof(UIControl3D)) as UIControl3D).purpose_in_menu = "flag";
        MapFlagLogic logic = flag.AddComponent(typeof(MapFlagLogic)) as MapFlagLogic;
        logic.pack_id = pack;
        logic.level_id = level;
        logic.price = price;
        // A flag counts as purchasable only when its price is above zero.
        logic.purchasable_level = price > 0;
        logic.wait_pack_to_appear_if_is_side_level = wait_pack;
        logic.wait_level_to_appear_if_is_side_level = wait_level;
        // The six state textures are blank 8x8 textures told apart only by their names.
        logic.tx_red = Named("red");
        logic.tx_red_hover = Named("red hover");
        logic.tx_red_pressed = Named("red pressed");
        logic.tx_green = Named("green");
        logic.tx_star = Named("star");
        logic.tx_disabled = Named("disabled");
        logic.current = SceneParts.Quad(flag, "current");
        logic.current_fx = GameScene.Child(flag, "current_fx").transform;
        logic.current_fx.gameObject.AddComponent(typeof(ParticleEmitter));
        logic.P = SceneParts.Quad(flag, "P");
        logic.H = SceneParts.Quad(flag, "H");
    }

    private static Texture2D Named(string name)
    {
        Texture2D texture = new Texture2D(8, 8);
        texture.name = name;
        return texture;
    }

    /// <summary>
    /// Searches only the buttons handed to MegaGUI, matching purpose_in_menu exactly; returns null
    /// when no button has that purpose. Season tree copies are never found, since they are not in
    /// button3d_gos.
    /// </summary>
    public UIControl3D Button(string purpose)
    {
        foreach (GameObject b in gui.button3d_gos)
        {
            UIControl3D control = b.GetComponent(typeof(UIControl3D)) as UIControl3D;
            if (control.purpose_in_menu == purpose)
            {
                return control;
            }
        }
        return null;
    }

    public GameObject FlagButton(string flag_name)
    {
        // flag_name is the object name the constructor gave, such as "flag_2_3" or "flag_s_6_1";
        // the path runs from map_map through the flags layer to the flag's clickable child.
        return map_map.transform.Find("Flags_Layer/" + flag_name + "/button").gameObject;
    }
}

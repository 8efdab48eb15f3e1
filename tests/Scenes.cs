using System.Linq;
using UnityEngine;

/// <summary>
/// Test-only builders of the scene objects the glade, artefact and reward jobs look up, built as
/// the scenes hold them. A top-down orthographic camera maps one screen pixel to one world unit:
/// screen (x, y) sees world x - 512, z y - 384 (a 1024x768 screen).
/// </summary>
public static class Scenes
{
    public static GameObject Obj(string name, Transform parent, Vector3 pos, params System.Type[] types)
    {
        GameObject go = new GameObject(name);
        go.active = false;
        go.transform.parent = parent;
        go.transform.position = pos;
        foreach (System.Type t in types)
        {
            go.AddComponent(t);
        }
        return go;
    }

    public static T Get<T>(GameObject go) where T : Component
    {
        return go.GetComponent(typeof(T)) as T;
    }

    public static GameObject On(GameObject go)
    {
        go.active = true;
        return go;
    }

    /// <summary>Screen point of a world position under the camera.</summary>
    public static Vector2 Screen(Vector3 world)
    {
        return new Vector2(world.x + 512f, world.z + 384f);
    }

    public static AnimationCurve Ramp(float time, float from, float to)
    {
        return new AnimationCurve(new Keyframe(0f, from), new Keyframe(time, to));
    }

    /// <summary>A renderer child with a small readable texture, as the art would give.</summary>
    public static GameObject Model(string name, Transform parent)
    {
        GameObject go = Obj(name, parent, parent.position, typeof(MeshRenderer));
        go.active = parent.gameObject.active;
        go.renderer.material.mainTexture = new Texture2D(4, 4);
        return go;
    }

    /// <summary>The loader, the sound prefab, the camera with the dialogues, Music and GlobalGo with the game text.</summary>
    public static void Common(string player)
    {
        MegaGUI.current_player = player;
        UnityEngine.Screen.SetResolution(1024, 768, false);
        PlayerLoop.AddResource("_common_pf/pf_sound", new GameObject("pf_sound", typeof(AudioSource), typeof(DestroySoundObject)));
        GameObject cam = Obj("Main Camera", null, new Vector3(0f, 1000f, 0f), typeof(Camera), typeof(FadeGUI), typeof(DialogueScript));
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        Camera c = Get<Camera>(cam);
        c.orthographic = true;
        c.orthographicSize = 384f;
        c.farClipPlane = 3000f;
        GUISkin skin = new GUISkin();
        skin.button.normal.background = new Texture2D(80, 30);
        skin.customStyles = new[] { "labelBubble", "hint", "hint_medium", "hint_big" }.Select(n => new GUIStyle { name = n }).ToArray();
        foreach (GUIStyle style in skin.customStyles)
        {
            style.normal.background = new Texture2D(200, 100);
        }
        DialogueScript dialogue = Get<DialogueScript>(cam);
        dialogue.fairy_gui_skin = skin;
        dialogue.tx_bubble_tip_top = new Texture2D(20, 20);
        On(cam);
        Loader();
        On(Obj("Music", null, Vector3.zero, typeof(SoundControl), typeof(MusicControl)));
        GameObject global = Obj("GlobalGo", null, Vector3.zero, typeof(TextTmp));
        Get<TextTmp>(global).english = (TextAsset)Resources.Load("_text/English/English");
        On(global);
    }

    /// <summary>
    /// The loader's SceneManager, which survives loads and runs the scene changes, and its black
    /// "Camera", the main camera once a scene's own is gone (built after the scene's camera).
    /// </summary>
    public static void Loader()
    {
        GameObject loader = Obj("_LOADER", null, Vector3.zero, typeof(Camera), typeof(SceneManager));
        Get<SceneManager>(loader).loading_screen = PlayerLoop.Prefab(new GameObject("pf_loading_screen"));
        GameObject black = On(Obj("Camera", loader.transform, Vector3.zero, typeof(Camera)));
        black.tag = "MainCamera";
        On(loader);
    }

    static GameObject Effect(string name)
    {
        GameObject fx = Obj(name, null, Vector3.zero, typeof(MeshParticleEmitter), typeof(ParticleRenderer));
        On(Obj("mesh", fx.transform, Vector3.zero, typeof(MeshRenderer)));
        return PlayerLoop.Prefab(On(fx));
    }

    static UIControl3D Button3D(string name, Vector3 pos)
    {
        GameObject group = On(Obj(name, null, pos));
        GameObject button = Obj("collider", group.transform, pos, typeof(BoxCollider), typeof(UIControl3D));
        Get<BoxCollider>(button).size = new Vector3(40f, 10f, 40f);
        return Get<UIControl3D>(On(button));
    }

    /// <summary>
    /// The glade: items "1".."n" (objects and shop buttons, the button of item i priced prices[i-1]),
    /// the ground (300 around the centre), the trash at (200, 0, 200), exit at (250, 0, -300), the
    /// frog paths without frogs.
    /// </summary>
    public static GladeLogic Glade(params int[] prices)
    {
        Common("Anna");
        GameObject follow = Obj("MouseFollow", null, Vector3.zero, typeof(MouseFollow));
        Get<MouseFollow>(follow).only_follow = true;
        On(follow);
        On(Obj("Scores", null, Vector3.zero, typeof(GText)));
        On(Obj("_Objects_girl", null, new Vector3(-150f, 0f, 150f)));
        // The pause window (a job of its own) is there for GladeLogic to find, but not run.
        GameObject window = Obj("gamepausedwindow", null, Vector3.zero, typeof(GamePausedWindow));
        Get<GamePausedWindow>(window).enabled = false;
        On(window);

        GameObject animal = On(Obj("minigame_animal", null, Vector3.zero));
        foreach (string part in new[] { "back", "_back" })
        {
            GameObject ground = Obj(part, animal.transform, new Vector3(0f, -5f, 0f), typeof(BoxCollider));
            Get<BoxCollider>(ground).size = new Vector3(600f, 10f, 600f);
            On(ground);
        }
        On(Obj("bg", animal.transform, Vector3.zero));

        foreach (string side in new[] { "scroll_left_button", "scroll_right_button" })
        {
            GameObject arrow = Obj(side, null, new Vector3(side.Contains("left") ? -450f : -400f, 0f, -350f), typeof(GladeScrollButton), typeof(MeshRenderer), typeof(BoxCollider));
            Get<BoxCollider>(arrow).size = new Vector3(30f, 10f, 30f);
            Get<GladeScrollButton>(arrow).scroll_coeff = side.Contains("left") ? -100f : 100f;
            On(arrow);
        }

        GameObject trash = Obj("trash", null, new Vector3(200f, 0f, 200f), typeof(SphereCollider), typeof(TrashLogic));
        Get<SphereCollider>(trash).radius = 60f;
        Get<TrashLogic>(trash).drop_curve = Ramp(0.6f, 0.8f, 1f);
        On(trash);
        GameObject bin = Obj("bin", trash.transform, trash.transform.position, typeof(SphereCollider), typeof(MeshRenderer), typeof(ChestEmissionRed));
        Get<SphereCollider>(bin).radius = 30f;
        On(bin);

        GameObject objects = Obj("Objects", null, Vector3.zero);
        GameObject buttons = Obj("Buttons", null, Vector3.zero);
        for (int i = 1; i <= prices.Length; i++)
        {
            GameObject item = Obj(i.ToString(), objects.transform, Vector3.zero, typeof(GladeObject), typeof(CapsuleCollider), typeof(Rigidbody));
            GladeObject glade_object = Get<GladeObject>(item);
            glade_object.environment_objects = new GameObject[0];
            glade_object.bound_points = new Vector3[0];
            Get<CapsuleCollider>(item).radius = 20f;
            Get<CapsuleCollider>(item).height = 40f;
            Model("model", On(item).transform);

            GameObject button = Obj(i.ToString(), buttons.transform, new Vector3(-200f, 50f, -200f), typeof(GladeButton), typeof(BoxCollider));
            Get<GladeButton>(button).get_money_count = prices[i - 1];
            Get<BoxCollider>(button).size = new Vector3(30f, 10f, 30f);
            Model("object", On(button).transform);
        }

        GameObject paths = On(Obj("frog_paths", null, Vector3.zero));
        AISystem[] path = new AISystem[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject p = Obj("path" + i, paths.transform, Vector3.zero, typeof(AISystem));
            path[i] = Get<AISystem>(p);
            path[i].aiScript = new Object { name = "FrogMiniGameAI" };
            On(p);
        }

        GameObject price = Obj("price", null, Vector3.zero);
        On(Obj("label", price.transform, Vector3.zero, typeof(MeshRenderer), typeof(FadeController)));
        GameObject fairy = Obj("fairy", null, Vector3.zero, typeof(Fairy));
        Get<Fairy>(fairy).fairy_for_menu = true;

        GameObject go = Obj("GladeLogic", null, Vector3.zero, typeof(StartSimulation), typeof(GladeLogic));
        Get<StartSimulation>(go).path = path;
        GladeLogic glade = Get<GladeLogic>(go);
        glade.object_radius = 100f;
        glade.drag_scale = Ramp(0.2f, 1f, 1.1f);
        glade.drag_scale_time = 0.2f;
        glade.appear_object = Ramp(0.2f, 0f, 1f);
        glade.button_scale = Ramp(0.2f, 1f, 1.2f);
        glade.scroll_button_scale = Ramp(0.2f, 1f, 1.2f);
        glade.buttons_go = PlayerLoop.Prefab(On(buttons));
        glade.objects_go = PlayerLoop.Prefab(On(objects));
        glade.price_prefab = PlayerLoop.Prefab(On(price));
        glade.price_1000 = glade.price_2500 = glade.price_5000 = new Texture2D(4, 4);
        glade.price_7500 = glade.price_10000 = glade.price_15000 = new Texture2D(4, 4);
        glade.new_button_effect = Effect("new_fx");
        glade.pressed_button_effect = Effect("pressed_fx");
        glade.fairy_prefab = PlayerLoop.Prefab(On(fairy));
        glade.button_exit_go = Button3D("button_exit", new Vector3(250f, 0f, -300f)).transform.parent.gameObject;
        glade.button_help = Button3D("button_help", new Vector3(300f, 0f, -300f));
        glade.no_transparent_material = new Material(Shader.Find("Diffuse"));
        On(go);
        return glade;
    }

    /// <summary>A menu layer as the loaded menu leaves it: active for the first frame, then put away by MegaGUI.Start.</summary>
    static GameObject Loaded(GameObject layer)
    {
        layer.SetActiveRecursively(true);
        PlayerLoop.Frame();
        layer.SetActiveRecursively(false);
        return layer;
    }

    /// <summary>
    /// The menu's artefact screen as MegaGUI finds it, put away: "Artefacts_Layer" with the
    /// ArtefactsManager, slots artefact_slot_1..3 at x -100, 0, 100 (z -200) and 15 bottles
    /// hanging at x -280 + 40 i (z 200). The menu itself (MegaGUI) is present but not run.
    /// </summary>
    public static GameObject Artefacts()
    {
        Common("Anna");
        GameObject menu = Obj("menu", null, Vector3.zero, typeof(MegaGUI));
        Get<MegaGUI>(menu).enabled = false;
        Get<MegaGUI>(menu).cheat_mode_on = false;
        // What MegaGUI.Start takes from its field in the released game.
        MegaGUI.cheat_mode = false;
        On(menu);
        GameObject layer = Obj("Artefacts_Layer", null, Vector3.zero, typeof(ArtefactsManager));
        ArtefactsManager manager = Get<ArtefactsManager>(layer);
        manager.slots = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Obj("artefact_slot_" + (i + 1), layer.transform, new Vector3(-100f + 100f * i, 0f, -200f), typeof(BoxCollider), typeof(ArtefactSlotHinter));
            Get<BoxCollider>(slot).size = new Vector3(30f, 10f, 30f);
            Get<ArtefactSlotHinter>(slot).id = i;
            manager.slots[i] = slot.transform;
        }
        for (int i = 0; i < ArtefactsManager.total_item_count; i++)
        {
            Vector3 pos = new Vector3(-280f + 40f * i, 0f, 200f);
            GameObject bottle = Obj("bottle_" + i, layer.transform, pos, typeof(BoxCollider), typeof(BottleLogic));
            Get<BoxCollider>(bottle).size = new Vector3(30f, 10f, 30f);
            BottleLogic logic = Get<BottleLogic>(bottle);
            logic.artefact_id = i;
            logic.tx_empty_slot_bottle = new Texture2D(2, 2);
            logic.tx_empty_slot_rope = new Texture2D(2, 2);
            GameObject rope_anim = Obj("rope_anim", bottle.transform, pos, typeof(Animation));
            foreach (string clip in new[] { "start", "static", "push" })
            {
                Get<Animation>(rope_anim).AddClip(new AnimationClip(clip, 1f), clip);
            }
            Model("rope", rope_anim.transform);
            Transform glass = Model("bottle_glass", Obj("dummy", bottle.transform, pos).transform).transform;
            Model("sh", glass);
            logic.bottle_on_tip = Model("tip", bottle.transform).transform;
            Model("sh", logic.bottle_on_tip);
            manager.artefact_gos[i] = bottle;
        }
        return Loaded(layer);
    }

    /// <summary>
    /// The menu's rewards screen as MegaGUI finds it, put away: "Rewards_Layer" with RewardsLogic,
    /// four poles of 20 gems under "lotki" and four doors (closed picture on the door child, open
    /// one on the door itself).
    /// </summary>
    public static RewardsLogic Rewards()
    {
        Common("Anna");
        GameObject layer = Obj("Rewards_Layer", null, Vector3.zero, typeof(RewardsLogic));
        RewardsLogic rewards = Get<RewardsLogic>(layer);
        rewards.lotki = Obj("lotki", layer.transform, Vector3.zero);
        rewards.doors = new GameObject[4];
        rewards.gem_groups_to_combine = new GameObject[4];
        rewards.gem_explode_effect = new GameObject[4];
        for (int pole = 1; pole <= 4; pole++)
        {
            for (int id = 1; id <= 20; id++)
            {
                GameObject gem = Obj("gem", rewards.lotki.transform, new Vector3(pole * 100f, 0f, id * 10f), typeof(RewardsGemLogic), typeof(MeshRenderer));
                Get<RewardsGemLogic>(gem).id = id;
                Get<RewardsGemLogic>(gem).type = pole;
            }
            GameObject door = Obj("door_" + pole, layer.transform, new Vector3(pole * 100f, 0f, -100f), typeof(MeshRenderer), typeof(AnimatedTexture), typeof(RewardDoorLogic));
            Get<RewardDoorLogic>(door).door_num = pole;
            GameObject closed = Obj("door", door.transform, door.transform.position, typeof(MeshRenderer), typeof(AnimatedTexture));
            foreach (GameObject sheet in new[] { door, closed })
            {
                // 16 frames of 1x1 pixel on a 4x4 sheet.
                sheet.renderer.material.mainTexture = new Texture2D(4, 4);
                Get<AnimatedTexture>(sheet).frame_size_x = Get<AnimatedTexture>(sheet).frame_size_y = 1;
            }
            rewards.doors[pole - 1] = door;
            rewards.gem_groups_to_combine[pole - 1] = Obj("gems_" + pole, layer.transform, Vector3.zero);
        }
        MegaGUI.rewards_go_ = Loaded(layer);
        return rewards;
    }
}

/*
 * Holds the running level's shared state and loads a level of a chosen pack from an XML text asset
 * under Resources, then picks its music. Awake runs first: it publishes the Level singleton and
 * caches the sound, music and dialogue components into statics. Start loads the snow data, records
 * the camera position and size, finds the scene lights, and takes the pack and level from
 * GameSettings unless the inspector cheat flag is set. It then calls IncrementLevel, which moves
 * to the next level asset that exists, sets the snow flags, calls BeginLevel to load the XML, and
 * calls SetMusic. Much state is in public statics, so other scripts read and write it directly.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Level : BaseObj
{

    public GameObject hero = null;
    [HideInInspector]
    public static Hero hero_script = null;
    public GameObject impuls_effect = null;
    public GameObject chain_light_effect = null;
    [SerializeField]
    private GameObject fx_chain_light_for_magic = null;
    [HideInInspector]
    public MAGIC selected_magic;
    [HideInInspector]
    public bool can_use_magic = false;
    private List<GameObject> flowers_list;
    public GameObject lock_for_door = null;
    public GameObject lock_for_door_1 = null;
    public GameObject lock_for_door_2 = null;
    public GameObject lock_for_door_3 = null;
    [HideInInspector]
    public GameObject selected_object = null;
    [HideInInspector]
    public GameObject moving_object = null;
    [HideInInspector]
    public GameObject showing_object = null;
    [HideInInspector]
    public int type_showing_object;
    [HideInInspector]
    public int move_pos_x;
    [HideInInspector]
    public int move_pos_y;
    [HideInInspector]
    public static Vector3 mouse_back_point;
    [HideInInspector]
    public POINT mouse_point;
    [HideInInspector]
    public bool check_explode_blocks = false;
    [HideInInspector]
    public int[,] background_map = null;
    [HideInInspector]
    public int[,] blocks_map = null;
    [HideInInspector]
    public int[,] second_blocks_map = null;
    [HideInInspector]
    public int[,] crosses_map = null;
    [HideInInspector]
    public int[,] nospawn_map = null;
    [HideInInspector]
    public int[,] pathfinding_map = null;
    [HideInInspector]
    public int[,] pathfinding_map_for_hero = null;
    private int[] box_appear_chances;
    private int all_chance = 0;
    [SerializeField]
    public GameObject finish_level_effect_1 = null;
    [SerializeField]
    public GameObject finish_level_effect_2 = null;
    [SerializeField]
    public GameObject finish_level_effect_3 = null;
    /// <summary>
    /// Static, so it is shared by every Level instance rather than tied to the one loaded.
    /// </summary>
    public static GameObject created_finish_level_effect;
    private GameObject tile_parent;
    private GameObject flowers_parent;
    private GameObject fences_parent;
    private GameObject[] chest_parents;
    private GameObject blocks_parent;
    public GameObject tile_for_magic = null;
    private GameObject create_tile_for_magic;
    private List<GameObject> tiles_for_magic;
    /// <summary>
    /// Set in Awake from the scene object named "Music", together with music_control below.
    /// </summary>
    public static SoundControl sound_control = null;
    public static MusicControl music_control = null;
    private GameObject sky_box_1;
    private GameObject sky_box_2;
    private GameObject sky_box_3;
    private GameObject sky_box_4;
    [HideInInspector]
    public List<Block> blocks_array;
    [HideInInspector]
    public List<Block> second_blocks_array;
    [HideInInspector]
    public List<BackTile> back_tiles;
    private List<POINT> newborn_blocks;
    private List<int> newborn_types;
    private List<GameObject> newborn_box;
    private int newborn_count;
    private int block_on_level_to_start_decreasing;
    private List<Block> lock_for_key_array;
    private List<Block> lock_for_map_array;
    private List<Block> lock_for_gems_array;
    private List<GameObject> static_characters;
    private int[] block_types_on_level = new int[16];
    private POINT nexus_spawn_point = new POINT(); // гнездо для  спавна грибов-носов
    private List<POINT> nexus_additional_chest_spawn = new List<POINT>();
    private List<POINT> nexus_can_additional_chest_spawn = new List<POINT>();
    public float nexus_chest_falling_speed = 200f;
    private List<Hole> holes= new List<Hole>();
    private GameObject nexus_spawn = null;
    private List<DialogData> dialogs;
    /// <summary>
    /// Set in Awake from the main camera, so it is null until some Level has woken.
    /// </summary>
    public static DialogueScript dialogue_script;
    private bool dont_show_start_and_finish_dialogs;
    private TextAsset xml_level;
    /// <summary>
    /// Overwritten from GameSettings in Start unless level_cheat_on is set. IncrementLevel and
    /// BeginLevel then move it to the level actually loaded.
    /// </summary>
    public int level_num;
    /// <summary>
    /// BeginLevel keeps this equal to the pack it was last asked for, before the pack is clamped to
    /// at least 1.
    /// </summary>
    private int last_pack_num;
    [HideInInspector]
    public int success_turn_count = 0;

    public static bool magic_mode = false;
    public static bool rain_started = false;
    /// <summary>
    /// IncrementLevel sets this to true when snow_percent comes out above zero.
    /// </summary>
    public static bool snow_level = false;

    [HideInInspector]
    public static bool go_to_rewards = false;

    public static bool trial_end = false;
    public static bool level_complete = false;
    public static bool end_level = false;
    public static bool is_mini_game_labirint = false;
    public static int this_level_score = 0;
    public static bool find_exit = false;
    public static bool exit_already_find = false;
    public static bool[] artefacts;

    private static bool artefact_bomb_bonus = true;
    private static bool artefact_dynamite_bonus = true;
    private static bool artefact_rocket_bonus = true;
    private static bool artefact_bomb_magic = true;
    private static bool artefact_teleport_magic = true;
    private static bool artefact_earthquake_magic = true;
    private static bool artefact_impuls_magic = true;

    public static bool[] artefact_magic_cost = new bool[8];
    public static bool[] dirty_bottles = new bool[8];
    public static bool[] auto_fill_magic_bottles = new bool[8];
    private static int[] using_artefacts;


    public static bool end_game_wait_dialog = false;
    public static bool show_scroll_pointers = false;
    public static bool paused = false;
    public static float game_delta_time = 0;
    public static bool hero_select_door = false;
    public static bool cursor_on_selected_block = false;
    [HideInInspector]
    public static bool reset_magic_mode = false;
    public static bool hero_in_exit_door = false;
    public static bool was_magic = false;
    public static bool right_click = false;
    public static bool wait_right_click = false;
    public static bool need_stop_fly = false;
    /// <summary>
    /// When true, Start keeps the level_num and pack_num set in the inspector instead of reading
    /// GameSettings.
    /// </summary>
    [SerializeField]
    private bool level_cheat_on = false;
    public static bool artefact_found;
    [SerializeField]
    private GameObject click_effect = null;
    [SerializeField]
    private GameObject magic_click_effect = null;
    /// <summary>
    /// Found by name in Start; Start throws if the scene has no object with that name.
    /// </summary>
    private Light maine_base_direct_light;
    public static bool can_show_tips = false;
    private SnowData snow_data;
    /// <summary>
    /// Filled by IncrementLevel from snow_data for the pack and level reached. Pack 7 level 6 is
    /// forced to 75.
    /// </summary>
    public static int snow_percent;
    /// <summary>
    /// Assigned in Awake; if several Level objects wake, the last one to wake is kept.
    /// </summary>
    public static Level instance = null;
    private bool level_dont_appear = false;
    public int add_coins_count = 0;
    public int add_gems1_count = 0;
    public int add_gems2_count = 0;
    public int add_gems3_count = 0;
    public int add_gems4_count = 0;
    public int secret_count_on_level = 0;
    private GameText game_text;
    [SerializeField]
    private GameObject music_for_town = null;
    [SerializeField]
    private GameObject music_for_village = null;
    [SerializeField]
    private GameObject music_for_forest = null;
    [SerializeField]
    private GameObject music_for_boss = null;
    [SerializeField]
    private GameObject music_for_boss_1 = null;
    [SerializeField]
    private GameObject music_for_boss_2 = null;
    [HideInInspector]
    public float topscroll_limit = 0;
    [HideInInspector]
    public float bottomscroll_limit = 0;
    /// <summary>
    /// Fetched from the main camera each time IncrementLevel runs.
    /// </summary>
    public static MouseMapScroll2 mms;
    /// <summary>
    /// Looked up lazily by FindMouseCursor and shared by every Level through this static.
    /// </summary>
    public static MouseCursor mouse_cursor;
    private int[] coins_and_gems_count_on_level = new int[9];
    private List<Block> coins_block_array;
    private List<Block> gems_block_array;
    private Color fog_color;
    private float fog_density;
    private Color light_color;
    private Color fog_color_2;
    private float fog_density_2;
    private Color light_color_2;
    private Color sunlight_color_2;
    private float sunlight_intensity_2;
    private Color sunlight_color;
    private float sunlight_intensity;
    public static Color fog_color_current;
    public static float fog_density_current;
    public static Color light_color_current;
    public static Color sunlight_color_current;
    public static float sunlight_intensity_current;
    public static Color mouse_light_color_current;
    public static float mouse_light_intensity_current;
    private bool fog_color_change = false;
    private bool fog_color_pingpong = false;
    private bool fog_density_change = false;
    private bool fog_density_pingpong = false;
    private bool light_color_change = false;
    private bool light_color_pingpong = false;
    private bool sunlight_color_change = false;
    private bool sunlight_color_pingpong = false;
    private bool sunlight_intensity_change = false;
    private bool sunlight_intensity_pingpong = false;
    private float light_color_time = 0;
    private float fog_color_time = 0;
    private float fog_density_time = 0;
    private float sunlight_color_time = 0;
    private float sunlight_intensity_time = 0;
    private Color mouse_light_color;
    private Color mouse_light_color_2;
    private float mouse_light_color_time;
    private bool mouse_light_color_change;
    private bool mouse_light_color_pingpong;
    private float mouse_light_intensity;
    private float mouse_light_intensity_2;
    private float mouse_light_intensity_time;
    private bool mouse_light_intensity_change;
    private bool mouse_light_intensity_pingpong;
    /// <summary>
    /// Chosen in Start among the main camera's child lights by name. It stays null when no child
    /// light has that name.
    /// </summary>
    private Light mouse_light;
    private bool check_nexus_spawn_chest;
    private GameLoop game_loop;
    public AnimationCurve chest_y_curve;
    private List<int> chest_object_type_list;
    public GameObject girl_stop_effect = null;
    private bool check_girl_pass_for_block = false;
    private bool dont_create_door;
    public bool run_level_7_6;
    private bool nexus_magic;
    public static ShowWay way;
    private Collider back_collider;
    public BackgroundPlane bp;
    private bool restart_dialog_started;
    [HideInInspector]
    public bool generate_new;
    [HideInInspector]
    public bool pause_for_rotate;
    [HideInInspector]
    public bool restart;
    public GameObject tile_collider;
    private GameObject create_tile_collider;
    private BackTile last_hit_back_tile;
    private bool need_restart_after_dialog;
    private bool start_restart_dialog;
    private bool start_nexus_chain;
    private bool start_nexus_spawn;
    private float time_for_bad_check;
    private bool dont_generate_new;
    private List<GameObject> tiles_destroy_after_end_list;
    public GameObject broken_tile_destroy_effect;
    private float restart_pause = 1;
    private float wait_time_for_logic_check = 5;
    private bool start_block_init;
    public float block_appear_time_min = 0.5f;
    public float block_appear_time_max = 1.3f;
    public float chest_appear_time_min = 0.6f;
    public float chest_appear_time_max = 0.9f;
    [SerializeField]
    private float wait_end_level = 3f;
    private float wait_nexus_magic_time = 7.5f;
    [HideInInspector]
    private bool check_flying_block = true;
    private SOUND_FOR_FRUITS current_sound_for_fruits;
    public int bomb_radius = 1;
    private int bomb_radius_magic = 1;
    private int dynamite_radius = 2;
    private int clone_strenght = 1;
    private int rocket_count = 3;
    private bool check_dialog_if_exist;
    private Character check_dialog_character;
    private Character nexus_spawn_temp;
    /// <summary>
    /// SetMusic treats the value 2 as a boss level and plays a boss track; any other value takes
    /// the pack-based choice.
    /// </summary>
    private int ai_mode = 1;
    private bool ai_can_move_block;
    private bool wait_while_moving_object = true;
    [HideInInspector]
    public bool ai_next_turn;
    private bool wait_ai_moving_object;
    public float ai_sleep_time = 0.1f;
    private float ai_curr_sleep_time;
    private int ai_level = 1;
    [HideInInspector]
    public bool next_9_for_girl;
    [HideInInspector]
    public bool nexus_turn;
    private int killing_block_9_count;
    private List<POINT> empty_back;
    public float braking_distance = 9;
    public float acceleration_speed = 25;
    public float start_move_speed = 20;
    public float explode_delay = 0.2f;
    public float min_bomb_explode_time = 1f;
    public float max_bomb_explode_time = 2f;
    public int scores_for_coin_1 = 30;
    public int scores_for_coin_2 = 40;
    public int scores_for_coin_3 = 50;
    public int scores_for_gem_1 = 60;
    public int scores_for_gem_2 = 70;
    public int scores_for_gem_3 = 80;
    public int scores_for_gem_4 = 100;
    public int scores_for_mail = 120;
    public int scores_for_chocolate = 140;
    public int scores_for_carrot = 160;
    public int scores_for_apple = 180;
    public int scores_for_block = 10;
    public int scores_for_exelent_level = 1000;
    private List<Block> blocks_for_explode;
    private int recurse_count = 0;
    private int recurse_bomb_count = 0;
    private bool was_chain_light = false;
    private bool was_bomb = false;
    private bool was_rocket = false;
    private List<POINT> already_explosed_bomb;
    private POINT chain_light_pos = new POINT();
    public int curr_newborn_count = 3;
    private int new_block_pos_column;
    private int new_block_pos_row;
    private int new_block_pos_type;
    public Color emission_for_explode_color;
    private List<BackTile> back_tile_for_explode;
    /// <summary>
    /// Defaults to 1 and, like level_num, is replaced from GameSettings in Start unless
    /// level_cheat_on is set.
    /// </summary>
    public int pack_num = 1;
    private POINT last_back_tile_point = new POINT(-1001, -1001);
    [SerializeField]
    private GameObject meteorit_center_effect = null;
    [SerializeField]
    private GameObject meteorit_center_effect_2 = null;
    [SerializeField]
    private GameObject explode_center_bomb_effect = null;
    [SerializeField]
    private GameObject explode_center_bomb_effect_2 = null;
    [SerializeField]
    private GameObject explode_child_bomb_effect = null;
    [SerializeField]
    private GameObject explode_center_dynamite_effect = null;
    [SerializeField]
    private GameObject explode_center_dynamite_effect_2 = null;
    [SerializeField]
    private GameObject explode_child_dynamite_effect = null;
    private POINT last_chain_pos;
    private int[,] blocks_map_for_find;
    private POINT speak_character_positions;
    public static Block artefact_block;
    private bool can_show_message;
    private BaseObj last_moving_block;
    private bool show_message_on_this_level = false;
    private bool open_door_with_gems = false;
    [SerializeField]
    private GameObject teleport_apply_effect = null;
    public float distance_for_teleport = 140f;
    private float max_distance_for_teleport = 140f;
    private bool super_hare_need_fly;
    private Character super_hare;
    [SerializeField]
    private GameObject meteorit = null;
    [SerializeField]
    private GameObject meteorit_2 = null;
    [SerializeField]
    private int meteorit_count_radius_1 = 10;
    [SerializeField]
    private int meteorit_count_radius_2 = 20;
    [SerializeField]
    private GameObject meteorit_main = null;
    [SerializeField]
    private GameObject meteorit_main_2 = null;
    public GameObject magic_impuls_effect = null;
    [SerializeField]
    private GameObject magic_impuls_effect_2 = null;
    private float earthquake_strength = 1;
    public float earthquake_move_strength_low;
    public float earthquake_time = 0.5f;
    public float shake_effect_time = 0.3f;
    public float earthquake_move_strength_high = 20;
    public float earthquake_ortho_strength_low = -20;
    public float earthquake_ortho_strength_high = 20;
    [SerializeField]
    private GameObject earthquake_effect = null;
    [SerializeField]
    private GameObject create_tile_effect = null;
    private float curr_earthquake_time;
    /// <summary>
    /// Captured in Start before the first level is loaded, together with the orthographic size in
    /// the next field.
    /// </summary>
    public static Vector3 save_camera_pos;
    private float save_camera_ortho_size;
    public List<POINT> path_final = new List<POINT>();
    public List<Vector2> path_final_vector = new List<Vector2>();
    private static Dictionary<string, int> hx;
    private static Dictionary<string, int> hy;
    public static bool hero_exit_in_secret_door = false;
    public static BaseObj.POINT secret_door_pos = new POINT();
    public static bool level_have_secret_door = false;
    public static bool hole_up;
    public static bool hole_down;
    public static bool disable_mouse_reaction;
    public static bool ai_take_hero_life;
    public static bool speak_with_character;
    public static bool earthquake = false;
    public static bool tutorial_gift = false;
    public static bool magic_cheat = false;
    public int gift_count = 5;
    private int start_impuls_strenght = 1;
    /// <summary>
    /// The in-level fairy help (GameLoop) shows the level's last dialogue, dialogue 8 of the eight a
    /// level owns, in fairy bubble mode 4, the mode of the other in-level fairy dialogues.
    /// </summary>
    public static int dialog_ok = 8;
    public static int dialog_no = 4;

    /// <summary>
    /// Artefact slots in the order LoadFindingArtefacts reads them. Slot 5, the earthquake
    /// artefact, is not asked for by name.
    /// </summary>
    public new enum ARTEFACT { BOMB, DYNAMITE, ROCKET, BOMB_MAGIC, TELEPORT_MAGIC, IMPULS_MAGIC = 6 }

    /// <summary>
    /// The value is the FindBlock layer searched: 1, the layer of doors and items.
    /// </summary>
    public enum FIND_BLOCK_METHOD { TEST_DONT_CHECK = 1 }

    /// <summary>
    /// Cell values of the pathfinding maps: 0 is a free cell, 1 a taken one.
    /// </summary>
    public enum PF_TYPES { EMPTY = 0 }

    /// <summary>
    /// MouseCursor ids: 2 (tx_cur_up) is the cursor Hero sets on its selection, 5 (tx_cur_no) the
    /// refusing one.
    /// </summary>
    public enum CUR_TYPES { HERO_SELECT = 2, ATTACK = 5 }

    /// <summary>
    /// Character codes of the level map (Character.character_type), the CHARACTER_ constants.
    /// </summary>
    public enum CharacterType
    {
        SCARECROW = CHARACTER_SCARECROW,
        HARE_POSTMAN = CHARACTER_HARE_POSTMAN,
        NEXUS = CHARACTER_NEXUS,
        HARE = CHARACTER_HARE,
        GOBLIN_MAGORRHOEA = CHARACTER_GOBLIN_MAG,
        GOBLIN = CHARACTER_GOBLIN,
        HARE_MAGE = CHARACTER_HARE_SUPER
    }

    /// <summary>
    /// Background picture ids of DialogueScript.CreateMiniBubble (-1 shows no background).
    /// </summary>
    public enum MessageType { IMAGE_AND_TEXT = 0 }


    /// <summary>
    /// Caches shared components into statics and sets instance. Unity runs every Awake in a scene
    /// before any Start, so other scripts' Start methods can already read Level.instance,
    /// sound_control, music_control and dialogue_script.
    /// </summary>
    void Awake()
    {
        instance = this;
        // If no object named "Music" exists, s_controll is null and the next line throws before
        // music_control or dialogue_script are set.
        GameObject s_controll = GameObject.Find("Music");
        sound_control = (SoundControl)s_controll.GetComponent(typeof(SoundControl));
        music_control = (MusicControl)s_controll.GetComponent(typeof(MusicControl));
        dialogue_script = (DialogueScript)Camera.mainCamera.GetComponent(typeof(DialogueScript));

    }


    /// <summary>
    /// Prepares scene references and then loads the first level through IncrementLevel. snow_data
    /// must be loaded before that call, because IncrementLevel reads it through GetSnowPercent.
    /// </summary>
    void Start()
    {
        // Cleared on every Start so a flag left over from an earlier level cannot block generation
        // on this one.
        dont_generate_new = false;
        snow_data = SnowData.Deserialize();
        save_camera_pos = Camera.mainCamera.transform.position;
        save_camera_ortho_size = Camera.mainCamera.orthographicSize;
        maine_base_direct_light = GameObject.Find("maine_base_direct_light").light;
        // The loop has no break, so if several children share the name, the last one found is
        // kept.
        Light[] mouse_lights = Camera.main.GetComponentsInChildren<Light>();
        foreach (Light l in mouse_lights)
        {
            if (l.name == "maine_base_point_light")
            {
                mouse_light = l;
            }
        }
        way = (ShowWay)GetComponent(typeof(ShowWay));
        // The level chosen here is not the one played: IncrementLevel adds one first.
        if (!level_cheat_on)
        {
            level_num = GameSettings.level_to_launch;
            pack_num = GameSettings.pack_to_launch;
        }
        game_text = GameObject.Find("GlobalGo").GetComponent<TextTmp>().game_text;
        // Moves one step past the level set above. For example, pack_to_launch 2 and
        // level_to_launch 3 load pack2-level4 if that asset exists, otherwise pack3-level1.
        IncrementLevel();
        Debug.Log("level: " + pack_num + "  " + level_num);
    }

    /// <summary>
    /// Advances to the next level and loads it. It returns true when either the next level in this
    /// pack or level 1 of the next pack exists under Resources. When neither exists, it returns
    /// false, leaves pack_num and level_num as they were, and BeginLevel reloads the current level.
    /// </summary>
    public bool IncrementLevel()
    {
        level_dont_appear = false;
        // Fetched before the pack check, because the pack-change branch below enables it.
        mms = (MouseMapScroll2)Camera.mainCamera.GetComponent(typeof(MouseMapScroll2));
        int next_level = level_num + 1;
        bool res = false;
        // Asset paths are relative to a Resources folder, in the form
        // "_levels/pack{pack}-level{level}". Resources.Load returns null when no asset has that
        // path.
        string path = "_levels/pack" + pack_num.ToString() + "-level" + next_level.ToString();
        if (Resources.Load(path) != null)
        {
            level_num = next_level;
            res = true;
        }
        else
        {
            // Runs only when the current pack has no further level. It moves to level 1 of the
            // next pack.
            int next_pack = pack_num + 1;
            next_level = 1;
            path = "_levels/pack" + next_pack.ToString() + "-level" + next_level.ToString();
            if (Resources.Load(path) != null)
            {
                level_num = next_level;
                pack_num = next_pack;
                res = true;
                // A change of pack also clears the labyrinth mini-game mode and puts the camera
                // back on map scrolling. It sets a fixed camera angle, enables MouseMapScroll2 and
                // turns off the character-follow camera.
                is_mini_game_labirint = false;
                Camera.mainCamera.transform.eulerAngles = new Vector3(43.35f, 225, 0);
                mms.enabled = true;
                TopDownCameraCharacterFollow cc = (TopDownCameraCharacterFollow)Camera.mainCamera.GetComponent(typeof(TopDownCameraCharacterFollow));
                cc.enabled = false;
            }
        }
        // Uses the pack and level just reached, or the current ones if no next level was found.
        snow_percent = snow_data.GetSnowPercent(pack_num, level_num);
        // For pack 7 level 6, this override replaces whatever snow_data returned.
        if (pack_num == 7 && level_num == 6)
        {
            snow_percent = 75;
        }
        if (snow_percent > 0)
        {
            snow_level = true;
        }
        // BeginLevel is given the pack and level that are already current, so on success it loads
        // exactly that asset. SetMusic must run after it, because it reads ai_mode and the final
        // pack_num and level_num.
        BeginLevel(pack_num, level_num);
        SetMusic();
        if (pack_num == 7 && level_num == 6)
        {
            // Invoke calls these methods by name after the given delays in seconds. Renaming them
            // breaks these calls with no compile error. The two NexusHaHa calls fire at 1 and 2.2
            // seconds.
            Invoke("EatherquakeFor_7_6", 0.1f);
            Invoke("NexusHaHa", 1f);
            Invoke("NexusHaHa", 2.2f);
        }
        return res;
    }

    /// <summary>
    /// Picks the level's music through music_control. When ai_mode is 2, a boss track is chosen by
    /// pack: pack 2 gets boss_1, pack 4 gets boss_2, and any other pack gets the plain boss track.
    /// Otherwise, levels of packs 7 and 8 are first mapped onto a pack and level of an earlier
    /// pack, and that pair picks the town, village or forest track.
    /// </summary>
    private void SetMusic()
    {
        if (ai_mode == 2)
        {
            if (pack_num == 2)
            {
                music_control.SetMusic(music_for_boss_1);
            }
            else if (pack_num == 4)
            {
                music_control.SetMusic(music_for_boss_2);
            }
            else
            {
                music_control.SetMusic(music_for_boss);
            }
        }
        else
        {
            // Copies of the real numbers, so the mapping below changes only the music choice and
            // not pack_num or level_num.
            int pack = pack_num;
            int level = level_num;

            // Pack 7 levels 1 and 2 take pack 1 level 9, levels 3 and 4 take pack 3 level 3, and
            // level 5 takes pack 5 level 4. Higher levels keep pack 7 and so get the forest track.
            if (pack_num == 7)
            {
                switch (level_num)
                {
                    case 1: case 2: 
                        {
                            pack = 1;
                            level = 9;

                            break;
                        }
                    case 3: case 4: 
                        {
                            pack = 3;
                            level = 3;

                            break;
                        }
                    case 5:
                        {
                            pack = 5;
                            level = 4;

                            break;
                        }
                }
            }
            // For example, pack 8 level 7 maps to pack 5 level 6, which falls to the forest track.
            // Pack 8 level 1 maps to pack 1 level 8, which gets the town track. Levels above 10
            // keep pack 8 and also get the forest track.
            if (pack_num == 8)
            {
                switch (level_num)
                {
                    case 1: 
                        {
                            pack = 1;
                            level = 8;

                            break;
                        }
                    case 2: case 3: case 5: case 6:
                        {
                            pack = 3;
                            level = 3;

                            break;
                        }
                    case 4: case 7: case 8: case 9: case 10:
                        {
                            pack = 5;
                            level = 6;

                            break;
                        }
                }
            }

            // None of the mapped pairs is pack 2 levels 6 or 7, pack 1 level 1, or pack 3 levels 6
            // or 7. So the night-mode special cases below only ever apply to the real levels of
            // packs 1 to 3.
            if (pack <= 2)
            {
                music_control.SetMusic(music_for_town);
                if (pack == 2 && level == 6)
                {
                    music_control.ToggleNightMode(true, 175);
                }
                if (pack == 2 && level == 7)
                {
                    music_control.ToggleNightMode(false, 25);
                    music_control.StartWithNightMode();
                    music_control.dont_set_in_start = true;
                }
                if (pack == 1 && level == 1)
                {
                    music_control.ToggleNightMode(false, 5);
                    music_control.StartWithNightMode();
                    music_control.dont_set_in_start = true;
                }
            }
            else if (pack <= 3 || (pack == 4 && level <= 5))
            {
                music_control.SetMusic(music_for_village);
                if (pack == 3 && level == 6)
                {
                    music_control.ToggleNightMode(true, 175);
                }
                if (pack == 3 && level == 7)
                {
                    music_control.ToggleNightMode(false, 25);
                    music_control.StartWithNightMode();
                    music_control.dont_set_in_start = true;
                }
            }
            else
            {
                music_control.SetMusic(music_for_forest);
            }
        }

    }

    /// <summary>
    /// Loads the XML for the given pack and level, raising either value below 1 up to 1. For
    /// example, BeginLevel(0, 0) loads pack1-level1. If that asset is missing, it reloads the level
    /// named by the current pack_num and level_num instead. If that asset is missing too,
    /// LoadLevelFromXml receives null.
    /// </summary>
    public void BeginLevel(int pack, int lev)
    {
        // The result is the same as assigning unconditionally: last_pack_num always ends up equal
        // to the requested pack, before clamping.
        if (last_pack_num != pack)
        {
            last_pack_num = pack;
        }
        if (pack < 1)
        {
            pack = 1;
        }
        if (lev < 1)
        {
            lev = 1;
        }

        string path = "_levels/pack" + pack.ToString() + "-level" + lev.ToString();
        xml_level = (TextAsset)Resources.Load(path);
        // Unity objects convert to false when they are null, so this branch runs only when the
        // asset was found.
        if (xml_level) // если нужен переход на данный уровень и правильная  загрузка уровня 
        {
            LoadLevelFromXml(xml_level);
            // These fields are updated only after LoadLevelFromXml returns. Code run during that
            // load therefore still sees the previous pack_num and level_num whenever a different
            // level was requested.
            pack_num = pack;
            level_num = lev;
        }
        else // если обломбились загружаем прошлую версию
        {
            // The requested level is not recorded, so pack_num and level_num keep naming the level
            // that was actually loaded.
            path = "_levels/pack" + pack_num.ToString() + "-level" + level_num.ToString();
            xml_level = (TextAsset)Resources.Load(path);
            LoadLevelFromXml(xml_level);
        }
    }

    /// <summary>
    /// Finds the cursor object named "customCursor" only while the static mouse_cursor is null. If
    /// the object is absent, the field stays null and the search is repeated on the next call.
    /// </summary>
    private void FindMouseCursor()
    {
        if (mouse_cursor == null)
        {
            GameObject m_cursor = GameObject.Find("customCursor");
            if (m_cursor != null)
            {
                mouse_cursor = (MouseCursor)m_cursor.GetComponent(typeof(MouseCursor));
            }
        }
    }


}

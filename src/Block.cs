/*
 * Drives one object on the level grid, such as a coloured or special block, chest, pickup or exit
 * door, from its arrival to its removal, as a Unity component built on BaseObj. Start picks the
 * opening animation state, and for gifts, far arrivals and chest spawns it moves the object away
 * from its cell so that Update can bring it back. Update then runs a fixed sequence each frame, in
 * which the arrival, path-move and impulse modes return early. SetAnimState only records a wanted
 * state, and ChangeState applies it once the playing animation allows, building prefabs on entry.
 * Grid occupancy, selection and the mouse cell live on the shared Level instance, and NeedDelete
 * is the flag the level reads to remove the block.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Block : BaseObj
{
    const float select_pos_y_add = 5.0f;
    const float mouse_over_pos_y_add = 2.0f;

    /// <summary>
    /// States of the animation machine in ChangeState. current_state is the state being played and
    /// next_state is the one requested. NONE is the default value of last_state, so the first
    /// ChangeState call always counts as entering a state and builds that state's visuals.
    /// FROM_NEWBORN is the default start, so a block without lock, newborn, snow, gift or
    /// far-arrival flags first plays its rise animation and then settles in MAIN.
    /// </summary>
    enum BlockAnimStates
    {
        NONE,
        MAIN,
        MOUSE_OVER,
        NEWBORN,
        FROM_NEWBORN,
        SELECT,
        MOVE,
        DESELECT
    }
    /// <summary>
    /// Drop rate in units per second, applied to pos_y while Falling is true. At 50, a block whose
    /// pos_y starts at 20 reaches the ground at 0 after 0.4 seconds, and the level is then asked to
    /// check for explosions.
    /// </summary>
    public float falling_speed = 50;
    /// <summary>
    /// During DESELECT the deselect particle effect is spawned once, on the first frame the main
    /// texture shows a frame number above this value.
    /// </summary>
    public int deselect_start_frame = 4;
    /// <summary>
    /// During FROM_NEWBORN the block-up effect is spawned once the rise animation passes this
    /// frame, if show_block_up_effect allows it.
    /// </summary>
    public int block_up_start_frame = 4;

    /// <summary>
    /// Vertical speed of a gift drop, in units per second. Start lifts a gift by 475 to 879 units,
    /// so at 280 the drop lasts about 1.7 to 3.1 seconds.
    /// </summary>
    public float gift_falling_speed = 280;
    /// <summary>
    /// Path speed for far arrivals. Each frame appear_time grows by this value times the frame time
    /// divided by the straight distance, so the flight takes distance / speed seconds. Impulse
    /// moves divide it by 3, or by 1.5 when the block is being removed. Example: a 700-unit flight
    /// at 700 takes one second.
    /// </summary>
    public float appear_falling_speed = 700.0f;
    /// <summary>
    /// Setting Falling starts pos_y this far below the current height, so the first falling frame
    /// already shows a drop of this size.
    /// </summary>
    public float falling_offset = 10.0f;

    /// <summary>
    /// Integer kind of the block, compared against fixed values in most branches. Values up to 14
    /// load materials and index ResLoader arrays. Types 10, 11 and 14 get the bomb-style prefab
    /// with a liquid layer, 12 and 13 get their own main prefabs, and 15 to 17 get the chest
    /// emission hover. DoorUpdate replaces the value with 10000 while cant_exit is set and later
    /// restores it from save_block_type.
    /// </summary>
    public int block_type;
    /// <summary>
    /// Finer kind used for pickups and sounds. Coin values 63 to 65 and gem values 66 to 69 add to
    /// the level counters and score. Other values pick material-specific destroy sounds, and 159 to
    /// 164 keep their destroy effect unrotated.
    /// </summary>
    public int object_type;
    /// <summary>
    /// While set, the block starts in NEWBORN, gets no emitter effects or sphere collider in Start,
    /// and ignores clicks and hover selection.
    /// </summary>
    public bool newborn;//новый ненастоящий
    /// <summary>
    /// Request to destroy, unfreeze or collect the block. Update first waits
    /// waiting_time_for_explode seconds. It then drops the request for blocks that cannot explode,
    /// removes one frozen layer, or plays the destroy effect and fades the block out.
    /// </summary>
    public bool for_explode;
    /// <summary>
    /// Countdown in seconds before a for_explode request takes effect; Update subtracts the frame
    /// time each frame. Ice hit by magic has it set to zero, so it breaks on the next check.
    /// </summary>
    public float waiting_time_for_explode=0;
    bool need_delete = false;

    /// <summary>
    /// Destroy effect prefabs chosen by block_type when the block explodes. destroy_effect serves
    /// types 1 to 8, 13, 16 and 17, with ice and snow versions when a snow overlay exists. Types 9,
    /// 10, 11, 12 and 14 each have their own prefab.
    /// </summary>
    public GameObject destroy_effect;
    public GameObject destroy_ice_effect;
    public GameObject destroy_snow_effect;
    public GameObject bomb_destroy_effect;
    public GameObject chain_destroy_effect;
    public GameObject block_9_destroy_effect;
    public GameObject rainbow_destroy_effect;
    public GameObject rocket_destroy_effect;

    /// <summary>
    /// Mana flight prefabs spawned when a block of type 1 to 9 is deleted. Type 9 uses
    /// magic_add_9_effect; other types use the prefab matching bonus_line_add_mana (0, 1, or 2 and
    /// above).
    /// </summary>
    public GameObject magic_add_effect;
    public GameObject magic_add_effect_4;
    public GameObject magic_add_effect_5;
    public GameObject magic_add_9_effect;

    /// <summary>
    /// Spawned once near the end of DESELECT, and once when a spawning chest reaches the ground.
    /// </summary>
    public GameObject deselect_effect;
    public GameObject destroy_frozen_effect;
    /// <summary>
    /// Holds the frozen-break effect so that it spawns only once while that instance exists, even
    /// though the break branch runs every frame until the frozen animation finishes.
    /// </summary>
    GameObject created_destroy_frozen_effect;

    /// <summary>
    /// While create_block_up_effect is non-null, the rise effect is not spawned again.
    /// </summary>
    public GameObject block_up_effect;
    GameObject create_block_up_effect;
    /// <summary>
    /// The door counts as closed at start, so the close branch in DoorUpdate plays no close
    /// animation and sound before the door was ever opened.
    /// </summary>
    bool door_close_anim = true;
    bool door_open_anim = false;

    /// <summary>
    /// Set for the hero's door object; all three mouse handlers return at once for it.
    /// </summary>
    public bool hero_door = false;

    /// <summary>
    /// Start overrides this default for locked doors and for newborn, snow, gift and far-arrival
    /// blocks.
    /// </summary>
    BlockAnimStates current_state = BlockAnimStates.FROM_NEWBORN;
    BlockAnimStates next_state = BlockAnimStates.FROM_NEWBORN;
    /// <summary>
    /// State seen by the previous ChangeState call. A mismatch with current_state marks a state
    /// entry, which is the only time prefabs, renderers and animation settings are rebuilt.
    /// </summary>
    BlockAnimStates last_state;

    public GameObject bomb_emitter_effect;
    public GameObject chain_light_emitter_effect;
    public GameObject block_9_emitter_effect;
    public GameObject rainbow_emitter_effect;

    /// <summary>
    /// Bonus kind created in this cell when the block is deleted; 0 means none. The value also
    /// picks the appear sound: coin for 63 to 65, gem for 66 to 69, key for four listed values, and
    /// a delayed door sound for 18.
    /// </summary>
    public int hidden_bonus_type = 0;

    /// <summary>
    /// When set, finishing a path move does not ask the level to generate new blocks.
    /// </summary>
    public bool magic_move_block = false;
    /// <summary>
    /// Marks a destruction caused by magic. It is passed on to the bomb and dynamite explosion
    /// effects. It also stops blocks of type 1 to 8 from spawning mana on deletion, unless the
    /// block is ice.
    /// </summary>
    public bool magic_explode = false;

    /// <summary>
    /// Gift blocks drop straight down under a parachute. While this is set, Update handles only the
    /// drop, and it clears the flag on landing.
    /// </summary>
    public bool is_gift = false;
    /// <summary>
    /// Far-arriving blocks fly in along an arc from the side of the screen after a random delay.
    /// Update clears this flag when the block reaches finish_pos.
    /// </summary>
    public bool appear_far = false;
    public bool rocket_select_for_destroy = false;
    public GameObject parachute;
    /// <summary>
    /// Parachute instance, created without a parent. Update therefore moves it along with the gift,
    /// and Release destroys it.
    /// </summary>
    GameObject create_parachute;
    /// <summary>
    /// Target position of the gift, far-arrival, chest-spawn and impulse motions.
    /// </summary>
    public Vector3 finish_pos;
    /// <summary>
    /// Interpolation parameter from appear_start_pos to finish_pos. Vector3.Lerp clamps it at 1,
    /// which lets the arrival checks compare positions exactly. Chest spawns run it on to 1.3 to
    /// finish the height curve.
    /// </summary>
    public float appear_time = 0;
    /// <summary>
    /// Delay in seconds before a far arrival, chest spawn or door reveal starts. Update and
    /// DoorUpdate count it down by the frame time.
    /// </summary>
    float sleep_appear_time = 0;
    public Vector3 appear_start_pos;
    bool falling = false;
    /// <summary>
    /// Set in Start when the block starts above height 25. A falling block with this flag stops at
    /// 25 instead of at the ground, and the flag is then cleared.
    /// </summary>
    bool third_layer = false;

    /// <summary>
    /// Seconds the door stays open, after its open animation finishes with the hero inside, before
    /// it closes.
    /// </summary>
    float door_open_pause = 0.1f;
    /// <summary>
    /// Set when a falling frozen block switches its overlay to the other material. Update clears it
    /// once that animation finishes and moves the overlay to old_block_frozen, so a fresh overlay
    /// is built in the same frame.
    /// </summary>
    bool frozen_falling = false;
    /// <summary>
    /// Records that hover switched the frozen overlay to its over material. The switch therefore
    /// happens once per hover, and the over animations stop looping. OnMouseExit clears it.
    /// </summary>
    bool was_frozen_over = false;
    /// <summary>
    /// Frozen layers. Each completed break clears double_frozen if it is set, otherwise frozen. The
    /// block is destroyed only by an explosion that arrives while neither flag is set.
    /// </summary>
    public bool frozen = false;
    public bool double_frozen = false;

    /// <summary>
    /// Set when the hero enters this door; DoorUpdate then opens the door, pauses, closes it and
    /// ends the level.
    /// </summary>
    public bool hero_in_door = false;
    
    /// <summary>
    /// Set by hovering or clicking the door. While this flag or hero_move_to_exit is set,
    /// DoorUpdate keeps the door open.
    /// </summary>
    public bool cursor_on_door = false;
    /// <summary>
    /// Collection request for a pickup. Update handles it once by setting for_explode, so the block
    /// then follows the normal destroy path.
    /// </summary>
    public bool take_block = false;
    public GameObject take_block_effect;

    /// <summary>
    /// While a lock object is attached, the door starts in MAIN, skips the rise animation, and
    /// cannot be clicked or hovered for exit. Release destroys the lock together with the block.
    /// </summary>
    public GameObject lock_for_door;
    /// <summary>
    /// Lets the block react to the mouse while Level.disable_mouse_reaction is set.
    /// </summary>
    public bool block_for_tutorial = false;
    public bool hero_move_to_exit = false;

    /// <summary>
    /// Selects the mana flight prefab on deletion and is passed on to that prefab as bonus_line.
    /// </summary>
    public int bonus_line_add_mana = 0;

    /// <summary>
    /// Set once by CheckForNexusMagic. UpdateScale then shrinks the door toward
    /// scale_for_small_door at scale_speed per second.
    /// </summary>
    bool small_door = false;
    float current_scale = 1;
    public float scale_for_small_door = 0.75f;
    public float scale_speed = 0.1f;

    /// <summary>
    /// Position seen in the previous MOVE frame. Comparing against it shows the straight axis, the
    /// direction and any corner of the motion.
    /// </summary>
    Vector3 last_pos = Vector3.zero;

    public bool show_block_up_effect = true;

    /// <summary>
    /// Height the falling code moves the block to. It also selects the raised variant of the frozen
    /// overlay (above 0) or the ground variant (0 or below).
    /// </summary>
    float pos_y;
    Level level;
    /// <summary>
    /// Once set, Update keeps the fade running and sets NeedDelete when the fade reaches its
    /// minimum.
    /// </summary>
    public bool fade_block;
    FadeObject fade_script;
    AnimatedTexture door_at;
    AnimationControl door_ac;
    /// <summary>
    /// Original block_type, restored by DoorUpdate after the exit was blocked with 10000.
    /// </summary>
    int save_block_type;
    /// <summary>
    /// True when hovering this block or door selected the hero through MouseDown. Leaving the
    /// block, or the door closing, undoes that hero selection and clears the flag.
    /// </summary>
    bool select_girl = false;

    /// <summary>
    /// Original frame rate of the frozen overlay animation, restored after the hover exit has
    /// played it six times faster.
    /// </summary>
    int frozen_fps;
    AnimatedTexture tmp_anim_frozen;
    ChangeEmmisionColor change_emission_color;
    bool deselect_effect_start;
    /// <summary>
    /// Texture whose end gates leaving the current state: the over texture in MOUSE_OVER and the
    /// rise texture in FROM_NEWBORN.
    /// </summary>
    AnimatedTexture curr_anim;
    ChangeMaterialInFrozen change_material_in_frozen;
    /// <summary>
    /// Texture and control pairs filled by CreateMainPrefab: the main body, its shadow and, for
    /// types 10, 11 and 14, the liquid layer. Each state configures the controls' numbered
    /// animations as frame ranges.
    /// </summary>
    AnimatedTexture main_anim_texture;
    AnimationControl main_anim_control;
    AnimatedTexture main_anim_texture_shadow;
    AnimationControl main_anim_control_shadow;
    AnimatedTexture main_anim_texture_liquid;
    AnimationControl main_anim_control_liquid;
    Renderer main_renderer;
    /// <summary>
    /// The cut renderer shows the resting MAIN frame and the main renderer shows the animated
    /// states. For types 1 to 14, each state switches between the two.
    /// </summary>
    Renderer cut_renderer;
    AnimatedTexture cut_anim_texture;
    /// <summary>
    /// Axis of the last straight move: 0 along z, 1 along x, 2 after a corner. MOVE uses it to pick
    /// the corner animation.
    /// </summary>
    int last_dir;
    Renderer shadow_renderer;

    /// <summary>
    /// Speed multiplier applied while accelerating in the middle of a segment. MoveBlock sets
    /// acceleration only when three conditions hold: the point is more than
    /// distance_for_finish_rotate from the segment end, more than distance_for_start_rotate from
    /// its start, and the segment is longer than min_distance_for_rotate. On a 200-unit segment
    /// this is only between 40 and 160 units along.
    /// </summary>
    public float rotate_acceleration = 1.6f;
    public float distance_for_start_rotate = 40;//Если мы уже проехали это расстояние от стартовой точки, 
                                                //то можно ехать в полную силу
    public float distance_for_finish_rotate = 40;//Если до финиша больше чем distance_for_finish_rotate, 
                                                 //то можно ехать в полную силу
    public float min_distance_for_rotate = 120;//Дистанция пути, чтобы возможно разгоняться
    /// <summary>
    /// Measured to the last point of the whole path, not to the end of the current segment. Inside
    /// it, speed falls to a tenth of the cap.
    /// </summary>
    public float braking_distance = 9;//Замедляемся, если до финиша меньше чем braking_distance
    /// <summary>
    /// Growth is multiplicative: each frame outside the braking zone, move_speed gains this many
    /// times itself. With 25, a speed of 20 becomes 520 and then reaches the cap. A move_speed of 0
    /// stays 0 there.
    /// </summary>
    public float acceleration_speed = 25;
    public float start_move_speed = 20;

    public float block_speed = 800;//Скорость движения на большие расстояния
    public float block_acceleration_fast = 3;//Если игрок кликнул на подсвеченном блоке, то двигаем обьект быстрее
    float max_block_acceleration_for_long_distance = 2;//Максимальное увеличение скорости движения на большие расстояния
    float block_acceleration_for_long_distance = 1;//Увеличение скорости движения на большие расстояния
    /// <summary>
    /// Distance to the end of the last segment while the block is on it, otherwise -1. MOVE starts
    /// deselecting once this drops below start_deselect_in_move.
    /// </summary>
    float distance_to_finish = -1;
    public float start_deselect_in_move = 20;//За какое расстояние до конца включать deselect

    /// <summary>
    /// One-shot request. Update spawns the spark effect as a child, plays the sound and clears the
    /// flag. No new sparks spawn while the earlier ones still exist.
    /// </summary>
    public bool metal_try_explode = false;
    public GameObject metal_block_sparks_effect;
    GameObject created_metal_block_sparks_effect;

    /// <summary>
    /// Ice or snow overlay built by CreateMainPrefab. While it exists, the destroy effect switches
    /// to the ice or snow version.
    /// </summary>
    GameObject snow;
    public bool block_with_snow = false; 
    /// <summary>
    /// Guards the snow removal in ChangeState so that the snow fade and its effect start only once.
    /// </summary>
    bool delete_snow = false;
    public GameObject snow_destroy_effect;
    /// <summary>
    /// ChangeState holds ice blocks in MAIN. Ice blocks ignore normal clicks, break at once when
    /// hit by magic, and set max_mana on the mana flight when deleted.
    /// </summary>
    public bool ice = false;
    public GameObject bomb_big_radius_effect;

    /// <summary>
    /// Tint per block_type for destroy effects. SetEffectColors indexes it by block_type, so it
    /// needs an entry for every type that reaches it.
    /// </summary>
    public Color[] color_blocks;
    public GameObject block_liquid;
    GameObject create_block_liquid;
    public GameObject block_main_dynamite;
    public GameObject block_main_rocket;
    public GameObject block_main_bomb;
    Renderer liquid_renderer;
    /// <summary>
    /// Path index the segment fields were built for; -1 makes MoveBlock rebuild them on the next
    /// call.
    /// </summary>
    int last_path_count = -1;
    /// <summary>
    /// Sends the type 9 mana flight to the hero instead of to the level character.
    /// </summary>
    public bool block_for_girl = false;
    
    public bool long_long_path = true;//Если путь длинный, то разгоняемся, иначе едет с той же скоростью

    /// <summary>
    /// Arc motion toward finish_pos, started by Impuls or RemoveFromLevel. While it is set, Update
    /// runs only that motion.
    /// </summary>
    bool impuls = false;
    
    public GameObject block_from_newborn;
    GameObject create_block_from_newborn;
    
    //Появление блока 
    public GameObject block_newborn;
    GameObject create_block_newborn;

    //Мороженное 
    public GameObject block_frozen_2_1;
    public GameObject block_frozen_2_2;
    public GameObject block_frozen_3_1;
    public GameObject block_frozen_3_2;
    /// <summary>
    /// create_block_frozen is the live overlay. old_block_frozen holds a replaced overlay until
    /// Update destroys it.
    /// </summary>
    GameObject create_block_frozen;
    GameObject old_block_frozen;

    [SerializeField]
    GameObject block_main;
    /// <summary>
    /// Instance of the main prefab, created as a child of the block. Setting NeedDelete destroys it
    /// at once, and several motions move it explicitly along with the block.
    /// </summary>
    GameObject create_block_main;
    
    public GameObject block_over;
    GameObject create_block_over;

    /// <summary>
    /// Path supplied by the caller: the world x and z of each cell, stored as x and y, plus the
    /// same cells as grid points. MoveBlock walks consecutive pairs, so at least two entries are
    /// needed, and it clears both lists at the end.
    /// </summary>
    public List<Vector2> path_final_vector;
    public List<POINT> path_final;

    //Двигать блоком
    public float move_speed = 0;
    float move_block_time = 0;
    /// <summary>
    /// Index of the current segment's start in path_final_vector.
    /// </summary>
    public int path_count = 0;
    /// <summary>
    /// Set by MoveBlock in the middle of a segment. MOVE then uses the fast straight animations 6
    /// and 7, and the speed gets rotate_acceleration.
    /// </summary>
    public bool acceleration = false;
    /// <summary>
    /// While non-null, Update calls MoveBlock each frame, ChangeState forces MOVE, and clicks and
    /// hover changes are ignored.
    /// </summary>
    public GameObject moving_object;//Обьект, который начал двигать блок
    
    /// <summary>
    /// Set by the caller. When the path ends with an explosion, the level is told to run its block
    /// 9 life check.
    /// </summary>
    public bool check_block_9 = false;
    /// <summary>
    /// Chest spawn flight. The chest flies in along the level's height curve after a random delay,
    /// and only then occupies its cell in the pathfinding maps.
    /// </summary>
    public bool nexus_chest_spawn = false;

    /// <summary>
    /// Current segment: its start and end points, the interpolated point, the last point of the
    /// whole path and the segment length.
    /// </summary>
    Vector2 start_pos;
    Vector2 final_pos;
    Vector2 cur_pos;
    Vector2 last_move_pos;
    float distance;

    public GameObject trace_effect_line;
    public GameObject trace_effect_turn;
    public GameObject trace_effect_start;

    /// <summary>
    /// Capabilities computed once in Start from block_type and read every frame. A later block_type
    /// change, such as the one DoorUpdate makes, does not update them.
    /// </summary>
    public bool is_door = false;
    bool is_can_select = false;
    bool is_can_take = false;
    /// <summary>
    /// Copied every frame to the emission components so that they show the highlight for an
    /// explosion.
    /// </summary>
    public bool emission_for_explode = false;
    GameObject create_impuls_effect;
 
    /// <summary>
    /// When set, hovering a chest or ice block leaves the cursor unchanged.
    /// </summary>
    public bool dont_change_cursor = false;
    ChestEmissionRed cer;
    /// <summary>
    /// Set by RemoveFromLevel. The impulse flight is then faster and ends in deletion, and no mana
    /// is spawned.
    /// </summary>
    public bool remove_from_level = false;
    /// <summary>
    /// Makes the landing effect and newborn removal of a chest spawn happen only once.
    /// </summary>
    bool nexus_deselect_start = false;
   
    /// <summary>
    /// Shared by every block. While it is set, each door block's DoorUpdate changes its type to
    /// 10000 and blocks its cell in the hero pathfinding map. Collecting object type 133 clears it.
    /// </summary>
    public static bool cant_exit = false;

    void Start()
    {
        // Materials for types up to 14 are loaded here because SetMaterialToObject and
        // CreateMainPrefab read ResLoader arrays indexed by block_type.
        if (block_type <= 14)
        {
            ResLoader.LoadBlockMaterials(block_type);
        }

        // Kept so that DoorUpdate can put the type back after replacing it with 10000.
        save_block_type = block_type;
        level = (Level)Level.instance;
        fade_script = (FadeObject)GetComponentInChildren(typeof(FadeObject));

        // For types 15 to 17, the ChestEmissionRed component is looked up in the children first,
        // then on the object itself.
        if (block_type == 16 || block_type == 15 || block_type == 17)
        {
            cer = (ChestEmissionRed)GetComponentInChildren(typeof(ChestEmissionRed));
            if (cer == null)
                cer = (ChestEmissionRed)GetComponent(typeof(ChestEmissionRed));
        }

        // Initial state priority: a locked door starts at rest in MAIN, a newborn block starts in
        // NEWBORN, and anything else keeps FROM_NEWBORN and rises. The snow branch below can still
        // force MAIN, and the gift or far-arrival branch forces DESELECT.
        if (lock_for_door != null)
        {
            current_state = BlockAnimStates.MAIN;
            next_state = current_state;
        }
        else if (newborn)
        {
            current_state = BlockAnimStates.NEWBORN;
            next_state = BlockAnimStates.NEWBORN;
        }

        // pos_y is the falling height. A start above 25 marks a block that later stops falling at
        // 25.
        pos_y = transform.position.y;
        if (pos_y > 25)
            third_layer = true;
       
        // Snowed blocks start at rest and never fly in, even if appear_far was set.
        if (block_with_snow)
        {
            current_state = BlockAnimStates.MAIN;
            next_state = BlockAnimStates.MAIN;
            appear_far = false;
        }

        // Gift and far-arrival blocks start in DESELECT with its materials. ChangeState pauses
        // that animation and hides the shadow until landing. finish_pos records the cell position
        // before the block is moved away.
        if (is_gift || appear_far)
        {
            SetMaterialToObject(BlockAnimStates.DESELECT);
            SetShadow(BlockAnimStates.DESELECT);
            
            current_state = BlockAnimStates.DESELECT;
            next_state = BlockAnimStates.DESELECT;

            finish_pos = transform.position;

            Vector3 start_pos = new Vector3();
            // A gift is lifted straight up by 500 plus Random.Range(-25, 380). The integer
            // overload excludes 380, so the lift is 475 to 879 units.
            if (is_gift)
            {
                start_pos.x = 0;
                start_pos.y = 500 + UnityEngine.Random.Range(-25, 380);
                start_pos.z = 0;
            }
            else
            {
                // A far arrival starts 300 to 599 units sideways, on the other half of the screen
                // from its cell. Its z offset equals minus its x offset, and it starts 10 to 19
                // units higher. The straight distance is therefore at least about 424 units, so
                // the arc in Update never divides by zero. Example: a cell in the right half with
                // x offset -400 gets z offset +400.
                Vector3 finish_screen_pos = Camera.mainCamera.WorldToScreenPoint(transform.position);

                if (finish_screen_pos.x > Screen.width * 0.5f)
                {
                    start_pos.x = -UnityEngine.Random.Range(300, 600);
                }
                else
                {
                    start_pos.x = UnityEngine.Random.Range(300, 600);
                }

                start_pos.y = UnityEngine.Random.Range(10, 20);
                start_pos.z = -start_pos.x;
                
                // Random wait before the flight starts, between the level's minimum and maximum,
                // each plus the character's extra time.
                sleep_appear_time = UnityEngine.Random.Range(level.block_appear_time_min + Character.add_time_for_block, level.block_appear_time_max + Character.add_time_for_block);
            }
            // The block is moved only after finish_pos is stored, and appear_start_pos is read
            // back from the moved transform.
            transform.position = new Vector3(transform.position.x + start_pos.x, transform.position.y + start_pos.y, transform.position.z + start_pos.z);
            appear_start_pos = transform.position;

            if (is_gift)
                create_parachute = (GameObject)Instantiate(parachute, transform.position, Quaternion.identity);
        }
        
        // Chest spawn: the x and z offsets are drawn separately with opposite signs, 300 to 599
        // units each, with no height offset. The chest waits a random time from the level's chest
        // range.
        if (nexus_chest_spawn)
        {
            finish_pos = transform.position;

            Vector3 start_pos = new Vector3();

            Vector3 finish_screen_pos = Camera.mainCamera.WorldToScreenPoint(transform.position);

            if (finish_screen_pos.x > Screen.width * 0.5f)
            {
                start_pos.x = -UnityEngine.Random.Range(300, 600);
                start_pos.z = UnityEngine.Random.Range(300, 600);
            }
            else
            {

                start_pos.x = UnityEngine.Random.Range(300, 600);
                start_pos.z = -UnityEngine.Random.Range(300, 600);
            }
            start_pos.y = 0;

            sleep_appear_time = UnityEngine.Random.Range(level.chest_appear_time_min, level.chest_appear_time_max);
          
            transform.position = new Vector3(transform.position.x + start_pos.x, transform.position.y + start_pos.y, transform.position.z + start_pos.z);
            appear_start_pos = transform.position;
        }

        // Type 18 waits before DoorUpdate reveals it, except at the level's secret door cell,
        // where it appears at once.
        if (block_type == 18)
        {
            if (column == Level.secret_door_pos.column && row == Level.secret_door_pos.row)
                sleep_appear_time = 0;
            else
                sleep_appear_time = UnityEngine.Random.Range(level.block_appear_time_min + Character.add_time_for_block, level.block_appear_time_max + Character.add_time_for_block);
        }
        
        // Looping emitter effects for special types are parented to the block and given its scale,
        // so they move and scale with it. Newborn blocks get none.
        if (block_type == 9 && !newborn && block_9_emitter_effect != null)
        {
            GameObject block_9_emitter = (GameObject)Instantiate(block_9_emitter_effect, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
            block_9_emitter.transform.parent = transform;
            block_9_emitter.transform.localScale = transform.localScale;
        }

        if (block_type == 10 && !newborn && bomb_emitter_effect != null)
        {
            GameObject bomb_emitter = (GameObject)Instantiate(bomb_emitter_effect, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
            bomb_emitter.transform.Rotate(new Vector3(270, 0, 0));
            bomb_emitter.transform.parent = transform;
            bomb_emitter.transform.localScale = transform.localScale;
        }

        // Types 10 and 13 show an extra effect when the level's bomb radius is above 2, newborn or
        // not.
        if (block_type == 10 || block_type == 13)
        {
            if (level.bomb_radius > 2 && bomb_big_radius_effect != null)
            {
                GameObject bomb_big_radius = (GameObject)Instantiate(bomb_big_radius_effect, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
                bomb_big_radius.transform.parent = transform;
            }
        }

        if (block_type == 11 && !newborn && chain_light_emitter_effect != null)
        {
            GameObject chain_light_emitter = (GameObject)Instantiate(chain_light_emitter_effect, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
            chain_light_emitter.transform.Rotate(new Vector3(270, 0, 0));
            chain_light_emitter.transform.parent = transform;
            chain_light_emitter.transform.localScale = transform.localScale;
        }

        if (block_type == 14 && !newborn && rainbow_emitter_effect != null)
        {
            GameObject rainbow_emitter = (GameObject)Instantiate(rainbow_emitter_effect, new Vector3(transform.position.x, transform.position.y, transform.position.z), Quaternion.identity);
            rainbow_emitter.transform.Rotate(new Vector3(270, 0, 0));
            rainbow_emitter.transform.parent = transform;
            rainbow_emitter.transform.localScale = transform.localScale;
        }

        // Types 10, 11 and 14 that are not newborn replace their collider with a sphere of radius
        // 22, centred 11 units along local z.
        if (!newborn)
        {
            if (block_type == 10 || block_type == 11 || block_type == 14)
            {
                Destroy(collider);
                SphereCollider sphere_coll = (SphereCollider)gameObject.AddComponent("SphereCollider");
                sphere_coll.center = new Vector3(0, 0, 11);
                sphere_coll.radius = 22;
            }
        }
        is_door = IsDoorBlock(block_type);
        is_can_select = CanSelect(block_type);
        is_can_take = BlockCanTake(block_type);

        // For selectable blocks, the first ChangeState builds the visuals of the initial state
        // right away. Doors get theirs from DoorUpdate instead.
        if (is_can_select && !is_door)
            ChangeState();
    }
    /// <summary>
    /// Pushes the block to another cell along the same arc as a far arrival, at a third of its
    /// speed. The pathfinding maps and column/row switch to the target cell immediately, so grid
    /// logic already sees the new cell during the flight. The block plays a paused DESELECT until
    /// it lands, and finish_pos uses height 0.
    /// </summary>
    override public void Impuls(int _column, int _row)
    {
        impuls = true;

        finish_pos = new Vector3(CalcPosX(_column), 0, CalcPosY(_row));
        appear_start_pos = transform.position;
        appear_time = 0;

        current_state = BlockAnimStates.DESELECT;
        next_state = BlockAnimStates.DESELECT;

        level.pathfinding_map[column, row] = 0;
        level.pathfinding_map_for_hero[column, row] = 0;

        level.pathfinding_map[_column, _row] = 1;
        level.pathfinding_map_for_hero[_column, _row] = 1;

        column = _column;
        row = _row;

        // The impulse effect is parented so it travels with the block; Update stops its emission
        // on landing.
        if (level.impuls_effect != null)
        {
            create_impuls_effect = (GameObject)Instantiate(level.impuls_effect, transform.position, Quaternion.identity);
            create_impuls_effect.transform.parent = transform;
        }
    }
    /// <summary>
    /// Hover highlight for chests (types 15 to 17) and ice. Because &amp;&amp; binds tighter than
    /// ||, magic mode suppresses the highlight only for ice, and chests react in magic mode too.
    /// Cursor 5 is set unless dont_change_cursor is set.
    /// </summary>
    public void CerOnMouseOver()
    {
        if (block_type == 16 || block_type == 15 || block_type == 17 || ice && !Level.magic_mode)
        {            
            if (cer != null)
                cer.OnMouseOver();

            if (!dont_change_cursor)
                Level.mouse_cursor.CursorID = 5;
        }
    }
    /// <summary>
    /// Counterpart of CerOnMouseOver. It clears the highlight for chests and ice in any magic mode.
    /// </summary>
    public void CerOnMouseExit()
    {
        if (block_type == 16 || block_type == 15 || block_type == 17 || ice)
        {
            if (cer != null)
                cer.OnMouseExit();
        }
    }
    /// <summary>
    /// Removes the block from the level. A block more than 10% outside the viewport vertically is
    /// marked for deletion at once. Otherwise it flies off on the impulse arc toward a cell derived
    /// from its own, and is deleted on arrival.
    /// </summary>
    public void RemoveFromLevel()
    {
        remove_from_level = true;

        Vector3 viewport_pos = Camera.main.WorldToViewportPoint(transform.position);
        if (viewport_pos.y < -0.1f || viewport_pos.y > 1.1f)
        {
            NeedDelete = true;
            return;
        }
        impuls = true;

        // Target cell: column and row are first shifted by -15 each, then by a random 2 to 7
        // across the diagonal, toward larger columns when the block is on the left half of the
        // screen. Example: cell (20, 20) on the left half with rand 4 gives (9, 1).
        POINT tmp_point = new POINT(column - 15, row - 15);


        int rand = UnityEngine.Random.Range(2, 8);

        if (viewport_pos.x < 0.5f)
        {
            tmp_point.column += rand;
            tmp_point.row -= rand;
        }
        else
        {
            tmp_point.column -= rand;
            tmp_point.row += rand;
        }

        // Height 0, as in Impuls. Unlike Impuls, this leaves the pathfinding maps and column/row
        // untouched.
        finish_pos = new Vector3(CalcPosX(tmp_point.column), 0, CalcPosY(tmp_point.row));

        appear_start_pos = transform.position;
        appear_time = 0;

        current_state = BlockAnimStates.DESELECT;
        next_state = BlockAnimStates.DESELECT;
    }
    /// <summary>
    /// Per-frame driver, and the order of its steps matters. Path movement runs first, then the
    /// exclusive flights (gift, far arrival, chest spawn, impulse), each of which returns before
    /// the rest. After those come frozen overlays, the state machine, fading, door logic, pickup,
    /// explosion, falling and finally the deletion side effects.
    /// </summary>
    void Update()
    {
        // A paused level freezes everything, including path movement and arrivals.
        if (Level.paused)
            return;

        if (moving_object != null)
            MoveBlock();

        if (emission_for_explode)
        {
            if (change_emission_color != null)
                change_emission_color.emission_for_explode = true;
            if (cer != null)
                cer.emission_for_explode = true;
        }
        else
        {

            if (change_emission_color != null)
                change_emission_color.emission_for_explode = false;
            if (cer != null)
                cer.emission_for_explode = false;
        }

        // Gift drop: ChangeState keeps the paused DESELECT visuals while the block drops by
        // gift_falling_speed per second, clamped at the cell height.
        if (is_gift)
        {
            ChangeState();

            Vector3 calc_finish_pos = transform.position;
            calc_finish_pos.y -= gift_falling_speed * Level.game_delta_time;
            // On landing, the shadow fades in and the paused textures resume so that DESELECT can
            // finish. The parachute plays its fade and animation, and the level clears the newborn
            // marker at this cell.
            if (calc_finish_pos.y < finish_pos.y)
            {
                calc_finish_pos.y = finish_pos.y;
                is_gift = false;

                Level.sound_control.PlaySound("block_deselect", transform.position);
                
                shadow_renderer.enabled = true;

                FadeController shadow_fade = (FadeController)shadow_renderer.gameObject.GetComponent(typeof(FadeController));
                shadow_fade.Show();

                main_anim_texture.Play();
                main_anim_texture_shadow.Play();
                if (main_anim_texture_liquid != null)
                    main_anim_texture_liquid.Play();

                FadeObject parachute_fade = (FadeObject)create_parachute.GetComponentInChildren(typeof(FadeObject));
                parachute_fade.Play();

                AnimatedTexture parachute_anim = (AnimatedTexture)create_parachute.GetComponentInChildren(typeof(AnimatedTexture));
                parachute_anim.Play();

                level.DeleteNewborn(GetPoint());
            }

            transform.position = calc_finish_pos;

            create_parachute.transform.position = calc_finish_pos;

            // Types 12 and 13 have their main prefab moved explicitly along with the block.
            if (block_type == 12 || block_type == 13) 
            {
                if (create_block_main != null)
                {
                    create_block_main.transform.position = transform.position;
                }
            }
            // Nothing else runs while the gift is in the air.
            return;
        }

        //Block appear far
        if (appear_far)
        {
            // Far arrival: nothing moves until sleep_appear_time runs out. After that, appear_time
            // advances so that the flight takes distance / appear_falling_speed seconds.
            ChangeState();
            
            sleep_appear_time -= Level.game_delta_time;
            if (sleep_appear_time > 0)
                return;

            float f_far = (finish_pos - appear_start_pos).magnitude;
            
            appear_time += appear_falling_speed * Level.game_delta_time / f_far;

            Vector3 calc_finish_pos = Vector3.Lerp(appear_start_pos, finish_pos, appear_time);

            // Arc height: with r as the remaining fraction of the distance, the lift is half the
            // distance times sin(pi * r). Example: for a 600-unit flight, the block is 300 above
            // the straight line at the halfway point, and the lift is 0 at both ends.
            float f_close = ((finish_pos - calc_finish_pos).magnitude) / f_far;

            f_close = f_far * 0.5f * Mathf.Sin(f_close * 3.1415927f);

            transform.position = new Vector3(calc_finish_pos.x,
                                            calc_finish_pos.y + f_close,
                                            calc_finish_pos.z);

            if (create_block_main != null)
            {
                create_block_main.transform.position = transform.position;
            }

            // The exact arrival test works because Lerp clamps at 1 and sin(0) adds no lift, so
            // the position lands exactly on finish_pos.
            if (transform.position == finish_pos)
            {
                appear_far = false;

                // On landing, the shadow fades in and the paused DESELECT textures resume, so the
                // deselect animation plays and the block then settles in MAIN.
                Level.sound_control.PlaySound("block_deselect", transform.position);
                if (shadow_renderer != null)
                {
                    shadow_renderer.enabled = true;
                    FadeController shadow_fade = (FadeController)shadow_renderer.gameObject.GetComponent(typeof(FadeController));
                    shadow_fade.Show();
                }

                if (main_anim_texture != null)
                {
                    main_anim_texture.Play();
                    main_anim_texture_shadow.Play();
                    if (main_anim_texture_liquid != null)
                        main_anim_texture_liquid.Play();
                }
            }

            return;
        }

        // Chest spawn flight. appear_time is capped at 1.3: Lerp stops the ground position at 1,
        // and the extra range lets chest_y_curve keep adding its height up to 1.3.
        if (nexus_chest_spawn)
        {
            ChangeState();

            sleep_appear_time -= Level.game_delta_time;
            if (sleep_appear_time > 0)
                return;

            float f_far = (finish_pos - appear_start_pos).magnitude;

            appear_time += level.nexus_chest_falling_speed * Level.game_delta_time / f_far;
            if (appear_time > 1.3f)
                appear_time = 1.3f;

            Vector3 calc_finish_pos = Vector3.Lerp(appear_start_pos, finish_pos, appear_time);

            float yy = level.chest_y_curve.Evaluate(appear_time);
            transform.position = new Vector3(calc_finish_pos.x,
                                            calc_finish_pos.y + yy,
                                            calc_finish_pos.z);

            // At 1.3 the chest occupies its cell. The cell is blocked for blocks, and for the hero
            // too unless the chest can be taken, and the blocks map is rebuilt.
            if (appear_time >= 1.3f)
            {
                nexus_chest_spawn = false;

                level.pathfinding_map[column, row] = 1;
                if (!is_can_take)
                    level.pathfinding_map_for_hero[column, row] = 1;
                level.CreateBlocksMap();

                Level.sound_control.PlaySound("block_deselect", transform.position);

            }

            // At 1 the chest has reached its ground position, so the deselect effect and the
            // newborn removal run once.
            if (appear_time >= 1 && !nexus_deselect_start)
            {
                //create deselect effect
                if (deselect_effect != null)
                {
                    GameObject deselect = (GameObject)Instantiate(deselect_effect,
                                                                        new Vector3(transform.position.x, 
                                                                                    transform.position.y, 
                                                                                    transform.position.z),
                                                                        Quaternion.identity);
                    deselect.transform.Rotate(new Vector3(270, 0, 0));
                }

                level.DeleteNewborn(GetPoint());
                nexus_deselect_start = true;
            }
            
            return;
        }//nexus_chest_spawn

        // Impulse flight at a third of appear_falling_speed, or at two thirds of it when the block
        // is being removed. A zero distance snaps finish_pos to the current position, which skips
        // the division and lets the arrival check pass at once.
        if (impuls)
        {
            ChangeState();
            float f_far = (finish_pos - appear_start_pos).magnitude;
            if (f_far > 0)
            {
                float k = 3;
                if (remove_from_level)
                    k = 1.5f;

                appear_time += appear_falling_speed / k * Level.game_delta_time / f_far;

                Vector3 calc_finish_pos = Vector3.Lerp(appear_start_pos, finish_pos, appear_time);

                float f_close = ((finish_pos - calc_finish_pos).magnitude) / f_far;

                f_close = f_far * 0.5f * Mathf.Sin(f_close * 3.1415927f);

                transform.position = new Vector3(calc_finish_pos.x,
                                                calc_finish_pos.y + f_close,
                                                calc_finish_pos.z);

                if (create_block_main != null)
                {
                    create_block_main.transform.position = transform.position;
                }
            }
            else            
                finish_pos = transform.position;

            if (transform.position == finish_pos)
            {
                // On arrival, a removed block is marked for deletion, the shadow and textures
                // resume, and the impulse effect stops emitting so that its particles die out.
                impuls = false;

                if (remove_from_level)
                    NeedDelete = true;

                if (shadow_renderer != null)
                {
                    shadow_renderer.enabled = true;
                    FadeController shadow_fade = (FadeController)shadow_renderer.gameObject.GetComponent(typeof(FadeController));
                    if (shadow_fade != null)
                        shadow_fade.Show();
                }

                if (main_anim_texture != null)
                {
                    main_anim_texture.Play();
                    main_anim_texture_shadow.Play();
                    if (main_anim_texture_liquid != null)
                        main_anim_texture_liquid.Play();
                }
                if (create_impuls_effect != null)
                {
                    ParticleEmitter particle_emitter = (ParticleEmitter)create_impuls_effect.GetComponentInChildren(typeof(ParticleEmitter));
                    if (particle_emitter != null)
                        particle_emitter.emit = false;
                }
            }
            return;
        }
        if (metal_try_explode && created_metal_block_sparks_effect == null)
        {
            created_metal_block_sparks_effect = (GameObject)Instantiate(metal_block_sparks_effect,
                                                                transform.position, Quaternion.identity);
            created_metal_block_sparks_effect.transform.parent = transform;
            Level.sound_control.PlaySound("metal_block_sparks", transform.position);
            metal_try_explode = false;
        }

        //Disable color explode effect, if mouse not in current cell
        if (block_type == 16 || block_type == 17 || block_type == 15 || ice)
        {            
            if (level.selected_object != null)
            {
                if (level.mouse_point.column != column 
                    || level.mouse_point.row != row)
                {
                    if (cer != null)
                        cer.OnMouseExit();
                }
            }
        }
        

        // When the falling frozen animation ends, the overlay moves to old_block_frozen. The
        // branch below builds a new overlay in the same frame, and the old one is destroyed after
        // that.
        if (frozen_falling)
        {
            if (create_block_frozen != null
                && change_material_in_frozen != null 
                && change_material_in_frozen.IsCurrentAnimFinished())
            {
                frozen_falling = false;
                old_block_frozen = create_block_frozen;
                create_block_frozen = null;
            }
        }

        // Frozen overlay creation uses the 3_x prefabs for double_frozen and 2_x for single, each
        // with a raised variant (pos_y > 0) and a ground variant. The overlay is parented and
        // tilted 270 degrees about x like the other flat effects, and its frame rate is saved in
        // frozen_fps.
        if (frozen || double_frozen)
        {
            if (create_block_frozen == null)
            {
                if (double_frozen)
                {
                    if (pos_y > 0)
                    {
                        if (block_frozen_3_2 != null)
                            create_block_frozen = (GameObject)Instantiate(block_frozen_3_2, transform.position, Quaternion.identity);
                    }
                    else if (block_frozen_3_1)
                        create_block_frozen = (GameObject)Instantiate(block_frozen_3_1, transform.position, Quaternion.identity);
                }
                else
                {
                    if (pos_y > 0)
                    {
                        if (block_frozen_2_2 != null)
                            create_block_frozen = (GameObject)Instantiate(block_frozen_2_2, transform.position, Quaternion.identity);
                    }
                    else if (block_frozen_2_1)
                        create_block_frozen = (GameObject)Instantiate(block_frozen_2_1, transform.position, Quaternion.identity);
                }
                if (create_block_frozen != null)
                {
                    create_block_frozen.transform.parent = transform;
                    create_block_frozen.transform.Rotate(new Vector3(270, 0, 0));

                    change_material_in_frozen = (ChangeMaterialInFrozen)create_block_frozen.GetComponentInChildren(typeof(ChangeMaterialInFrozen));
                    
                    if (change_material_in_frozen != null)
                        frozen_fps = change_material_in_frozen.GetCurrentAnim().fps;
                }
            }
        }
        if (old_block_frozen != null)
        {
            Destroy(old_block_frozen);
        }

        // Selectable blocks advance the state machine here; the flight branches above called it
        // themselves.
        if (is_can_select && !is_door)
            ChangeState();

        // Fade out: when the fade is idle and has a nonzero minimum, its range is changed to run
        // from that minimum down to 0, and it is replayed. NeedDelete is set once the fade reaches
        // its minimum. Example: a minimum of 0.5 becomes maximum 0.5 and minimum 0.
        if (fade_block)
        {
            if (!fade_script.IsPlaying())
            {
                if (fade_script.minimum != 0)
                {
                    fade_script.maximum = fade_script.minimum;
                    fade_script.minimum = 0;
                }
                fade_script.Play();
            }

            if (fade_script.IsMinimum())
                NeedDelete = true;
        }

        if (is_door)
            DoorUpdate();

        //GO TO BLOCK
        if (is_can_take && !Level.magic_mode)
        {
            // Hovering a takeable block makes the hero the selection only for the CalcPath call,
            // then clears it whatever the result. If a path exists, the hero's MouseDown selects
            // the hero, select_girl records that this block did it, and a 0.5-second select pause
            // is set. Leaving the cell, or the hero standing on it, undoes that selection.
            if (level.moving_object == null && level.mouse_point.column == column && level.mouse_point.row == row)
            {
                if (Level.hero_script.column != column || Level.hero_script.row != row)
                {
                    if (level.selected_object == null && !select_girl)
                    {
                        level.selected_object = Level.hero_script.gameObject;
                        
                        if (level.CalcPath(out path_final_vector, out path_final, Level.hero_script.column, Level.hero_script.row, column, row))
                        {
                            level.selected_object = null;
                            if (Level.hero_script.MouseDown())
                            {
                                select_girl = true;
                                Level.hero_script.select_pause = 0.5f;
                            }
                        }
                        else
                            level.selected_object = null;
                    }
                }
                else if (select_girl)
                {
                    Level.hero_script.SetSelectedFalse();
                    select_girl = false;
                }
            }
            else if (select_girl)
            {
                Level.hero_script.SetSelectedFalse();
                select_girl = false;
            }
        }

        // Collection runs once because for_explode is set first. The block then follows the normal
        // destroy path below.
        if (take_block && !for_explode)
        {
            for_explode = true;

            // Object type 133 sets the hero size flags depending on pack and level, sets
            // curr_newborn_count to 3 on pack 1 level 7, and reopens the exits by clearing
            // cant_exit.
            if (object_type == 133)
            {
                if (level.pack_num == 1 && level.level_num == 5)
                    Level.hero_script.SmallGirl = true;
                else
                {
                    if (level.pack_num == 1 && level.level_num == 7)
                        level.curr_newborn_count = 3;
                    Level.hero_script.SmallGirl = false;
                    Level.hero_script.BigGirl = false;
                }
                
                cant_exit = false;

                Level.was_magic = true;

                
                Level.sound_control.PlaySound("take_potion", transform.position);
            }
            // The hero_take sound is delayed by 0.4 seconds through a coroutine on this block.
            StartCoroutine(WaitAndPlaySound(0.4f, 
                                            "hero_take", 
                                            Level.hero_script.transform.position,
                                            null,
                                            true));
            // Key types open their matching lock, and type 23 opens the map lock.
            if (block_type == 22 || block_type == 72 || block_type == 73)
            {
                Level.sound_control.PlaySound("take_key", transform.position);
                level.OpenKeyLock(block_type);
            }
            if (block_type == 23)
            {
                level.OpenMapLock();
            }

            //COIN
            if (object_type >= 63 && object_type <= 65)
            {
                // Coin values 63, 64 and 65 add one, two or three to add_coins_count, plus their
                // scores. Example: object type 64 adds 2 coins and scores_for_coin_2.
                Level.sound_control.PlaySound("take_coin", transform.position);

                if (object_type == 63)
                {
                    level.add_coins_count++;
                    Level.this_level_score += level.scores_for_coin_1;
                }
                if (object_type == 64)
                {
                    level.add_coins_count++;
                    level.add_coins_count++;
                    Level.this_level_score += level.scores_for_coin_2;
                }
                if (object_type == 65)
                {
                    level.add_coins_count++;
                    level.add_coins_count++;
                    level.add_coins_count++;
                    Level.this_level_score += level.scores_for_coin_3;
                }
            }

            //GEM
            if (object_type >= 66 && object_type <= 69)
            {
                Level.sound_control.PlaySound("take_gem", transform.position);

                // object_type minus 66 picks one of the four gem counters.
                switch (object_type - 66)
                {
                    case 0:
                        level.add_gems1_count++;
                        break;
                    case 1:
                        level.add_gems2_count++;
                        break;
                    case 2:
                        level.add_gems3_count++;
                        break;
                    case 3:
                        level.add_gems4_count++;
                        break;
                }
                if (object_type == 66)
                    Level.this_level_score += level.scores_for_gem_1;
                if (object_type == 67)
                    Level.this_level_score += level.scores_for_gem_2;
                if (object_type == 68)
                    Level.this_level_score += level.scores_for_gem_3;
                if (object_type == 69)
                    Level.this_level_score += level.scores_for_gem_4;
            }

            if (object_type >= 131 && object_type <= 132)
            {
                Level.sound_control.PlaySound("take_apple", transform.position);
                Level.this_level_score += level.scores_for_apple;
            }

            if (object_type == 133)
            {
                Level.sound_control.PlaySound("take_carrot", transform.position);
                Level.this_level_score += level.scores_for_carrot;
            }

            if (object_type == 134)
            {
                Level.sound_control.PlaySound("take_chocolate", transform.position);
                Level.this_level_score += level.scores_for_chocolate;
            }

            if (object_type == 135)
            {
                Level.sound_control.PlaySound("take_mail", transform.position);
                Level.this_level_score += level.scores_for_mail;
            }

            if (take_block_effect != null)
            {
                GameObject take_effect = (GameObject)Instantiate(take_block_effect,
                                                                new Vector3(transform.position.x,
                                                                            transform.position.y,
                                                                            transform.position.z),
                                                                Quaternion.identity);
                take_effect.transform.Rotate(new Vector3(270, 0, 0));
            }

        }
        // Explosion handling waits for waiting_time_for_explode and is skipped while a fade is
        // running. After the wait, exactly one of three outcomes follows. A block that cannot
        // explode (other than type 17, and not taken) just drops the request. A frozen block loses
        // one layer and survives. Any other block plays its destroy effect and then fades out or
        // is deleted.
        if (for_explode && !fade_block)
        {
            if (ice && magic_explode)
                waiting_time_for_explode = 0;
            waiting_time_for_explode -= Level.game_delta_time;
            if (waiting_time_for_explode < 0)
            {
                if (block_type != 17 && !BlockCanExplode(block_type) && !take_block)
                    for_explode = false;

                else if (frozen || double_frozen)
                {
                    magic_explode = false;

                    // The break branch repeats every frame. The effect spawns once, the overlay
                    // switches to its other material, and only when that animation finishes is a
                    // layer removed and the request dropped. Without an overlay instance, nothing
                    // happens until one exists.
                    if (create_block_frozen != null)
                    {
                        if (created_destroy_frozen_effect == null)
                        {
                            created_destroy_frozen_effect = (GameObject)Instantiate(destroy_frozen_effect,
                                                                                new Vector3(transform.position.x,
                                                                                            transform.position.y,
                                                                                            transform.position.z),
                                                                                Quaternion.identity);
                            created_destroy_frozen_effect.transform.Rotate(new Vector3(270, 0, 0));

                            // Types 1 to 14 tint the frozen-break effect with their block colour.
                            if (block_type >= 1 && block_type <= 14)
                                SetEffectColors(created_destroy_frozen_effect);

                            Level.sound_control.PlaySound("frozen_destroy", transform.position);
                        }

                        if (change_material_in_frozen != null)
                        {
                            change_material_in_frozen.SetOtherMaterial();
                            if (change_material_in_frozen.IsCurrentAnimFinished())
                            {
                                if (double_frozen)
                                    double_frozen = false;
                                else
                                    frozen = false;

                                for_explode = false;
                                
                                if (create_block_frozen != null)
                                {
                                    old_block_frozen = create_block_frozen;
                                    create_block_frozen = null;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Destroy path for types 1 to 8, 13, 16 and 17. It uses the snow or ice
                    // version when a snow overlay exists, a colour tint for types 1 to 8, and
                    // type-specific sounds.
                    if (block_type >= 1 && block_type <= 8 || block_type == 13 || block_type == 16 || block_type == 17)
                    {
                        if (destroy_effect != null)
                        {
                            GameObject effect;

                            if (snow == null)
                            {
                                effect = (GameObject)Instantiate(destroy_effect,
                                                                            new Vector3(transform.position.x,
                                                                                        transform.position.y,
                                                                                        transform.position.z),
                                                                            Quaternion.identity);
                                if (object_type < 159 || object_type > 164)
                                    effect.transform.Rotate(new Vector3(270, 0, 0));
                            }
                            else
                            {
                                if (ice)
                                {
                                    effect = (GameObject)Instantiate(destroy_ice_effect,
                                                                            new Vector3(transform.position.x,
                                                                                        transform.position.y,
                                                                                        transform.position.z),
                                                                            Quaternion.identity);
                                }
                                else
                                {
                                    effect = (GameObject)Instantiate(destroy_snow_effect,
                                                                            new Vector3(transform.position.x,
                                                                                        transform.position.y,
                                                                                        transform.position.z),
                                                                            Quaternion.identity);
                                }
                            }
                            //RGB эффекта
                            if (block_type >= 1 && block_type <= 8)
                                SetEffectColors(effect);

                            // Type 13 passes true and type 10 passes false to the level's
                            // explosion effects, each together with magic_explode.
                            if (block_type == 13)
                            {
                                Level.sound_control.PlaySound("dynamite_explode", transform.position);
                                level.BombAndDynamiteExplodeEffects(GetPoint(), true, magic_explode);
                            }
                            else
                            {
                                // The generic destroy sound plays only when the block is inside
                                // the viewport (0 to 1 on both axes) and is not type 16 or 17,
                                // which have material-specific sounds below.
                                Vector3 viewport_pos = Camera.mainCamera.WorldToViewportPoint(transform.position);

                                if (viewport_pos.x >= 0.0f && viewport_pos.x <= 1.0f && viewport_pos.y >= 0.0f && viewport_pos.y <= 1.0f && block_type != 16 && block_type != 17)
                                    Level.sound_control.PlaySound("block_destroy", transform.position);
                            }

                            if (block_type == 16)
                            {
                                if ((object_type == 16 || object_type == 86 || object_type == 87))
                                    Level.sound_control.PlaySound("wood_block_destroy", transform.position);
                                if ((object_type == 90 || object_type == 91))
                                    Level.sound_control.PlaySound("garbage_can_destroy", transform.position);
                                if ((object_type == 92 || object_type == 93))
                                    Level.sound_control.PlaySound("cardboard_block_destroy", transform.position);
                                if (object_type >= 27 && object_type <= 30)
                                    Level.sound_control.PlaySound("hay_block_destroy", transform.position);
                                if (object_type >= 33 && object_type <= 34)
                                    Level.sound_control.PlaySound("basket_block_destroy", transform.position);
                                if (object_type >= 57 && object_type <= 58)
                                    Level.sound_control.PlaySound("mushroom_block_destroy", transform.position);
                            }

                            if (block_type == 17)
                            {
                                if ((object_type >= 122 && object_type <= 124) || object_type == 17)
                                    Level.sound_control.PlaySound("metal_block_destroy", transform.position);
                            }
                        }
                    }
                    else
                    {
                        // Special types 9, 10, 11, 12 and 14 each spawn their own effect and
                        // sound, and type 10 also triggers the level's explosion effects.
                        GameObject effect;
                        if (block_type == 9)
                        {
                            effect = (GameObject)Instantiate(block_9_destroy_effect,
                                                                        new Vector3(transform.position.x,
                                                                                    transform.position.y,
                                                                                    transform.position.z),
                                                                        Quaternion.identity);
                            effect.transform.Rotate(new Vector3(270, 0, 0));

                            Level.sound_control.PlaySound("block_9_destroy", transform.position);
                        }

                        if (block_type == 10)
                        {
                            effect = (GameObject)Instantiate(bomb_destroy_effect,
                                                                        new Vector3(transform.position.x,
                                                                                    transform.position.y,
                                                                                    transform.position.z),
                                                                        Quaternion.identity);
                            effect.transform.Rotate(new Vector3(270, 0, 0));
                            Level.sound_control.PlaySound("bomb_explode", transform.position);
                            level.BombAndDynamiteExplodeEffects(GetPoint(), false, magic_explode);
                        }
                        if (block_type == 11)
                        {
                            effect = (GameObject)Instantiate(chain_destroy_effect,
                                                                        new Vector3(transform.position.x,
                                                                                    transform.position.y,
                                                                                    transform.position.z),
                                                                        Quaternion.identity);
                            effect.transform.Rotate(new Vector3(270, 0, 0));
                            Level.sound_control.PlaySound("chain_explode", transform.position);
                        }
                        if (block_type == 14)
                        {
                            effect = (GameObject)Instantiate(rainbow_destroy_effect, 
                                                                        new Vector3(transform.position.x, 
                                                                                    transform.position.y, 
                                                                                    transform.position.z),
                                                                        Quaternion.identity);
                            effect.transform.Rotate(new Vector3(270, 0, 0));
                            Level.sound_control.PlaySound("rainbow_explode", transform.position);
                        }
                        if (block_type == 12)
                        {
                            effect = (GameObject)Instantiate(rocket_destroy_effect,
                                                                        new Vector3(transform.position.x,
                                                                                    transform.position.y,
                                                                                    transform.position.z),
                                                                        Quaternion.identity);
                            Level.sound_control.PlaySound("rocket_explode", transform.position);
                        }
                    }
                    // After any destroy effect, the block returns to MAIN and fades out through
                    // the fade script; without a fade script it is deleted at once.
                    SetAnimState(BlockAnimStates.MAIN);
                    if (fade_script != null)
                    {
                        if (fade_script.minimum != 0)
                        {
                            fade_script.maximum = fade_script.minimum;
                            fade_script.minimum = 0;
                        }
                        fade_script.Play();
                        fade_block = true;
                    }
                    else
                        NeedDelete = true;
                }
            }
        }

        if (falling)
        {
            SetAnimState(BlockAnimStates.DESELECT);
        }

        // Falling waits until the main prefab exists, unless no main prefab is configured. A
        // frozen block switches its overlay material once (frozen_falling). The drop stops at 25
        // for a third-layer block, or at 0, where the level checks for explosions. Example: pos_y
        // 40 on the third layer at speed 50 lands at 25 after 0.3 seconds.
        if (falling)
        {
            if (create_block_main != null || block_main == null)
            {
                SetAnimState(BlockAnimStates.DESELECT);
                if (!frozen_falling)
                {
                    if (frozen || double_frozen)
                    {
                        if (create_block_frozen != null)
                        {
                            if (change_material_in_frozen != null)
                                change_material_in_frozen.SetOtherMaterial();
                            frozen_falling = true;
                        }
                    }
                }

                pos_y -= falling_speed * Level.game_delta_time;
                if (third_layer && pos_y < 25)
                {
                    pos_y = 25;
                    falling = false;
                    third_layer = false;
                }
                if (pos_y < 0)
                {
                    pos_y = 0;
                    falling = false;
                    level.CheckBlockForExplode();
                }
                transform.position = new Vector3(transform.position.x, pos_y, transform.position.z);
            }
        }

        if (NeedDelete)
        {
            // Mana rewards on deletion. By operator precedence the test is (type 1 to 9 and (not
            // magic or ice)) or (type 9 and magic). Type 9 therefore always qualifies, and types 1
            // to 8 qualify only when not destroyed by magic, or when they are ice.
            if (block_type >= 1 && block_type <= 9 && (!magic_explode || ice) || (block_type == 9 && magic_explode))
            {
                if (block_type == 9)
                {
                    // Type 9 mana flies to the character the level returns for 250, or to the hero
                    // when block_for_girl is set. It carries the level's success turn count.
                    GameObject magic_add = (GameObject)Instantiate(magic_add_9_effect, transform.position, Quaternion.identity);

                    MagicFlyEffect mfe = (MagicFlyEffect)magic_add.GetComponent(typeof(MagicFlyEffect));
                    if (!block_for_girl)
                    {
                        Character character = level.FindCharacter(250);
                        if (character != null)
                            mfe.SetGoToCharacter(character.gameObject, level.success_turn_count);
                    }
                    else
                        mfe.SetGoToCharacter(Level.hero_script.gameObject, level.success_turn_count);
                }
                else
                {
                    // Other types spawn mana only when the block was not removed from the level
                    // and the level reports the matching magic button as available. The prefab
                    // depends on bonus_line_add_mana, and ice sets max_mana.
                    if (!remove_from_level && level.CheckAvailableMagicButton(block_type))
                    {
                        GameObject magic_add = null;

                        if (bonus_line_add_mana == 0)
                            magic_add = (GameObject)Instantiate(magic_add_effect, transform.position, Quaternion.identity);

                        if (bonus_line_add_mana == 1)
                            magic_add = (GameObject)Instantiate(magic_add_effect_4, transform.position, Quaternion.identity);

                        if (bonus_line_add_mana >= 2)
                            magic_add = (GameObject)Instantiate(magic_add_effect_5, transform.position, Quaternion.identity);

                        if (magic_add != null)
                        {
                            MagicFlyEffect mfe = (MagicFlyEffect)magic_add.GetComponent(typeof(MagicFlyEffect));

                            mfe.SetMagicFlaskNumber(block_type, level.success_turn_count);
                            mfe.bonus_line = bonus_line_add_mana;
                            if (ice)
                                mfe.max_mana = true;
                        }
                    }
                }

                // A parachute left over from a gift plays its fade and animation on deletion.
                if (create_parachute != null)
                {
                    FadeObject parachute_fade = (FadeObject)create_parachute.GetComponentInChildren(typeof(FadeObject));
                    parachute_fade.Play();

                    AnimatedTexture parachute_anim = (AnimatedTexture)create_parachute.GetComponentInChildren(typeof(AnimatedTexture));
                    parachute_anim.Play();
                }
            }
        }

        // A hidden bonus is created in this cell at deletion, with a sound chosen by its kind.
        if (NeedDelete && hidden_bonus_type != 0)
        {
            level.CreateBonusFromBlock(column, row, hidden_bonus_type);

            if (hidden_bonus_type >= 63 && hidden_bonus_type <= 65)
                Level.sound_control.PlaySound("hidden_coin_appear", transform.position);

            if (hidden_bonus_type >= 66 && hidden_bonus_type <= 69)
                Level.sound_control.PlaySound("hidden_gem_appear", transform.position);

            if (hidden_bonus_type == 125 || hidden_bonus_type == 22 || hidden_bonus_type == 72 || hidden_bonus_type == 73)
                Level.sound_control.PlaySound("hidden_key_appear", transform.position);

            // The door sound coroutine runs on the level, so it keeps running after this block is
            // destroyed; the sound plays after 2 seconds.
            if (hidden_bonus_type == 18)
                level.StartCoroutine(WaitAndPlaySound(2, "hidden_door_appear", transform.position));
        }
    }
    /// <summary>
    /// Deletion flag read by the level. Setting it to true destroys the main prefab at once, so the
    /// block disappears visually; setting it back to false does not rebuild the prefab.
    /// </summary>
    public bool NeedDelete
    {
        set
        {
            need_delete = value;
            if (need_delete && create_block_main != null)
                Destroy(create_block_main);
        }
        get { return need_delete; }
    }
    /// <summary>
    /// Shrinks an exit door once. It marks small_door, plays the growing-down sound attached to the
    /// door, and destroys every child object that holds a particle emitter.
    /// </summary>
    public void CheckForNexusMagic()
    {
        if (is_door && !small_door)
        {
            Level.sound_control.PlaySound("hero_growing_down", transform.position, transform);
            
            small_door = true;
            Component[] emmiters;
            emmiters = GetComponentsInChildren(typeof(ParticleEmitter));
            foreach (ParticleEmitter emmit in emmiters)
            {
                Destroy(emmit.gameObject);
            }
        }
    }
    /// <summary>
    /// Door scale animation, used only on pack 1 level 5. The door shrinks to scale_for_small_door,
    /// or grows back to 1, at scale_speed per second; at 0.1 per second, going from 1 to 0.75 takes
    /// 2.5 seconds. The main prefab keeps local scale 1, so it scales with the door.
    /// </summary>
    void UpdateScale()
    {
        if (level.pack_num == 1 && level.level_num == 5)
        {
            if (small_door)
            {
                current_scale -= scale_speed * Level.game_delta_time;
                if (current_scale < scale_for_small_door)
                    current_scale = scale_for_small_door;
            }
            else if (current_scale < 1)
            {
                current_scale += scale_speed * Level.game_delta_time;
                if (current_scale > 1)
                    current_scale = 1;
            }

            transform.localScale = new Vector3(current_scale, current_scale, current_scale);
            if (create_block_main != null)
                create_block_main.transform.localScale = new Vector3(1, 1, 1);
        }
    }
    /// <summary>
    /// Per-frame door logic. It blocks or unblocks the exit, scales the door and sets the door
    /// shadow. After the reveal delay it plays the rise animation, then opens and closes the door
    /// on hover, and runs the exit sequence when the hero is inside.
    /// </summary>
    void DoorUpdate()
    {
        // While the exit is blocked, the door's type becomes 10000 and its cell is blocked for the
        // hero. On pack 1 the exit reopens on levels 2 and 7 when neither BigGirl nor SmallGirl is
        // set, and on level 5 when SmallGirl is set.
        if (cant_exit)
        {
            block_type = 10000;
            level.pathfinding_map_for_hero[column, row] = 1;
        }
        if (!cant_exit && block_type == 10000)
        {
            if (level.pack_num == 1)
            {
                if (level.level_num == 2 || level.level_num == 7)
                {
                    if (!Level.hero_script.BigGirl && !Level.hero_script.SmallGirl)
                    {
                        block_type = save_block_type;
                        level.pathfinding_map_for_hero[column, row] = 0;
                    }
                }
            }
            if (level.pack_num == 1 && level.level_num == 5)
            {
                if (Level.hero_script.SmallGirl)
                {
                    block_type = save_block_type;
                    level.pathfinding_map_for_hero[column, row] = 0;
                }
            }
        }

        UpdateScale();

        // The shared door shadow is shown only if a back tile exists in the column before this
        // one.
        if (level.FindBackTile(column-1, row) == null)
			FadeShadowDoor.ShadowEnable = false;
        else
			FadeShadowDoor.ShadowEnable = true;

        sleep_appear_time -= Level.game_delta_time;
        if (sleep_appear_time > 0)
            return;

        // Rise animation: the rise prefab is built once. When its texture finishes, the prefab is
        // destroyed, the state becomes MAIN and the main prefab is built. Locked doors skip
        // straight to the main prefab.
        if (current_state == BlockAnimStates.FROM_NEWBORN && block_from_newborn != null && lock_for_door == null)
        {
            if (create_block_from_newborn == null)
            {
                create_block_from_newborn = (GameObject)Instantiate(block_from_newborn, transform.position, Quaternion.identity);
                create_block_from_newborn.transform.parent = transform;
                door_at = create_block_from_newborn.GetComponentInChildren<AnimatedTexture>();
            }
            else
            {
                if (door_at != null && door_at.IsFinished())
                {
                    Destroy(create_block_from_newborn);

                    current_state = BlockAnimStates.MAIN;

					if (create_block_main == null)
					{
						create_block_main = (GameObject)Instantiate(block_main, transform.position, Quaternion.identity);
						create_block_main.transform.parent = transform;
					}
                }
            }
        }
        else
        {
            if (create_block_main == null && block_main != null)
            {
                create_block_main = (GameObject)Instantiate(block_main, transform.position, Quaternion.identity);
                create_block_main.transform.parent = transform;
            }
            if (door_ac == null)
                door_ac = (AnimationControl)GetComponentInChildren<AnimationControl>();
        
            // Door hover: the door opens once when the cursor or the hero's walk targets it, and
            // closes once otherwise, each time with its sound. Closing also undoes any hero
            // selection made by hovering.
            if (door_ac != null)
            {
                if (!hero_in_door)
                {
                    if (cursor_on_door || hero_move_to_exit)
                    {
                        if (!door_open_anim)
                        {
                            door_ac.SetAnimation(1);
                            door_open_anim = true;
                            door_close_anim = false;

                            Level.sound_control.PlaySound("door_open", transform.position);
                        }
                    }
                    else
                    {
                        if (!door_close_anim)
                        {
                            door_ac.SetAnimation(2);
                            door_close_anim = true;
                            door_open_anim = false;

                            Level.sound_control.PlaySound("door_close", transform.position);

                            if (select_girl)
                            {
                                Level.hero_script.SetSelectedFalse();
                                select_girl = false;
                            }
                        }
                    }
                }
                else
                {
                    // Exit sequence: the door opens, waits door_open_pause after the open
                    // animation finishes, and closes. When closing finishes, the level ends, the
                    // secret or normal exit prefab is spawned, and this block is removed from the
                    // level.
                    Level.hero_script.hero_in_exit = true;
                    if (!door_open_anim && !door_close_anim)
                    {
                        door_ac.SetAnimation(1);
                        door_open_anim = true;
                    }
                    if (door_open_anim && door_ac.IsCurrentAnimationFinished())
                    {
                        door_open_pause -= Level.game_delta_time;
                        if (door_open_pause <= 0)
                        {
                            door_open_anim = false;
                            door_close_anim = true;
                            door_ac.SetAnimation(2);
                        }                        
                    }
                    if (door_close_anim && door_ac.IsCurrentAnimationFinished())
                    {
                        if (Level.level_have_secret_door && Level.secret_door_pos.column == column && Level.secret_door_pos.row == row)
                            Level.hero_exit_in_secret_door = true;

                        hero_in_door = false;
                        
                        Level.hero_select_door = false;
                        Level.end_level = true;

                        if (Level.hero_exit_in_secret_door)
                        {                            
                            Instantiate(Level.hero_script.secret_door_out, transform.position, Quaternion.identity);                            
                            Level.sound_control.PlaySound("hidden_door_disappear", transform.position);
                        }
                        else
                        {
                            GameObject NotSecretDoor = (GameObject)Instantiate(Level.hero_script.door_out, transform.position, Quaternion.identity);
                            NotSecretDoor.transform.localScale = Level.hero_script.transform.localScale;
                        }
                        level.RemoveBlock(this);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Setting Falling also rebases pos_y to the current height minus falling_offset, even when the
    /// value set is false. Example: a height of 30 with offset 10 gives pos_y 20.
    /// </summary>
    public bool Falling
    {
        set 
        {
            falling = value;
            pos_y = transform.position.y - falling_offset; 
        }
        get { return falling; }
    }
    /// <summary>
    /// Click handling. Clicks are ignored while waiting for a right click, while moving or falling,
    /// for gifts, while paused, for the hero door, in a hole, and when mouse reactions are disabled
    /// outside the tutorial.
    /// </summary>
    void OnMouseDown()
    {
        if (Level.wait_right_click || moving_object != null
            || (Level.disable_mouse_reaction && !block_for_tutorial)
            || (Falling || is_gift || Level.paused) || hero_door || block_in_hole)
            return;

        // In magic mode, a click applies the selected magic if the level allows it, otherwise it
        // plays a refusal sound; nothing else happens.
        if (Level.magic_mode)
        {
            if (level.can_use_magic)
            {
                Level.hero_script.SetNeedPlaySelect();
                Level.hero_script.SeeAtLevelPoint(transform.position, false);
                level.ApplyMagic();
            }
            else
                Level.sound_control.PlaySound("magic_cant_apply", transform.position);
            return;
        }

        if (ice || level.moving_object != null || newborn || frozen || double_frozen)
            return;

        // Clicking an open, unlocked exit while the hero is selected: the cell is freed in both
        // maps only for the CalcPath call, so that the path may end on it, and is then blocked
        // again. A found path flags the hero's walk to the exit, and the click is forwarded to
        // level.bp.
        if (is_door && !cant_exit && lock_for_door == null && level.selected_object == Level.hero_script.gameObject)
        {
            cursor_on_door = true;
            level.pathfinding_map[column, row] = 0;
            level.pathfinding_map_for_hero[column, row] = 0;
            if (level.CalcPath(out path_final_vector, out path_final, Level.hero_script.column, Level.hero_script.row, column, row))
            {
                hero_move_to_exit = true;
                Level.hero_script.hero_move_to_exit = true;
            }

            level.mouse_point.column = column;
            level.mouse_point.row = row;

            level.pathfinding_map[column, row] = 1;
            level.pathfinding_map_for_hero[column, row] = 1;

            if (level.bp != null)
                level.bp.OnMouseDown();

            return;
        }
        cursor_on_door = false;

        // A non-selectable block either starts exploding, when its object type is an ice block, or
        // plays the hero's refusal sound.
        if (!is_can_select)
        {
            if (IsIceBlock(object_type))
            {
                for_explode = true;
            }
            else
                Level.sound_control.PlaySound("hero_denial", Level.hero_script.transform.position);
            return;
        }

        // Clicking the selected block again deselects it when the click is on its own back tile;
        // otherwise the click goes to level.bp.
        if (level.selected_object == this.gameObject && level.moving_object == null)
        {
            if (level.bp.hit_back_tile.column == column && level.bp.hit_back_tile.row == row)
            {
                level.selected_object = null;
                SetAnimState(BlockAnimStates.DESELECT);
            }
            else if (level.bp != null)
                level.bp.OnMouseDown();
        }
        else if (level.selected_object != this.gameObject && level.moving_object == null)
        {
            // Selecting a new block clears all other selections, puts this block in SELECT and
            // points the hero at it. For types 1 to 14 it also places a preview object on the
            // cell, a block shape or a sphere for types 10, 11 and 14, replacing any previous
            // preview.
            Level.mouse_cursor.CursorID = 2;

            SetSelectedFalseForAll();
            level.selected_object = this.gameObject;
            SetAnimState(BlockAnimStates.SELECT);
            Level.hero_script.SetNeedPlaySelect();
            Level.hero_script.SeeAtLevelPoint(transform.position, false);
            if (level.showing_object != null)
                Destroy(level.showing_object);

            if (block_type >= 1 && block_type <= 14)
            {
                if (block_type >= 1 && block_type <= 9 || block_type == 13 || block_type == 12)
                {
                    level.showing_object = (GameObject)Instantiate(ResLoader.block_for_way, 
                                                            new Vector3(CalcPosX(column), 0, CalcPosY(row)), 
                                                            Quaternion.identity);
                }
                if (block_type == 10 || block_type == 11 || block_type == 14)
                {
                    level.showing_object = (GameObject)Instantiate(ResLoader.sphere_for_way, 
                                                                new Vector3(CalcPosX(column), 0, CalcPosY(row)), 
                                                                Quaternion.identity);
                }
                level.type_showing_object = block_type;
            }
        }
    }
    /// <summary>
    /// Hover handling. It returns early while moving, in a hole, for ice object types, and in the
    /// SELECT, MOVE and DESELECT states, so hover cannot interrupt those animations.
    /// </summary>
    void OnMouseOver()
    {
        if (moving_object != null || IsIceBlock(object_type) || block_in_hole || level == null 
            || current_state == BlockAnimStates.DESELECT || current_state == BlockAnimStates.SELECT || current_state == BlockAnimStates.MOVE)
            return;

        if (Level.disable_mouse_reaction && !block_for_tutorial
            || (Falling || is_gift || Level.paused) || hero_door)
            return;

        if (!Level.magic_mode) 
        {
            // Door hover outside magic mode, with the exit open: the cell is freed for the
            // CalcPath call, and the hero is selected temporarily if nothing was selected. If a
            // path exists and the hero ends up selected, the door takes the mouse cell and stays
            // marked as hovered. The cell is blocked again on every way out of this branch.
            if (is_door && lock_for_door == null && (level.selected_object == Level.hero_script.gameObject || level.selected_object == null))
            {
                if (!cant_exit)
                {
                    level.pathfinding_map[column, row] = 0;
                    level.pathfinding_map_for_hero[column, row] = 0;

                    bool overload_selected = false;
                    if (level.selected_object == null)
                    {
                        overload_selected = true;
                        level.selected_object = Level.hero_script.gameObject;                       
                    }
                    
                    if (level.CalcPath(out path_final_vector, out path_final, Level.hero_script.column, Level.hero_script.row, column, row))
                    {
                        if (overload_selected)
                            level.selected_object = null;

                        if (level.selected_object == null)
                        {                           
                            if (Level.hero_script.MouseDown())
                            {
                                select_girl = true;
                            }
                        }

                        if (level.selected_object == Level.hero_script.gameObject)
                        {
                            level.mouse_point.column = column;
                            level.mouse_point.row = row;
                            Level.hero_select_door = true;
                            cursor_on_door = true;

                            level.pathfinding_map[column, row] = 1;
                            level.pathfinding_map_for_hero[column, row] = 1;
                            return;
                        }
                    }
                    else if (overload_selected)
                        level.selected_object = null;
                    
                    level.pathfinding_map[column, row] = 1;
                    level.pathfinding_map_for_hero[column, row] = 1;
                }
                else
                {
                    // With the exit blocked, the door still takes the mouse cell and flags the
                    // door as selected by the hero.
                    level.mouse_point.column = column;
                    level.mouse_point.row = row;
                    Level.hero_select_door = true;
                }
            }
        }

        CerOnMouseOver();

        // In magic mode the block becomes the target cell. Bomb and impulse magic accept types 1
        // to 17, and any other magic except hero teleport accepts types 1 to 14.
        if (Level.magic_mode)
        {
            if ((level.selected_magic == MAGIC.M_BOMB || level.selected_magic == MAGIC.M_IMPULS)
                && (block_type >= 1 && block_type <= 17))
            {
                Level.cursor_on_selected_block = true;
                level.mouse_point.column = column;
                level.mouse_point.row = row;
            }
            else if (level.selected_magic != MAGIC.M_TELEPORT_HERO && block_type >= 1 && block_type <= 14)
            {
                Level.cursor_on_selected_block = true;
                level.mouse_point.column = column;
                level.mouse_point.row = row;
            }
        }

        // The selected block only updates the mouse cell. Other blocks go on to the hover state
        // only when nothing is moving and they are selectable and not newborn.
        if (level.selected_object == this.gameObject)
        {
            Level.cursor_on_selected_block = true;
            level.mouse_point.column = column;
            level.mouse_point.row = row;
            return;
        }
        else if (level.selected_object == this.gameObject || level.moving_object != null 
                 || newborn || !is_can_select)
            return;

        // Requests MOUSE_OVER; ChangeState applies it once the MAIN state allows.
        SetAnimState(BlockAnimStates.MOUSE_OVER);

        if (create_block_main != null && change_emission_color != null)
            change_emission_color.OnMouseOverWithoutCollider();

        if (!Level.magic_mode)
            Level.mouse_cursor.CursorID = 4;
    }
    /// <summary>
    /// Undoes hover. A hero selection made by hovering is cleared, doors drop their hover flags,
    /// and an idle selectable block returns to MAIN and resets the frozen-over flag.
    /// </summary>
    void OnMouseExit()
    {
        if (hero_door)
            return;

        if (select_girl)
        {
            Level.hero_script.SetSelectedFalse();
            select_girl = false;
        }

        if (is_door && lock_for_door == null)
        {
            cursor_on_door = false;
            Level.hero_select_door = false;
            return;
        }

        CerOnMouseExit();

        if (level.selected_object == this.gameObject || level.moving_object != null || newborn || !is_can_select || is_gift)
            return;

        SetAnimState(BlockAnimStates.MAIN);

        if (create_block_main != null && change_emission_color != null)
            change_emission_color.OnMouseExitWithoutCollider();

        was_frozen_over = false;
    }
    void SetStartState(BlockAnimStates state)
    {
        current_state = state;
        next_state = state;
    }
    /// <summary>
    /// Only records the request. ChangeState decides when current_state follows it, so a state can
    /// keep playing until its animation allows the change.
    /// </summary>
    void SetAnimState(BlockAnimStates state)
    {
        next_state = state;
    }
    /// <summary>
    /// Builds the main prefab once: dynamite for type 13, rocket for 12, bomb for 10, 11 and 14,
    /// otherwise block_main. It then sorts the prefab's textures: 64-pixel-wide frames are the
    /// shadow, the first other texture with an AnimationControl is the main one, and the rest
    /// become the cut texture, the last one found winning. Returns early when no prefab is built.
    /// </summary>
    void CreateMainPrefab()
    {
        if (create_block_main == null)
        {
            switch (block_type)
            {
                case 13:
                    create_block_main = (GameObject)Instantiate(block_main_dynamite, transform.position, Quaternion.identity);
                    break;
                case 12:
                    create_block_main = (GameObject)Instantiate(block_main_rocket, transform.position, Quaternion.identity);
                    break;
                case 10:
                case 11:
                case 14:
                    create_block_main = (GameObject)Instantiate(block_main_bomb, transform.position, Quaternion.identity);
                    break;
                default:
                    if (block_main != null)
                        create_block_main = (GameObject)Instantiate(block_main, transform.position, Quaternion.identity);
                    break;
            }
            
            if (create_block_main == null)
                return;

            create_block_main.transform.parent = transform;

            Component[] animated_textures = create_block_main.GetComponentsInChildren(typeof(AnimatedTexture));
            foreach (AnimatedTexture anim__texture in animated_textures)
            {
                if (anim__texture.frame_size_x == 64)
                {
                    main_anim_texture_shadow = anim__texture;
                    main_anim_control_shadow = (AnimationControl)anim__texture.gameObject.GetComponentInChildren(typeof(AnimationControl));
                    shadow_renderer = anim__texture.gameObject.renderer;
                }
                else
                {
                    if (main_anim_control == null)
                        main_anim_control = (AnimationControl)anim__texture.gameObject.GetComponentInChildren(typeof(AnimationControl));

                    if (main_anim_control != null && main_anim_texture == null)
                    {
                        main_anim_texture = anim__texture;
                        main_renderer = anim__texture.gameObject.renderer;
                    }
                    else
                    {
                        cut_renderer = anim__texture.gameObject.renderer;

                        cut_anim_texture = anim__texture;
                    }
                }
            }

            //LIQUID
            if (block_type == 14 || block_type == 10 || block_type == 11)
            {
                // Types 10, 11 and 14 add a liquid layer under the main prefab, with its own
                // texture, control and renderer.
                create_block_liquid = (GameObject)Instantiate(block_liquid, transform.position, Quaternion.identity);
                create_block_liquid.transform.parent = create_block_main.transform;

                main_anim_texture_liquid = (AnimatedTexture)create_block_liquid.gameObject.GetComponentInChildren(typeof(AnimatedTexture));
                main_anim_control_liquid = (AnimationControl)create_block_liquid.gameObject.GetComponentInChildren(typeof(AnimationControl));
                liquid_renderer = main_anim_texture_liquid.renderer;
            }
            //LIQUID

            SetMaterialToObject(BlockAnimStates.MAIN);

            //Dirty hack for set correct block coefficient for correct explode during new materials load (1-2 frame added without it)
            ChangeEmmisionColor.block_coeff = level.CheckSimpleBlockCount();
            // The emission controller is taken from the cut texture's object, so this code expects
            // the prefab to contain a cut texture.
            change_emission_color = (ChangeEmmisionColor)cut_renderer.gameObject.GetComponent(typeof(ChangeEmmisionColor));

            // Ice gets ICE_BLOCK resource 0 and a chest emission component on the cut renderer.
            // Snow picks resource 1 for types 10, 11 and 14, resource 6 for 12 and 13, and a
            // random 2 to 6 otherwise, because the integer Range excludes 7.
            if (ice)
            {
                //Snow
                snow = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.ICE_BLOCK, 0), transform.position, Quaternion.identity);
                cer = (ChestEmissionRed)cut_renderer.gameObject.AddComponent(typeof(ChestEmissionRed));
                snow.transform.parent = transform;
            }
            else if (block_with_snow)
            {
                if (block_type == 14 || block_type == 11 || block_type == 10)
                {
                    snow = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.ICE_BLOCK, 1), transform.position, Quaternion.identity);
                }
                else if (block_type == 12 || block_type == 13)
                {
                    snow = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.ICE_BLOCK, 6), transform.position, Quaternion.identity);
                }
                else
                {
                    snow = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.ICE_BLOCK, UnityEngine.Random.Range(2, 7)), transform.position, Quaternion.identity);
                }
                snow.transform.parent = transform;
            }
        }
    }
    /// <summary>
    /// Animation state machine, called every frame from Update; it does nothing for blocks lacking
    /// either the rise prefab or the over prefab. It first applies forced states (ice in MAIN, MOVE
    /// while moving, SELECT when selected). It then detects state entry through last_state and
    /// destroys transient prefabs of other states. Finally it runs the current state's case, which
    /// decides when current_state takes next_state.
    /// </summary>
    void ChangeState()
    {
        if (block_from_newborn == null || block_over == null)
            return;

        if (ice)
        {
            current_state = BlockAnimStates.MAIN;
            next_state = BlockAnimStates.MAIN;
        }

        // Snow melts the first time the block leaves MAIN: an effect is spawned, and the snow
        // fades from 1 to 0 and destroys itself.
        if (!delete_snow && !ice && snow != null && current_state != BlockAnimStates.MAIN)
        {
            delete_snow = true;
            Instantiate(snow_destroy_effect, transform.position, Quaternion.identity);
            FadeObject oo = (FadeObject)snow.GetComponentInChildren(typeof(FadeObject));
            if (oo != null)
            {
                oo.destroy_parent_after_fade = true;
                oo.maximum = 1;
                oo.minimum = 0;
                oo.Play();
            }            
        }

        // While the block is moving, MOVE is forced until the last segment comes within
        // start_deselect_in_move of its end. Example: with the default 20, once 15 units remain
        // MOVE is no longer forced, and the MOVE case hands over to DESELECT.
        if (moving_object != null)
        {
            if (distance_to_finish == -1 || distance_to_finish > start_deselect_in_move)
            {
                if (next_state != BlockAnimStates.MOVE)
                {
                    current_state = BlockAnimStates.MOVE;
                    next_state = BlockAnimStates.MOVE;
                }
            }
        }

        if (moving_object == null && level.selected_object == this.gameObject && current_state != BlockAnimStates.SELECT)
            next_state = BlockAnimStates.SELECT;

        // change_anim_state is true only on the first call in a new state, and entry work such as
        // building prefabs and configuring animations is done only then.
        bool change_anim_state = false;
        if (current_state != last_state)
        {
            last_state = current_state;
            change_anim_state = true;
        }

        // Transient prefabs of the rise, newborn and over states are destroyed as soon as the
        // block is in any other state.
        if (current_state != BlockAnimStates.FROM_NEWBORN && create_block_from_newborn != null)
            Destroy(create_block_from_newborn);

        if (current_state != BlockAnimStates.NEWBORN && create_block_newborn != null)
            Destroy(create_block_newborn);

        if (current_state != BlockAnimStates.MOUSE_OVER && create_block_over != null)
            Destroy(create_block_over);

        switch (current_state)
        {
            // In MAIN, a frozen overlay that is not being exploded gets its standard material
            // back.
            case BlockAnimStates.MAIN:
                if (!for_explode)
                {
                    if (frozen || double_frozen)
                    {
                        if (create_block_frozen != null)
                        {
                            if (change_material_in_frozen != null)
                                change_material_in_frozen.SetStandartMaterial();
                        }
                    }
                }

                // On entry to MAIN, the cut renderer shows the resting frame and the main renderer
                // is hidden; animation 1 is a single frame at 0. Type 14 instead loops 16 frames
                // from 24 at 12 fps on both textures. Liquid types loop 8 frames from 24, or 16
                // frames for type 14. The shadow is hidden.
                if (change_anim_state)
                {
                    CreateMainPrefab();

                    if (block_type >= 1 && block_type <= 14)
                    {
                        cut_renderer.enabled = true;
                        if (block_type == 14)
                        {
                            cut_anim_texture.enabled = true;
                            cut_anim_texture.disable_after_start = false;
                        }
                        cut_anim_texture.Play();
                        main_renderer.enabled = false;
                    }

                    main_anim_texture.reverse = false;
                    main_anim_control.animation_1_start_frame = 0;
                    main_anim_control.animation_1_cells = 1;
                    main_anim_control.animation_1_fps = 16;
                    main_anim_control.animation_1_loop = false;
                    main_anim_control.animation_1_ping_pong = false;

                    //LIQUID
                    if (block_type == 14 || block_type == 10 || block_type == 11)
                    {
                        liquid_renderer.enabled = true;
                        if (block_type == 14)
                        {
                            main_anim_control.animation_1_start_frame = 24;
                            main_anim_control.animation_1_cells = 16;
                            main_anim_control.animation_1_fps = 12;
                            main_anim_control.animation_1_loop = true;

                            AnimatedTexture cut_anim_texture = (AnimatedTexture)cut_renderer.gameObject.GetComponentInChildren(typeof(AnimatedTexture));
                            cut_anim_texture.start_frame = 24;
                            cut_anim_texture.total_cells = 16;
                            cut_anim_texture.fps = 12;
                            cut_anim_texture.loop = true;
                        }

                        main_anim_control_liquid.animation_1_start_frame = 24;
                        if (block_type == 14)
                            main_anim_control_liquid.animation_1_cells = 16;
                        else
                            main_anim_control_liquid.animation_1_cells = 8;
                        main_anim_control_liquid.animation_1_fps = 12;
                        main_anim_control_liquid.animation_1_loop = true;
                        main_anim_control_liquid.ResetSelectedAnim();
                        main_anim_control_liquid.auto_change_animation = false;
                        main_anim_control_liquid.enabled = false;
                        main_anim_control_liquid.SetAnimation(1);
                    }
                    //LIQUID

                    main_anim_control.ResetSelectedAnim();
                    main_anim_control.auto_change_animation = false;
                    main_anim_control.enabled = false;
                    main_anim_control.SetAnimation(1);

                    shadow_renderer.enabled = false;
                    if (block_type != 14)
                    main_anim_texture.enabled = false;

                    //SHADOW
                    if (block_type == 10 || block_type == 11 || block_type == 14)
                        SetShadow(BlockAnimStates.MAIN);
                }

                #region ChangeRainbowAnimation
                // Type 14 releases its wait-to-end hold and restarts its loop if it had finished.
                if (current_state == next_state && block_type == 14 && main_anim_texture != null && main_anim_texture.WaitEnd)
                {
                    main_anim_texture.WaitEnd = false;
                    if (main_anim_texture.IsFinished())
                        main_anim_texture.Play();
                }
                #endregion

                // Leaving MAIN for MOUSE_OVER waits until the emission mouse-over effect has
                // ended, and for type 14 also until its current animation reaches its end. Any
                // other request applies immediately.
                if (next_state == BlockAnimStates.MOUSE_OVER)
                {
                    if (change_emission_color != null)
                    {
                        if (change_emission_color.IsEmissionMouseOverEnd())
                        {
                            #region ChangeRainbowAnimation
                            if (block_type == 14)
                            {
                                if (curr_anim != null)
                                {
                                    curr_anim.WaitEnd = true;
                                    if (curr_anim.IsFinished())
                                    {
                                        if (current_state == next_state)
                                        {
                                            curr_anim.WaitEnd = false;
                                            curr_anim.Play();
                                        }
                                        current_state = next_state;
                                    }
                                }
                                else
                                    current_state = next_state;
                            }
                            else
                                current_state = next_state;
                            #endregion
                        }
                    }
                    else
                        current_state = next_state;
                }
                else
                    current_state = next_state;

                break;
            // On entry to MOUSE_OVER, the resting renderers are hidden and the over prefab is
            // spawned with push materials and shadow. A frozen overlay switches to its over
            // material once, and the over textures loop unless that switch happened. Types 10, 11
            // and 14 loop without a pause.
            case BlockAnimStates.MOUSE_OVER:
                if (change_anim_state)
                {
                    main_renderer.enabled = false;
                    cut_renderer.enabled = false;
                    if (liquid_renderer != null)
                        liquid_renderer.enabled = false;

                    create_block_over = (GameObject)Instantiate(block_over, transform.position, Quaternion.identity);
                    create_block_over.transform.Rotate(new Vector3(270, 0, 0));
                    create_block_over.transform.parent = transform;
                    SetMaterialToObject(BlockAnimStates.MOUSE_OVER);
                    SetShadow(BlockAnimStates.MOUSE_OVER);

                    if (!was_frozen_over)
                    {
                        if (frozen || double_frozen)
                        {
                            if (create_block_frozen != null)
                            {
                                was_frozen_over = true;
                                if (change_material_in_frozen != null)
                                {
                                    change_material_in_frozen.SetOverMaterial();
                                    tmp_anim_frozen = change_material_in_frozen.GetCurrentAnim();
                                    change_material_in_frozen.GetCurrentAnim().fps = frozen_fps;
                                }
                            }
                        }
                    }
                    
                    Component[] over_animated_textures = create_block_over.GetComponentsInChildren(typeof(AnimatedTexture));
                    for (int i = 0; i < over_animated_textures.Length; i++)
                    {
                        AnimatedTexture at = (AnimatedTexture)over_animated_textures[i];
                        if (was_frozen_over)
                            at.loop = false;
                        else
                            at.loop = true;

                        #region ChangeRainbowAnimation
                        if (block_type == 10 || block_type == 11 || block_type == 14)
                            at.paused_between_loop = 0;
                        #endregion
                    }

                    curr_anim = create_block_over.GetComponentInChildren<AnimatedTexture>();
                }

                // Without an over prefab, the request applies immediately.
                if (next_state != current_state && create_block_over == null)
                {
                    current_state = next_state;
                }

                // Leaving MOUSE_OVER plays the over animation to its end at six times its frame
                // rate, including the frozen one. The request is then applied and the frozen frame
                // rate restored. Example: a 12 fps over animation plays out at 72 fps.
                if (next_state != current_state && create_block_over != null && curr_anim != null)
                {
                    if (!curr_anim.WaitEnd)
                    {
                        curr_anim.WaitEnd = true;
                        curr_anim.fps *= 6;
                        if (tmp_anim_frozen != null)
                        {
                            tmp_anim_frozen.fps *= 6;
                            curr_anim.WaitEnd = true;
                        }
                    } 
                    
                    if (curr_anim.IsFinished())
                    {
                        curr_anim.WaitEnd = false;
                        current_state = next_state;
                        if (tmp_anim_frozen != null)
                        {
                            tmp_anim_frozen.fps = frozen_fps;
                            curr_anim.WaitEnd = false;
                        }
                    }
                }
                break;
            // NEWBORN builds the newborn prefab once with its materials and hides the liquid; type
            // 14 sets a random, looping, 8-frame sheet of 128-pixel frames. This case never moves
            // to another state by itself.
            case BlockAnimStates.NEWBORN:
                if (create_block_newborn == null)
                {
                    create_block_newborn = (GameObject)Instantiate(block_newborn, transform.position, Quaternion.identity);
                    create_block_newborn.transform.parent = transform;
                    SetMaterialToObject(BlockAnimStates.NEWBORN);

                    //LIQUID
                    if (liquid_renderer != null)
                        liquid_renderer.enabled = false;

                    //RAINBOW SET
                    if (block_type == 14)
                    {
                        AnimatedTexture at = (AnimatedTexture)create_block_newborn.GetComponentInChildren(typeof(AnimatedTexture));
                        at.frame_size_x = 128;
                        at.frame_size_y = 128;
                        at.total_cells = 8;
                        at.loop = true;
                        at.fps = 12;
                        at.random_flag = true;
                        at.play_automatically = true;
                        at.disable_after_start = false;
                    }
                }
                break; 
            // FROM_NEWBORN builds the rise prefab once, tilted like the other flat effects, with a
            // random start delay of 0 to 0.3 seconds, so that blocks created together do not rise
            // in step.
            case BlockAnimStates.FROM_NEWBORN:
                if (create_block_from_newborn == null)
                {
                    create_block_from_newborn = (GameObject)Instantiate(block_from_newborn, transform.position, Quaternion.identity);
                    create_block_from_newborn.transform.Rotate(new Vector3(270, 0, 0));
                    create_block_from_newborn.transform.parent = transform;
                    SetMaterialToObject(BlockAnimStates.FROM_NEWBORN);
                    SetShadow(BlockAnimStates.FROM_NEWBORN);
                    
                    //LIQUID
                    if (liquid_renderer != null)
                        liquid_renderer.enabled = true;

                    AnimatedTexture at_from_newborn = (AnimatedTexture)create_block_from_newborn.GetComponentInChildren(typeof(AnimatedTexture));
                    float appear = UnityEngine.Random.Range(0, 0.3f);
                    at_from_newborn.paused_before_start = appear;

                    //RAINBOW SET
                    if (block_type == 14)
                    {
                        at_from_newborn.frame_size_x = 128;
                        at_from_newborn.frame_size_y = 128;
                        at_from_newborn.total_cells = 8;
                        at_from_newborn.start_frame = 8;
                        at_from_newborn.loop = false;
                        at_from_newborn.fps = 12;
                    }
                    curr_anim = at_from_newborn;
                }//if (create_block_from_newborn == null)
                
                if (create_block_from_newborn != null)
                {

                    // The block-up effect spawns once when the rise passes block_up_start_frame.
                    // When the rise ends, the block settles in MAIN and the level is told to check
                    // for explosions.
                    if (show_block_up_effect && create_block_up_effect == null && curr_anim.Frame > block_up_start_frame)
                    {
                        create_block_up_effect = (GameObject)Instantiate(block_up_effect,
                                                                            transform.position, 
                                                                            Quaternion.identity);

                        if (create_block_up_effect != null)
                        {
                            create_block_up_effect.transform.Rotate(new Vector3(270, 0, 0));
                            create_block_up_effect.transform.parent = transform;
                        }
                    }

                    if (curr_anim.IsFinished())
                    {
                        current_state = BlockAnimStates.MAIN;

                        next_state = BlockAnimStates.MAIN;

						level.check_explode_blocks = true;
					}
                }//if (create_block_from_newborn != null)
                    break;
                // On entry to SELECT: the select sound plays, the main prefab is built, the
                // emission hover is cleared and the main renderer is shown. Animation 1 plays
                // frames 1 to 7 once at 24 fps, then auto_change_animation moves on to animation
                // 2, frames 8 to 15 looping at 12 fps. The shadow and liquid layers get the same
                // setup.
                case BlockAnimStates.SELECT:
                    if (change_anim_state)
                    {
                        Level.sound_control.PlaySound("block_select", transform.position);

                        CreateMainPrefab();

                        if (change_emission_color != null)
                            change_emission_color.OnMouseExitWithoutCollider();

                        if (block_type >= 1 && block_type <= 14)
                        {
                            cut_renderer.enabled = false;
                            main_renderer.enabled = true;
                        }

                        main_anim_texture.enabled = true;
                        main_anim_texture.reverse = false;
                        main_anim_control.animation_1_start_frame = 1;
                        main_anim_control.animation_1_cells = 7;
                        main_anim_control.animation_1_fps = 24;
                        main_anim_control.animation_1_loop = false;
                        main_anim_control.animation_1_ping_pong = false;
                        main_anim_control.animation_2_start_frame = 8;
                        main_anim_control.animation_2_cells = 8;
                        main_anim_control.animation_2_fps = 12;
                        main_anim_control.animation_2_loop = true;
                        main_anim_control.animation_2_ping_pong = false;
                        main_anim_control.ResetSelectedAnim();
                        main_anim_control.auto_change_animation = true;
                        main_anim_control.enabled = true;
                        main_anim_control.SetAnimation(1);
                        
                        shadow_renderer.enabled = true;
                        main_anim_texture_shadow.reverse = false;
                        main_anim_control_shadow.animation_1_start_frame = 1;
                        main_anim_control_shadow.animation_1_cells = 7;
                        main_anim_control_shadow.animation_1_fps = 24;
                        main_anim_control_shadow.animation_1_loop = false;
                        main_anim_control_shadow.animation_1_ping_pong = false;
                        main_anim_control_shadow.animation_2_start_frame = 8;
                        main_anim_control_shadow.animation_2_cells = 8;
                        main_anim_control_shadow.animation_2_fps = 12;
                        main_anim_control_shadow.animation_2_loop = true;
                        main_anim_control_shadow.animation_2_ping_pong = false;
                        main_anim_control_shadow.ResetSelectedAnim();
                        main_anim_control_shadow.auto_change_animation = true;
                        main_anim_control_shadow.enabled = true;
                        main_anim_control_shadow.SetAnimation(1);

                        //LIQUID
                        if (block_type == 14 || block_type == 10 || block_type == 11)
                        {
                            liquid_renderer.enabled = true;

                            main_anim_texture_liquid.reverse = false;
                            main_anim_control_liquid.animation_1_start_frame = 1;
                            main_anim_control_liquid.animation_1_cells = 7;
                            main_anim_control_liquid.animation_1_fps = 24;
                            main_anim_control_liquid.animation_1_loop = false;
                            main_anim_control_liquid.animation_1_ping_pong = false;
                            main_anim_control_liquid.animation_2_start_frame = 8;
                            main_anim_control_liquid.animation_2_cells = 8;
                            main_anim_control_liquid.animation_2_fps = 12;
                            main_anim_control_liquid.animation_2_loop = true;
                            main_anim_control_liquid.animation_2_ping_pong = false;
                            main_anim_control_liquid.ResetSelectedAnim();
                            main_anim_control_liquid.auto_change_animation = true;
                            main_anim_control_liquid.enabled = true;
                            main_anim_control_liquid.SetAnimation(1);
                        }
                    }
                    // A MAIN or DESELECT request leaves SELECT through DESELECT; a MOVE request
                    // goes straight to MOVE.
                    if (next_state == BlockAnimStates.MAIN || next_state == BlockAnimStates.DESELECT)
                    {
                        next_state = BlockAnimStates.DESELECT;
                        current_state = BlockAnimStates.DESELECT;
                    }
                    if (next_state == BlockAnimStates.MOVE)
                    {
                        current_state = BlockAnimStates.MOVE;
                    }
                    break;
                // On entry to MOVE, seven animations are defined: a looping straight run at frames
                // 16 to 23, four 4-frame corner animations at 35 fps starting at 24, 28, 32 and
                // 36, and two 8-frame fast runs at 12 fps starting at 40 and 48. The controls are
                // disabled, and the code below switches animations by hand.
                case BlockAnimStates.MOVE:
                    if (change_anim_state)
                    {
                        CreateMainPrefab();

                        if (block_type >= 1 && block_type <= 14)
                        {
                            cut_renderer.enabled = false;
                            main_renderer.enabled = true;
                        }

                        main_anim_texture.enabled = true;
                        main_anim_texture.reverse = false;
                        //LIGHT
                        main_anim_control.animation_1_start_frame = 16;
                        main_anim_control.animation_1_cells = 8;
                        main_anim_control.animation_1_fps = 12;
                        main_anim_control.animation_1_loop = true;
                        main_anim_control.animation_1_ping_pong = false;
                        //BOOM
                        main_anim_control.animation_2_start_frame = 24;
                        main_anim_control.animation_2_cells = 4;
                        main_anim_control.animation_2_fps = 35;
                        main_anim_control.animation_2_loop = false;
                        main_anim_control.animation_2_ping_pong = false;
                        //LIGHT R
                        main_anim_control.animation_3_start_frame = 28;
                        main_anim_control.animation_3_cells = 4;
                        main_anim_control.animation_3_fps = 35;
                        main_anim_control.animation_3_loop = false;
                        main_anim_control.animation_3_ping_pong = false;
                        //LIGHT L
                        main_anim_control.animation_4_start_frame = 32;
                        main_anim_control.animation_4_cells = 4;
                        main_anim_control.animation_4_fps = 35;
                        main_anim_control.animation_4_loop = false;
                        main_anim_control.animation_4_ping_pong = false;
                        //LIGHT DOWN R
                        main_anim_control.animation_5_start_frame = 36;
                        main_anim_control.animation_5_cells = 4;
                        main_anim_control.animation_5_fps = 35;
                        main_anim_control.animation_5_loop = false;
                        main_anim_control.animation_5_ping_pong = false;
                        //LIGHT DOWN L
                        main_anim_control.animation_6_start_frame = 40;
                        main_anim_control.animation_6_cells = 8;
                        main_anim_control.animation_6_fps = 12;
                        main_anim_control.animation_6_loop = false;
                        main_anim_control.animation_6_ping_pong = false;

                        main_anim_control.animation_7_start_frame = 48;
                        main_anim_control.animation_7_cells = 8;
                        main_anim_control.animation_7_fps = 12;
                        main_anim_control.animation_7_loop = false;
                        main_anim_control.animation_7_ping_pong = false;

                        main_anim_control.ResetSelectedAnim();
                        main_anim_control.enabled = false;
                        main_anim_control.auto_change_animation = false;
                                
                        shadow_renderer.enabled = true;
                        main_anim_texture_shadow.reverse = false;
                        //LIGHT
                        main_anim_control_shadow.animation_1_start_frame = 16;
                        main_anim_control_shadow.animation_1_cells = 8;
                        main_anim_control_shadow.animation_1_fps = 12;
                        main_anim_control_shadow.animation_1_loop = true;
                        main_anim_control_shadow.animation_1_ping_pong = false;
                        //BOOM
                        main_anim_control_shadow.animation_2_start_frame = 24;
                        main_anim_control_shadow.animation_2_cells = 4 ;
                        main_anim_control_shadow.animation_2_fps = 35;
                        main_anim_control_shadow.animation_2_loop = false;
                        main_anim_control_shadow.animation_2_ping_pong = false;
                        //LIGHT R
                        main_anim_control_shadow.animation_3_start_frame = 28;
                        main_anim_control_shadow.animation_3_cells = 4;
                        main_anim_control_shadow.animation_3_fps = 35;
                        main_anim_control_shadow.animation_3_loop = false;
                        main_anim_control_shadow.animation_3_ping_pong = false;
                        //LIGHT L
                        main_anim_control_shadow.animation_4_start_frame = 32;
                        main_anim_control_shadow.animation_4_cells = 4;
                        main_anim_control_shadow.animation_4_fps = 35;
                        main_anim_control_shadow.animation_4_loop = false;
                        main_anim_control_shadow.animation_4_ping_pong = false;
                        //LIGHT DOWN R
                        main_anim_control_shadow.animation_5_start_frame = 36;
                        main_anim_control_shadow.animation_5_cells = 4;
                        main_anim_control_shadow.animation_5_fps = 35;
                        main_anim_control_shadow.animation_5_loop = false;
                        main_anim_control_shadow.animation_5_ping_pong = false;
                        //LIGHT DOWN L
                        main_anim_control_shadow.animation_6_start_frame = 40;
                        main_anim_control_shadow.animation_6_cells = 8;
                        main_anim_control_shadow.animation_6_fps = 12;
                        main_anim_control_shadow.animation_6_loop = false;
                        main_anim_control_shadow.animation_6_ping_pong = false;

                        main_anim_control_shadow.animation_7_start_frame = 48;
                        main_anim_control_shadow.animation_7_cells = 8;
                        main_anim_control_shadow.animation_7_fps = 12;
                        main_anim_control_shadow.animation_7_loop = false;
                        main_anim_control_shadow.animation_7_ping_pong = false;

                        main_anim_control_shadow.ResetSelectedAnim();
                        main_anim_control_shadow.enabled = false;
                        main_anim_control_shadow.auto_change_animation = false;

                        //LIQUID
                        if (block_type == 14 || block_type == 10 || block_type == 11)
                        {
                            liquid_renderer.enabled = true;
                            main_anim_texture.reverse = false;
                            main_anim_texture_shadow.reverse = false;
                            main_anim_control.SetAnimation(1);
                            main_anim_control_shadow.SetAnimation(1);

                            main_anim_texture_liquid.reverse = false;
                            main_anim_control_liquid.animation_1_start_frame = 16;
                            main_anim_control_liquid.animation_1_cells = 8;
                            main_anim_control_liquid.animation_1_fps = 12;
                            main_anim_control_liquid.animation_1_loop = true;
                            main_anim_control_liquid.animation_1_ping_pong = false;
                            main_anim_control_liquid.ResetSelectedAnim();
                            main_anim_control_liquid.SetAnimation(1);
                        }
                    }
                    //Anim move
                    if (block_type != 14)
                    {
                        // Straight motion along z uses animation 1, or 6 when accelerating, played
                        // reversed for decreasing z, and sets last_dir to 0. Motion along x does
                        // the same with animation 7 and sets last_dir to 1. Type 14 skips
                        // direction animations.
                        if (Mathf.Abs(transform.position.z - last_pos.z) > 0 && transform.position.x == last_pos.x)
                        {
                            if (transform.position.z - last_pos.z > 0)
                            {
                                main_anim_texture.reverse = false;
                                main_anim_texture_shadow.reverse = false;
                            }
                            else
                            {
                                main_anim_texture.reverse = true;
                                main_anim_texture_shadow.reverse = true;
                            }
                            if (acceleration)
                            {
                                main_anim_control.SetAnimation(6);
                                main_anim_control_shadow.SetAnimation(6);
                            }
                            else
                            {
                                main_anim_control.SetAnimation(1);
                                main_anim_control_shadow.SetAnimation(1);
                            }
                            last_dir = 0;
                        }
                        else if (Mathf.Abs(transform.position.x - last_pos.x) > 0 && transform.position.z == last_pos.z)
                        {
                            if (transform.position.x - last_pos.x > 0)
                            {
                                main_anim_texture.reverse = false;
                                main_anim_texture_shadow.reverse = false;
                            }
                            else
                            {
                                main_anim_texture.reverse = true;
                                main_anim_texture_shadow.reverse = true;
                            }
                            if (acceleration)
                            {
                                main_anim_control.SetAnimation(7);
                                main_anim_control_shadow.SetAnimation(7);
                            }
                            else
                            {
                                main_anim_control.SetAnimation(1);
                                main_anim_control_shadow.SetAnimation(1);
                            }

                            last_dir = 1;
                        }
                        else if (transform.position.x != last_pos.x || transform.position.z != last_pos.z)
                        {
                            // When both axes change in one frame, the block is turning a corner:
                            // the previous axis and the signs of the two changes pick corner
                            // animation 2 to 5 and its direction. Example: last_dir 1 with x
                            // rising and z falling plays animation 2 reversed; last_dir 0 with
                            // both rising plays animation 3 reversed. last_dir then becomes 2, so
                            // a second corner frame picks no new animation.
                            if (last_dir == 1)
                            {
                                if (transform.position.x - last_pos.x > 0)
                                {
                                    if (transform.position.z - last_pos.z < 0)
                                    {
                                        main_anim_texture.reverse = true;
                                        main_anim_control.SetAnimation(2);
                                        main_anim_texture_shadow.reverse = true;
                                        main_anim_control_shadow.SetAnimation(2);
                                    }
                                }                           
                            }
                            if (last_dir == 0)
                            {
                                if (transform.position.x - last_pos.x < 0)
                                {
                                    if (transform.position.z - last_pos.z > 0)
                                    {
                                        main_anim_texture.reverse = false;
                                        main_anim_control.SetAnimation(2);
                                        main_anim_texture_shadow.reverse = false;
                                        main_anim_control_shadow.SetAnimation(2);
                                    }
                                }
                            }
                            if (last_dir == 0)
                            {
                                if (transform.position.x - last_pos.x > 0)
                                {
                                    if (transform.position.z - last_pos.z > 0)
                                    {
                                        main_anim_texture.reverse = true;
                                        main_anim_control.SetAnimation(3);
                                        main_anim_texture_shadow.reverse = true;
                                        main_anim_control_shadow.SetAnimation(3);
                                    }
                                }
                            }
                            if (last_dir == 1)
                            {
                                if (transform.position.x - last_pos.x < 0)
                                {
                                    if (transform.position.z - last_pos.z < 0)
                                    {
                                        main_anim_texture.reverse = false;
                                        main_anim_control.SetAnimation(3);
                                        main_anim_texture_shadow.reverse = false;
                                        main_anim_control_shadow.SetAnimation(3);
                                    }
                                }
                            }
                            if (last_dir == 1)
                            {
                                if (transform.position.x - last_pos.x > 0)
                                {
                                    if (transform.position.z - last_pos.z > 0)
                                    {
                                        main_anim_texture.reverse = false;
                                        main_anim_control.SetAnimation(4);
                                        main_anim_texture_shadow.reverse = false;
                                        main_anim_control_shadow.SetAnimation(4);
                                    }
                                }
                            }
                            if (last_dir == 0)
                            {
                                if (transform.position.x - last_pos.x < 0)
                                {
                                    if (transform.position.z - last_pos.z < 0)
                                    {
                                        main_anim_texture.reverse = true;
                                        main_anim_control.SetAnimation(4);
                                        main_anim_texture_shadow.reverse = true;
                                        main_anim_control_shadow.SetAnimation(4);
                                    }
                                }
                            }
                            if (last_dir == 0)
                            {
                                if (transform.position.x - last_pos.x > 0)
                                {
                                    if (transform.position.z - last_pos.z < 0)
                                    {
                                        main_anim_texture.reverse = false;
                                        main_anim_control.SetAnimation(5);
                                        main_anim_texture_shadow.reverse = false;
                                        main_anim_control_shadow.SetAnimation(5);
                                    }
                                }
                            }
                            if (last_dir == 1)
                            {
                                if (transform.position.x - last_pos.x < 0)
                                {
                                    if (transform.position.z - last_pos.z > 0)
                                    {
                                        main_anim_texture.reverse = true;
                                        main_anim_control.SetAnimation(5);
                                        main_anim_texture_shadow.reverse = true;
                                        main_anim_control_shadow.SetAnimation(5);
                                    }
                                }
                            }
                            last_dir = 2;
                        }
                        last_pos = transform.position;
                    }
                    // Unless dont_play_deselect is set, MOVE hands over to DESELECT near the end
                    // of the path or once the move is over. With the flag set, the block goes
                    // straight to MAIN when the move is over, and the flag is reset.
                    if (!dont_play_deselect)
                    {
                        if (distance_to_finish >= 0 && distance_to_finish < start_deselect_in_move || moving_object == null)
                        {
                            next_state = BlockAnimStates.DESELECT;
                            current_state = next_state;
                        }
                    }
                    if (dont_play_deselect && moving_object == null)
                    {
                        next_state = BlockAnimStates.MAIN;
                        current_state = next_state;
                        dont_play_deselect = false;
                    }
                    break;
                // On entry to DESELECT, frames 56 to 63 play once at 16 fps on the main, shadow
                // and liquid layers. For gifts, far arrivals and impulse flights, the textures are
                // paused and the shadow is hidden with a self-removing FadeController at speed 5,
                // so the landing code can fade it in. Otherwise the deselect sound plays.
                case BlockAnimStates.DESELECT:
                    if (change_anim_state)
                    {
                        CreateMainPrefab();

                        if (block_type >= 1 && block_type <= 14)
                        {
                            cut_renderer.enabled = false;
                            main_renderer.enabled = true;
                        }

                        main_anim_texture.enabled = true;
                        main_anim_texture.reverse = false;

                        main_anim_control.animation_1_start_frame = 56;
                        main_anim_control.animation_1_cells = 8;
                        main_anim_control.animation_1_fps = 16;
                        main_anim_control.animation_1_loop = false;
                        main_anim_control.animation_1_ping_pong = false;
                        main_anim_control.ResetSelectedAnim();
                        main_anim_control.enabled = false;
                        main_anim_control.auto_change_animation = false;

                        shadow_renderer.enabled = true;
                        main_anim_texture_shadow.reverse = false;

                        main_anim_control_shadow.animation_1_start_frame = 56;
                        main_anim_control_shadow.animation_1_cells = 8;
                        main_anim_control_shadow.animation_1_fps = 16;
                        main_anim_control_shadow.animation_1_loop = false;
                        main_anim_control_shadow.animation_1_ping_pong = false; 
                        main_anim_control_shadow.ResetSelectedAnim();
                        main_anim_control_shadow.enabled = false;
                        main_anim_control_shadow.auto_change_animation = false;

                        //LIQUID
                        if (block_type == 14 || block_type == 10 || block_type == 11)
                        {
                            liquid_renderer.enabled = true;

                            main_anim_texture_liquid.reverse = false;
                            main_anim_control_liquid.animation_1_start_frame = 56;
                            main_anim_control_liquid.animation_1_cells = 8;
                            main_anim_control_liquid.animation_1_fps = 16;
                            main_anim_control_liquid.animation_1_loop = false;
                            main_anim_control_liquid.animation_1_ping_pong = false;
                            main_anim_control_liquid.ResetSelectedAnim();
                            main_anim_control_liquid.enabled = false;
                            main_anim_control_liquid.auto_change_animation = false;
                            main_anim_control_liquid.ResetSelectedAnim();
                            main_anim_control_liquid.SetAnimation(1);

                            if (is_gift || appear_far || impuls)
                                main_anim_texture_liquid.Pause();
                        }
                        
                        if (!is_gift && !appear_far && !impuls)
                        {
                            main_anim_control.SetAnimation(1);
                            main_anim_control_shadow.SetAnimation(1);
                        }
                        else
                        {
                            main_anim_control.SetAnimation(1);
                            main_anim_control_shadow.SetAnimation(1);
                            main_anim_texture.Pause();
                            main_anim_texture_shadow.Pause();
                        }
                        deselect_effect_start = false;

                        if (!is_gift && !appear_far && !impuls)
                            Level.sound_control.PlaySound("block_deselect", transform.position);

                        if (is_gift || appear_far || impuls)
                        {
                            if (shadow_renderer != null)
                            {
                                FadeController shadow_fade = (FadeController)shadow_renderer.gameObject.AddComponent("FadeController");
                                shadow_fade.play_automatically = false;
                                shadow_fade.destroy_this_component_after_fade = true;
                                shadow_fade.speed_appear = 5;
                                shadow_renderer.enabled = false;
                            }
                        }
                            
                    }

                    // When the deselect animation finishes, the block rests in MAIN and the level
                    // checks for explosions.
                    if (main_anim_control != null && main_anim_control.IsCurrentAnimationFinished())
                    {
                        next_state = BlockAnimStates.MAIN;
                        current_state = next_state;
                        level.check_explode_blocks = true;
                    }

                    // The deselect effect spawns once, after the main texture passes
                    // deselect_start_frame.
                    if (!deselect_effect_start && main_anim_texture != null && main_anim_texture.Frame > deselect_start_frame)
                    {
                        deselect_effect_start = true;
                        GameObject deselect = (GameObject)Instantiate(deselect_effect,
                                                                            new Vector3(transform.position.x, 
                                                                                        transform.position.y, 
                                                                                        transform.position.z),
                                                                            Quaternion.identity);
                        deselect.transform.Rotate(new Vector3(270, 0, 0));
                    }
                    
                    if (next_state == BlockAnimStates.MAIN)
                        current_state = next_state;
                    break;
        }
    }

    /// <summary>
    /// True only when the block is at rest (MAIN or DESELECT) and is neither exploding nor marked
    /// for deletion.
    /// </summary>
    public bool IsBlockStand()
    {
        if (current_state == BlockAnimStates.MAIN || current_state == BlockAnimStates.DESELECT)
        {
            if (!for_explode && !NeedDelete)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Clears the selection of every block and of the hero, then clears the level's selected
    /// object.
    /// </summary>
    public void SetSelectedFalseForAll()
    {
        for (int i = 0; i < level.blocks_array.Count; i++)
        {
            if (level.blocks_array[i] != null)
                level.blocks_array[i].SetSelectedFalse();
        }
        Level.hero_script.SetSelectedFalse();
        level.selected_object = null;
    }
    /// <summary>
    /// Requests MAIN, except for the block the level is currently moving, so that its MOVE state is
    /// not interrupted.
    /// </summary>
    public void SetSelectedFalse()
    {
        if (level != null && gameObject != null && level.moving_object != gameObject)
        {
            SetAnimState(BlockAnimStates.MAIN);
        }
    }
    /// <summary>
    /// Assigns ResLoader materials for a state, all indexed by block_type. NEWBORN and FROM_NEWBORN
    /// set material slot 0 and append the type's liquid material for types 10, 11 and 14. MAIN sets
    /// the shared material on the main and cut renderers, plus the liquid renderer for non-newborn
    /// types 10, 11 and 14. MOUSE_OVER uses push materials, with two liquid materials for types 10
    /// and 11 and one for 14.
    /// </summary>
    void SetMaterialToObject(BlockAnimStates type)
    {
        switch (type)
        {
            case BlockAnimStates.NEWBORN:
                if (create_block_newborn != null)
                {
                    SetMaterial set_material = (SetMaterial)create_block_newborn.GetComponentInChildren(typeof(SetMaterial));
                    if (set_material != null)
                    {
                        set_material.SetNewMaterial(0, ResLoader.block_from_newborn[block_type]);
                        if (block_type == 10)
                            set_material.AddNewMaterialToEnd(ResLoader.bomb_liquid_from_newborn);
                        if (block_type == 11)
                            set_material.AddNewMaterialToEnd(ResLoader.chain_light_liquid_from_newborn);
                        if (block_type == 14)
                            set_material.AddNewMaterialToEnd(ResLoader.rainbow_liquid_from_newborn);
                    }
                }
                break;
            case BlockAnimStates.FROM_NEWBORN:
                if (create_block_from_newborn != null)
                {
                    SetMaterial set_material = (SetMaterial)create_block_from_newborn.GetComponentInChildren(typeof(SetMaterial));
                    if (set_material != null)
                    {
                        set_material.SetNewMaterial(0, ResLoader.block_from_newborn[block_type]);
                        if (block_type == 10)
                            set_material.AddNewMaterialToEnd(ResLoader.bomb_liquid_from_newborn);
                        if (block_type == 11)
                            set_material.AddNewMaterialToEnd(ResLoader.chain_light_liquid_from_newborn);
                        if (block_type == 14)
                            set_material.AddNewMaterialToEnd(ResLoader.rainbow_liquid_from_newborn);
                    }
                }
                break;
            case BlockAnimStates.MAIN:
                if (main_anim_texture != null)
                {
                    if (main_anim_texture.gameObject.renderer != null)
                    {
                        main_anim_texture.gameObject.renderer.sharedMaterial = ResLoader.block_main[block_type];
                        cut_renderer.sharedMaterial = ResLoader.block_main[block_type];

                        //LIQUID
                        if (block_type == 14 && !newborn)
                        {
                            main_anim_texture_liquid.gameObject.renderer.sharedMaterial = ResLoader.rainbow_liquid_main;
                        }
                        if (block_type == 10 && !newborn)
                        {
                            main_anim_texture_liquid.gameObject.renderer.sharedMaterial = ResLoader.bomb_liquid_main;
                        }
                        if (block_type == 11 && !newborn)
                        {
                            main_anim_texture_liquid.gameObject.renderer.sharedMaterial = ResLoader.chain_light_liquid_main;
                        }                       
                    }
                }
                break;
            case BlockAnimStates.MOUSE_OVER:
                if (create_block_over != null)
                {
                    SetMaterial set_material = (SetMaterial)create_block_over.GetComponentInChildren(typeof(SetMaterial));
                    if (set_material != null)
                    {
                        set_material.SetNewMaterial(0, ResLoader.block_push[block_type]);
                        //LIQUID
                        if (block_type == 10)
                        {
                            set_material.AddNewMaterialToEnd(ResLoader.bomb_liquid_push);
                            set_material.AddNewMaterialToEnd(ResLoader.bomb_liquid_2_push);
                        }
                        if (block_type == 11)
                        {
                            set_material.AddNewMaterialToEnd(ResLoader.chain_light_liquid_push);
                            set_material.AddNewMaterialToEnd(ResLoader.chain_light_liquid_2_push);
                        }
                        if (block_type == 14)
                        {
                            set_material.AddNewMaterialToEnd(ResLoader.rainbow_liquid_push);                           
                        }                       
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Sets shadow materials for types 10, 11 and 14 only, rainbow shadows for 14 and bomb shadows
    /// for 10 and 11. They go on the ChangeShadow renderer of the rise or over prefab, or on the
    /// main shadow renderer in MAIN.
    /// </summary>
    void SetShadow(BlockAnimStates type)
    {
        if (block_type == 10 || block_type == 11 || block_type == 14)
        {
            switch (type)
            {
                case BlockAnimStates.FROM_NEWBORN:
                    if (create_block_from_newborn != null)
                    {
                        ChangeShadow chs = (ChangeShadow)create_block_from_newborn.GetComponentInChildren(typeof(ChangeShadow));
                        if (chs != null)
                        {
                            if (block_type == 14)
                                chs.renderer.material = ResLoader.rainbow_shadow_from_newborn;
                            else
                                chs.renderer.material = ResLoader.bomb_shadow_from_newborn;
                        }
                    }
                    break;
                case BlockAnimStates.MAIN:
                    if (block_type == 14)
                        shadow_renderer.material = ResLoader.rainbow_shadow_main;
                    else
                        shadow_renderer.material = ResLoader.bomb_shadow_main;
                    break;
                case BlockAnimStates.MOUSE_OVER:
                    if (create_block_over != null)
                    {
                        ChangeShadow chs = (ChangeShadow)create_block_over.GetComponentInChildren(typeof(ChangeShadow));
                        if (chs != null)
                        {
                            if (block_type == 14)
                                chs.renderer.material = ResLoader.rainbow_shadow_push;
                            else
                                chs.renderer.material = ResLoader.bomb_shadow_push;
                        }
                    }
                    break;
            }
        }
    }
    
    //Блок закончил свое существование
    public void Release()
    {
        // Destroys the door lock and the parachute. The parachute was created without a parent, so
        // destroying the block alone would not remove it.
        if (lock_for_door != null)
            Destroy(lock_for_door);

        if (create_parachute)
            Destroy(create_parachute);
    }

    /// <summary>
    /// Forces DESELECT at once, bypassing the request step.
    /// </summary>
    override public void SetDeselectState()
    {
        next_state = BlockAnimStates.DESELECT;
        current_state = BlockAnimStates.DESELECT;
    }

    /// <summary>
    /// Moves the block one frame along path_final_vector, segment by segment. Speed is shaped by a
    /// cap, by braking near the last point and by a boost in the middle of a segment. When the last
    /// segment ends, the path is cleared, the mover released and the level asked to check for
    /// explosions.
    /// </summary>
    void MoveBlock()
    {
        // The trail effect is drawn only when GameSettings.FlagHQ is set.
        if(GameSettings.FlagHQ)
            ShowTrace();

        // Segment setup runs whenever path_count changes. It stores the start and end points, the
        // final path point used for braking, and the segment length.
        if (last_path_count != path_count)
        {
            start_pos = path_final_vector[path_count];
            final_pos = path_final_vector[path_count + 1];
            last_move_pos = path_final_vector[path_final_vector.Count - 1];

            cur_pos = start_pos;
            distance = (final_pos - start_pos).magnitude;
            last_path_count = path_count;
        }
        // Mathf.Lerp clamps move_block_time at 1, so cur_pos reaches final_pos exactly and the
        // arrival test below can use equality. The Vector2 y component holds world z.
        cur_pos.x = Mathf.Lerp(start_pos.x, final_pos.x, move_block_time);
        cur_pos.y = Mathf.Lerp(start_pos.y, final_pos.y, move_block_time);
        
        Vector2 tmpFinal = final_pos - cur_pos;
        Vector2 tmpStart = cur_pos - start_pos;

        if (tmpFinal.magnitude > distance_for_finish_rotate && tmpStart.magnitude > distance_for_start_rotate && distance > min_distance_for_rotate)
            acceleration = true;
        else
            acceleration = false;

        

        // distance_to_finish is measured only on the last segment; elsewhere -1 tells ChangeState
        // to stay in MOVE.
        if (path_count == path_final_vector.Count - 2)
        {
            distance_to_finish = tmpFinal.magnitude;
        }
        else
            distance_to_finish = -1;

        // Speed cap: block_speed, multiplied by block_acceleration_fast (3 by default) while
        // something is selected. On a long path the cap is instead block_speed times a factor that
        // grows by the frame time from 1 to 2, replacing the selection boost. Example: 0.5 seconds
        // into a long path, the cap is 800 × 1.5 = 1200.
        float tmp_block_speed = block_speed;
        if (level.selected_object != null)
            tmp_block_speed = block_speed * block_acceleration_fast;

        if (long_long_path)
        {
            block_acceleration_for_long_distance += Level.game_delta_time;
            if (block_acceleration_for_long_distance > max_block_acceleration_for_long_distance)
                block_acceleration_for_long_distance = max_block_acceleration_for_long_distance;
            tmp_block_speed = block_speed * block_acceleration_for_long_distance;
        }
        
        // Braking uses the distance to the last path point. Inside braking_distance the speed
        // drops to a tenth of the cap, for example 80 with a cap of 800; outside it the speed
        // grows to the cap.
        if (Mathf.Sqrt((cur_pos.x - last_move_pos.x) * (cur_pos.x - last_move_pos.x) + (cur_pos.y - last_move_pos.y) * (cur_pos.y - last_move_pos.y)) < braking_distance)
        {
            move_speed -= move_speed * acceleration_speed;
            if (move_speed < tmp_block_speed / 10)
                move_speed = tmp_block_speed / 10;
        }
        else
        {
            move_speed += move_speed * acceleration_speed;
            if (move_speed > tmp_block_speed)
                move_speed = tmp_block_speed;
        }

        float coeff = 1;
        if (acceleration)
            coeff = rotate_acceleration;

        // Progress is normalised by the segment length. At 800 units per second on a 100-unit
        // segment, move_block_time grows by 8 per second, so the segment takes an eighth of a
        // second, or less with the boost.
        move_block_time += coeff * move_speed * Level.game_delta_time / distance;
        transform.position = new Vector3(cur_pos.x, transform.position.y, cur_pos.y);

        // At the end of a segment the next one starts. After the last one, the lists are cleared,
        // the counters reset and moving_object released, which stops further MoveBlock calls and
        // lets MOVE hand over.
        if (cur_pos.x == final_pos.x && cur_pos.y == final_pos.y)
        {
            path_count++;
            move_block_time = 0;
            if (path_count >= path_final_vector.Count - 1)
            {
                path_final.Clear();
                path_final_vector.Clear();
                path_count = 0;
                last_path_count = -1;
                moving_object = null;
                block_acceleration_for_long_distance = 1;

                long_long_path = false;
                // With no explosion, new blocks are generated unless this was a magic move. With
                // an explosion and check_block_9 set, the level's block 9 life check runs once.
                if (!level.CheckBlockForExplode())
				{
                    if (!magic_move_block)
                    {
						level.generate_new = true;
                    }
				}
                else if (check_block_9)
                {
                    check_block_9 = false;
                    level.next_9_for_girl = true;
                    level.CheckBlock9AndTakePartOfLife();
                }
                distance_to_finish = -1;

                // Resetting the trail memory lets the next path draw its trail from the first
                // cell.
                last_column = -1000;
                last_row = -1000;
                level.DeleteNewborn(GetPoint());
            }
        }
    }

    /// <summary>
    /// Trail memory: the last grid cell a trail piece was drawn for, and its index in path_final;
    /// -1000 means none yet.
    /// </summary>
    int last_column = -1000;
    int last_row = -1000;
    int last_index = -1;
    /// <summary>
    /// Draws one trail piece each time the block enters a new grid cell. The piece type and its
    /// rotation depend on where the previous and next path cells lie relative to the current one.
    /// </summary>
    void ShowTrace()//Анимация следа
    {
        if (trace_effect_start != null && trace_effect_line != null && trace_effect_turn != null)
        {
            int column_block = CalcColumn(transform.position.x);
            int row_block = CalcRow(transform.position.z);

            if (path_final.Count > 0)
            {
                if (last_column != column_block || last_row != row_block)
                {

                    bool used = false;
                    int index = -1;
                    POINT current = path_final[0];
                    // Finds the block's cell in the path. If the cell is not on the path, the
                    // index after the last one found is used instead, and nothing is drawn near
                    // the end of the path.
                    for (int i = 0; i < path_final.Count; i++)
                    {
                        current = path_final[i];
                        if (column_block == current.column && row_block == current.row)
                        {
                            used = true;
                            index = i;
                            last_index = i;
                            break;
                        }
                    }

                    last_column = column_block;
                    last_row = row_block;

                    if (!used)
                    {
                        index = last_index + 1;
                        last_index = index;
                        if (index < path_final.Count - 1)
                            current = path_final[index];
                        else
                            return;
                    }
                    else
                        current = path_final[index];

                    POINT prev = new POINT();
                    POINT next = new POINT();


                    bool last_element = false;
                    if (index > 0)
                        prev = path_final[index - 1];
                    else
                        prev = current;

                    if (index < path_final.Count - 1)
                        next = path_final[index + 1];
                    else
                        last_element = true;


                    // Side codes for the neighbours: 1 for a higher row, 2 for a lower row, 3 for
                    // a lower column, 4 for a higher column, and 0 when there is no distinct
                    // neighbour. The first cell has prev equal to itself, so its code is 0.
                    int all_prev = 0;

                    if (current.column == prev.column && current.row < prev.row)
                        all_prev = 1;
                    if (current.column == prev.column && current.row > prev.row)
                        all_prev = 2;
                    if (current.column > prev.column && current.row == prev.row)
                        all_prev = 3;
                    if (current.column < prev.column && current.row == prev.row)
                        all_prev = 4;

                    int all_next = 0;
                    if (!last_element)
                    {
                        if (current.column == next.column && current.row < next.row)
                            all_next = 1;
                        if (current.column == next.column && current.row > next.row)
                            all_next = 2;
                        if (current.column > next.column && current.row == next.row)
                            all_next = 3;
                        if (current.column < next.column && current.row == next.row)
                            all_next = 4;
                    }

                    GameObject effect;

                    // The first cell gets a start piece turned toward the next cell, and the last
                    // cell gets the same piece turned toward the previous one. After the
                    // 270-degree tilt, the yaw is 0, 180, 270 or 90 for codes 1, 2, 3 and 4.
                    if (index == 0)
                    {
                        effect = (GameObject)Instantiate(trace_effect_start,
                                                                new Vector3(CalcPosX(current.column),
                                                                            transform.position.y,
                                                                            CalcPosY(current.row)),
                                                                Quaternion.identity);


                        if (all_next == 2)
                            effect.transform.Rotate(new Vector3(270, 180, 0));

                        if (all_next == 3)
                            effect.transform.Rotate(new Vector3(270, 270, 0));

                        if (all_next == 4)
                            effect.transform.Rotate(new Vector3(270, 90, 0));

                        if (all_next == 1)
                            effect.transform.Rotate(new Vector3(270, 0, 0));

                    }
                    else if (last_element)
                    {
                        effect = (GameObject)Instantiate(trace_effect_start,
                                                                new Vector3(CalcPosX(current.column),
                                                                            transform.position.y,
                                                                            CalcPosY(current.row)),
                                                                        Quaternion.identity);

                        if (all_prev == 2)
                            effect.transform.Rotate(new Vector3(270, 180, 0));

                        if (all_prev == 3)
                            effect.transform.Rotate(new Vector3(270, 270, 0));

                        if (all_prev == 4)
                            effect.transform.Rotate(new Vector3(270, 90, 0));

                        if (all_prev == 1)
                            effect.transform.Rotate(new Vector3(270, 0, 0));

                    }
                    else
                    {

                        // A middle cell whose neighbours differ in both column and row is a
                        // corner. Example: a previous cell at a higher row (code 1) and a next
                        // cell at a lower column (code 3) give yaw 0, and codes 2 and 4 give yaw
                        // 180.
                        if (prev.column != next.column && prev.row != next.row)
                        {
                            effect = (GameObject)Instantiate(trace_effect_turn,
                                                                            new Vector3(CalcPosX(current.column),
                                                                                        transform.position.y,
                                                                                        CalcPosY(current.row)),
                                                                                        Quaternion.identity);


                            if ((all_prev == 1 && all_next == 3) || (all_prev == 3 && all_next == 1))
                                effect.transform.Rotate(new Vector3(270, 0, 0));

                            if ((all_prev == 2 && all_next == 3) || (all_prev == 3 && all_next == 2))
                                effect.transform.Rotate(new Vector3(270, 270, 0));

                            if ((all_prev == 1 && all_next == 4) || (all_prev == 4 && all_next == 1))
                                effect.transform.Rotate(new Vector3(270, 90, 0));

                            if ((all_prev == 2 && all_next == 4) || (all_prev == 4 && all_next == 2))
                                effect.transform.Rotate(new Vector3(270, 180, 0));

                        }
                        else
                        {
                            // Otherwise the piece is straight, with yaw 0 along rows (codes 1 and
                            // 2) and yaw 90 along columns (codes 3 and 4).
                            effect = (GameObject)Instantiate(trace_effect_line,
                                                                            new Vector3(CalcPosX(current.column),
                                                                                        transform.position.y,
                                                                                        CalcPosY(current.row)),
                                                                            Quaternion.identity);

                            if ((all_prev == 1 && all_next == 2) || (all_prev == 2 && all_next == 1))
                                effect.transform.Rotate(new Vector3(270, 0, 0));

                            if ((all_prev == 3 && all_next == 4) || (all_prev == 4 && all_next == 3))
                                effect.transform.Rotate(new Vector3(270, 90, 0));

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tints a destroy effect with color_blocks[block_type]. Mesh renderers using the named
    /// additive particle shader get the RGB of _Color replaced, keeping alpha. Unless the block is
    /// ice, colour entries 1 to 3 of the first particle animator are also tinted, keeping entry 0
    /// and alpha. The animator therefore needs at least four colour entries.
    /// </summary>
    void SetEffectColors(GameObject _effect)
    {
        Component[] emmiters_r = _effect.GetComponentsInChildren(typeof(MeshRenderer));
        for (int i = 0; i < emmiters_r.Length; i++)
        {
            MeshRenderer emmit_r = (MeshRenderer)emmiters_r[i];
            Color opa;

            if (emmit_r.material.shader.name == "fairy/Particles/Additive")
            {
                opa = emmit_r.material.GetColor("_Color");
                opa.r = color_blocks[block_type].r;
                opa.g = color_blocks[block_type].g;
                opa.b = color_blocks[block_type].b;
                emmit_r.material.SetColor("_Color", opa);
            }
        }

        if (!ice)
        {
            ParticleAnimator pan = (ParticleAnimator)_effect.GetComponentInChildren(typeof(ParticleAnimator));
            if (pan != null)
            {
                Color[] cs = pan.colorAnimation;

                cs[1].r = color_blocks[block_type].r;
                cs[1].g = color_blocks[block_type].g;
                cs[1].b = color_blocks[block_type].b;

                cs[2].r = color_blocks[block_type].r;
                cs[2].g = color_blocks[block_type].g;
                cs[2].b = color_blocks[block_type].b;

                cs[3].r = color_blocks[block_type].r;
                cs[3].g = color_blocks[block_type].g;
                cs[3].b = color_blocks[block_type].b;

                // The edited array is assigned back so that the animator uses it.
                pan.colorAnimation = cs;
            }
        }
    }
}

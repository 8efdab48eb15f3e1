/*
 * Keeps a static cache of Unity prefabs and materials, which it loads by path with Resources.Load.
 * LoadResourses has to run first. It allocates the cache arrays, fills the parallel tables of
 * resource paths at fixed indices, and loads a set of single prefabs and the liquid and shadow
 * materials right away. After that, GetResource turns a ResourceType and an index into a call to
 * one of the private loaders. Each loader fills the matching cache slot from the path at that
 * index the first time it is asked, then returns the stored reference. LoadBlockMaterials fills
 * three parallel material arrays in the same on-demand way. UnloadAll empties the array caches but
 * keeps the path tables, so a later request loads the asset again.
 */
using System;
using UnityEngine;
using System.Resources;

/// <summary>
/// All state is held in static fields shared by every caller, so one cache serves the whole
/// program. Whatever it inherits from BaseObj is not used by the members shown here.
/// </summary>
public class ResLoader : BaseObj
{
    /// <summary>
    /// Chooses which cache GetResource reads. Every member except SOUND has its own prefab array
    /// and path table. SOUND is a single prefab loaded from one fixed path. The switch in
    /// GetResource only uses the member names, never their numeric values.
    /// </summary>
    public enum ResourceType
    {
        TILE,
        BLOCK,
        ICE_BLOCK,
        FLOWER,
        CHARACTER,
        SKYBOX,
        SOUND

    };

    /// <summary>
    /// Cache of loaded background tile prefabs, indexed the same way as background_tiles_names.
    /// LoadResource gives it 100 slots, but only indices 0 to 17 have paths. Each slot stays null
    /// until LoadBackTiles loads it, and UnloadAll sets it back to null.
    /// </summary>
    private static GameObject[] background_tiles;

    /// <summary>
    /// Cache of block and item prefabs that LoadBlock fills, parallel to boxes_names. It has 160
    /// slots. Many indices have no path, so those slots stay null.
    /// </summary>
    private static GameObject[] boxes;

    /// <summary>
    /// Character prefab cache. It is public, so other code can read it directly. A slot is filled
    /// only after LoadCharacter has run for that index through GetResource. Each call to
    /// LoadResourses replaces the array with an empty one.
    /// </summary>
    public static GameObject[] characters;

    /// <summary>
    /// Cache of environment decoration prefabs, parallel to flowers_names, with 180 slots. Some
    /// ranges, such as 67 to 73 and 139 to 143, have no assigned path.
    /// </summary>
    private static GameObject[] flowers;

    /// <summary>
    /// Skybox prefab cache with 81 slots. Index 0 never gets a path, so the skybox entries with
    /// paths are 1 to 80.
    /// </summary>
    private static GameObject[] sky_boxes;

    /// <summary>
    /// The path tables hold paths relative to a Resources folder, one path per cache slot at the
    /// same index. Only LoadResource fills them. UnloadAll leaves them alone, which is why a
    /// cleared slot can be loaded again later.
    /// </summary>
    private static string[] background_tiles_names;

    private static string[] boxes_names;

    /// <summary>
    /// Seven paths for the ice block prefabs, at indices 0 to 6, each naming a file in block_ice by
    /// a single digit.
    /// </summary>
    private static string[] ice_block_names;

    private static string[] characters_names;

    private static string[] flowers_names;

    private static string[] sky_boxes_names;

    public static GameObject bomb_for_way;

    /// <summary>
    /// LoadResource loads this prefab right away, along with block_for_way and girl_for_way,
    /// instead of through GetResource. All three stay null until LoadResourses has run, and
    /// UnloadAll does not clear them.
    /// </summary>
    public static GameObject sphere_for_way;

    public static GameObject block_for_way;

    /// <summary>
    /// LoadResource fills this field from the pf_star_for_way path in the way/objects folder.
    /// </summary>
    public static GameObject girl_for_way;

    /// <summary>
    /// LoadResource loads both rocket prefabs right away from the rocket block folder. No on-demand
    /// path or index leads to them.
    /// </summary>
    public static GameObject small_rocket_1;

    public static GameObject small_rocket_2;

    /// <summary>
    /// Ice block prefab cache with 7 slots. Like characters it is public, and LoadIceBlock fills it
    /// one index at a time.
    /// </summary>
    public static GameObject[] ice_blocks;

    /// <summary>
    /// Single sound prefab, loaded on the first GetResource(SOUND) call. It does not depend on
    /// LoadResourses. UnloadAll never clears it, so once loaded it stays referenced for the life of
    /// the program.
    /// </summary>
    private static GameObject sound;

    private static string[] sound_names;

    /// <summary>
    /// Three parallel material arrays indexed by block number, one array per visual variant named
    /// by its suffix. LoadResource allocates each with 15 slots. LoadBlockMaterials fills all three
    /// arrays for one index at a time and only accepts 1 to 14, so slot 0 is never filled.
    /// </summary>
    public static Material[] block_from_newborn;
    public static Material[] block_main;
    public static Material[] block_push;

    /// <summary>
    /// LoadResource loads each liquid material triple below right away, from that liquid's own
    /// folder. UnloadAll does not clear them, so they stay loaded after LoadResourses has run once.
    /// </summary>
    public static Material bomb_liquid_from_newborn;
    public static Material bomb_liquid_main;
    public static Material bomb_liquid_push;

    public static Material bomb_liquid_2_from_newborn;
    public static Material bomb_liquid_2_main;
    public static Material bomb_liquid_2_push;

    public static Material chain_light_liquid_from_newborn;
    public static Material chain_light_liquid_main;
    public static Material chain_light_liquid_push;

    public static Material chain_light_liquid_2_from_newborn;
    public static Material chain_light_liquid_2_main;
    public static Material chain_light_liquid_2_push;

    public static Material rainbow_liquid_from_newborn;
    public static Material rainbow_liquid_main;
    public static Material rainbow_liquid_push;

    /// <summary>
    /// Shadow material triples. LoadResource also loads these right away, and UnloadAll does not
    /// clear them.
    /// </summary>
    public static Material bomb_shadow_from_newborn;
    public static Material bomb_shadow_main;
    public static Material bomb_shadow_push;
    public static Material rainbow_shadow_from_newborn;
    public static Material rainbow_shadow_main;
    public static Material rainbow_shadow_push;

    

	/// <summary>
	/// The constructor does nothing. Every field and method of the class is static, so an instance
	/// carries no state of its own.
	/// </summary>
	public ResLoader()
	{
	}



    /// <summary>
    /// Returns the cached prefab for a type and index, loading it first if its slot is empty. Each
    /// case calls a loader that fills the slot as a side effect, then reads the slot directly. The
    /// loader's range guard only decides whether a load is attempted; the array read afterwards
    /// uses the index as given. _index defaults to 0, which selects pf_highlight for tiles but a
    /// slot with no path for flowers, blocks and skyboxes.
    /// </summary>
    public static GameObject GetResource(ResourceType _type, int _index = 0)
    {
        switch (_type)
        {
            // Example: GetResource(TILE, 3) calls LoadBackTiles(3). The first time, slot 3 is
            // null, so the pf_base_tile_1 prefab from green_tile_1 is loaded, stored and returned
            // here. A second call finds slot 3 already set and returns the same reference without
            // calling Resources.Load.
            case ResourceType.TILE:
                LoadBackTiles(_index);
                return background_tiles[_index];

            // Flowers and the other decorations share one index space. LoadFlower checks the index
            // against 0 to 222 before it looks at the cache.
            case ResourceType.FLOWER:
                LoadFlower(_index);
                return flowers[_index];

            // Blocks, doors, keys, coins and the other item prefabs all live in boxes and are
            // chosen only by index. LoadBlock admits 0 to 222 before it checks the slot.
            case ResourceType.BLOCK:
                LoadBlock(_index);
                return boxes[_index];
            // Ice blocks use their own seven-slot cache, separate from the pf_ice entries at 128
            // to 134 in the block table.
            case ResourceType.ICE_BLOCK:
                LoadIceBlock(_index);
                return ice_blocks[_index];

            // Skybox prefabs are loaded the same lazy way. GetSkyBoxName reads the same path table
            // but does not go through this cache.
            case ResourceType.SKYBOX:
                LoadSkyBox(_index);
                return sky_boxes[_index];

            // Returns the reference stored in the public characters array, so callers reading that
            // array directly see the same object once it is loaded.
            case ResourceType.CHARACTER:
                LoadCharacter(_index);
                return characters[_index];

            // The sound prefab needs none of the cache arrays, so this case also works before
            // LoadResourses has run. The null test makes the load happen once per program run.
            case ResourceType.SOUND:
                if (sound == null)
                {
                    sound = (GameObject)Resources.Load("_common_pf/pf_sound");
                }
                return sound;

        }

        // Reached only when _type is not one of the members handled above, for example an enum
        // value cast from an unlisted integer.
        return null;
    }

    

    /// <summary>
    /// Public entry point that sets up every cache. Call it before GetResource for any type except
    /// SOUND, and before LoadBlockMaterials, because those read arrays that LoadResource creates.
    /// Calling it again replaces each cache array with a new empty one and loads the single prefabs
    /// and materials again.
    /// </summary>
    public static void LoadResourses()
    {
        LoadResource();
    }
    

    /// <summary>
    /// Loads one background tile prefab into its slot when the index is between 0 and 17 and the
    /// slot is still empty. Outside that range, or when the slot is filled, it returns without
    /// touching anything. The range matches the indices that have paths in background_tiles_names.
    /// </summary>
    private static void LoadBackTiles(int _index)
    {
        if ((_index < 0) || (_index > 17))
            return;

        // This null test is what turns the array into a cache: once a prefab is stored, repeated
        // calls skip Resources.Load. After UnloadAll has set the slot back to null, the next call
        // loads again from the same path.
        if (background_tiles[_index] != null)
            return;
        // Resources.Load returns null when no asset exists at the path, and casting null to
        // GameObject stores null. A missing asset is therefore tried again on every later call for
        // that index.
        background_tiles[_index] = (GameObject)Resources.Load(background_tiles_names[_index]);
    }

    /// <summary>
    /// Same pattern as LoadBackTiles, applied to the decoration prefabs: a range guard of 0 to 222,
    /// then the cache check, then a single load.
    /// </summary>
    private static void LoadFlower(int _index)
    {
        if ((_index < 0) || (_index > 222))
            return;

        if (flowers[_index] != null) 
            return;
        flowers[_index] = (GameObject)Resources.Load(flowers_names[_index]);
    }

    /// <summary>
    /// Loads a character prefab. The guard of 0 to 8 matches the nine entries in characters_names,
    /// so every index it admits has an assigned path.
    /// </summary>
    private static void LoadCharacter(int _index)
    {
        if ((_index < 0) || (_index > 8))
            return;

        if (characters[_index] != null) 
            return;
        characters[_index] = (GameObject)Resources.Load(characters_names[_index]);
    }

    /// <summary>
    /// Loads the three variant materials for one block index together. This method is public and is
    /// not called by GetResource. Callers invoke it themselves before they read block_from_newborn,
    /// block_main or block_push at that index. It needs LoadResourses to have allocated the arrays.
    /// </summary>
    public static void LoadBlockMaterials(int _index)
    {
        // Index 0 is rejected along with anything above 14, so the accepted block numbers are 1 to
        // 14. That range fits the 15-slot arrays and leaves slot 0 empty.
        if( (_index<=0) || (_index>14) ) 
            return;

        // Only block_from_newborn is checked. The switch below fills the three arrays together for
        // each index, so one filled slot stands for the whole set. UnloadAll clears all three
        // arrays, which keeps them in step.
        if (block_from_newborn[_index] != null)
            return;

        // Indices 1 to 9 follow one path pattern, block_N/Materials/mt_block_N with a _gA suffix
        // on the up and push variants. Indices 10 to 14 each use their own folder and suffix, so
        // the cases cannot be built from the index with a formatted string.
        switch (_index)
        {
            // Example: index 1 puts mt_block_1_up_gA in block_from_newborn[1], mt_block_1 in
            // block_main[1] and mt_block_1_push_gA in block_push[1].
            case 1:
                block_from_newborn[1] = (Material)Resources.Load("_game_art/blocks/block_1/Materials/mt_block_1_up_gA");
                block_main[1] = (Material)Resources.Load("_game_art/blocks/block_1/Materials/mt_block_1");
                block_push[1] = (Material)Resources.Load("_game_art/blocks/block_1/Materials/mt_block_1_push_gA");
                break;

            case 2:
                block_from_newborn[2] = (Material)Resources.Load("_game_art/blocks/block_2/Materials/mt_block_2_up_gA");
                block_main[2] = (Material)Resources.Load("_game_art/blocks/block_2/Materials/mt_block_2");
                block_push[2] = (Material)Resources.Load("_game_art/blocks/block_2/Materials/mt_block_2_push_gA");
                break;

            case 3:
                block_from_newborn[3] = (Material)Resources.Load("_game_art/blocks/block_3/Materials/mt_block_3_up_gA");
                block_main[3] = (Material)Resources.Load("_game_art/blocks/block_3/Materials/mt_block_3");
                block_push[3] = (Material)Resources.Load("_game_art/blocks/block_3/Materials/mt_block_3_push_gA");
                break;

            case 4:
                block_from_newborn[4] = (Material)Resources.Load("_game_art/blocks/block_4/Materials/mt_block_4_up_gA");
                block_main[4] = (Material)Resources.Load("_game_art/blocks/block_4/Materials/mt_block_4");
                block_push[4] = (Material)Resources.Load("_game_art/blocks/block_4/Materials/mt_block_4_push_gA");
                break;

            case 5:
                block_from_newborn[5] = (Material)Resources.Load("_game_art/blocks/block_5/Materials/mt_block_5_up_gA");
                block_main[5] = (Material)Resources.Load("_game_art/blocks/block_5/Materials/mt_block_5");
                block_push[5] = (Material)Resources.Load("_game_art/blocks/block_5/Materials/mt_block_5_push_gA");
                break;

            case 6:
                block_from_newborn[6] = (Material)Resources.Load("_game_art/blocks/block_6/Materials/mt_block_6_up_gA");
                block_main[6] = (Material)Resources.Load("_game_art/blocks/block_6/Materials/mt_block_6");
                block_push[6] = (Material)Resources.Load("_game_art/blocks/block_6/Materials/mt_block_6_push_gA");
                break;

            case 7:
                block_from_newborn[7] = (Material)Resources.Load("_game_art/blocks/block_7/Materials/mt_block_7_up_gA");
                block_main[7] = (Material)Resources.Load("_game_art/blocks/block_7/Materials/mt_block_7");
                block_push[7] = (Material)Resources.Load("_game_art/blocks/block_7/Materials/mt_block_7_push_gA");
                break;

            case 8:
                block_from_newborn[8] = (Material)Resources.Load("_game_art/blocks/block_8/Materials/mt_block_8_up_gA");
                block_main[8] = (Material)Resources.Load("_game_art/blocks/block_8/Materials/mt_block_8");
                block_push[8] = (Material)Resources.Load("_game_art/blocks/block_8/Materials/mt_block_8_push_gA");
                break;

            case 9:
                block_from_newborn[9] = (Material)Resources.Load("_game_art/blocks/block_9/Materials/mt_block_9_up_gA");
                block_main[9] = (Material)Resources.Load("_game_art/blocks/block_9/Materials/mt_block_9");
                block_push[9] = (Material)Resources.Load("_game_art/blocks/block_9/Materials/mt_block_9_push_gA");
                break;

            // From here on, a slot holds the materials of a named block type from its own folder
            // instead of a numbered block. These cases use _gB or _gA suffixes, and unlike 1 to 9,
            // the suffix is on the main material too.
            case 10:
                block_from_newborn[10] = (Material)Resources.Load("_game_art/blocks/bomb/Materials/mt_bomb_up_gB");
                block_main[10] = (Material)Resources.Load("_game_art/blocks/bomb/Materials/mt_bomb_gB");
                block_push[10] = (Material)Resources.Load("_game_art/blocks/bomb/Materials/mt_bomb_push_gB");
                break;

            case 11:
                block_from_newborn[11] = (Material)Resources.Load("_game_art/blocks/chain_light/Materials/mt_chain_light_up_gB");
                block_main[11] = (Material)Resources.Load("_game_art/blocks/chain_light/Materials/mt_chain_light_gB");
                block_push[11] = (Material)Resources.Load("_game_art/blocks/chain_light/Materials/mt_chain_light_push_gB");
                break;

            case 12:
                block_from_newborn[12] = (Material)Resources.Load("_game_art/blocks/rocket/Materials/mt_rocket_up_gA");
                block_main[12] = (Material)Resources.Load("_game_art/blocks/rocket/Materials/mt_rocket_gA");
                block_push[12] = (Material)Resources.Load("_game_art/blocks/rocket/Materials/mt_rocket_push_gA");
                break;

            case 13:
                block_from_newborn[13] = (Material)Resources.Load("_game_art/blocks/dynamite/Materials/mt_dynamite_up_gA");
                block_main[13] = (Material)Resources.Load("_game_art/blocks/dynamite/Materials/mt_dynamite_gA");
                block_push[13] = (Material)Resources.Load("_game_art/blocks/dynamite/Materials/mt_dynamite_push_gA");
                break;

            case 14:
                block_from_newborn[14] = (Material)Resources.Load("_game_art/blocks/rainbow/Materials/mt_rainbow_up_gB");
                block_main[14] = (Material)Resources.Load("_game_art/blocks/rainbow/Materials/mt_rainbow_gB");
                block_push[14] = (Material)Resources.Load("_game_art/blocks/rainbow/Materials/mt_rainbow_push_gB");
                break;


        }

    }


    /// <summary>
    /// Lazy loader for the block and item prefabs. It has the same guard, cache check and load
    /// sequence as the other prefab loaders, with a guard of 0 to 222.
    /// </summary>
    private static void LoadBlock(int _index)
    {
        if ((_index < 0) || (_index > 222))
            return;

        if (boxes[_index] != null) 
            return;
        boxes[_index] = (GameObject)Resources.Load(boxes_names[_index]);
    }

    /// <summary>
    /// Lazy loader for the ice block prefabs. The guard admits 0 to 7 before the cache check.
    /// </summary>
    private static void LoadIceBlock(int _index)
    {
        if ((_index < 0) || (_index > 7))
            return;

        if (ice_blocks[_index] != null) 
            return;
        ice_blocks[_index] = (GameObject)Resources.Load(ice_block_names[_index]);
    }

    /// <summary>
    /// Lazy loader for the skybox prefabs. The guard admits 0 to 81, then the slot is loaded from
    /// sky_boxes_names if it is still null.
    /// </summary>
    private static void LoadSkyBox(int _index)
    {
        if ((_index < 0) || (_index > 81))
            return;

        if (sky_boxes[_index] != null) 
            return;
        sky_boxes[_index] = (GameObject)Resources.Load(sky_boxes_names[_index]);
    }

    /// <summary>
    /// Builds a file name from a skybox path. It drops the first 16 characters, which is the length
    /// of the _sky/_skybox/pf_ prefix every assigned entry shares, and appends .unity3d. Example:
    /// index 5 has the path _sky/_skybox/pf_skybox_5, which becomes skybox_5.unity3d. It reads only
    /// the path table, so the skybox prefab does not need to be loaded. The table must have been
    /// filled by LoadResourses, and index 0 has no path.
    /// </summary>
    public static string GetSkyBoxName(int _index)
    {
        return sky_boxes_names[_index].Substring(16) + ".unity3d";
    }

    /// <summary>
    /// Allocates each cache array, fills the path tables at fixed indices, and loads the single
    /// prefabs and the liquid and shadow materials, all in one pass. An entry's index is the number
    /// callers pass to GetResource, so moving a path to another index changes which asset those
    /// callers receive. Indices left unassigned stay null in their table.
    /// </summary>
    private static void LoadResource()
    {
        // Nine slots for the nine character paths below. LoadCharacter's guard uses the same
        // bound.
        characters = new GameObject[9];
        characters_names = new string[9];
        characters_names[0] = "_game_art/characters/scarecrow/pf_scarecrow";
        characters_names[1] = "_game_art/characters/hare_postman/pf_hare_postman";
        characters_names[2] = "_game_art/characters/nexus/pf_nexus";
        characters_names[3] = "_game_art/characters/hare/pf_hare";
        characters_names[4] = "_game_art/characters/gob_mag/pf_gob_mag";
        characters_names[5] = "_game_art/characters/gob/pf_wood";
        characters_names[6] = "_game_art/characters/gob/pf_gob";
        characters_names[7] = "_game_art/characters/girl/pf_girl";
        characters_names[8] = "_game_art/characters/hare_super/pf_hare_super";


        // These three prefabs from way/objects are loaded here right away instead of on demand, so
        // the first LoadResourses call pays their load cost.
        sphere_for_way = (GameObject)Resources.Load("_game_art/way/objects/pf_sphere_for_way");
        block_for_way = (GameObject)Resources.Load("_game_art/way/objects/pf_block_for_way");
        girl_for_way = (GameObject)Resources.Load("_game_art/way/objects/pf_star_for_way");


        // The skybox tables get 81 slots, with paths at 1 to 80. Slot 0 keeps a null path.
        sky_boxes = new GameObject[81];
        sky_boxes_names = new string[81];
        // Every path here shares the same 16-character prefix before skybox_N. GetSkyBoxName
        // depends on that prefix length, so a path with a different prefix would give a different
        // file name there.
        sky_boxes_names[1] = "_sky/_skybox/pf_skybox_1";
sky_boxes_names[2] = "_sky/_skybox/pf_skybox_2";
sky_boxes_names[3] = "_sky/_skybox/pf_skybox_3";
sky_boxes_names[4] = "_sky/_skybox/pf_skybox_4";
sky_boxes_names[5] = "_sky/_skybox/pf_skybox_5";
sky_boxes_names[6] = "_sky/_skybox/pf_skybox_6";
sky_boxes_names[7] = "_sky/_skybox/pf_skybox_7";
sky_boxes_names[8] = "_sky/_skybox/pf_skybox_8";
sky_boxes_names[9] = "_sky/_skybox/pf_skybox_9";
sky_boxes_names[10] = "_sky/_skybox/pf_skybox_10";
sky_boxes_names[11] = "_sky/_skybox/pf_skybox_11";
sky_boxes_names[12] = "_sky/_skybox/pf_skybox_12";
sky_boxes_names[13] = "_sky/_skybox/pf_skybox_13";
sky_boxes_names[14] = "_sky/_skybox/pf_skybox_14";
sky_boxes_names[15] = "_sky/_skybox/pf_skybox_15";
sky_boxes_names[16] = "_sky/_skybox/pf_skybox_16";
sky_boxes_names[17] = "_sky/_skybox/pf_skybox_17";
sky_boxes_names[18] = "_sky/_skybox/pf_skybox_18";
sky_boxes_names[19] = "_sky/_skybox/pf_skybox_19";
sky_boxes_names[20] = "_sky/_skybox/pf_skybox_20";
sky_boxes_names[21] = "_sky/_skybox/pf_skybox_21";
sky_boxes_names[22] = "_sky/_skybox/pf_skybox_22";
sky_boxes_names[23] = "_sky/_skybox/pf_skybox_23";
sky_boxes_names[24] = "_sky/_skybox/pf_skybox_24";
sky_boxes_names[25] = "_sky/_skybox/pf_skybox_25";
sky_boxes_names[26] = "_sky/_skybox/pf_skybox_26";
sky_boxes_names[27] = "_sky/_skybox/pf_skybox_27";
sky_boxes_names[28] = "_sky/_skybox/pf_skybox_28";
sky_boxes_names[29] = "_sky/_skybox/pf_skybox_29";
sky_boxes_names[30] = "_sky/_skybox/pf_skybox_30";
sky_boxes_names[31] = "_sky/_skybox/pf_skybox_31";
sky_boxes_names[32] = "_sky/_skybox/pf_skybox_32";
sky_boxes_names[33] = "_sky/_skybox/pf_skybox_33";
sky_boxes_names[34] = "_sky/_skybox/pf_skybox_34";
sky_boxes_names[35] = "_sky/_skybox/pf_skybox_35";
sky_boxes_names[36] = "_sky/_skybox/pf_skybox_36";
sky_boxes_names[37] = "_sky/_skybox/pf_skybox_37";
sky_boxes_names[38] = "_sky/_skybox/pf_skybox_38";
sky_boxes_names[39] = "_sky/_skybox/pf_skybox_39";
sky_boxes_names[40] = "_sky/_skybox/pf_skybox_40";
sky_boxes_names[41] = "_sky/_skybox/pf_skybox_41";
sky_boxes_names[42] = "_sky/_skybox/pf_skybox_42";
sky_boxes_names[43] = "_sky/_skybox/pf_skybox_43";
sky_boxes_names[44] = "_sky/_skybox/pf_skybox_44";
sky_boxes_names[45] = "_sky/_skybox/pf_skybox_45";
sky_boxes_names[46] = "_sky/_skybox/pf_skybox_46";
sky_boxes_names[47] = "_sky/_skybox/pf_skybox_47";
sky_boxes_names[48] = "_sky/_skybox/pf_skybox_48";
sky_boxes_names[49] = "_sky/_skybox/pf_skybox_49";
sky_boxes_names[50] = "_sky/_skybox/pf_skybox_50";
sky_boxes_names[51] = "_sky/_skybox/pf_skybox_51";
sky_boxes_names[52] = "_sky/_skybox/pf_skybox_52";
sky_boxes_names[53] = "_sky/_skybox/pf_skybox_53";
sky_boxes_names[54] = "_sky/_skybox/pf_skybox_54";
sky_boxes_names[55] = "_sky/_skybox/pf_skybox_55";
sky_boxes_names[56] = "_sky/_skybox/pf_skybox_56";
sky_boxes_names[57] = "_sky/_skybox/pf_skybox_57";
sky_boxes_names[58] = "_sky/_skybox/pf_skybox_58";
sky_boxes_names[59] = "_sky/_skybox/pf_skybox_59";
sky_boxes_names[60] = "_sky/_skybox/pf_skybox_60";
sky_boxes_names[61] = "_sky/_skybox/pf_skybox_61";
sky_boxes_names[62] = "_sky/_skybox/pf_skybox_62";
sky_boxes_names[63] = "_sky/_skybox/pf_skybox_63";
sky_boxes_names[64] = "_sky/_skybox/pf_skybox_64";
sky_boxes_names[65] = "_sky/_skybox/pf_skybox_65";
sky_boxes_names[66] = "_sky/_skybox/pf_skybox_66";
sky_boxes_names[67] = "_sky/_skybox/pf_skybox_67";
sky_boxes_names[68] = "_sky/_skybox/pf_skybox_68";
sky_boxes_names[69] = "_sky/_skybox/pf_skybox_69";
sky_boxes_names[70] = "_sky/_skybox/pf_skybox_70";
sky_boxes_names[71] = "_sky/_skybox/pf_skybox_71";
sky_boxes_names[72] = "_sky/_skybox/pf_skybox_72";
sky_boxes_names[73] = "_sky/_skybox/pf_skybox_73";
sky_boxes_names[74] = "_sky/_skybox/pf_skybox_74";
sky_boxes_names[75] = "_sky/_skybox/pf_skybox_75";
sky_boxes_names[76] = "_sky/_skybox/pf_skybox_76";
sky_boxes_names[77] = "_sky/_skybox/pf_skybox_77";
sky_boxes_names[78] = "_sky/_skybox/pf_skybox_78";
sky_boxes_names[79] = "_sky/_skybox/pf_skybox_79";
sky_boxes_names[80] = "_sky/_skybox/pf_skybox_80";

        // Both rocket prefabs are loaded right away and stored in their public fields.
        small_rocket_1 = (GameObject)Resources.Load("_game_art/blocks/rocket/pf_small_rocket_1");
        small_rocket_2 = (GameObject)Resources.Load("_game_art/blocks/rocket/pf_small_rocket_2");

        /* ----------- files -----------*/


        background_tiles = new GameObject[100];
        // 100 slots are allocated, but only 0 to 17 receive paths. LoadBackTiles loads nothing
        // above 17.
        background_tiles_names = new string[100];
        // Index 0 is the highlight prefab, and it is what a GetResource(TILE) call without an
        // index returns.
        background_tiles_names[0] = "_game_art/background/green_tile_1/pf_highlight";
        background_tiles_names[1] = "_game_art/background/pf_back_tile_grass";
        background_tiles_names[2] = "_game_art/background/pf_backTileSand";
        background_tiles_names[3] = "_game_art/background/green_tile_1/pf_base_tile_1";
        background_tiles_names[4] = "_game_art/background/green_tile_1/pf_base_tile_2";
        background_tiles_names[5] = "_game_art/background/green_tile_1/pf_base_tile_3";
        background_tiles_names[6] = "_game_art/background/green_tile_1/pf_base_tile_4";
        background_tiles_names[7] = "_game_art/background/green_tile_1/pf_base_tile_5";
        background_tiles_names[8] = "_game_art/background/green_tile_1/pf_base_tile_6";
        background_tiles_names[9] = "_game_art/background/green_tile_1/pf_base_tile_7";
        background_tiles_names[10] = "_game_art/background/green_tile_1/pf_base_tile_8";
        background_tiles_names[11] = "_game_art/background/green_tile_1/pf_base_tile_9";
        background_tiles_names[12] = "_game_art/background/green_tile_1/pf_base_tile_10";
        background_tiles_names[13] = "_game_art/background/green_tile_1/pf_base_tile_11";
        background_tiles_names[14] = "_game_art/background/green_tile_1/pf_base_tile_12";
        background_tiles_names[15] = "_game_art/background/green_tile_1/pf_base_tile_13";
        background_tiles_names[16] = "_game_art/background/green_tile_1/pf_base_tile_14";
        background_tiles_names[17] = "_game_art/background/pf_broken_tile";

        // The block material arrays get 15 slots for indices 1 to 14 and start empty.
        // LoadBlockMaterials fills them later on demand, unlike the liquid and shadow materials
        // loaded just below.
        block_from_newborn = new Material[15];
        block_main = new Material[15];
        block_push = new Material[15];

        // Each liquid material triple is loaded here in three calls, for the up, main and push
        // variants, from that liquid's own Materials folder.
        bomb_liquid_from_newborn = (Material)Resources.Load("_game_art/blocks/bomb_liquid/Materials/mt_bomb_liquid_up_gC");
        bomb_liquid_main = (Material)Resources.Load("_game_art/blocks/bomb_liquid/Materials/mt_bomb_liquid_gC");
        bomb_liquid_push = (Material)Resources.Load("_game_art/blocks/bomb_liquid/Materials/mt_bomb_liquid_push_gC");

        bomb_liquid_2_from_newborn = (Material)Resources.Load("_game_art/blocks/bomb_liquid_2/Materials/mt_bomb_liquid_2_up_gC");
        bomb_liquid_2_main = (Material)Resources.Load("_game_art/blocks/bomb_liquid_2/Materials/mt_bomb_liquid_2_gC");
        bomb_liquid_2_push = (Material)Resources.Load("_game_art/blocks/bomb_liquid_2/Materials/mt_bomb_liquid_2_push_gC");

        chain_light_liquid_from_newborn = (Material)Resources.Load("_game_art/blocks/chain_light_liquid/Materials/mt_chain_light_liquid_up_gD");
        chain_light_liquid_main = (Material)Resources.Load("_game_art/blocks/chain_light_liquid/Materials/mt_chain_light_liquid_gD");
        chain_light_liquid_push = (Material)Resources.Load("_game_art/blocks/chain_light_liquid/Materials/mt_chain_light_liquid_push_gD");

        chain_light_liquid_2_from_newborn = (Material)Resources.Load("_game_art/blocks/chain_light_liquid_2/Materials/mt_chain_light_liquid_2_up_gD");
        chain_light_liquid_2_main = (Material)Resources.Load("_game_art/blocks/chain_light_liquid_2/Materials/mt_chain_light_liquid_2_gD");
        chain_light_liquid_2_push = (Material)Resources.Load("_game_art/blocks/chain_light_liquid_2/Materials/mt_chain_light_liquid_2_push_gD");

        rainbow_liquid_from_newborn = (Material)Resources.Load("_game_art/blocks/rainbow_liquid/Materials/mt_rainbow_liquid_up_gE");
        rainbow_liquid_main = (Material)Resources.Load("_game_art/blocks/rainbow_liquid/Materials/mt_rainbow_liquid_gE");
        rainbow_liquid_push = (Material)Resources.Load("_game_art/blocks/rainbow_liquid/Materials/mt_rainbow_liquid_push_gE");
        //Blocks
        bomb_shadow_from_newborn = (Material)Resources.Load("_game_art/blocks/chain_light/Materials_shadow/mt_chain_light_up_shadow");
        bomb_shadow_main = (Material)Resources.Load("_game_art/blocks/chain_light/Materials_shadow/mt_chain_light_shadow");
        bomb_shadow_push = (Material)Resources.Load("_game_art/blocks/chain_light/Materials_shadow/mt_chain_light_push_shadow");
        rainbow_shadow_from_newborn = (Material)Resources.Load("_game_art/blocks/rainbow/Materials_shadow/mt_rainbow_up_shadow");
        rainbow_shadow_main = (Material)Resources.Load("_game_art/blocks/rainbow/Materials_shadow/mt_rainbow_shadow");
        rainbow_shadow_push = (Material)Resources.Load("_game_art/blocks/rainbow/Materials_shadow/mt_rainbow_push_shadow");

        // The block tables get 160 slots, with paths spread from 1 to 134. Indices 2 to 14, 108,
        // and 135 upward get no path and stay null.
        boxes = new GameObject[160];
        boxes_names = new string[160];
        boxes_names[1] = "_game_art/blocks/common/prefabs/pf_block";
        boxes_names[15] = "_game_art/blocks/stone/pf_stone";
        boxes_names[16] = "_game_art/blocks/chest/chest/pf_chest";
        boxes_names[17] = "_game_art/blocks/metal_block/pf_metal_block";
        // Indices 18 and 20 name the same door path. Each has its own cache slot, so LoadBlock
        // calls Resources.Load once for each of them.
        boxes_names[18] = "_game_art/blocks/door/new_pf/pf_door";
        boxes_names[19] = "_game_art/blocks/door/new_pf/pf_door_open_with_key_1";
        boxes_names[20] = "_game_art/blocks/door/new_pf/pf_door";
        boxes_names[21] = "_game_art/blocks/door/pf_door_open_with_maps";
        boxes_names[22] = "_game_art/items/keys/pf_key_2";
        boxes_names[23] = "_game_art/items/map_pieces/pf_map_pieces_1";
        boxes_names[24] = "_game_art/items/map_pieces/pf_map_pieces_2";
        boxes_names[25] = "_game_art/items/map_pieces/pf_map_pieces_3";
        boxes_names[26] = "_game_art/items/map_pieces/pf_map_pieces_4";
        boxes_names[27] = "_game_art/blocks/chest/hay/pf_hay_1";
        boxes_names[28] = "_game_art/blocks/chest/hay/pf_hay_2";
        boxes_names[29] = "_game_art/blocks/chest/hay/pf_hay_1_pitchfork";
        boxes_names[30] = "_game_art/blocks/chest/hay/pf_hay_2_pitchfork";
        boxes_names[31] = "_game_art/blocks/chest/case/pf_case_1";
        boxes_names[32] = "_game_art/blocks/chest/case/pf_case_2";
        boxes_names[33] = "_game_art/blocks/chest/basket/pf_basket_1";
        boxes_names[34] = "_game_art/blocks/chest/basket/pf_basket_2";
        boxes_names[35] = "_game_art/blocks/chest/barrel2/pf_barrel2";
        boxes_names[36] = "_game_art/blocks/chest/barrel2_2/pf_barrel2_2";
        boxes_names[37] = "_game_art/blocks/chest/box_vegetables/pf_box_vegetables";
        boxes_names[38] = "_game_art/blocks/chest/box_vegetables_2/pf_box_vegetables_2";
        boxes_names[39] = "_game_art/blocks/chest/case2/pf_case2";
        boxes_names[40] = "_game_art/blocks/chest/case2_2/pf_case2_2";
        boxes_names[41] = "_game_art/blocks/chest/firewood/pf_firewood";
        boxes_names[42] = "_game_art/blocks/chest/firewood_2/pf_firewood_2";
        boxes_names[43] = "_game_art/blocks/chest/lumber_1/pf_lumber_1";
        boxes_names[44] = "_game_art/blocks/chest/lumber_2/pf_lumber_2";
        boxes_names[45] = "_game_art/items/coine_1/pf_coine_1";
        boxes_names[46] = "_game_art/items/coine_2/pf_coine_2";
        boxes_names[47] = "_game_art/items/coine_3/pf_coine_3";
        boxes_names[48] = "_game_art/items/jewel_1/pf_jewel_1";
        boxes_names[49] = "_game_art/items/jewel_2/pf_jewel_2";
        boxes_names[50] = "_game_art/items/jewel_3/pf_jewel_3";
        boxes_names[51] = "_game_art/items/jewel_4/pf_jewel_4";
        boxes_names[52] = "_game_art/blocks/door/new_pf/pf_door_open_with_key_2";
        boxes_names[53] = "_game_art/blocks/door/new_pf/pf_door_open_with_key_3";
        boxes_names[54] = "_game_art/items/keys/pf_key_3";
        boxes_names[55] = "_game_art/items/keys/pf_key_4";
        boxes_names[56] = "_game_art/blocks/stone/fence_4/pf_fence_4";
        boxes_names[57] = "_game_art/blocks/stone/fence_5/pf_fence_5";
        boxes_names[58] = "_game_art/blocks/stone/fence_6/pf_fence_6";
        boxes_names[59] = "_game_art/blocks/stone/fence_7/pf_fence_7";
        boxes_names[60] = "_game_art/blocks/stone/fence_8/pf_fence_8";
        boxes_names[61] = "_game_art/blocks/stone/fence_9/pf_fence_9";
        boxes_names[62] = "_game_art/blocks/stone/fence_10/pf_fence_10";
        boxes_names[63] = "_game_art/blocks/stone/fence_11/pf_fence_11";
        boxes_names[64] = "_game_art/blocks/chest/goc_1/pf_goc_1";
        boxes_names[65] = "_game_art/blocks/chest/goc_2/pf_goc_2";
        boxes_names[66] = "_game_art/blocks/chest/goc_3/pf_goc_3";
        boxes_names[67] = "_game_art/blocks/chest/goc_4/pf_goc_4";
        boxes_names[68] = "_game_art/blocks/chest/goc_5/pf_goc_5";
        boxes_names[69] = "_game_art/blocks/chest/goc_6/pf_goc_6";
        boxes_names[70] = "_game_art/blocks/chest/goc_7/pf_goc_7";
        boxes_names[71] = "_game_art/blocks/chest/goc_8/pf_goc_8";
        boxes_names[72] = "_game_art/blocks/chest/goc_9/pf_goc_9";
        boxes_names[73] = "_game_art/blocks/chest/goc_10/pf_goc_10";
        boxes_names[74] = "_game_art/blocks/chest/goc_11/pf_goc_11";
        boxes_names[75] = "_game_art/blocks/chest/goc_12/pf_goc_12";
        boxes_names[76] = "_game_art/blocks/chest/goc_13/pf_goc_13";
        boxes_names[77] = "_game_art/blocks/chest/goc_14/pf_goc_14";
        boxes_names[78] = "_game_art/blocks/chest/goc_15/pf_goc_15";
        boxes_names[79] = "_game_art/blocks/chest/goc_16/pf_goc_16";
        boxes_names[80] = "_game_art/blocks/chest/goc_17/pf_goc_17";
        boxes_names[81] = "_game_art/blocks/chest/goc_18/pf_goc_18";
        boxes_names[82] = "_game_art/blocks/chest/goc_19/pf_goc_19";
        boxes_names[83] = "_game_art/blocks/chest/goc_20/pf_goc_20";
        boxes_names[84] = "_game_art/blocks/chest/goc_21/pf_goc_21";
        boxes_names[85] = "_game_art/blocks/chest/goc_22/pf_goc_22";
        boxes_names[86] = "_game_art/blocks/chest/goc_23/pf_goc_23";
        boxes_names[87] = "_game_art/blocks/chest/goc_24/pf_goc_24";
        boxes_names[88] = "_game_art/blocks/chest/goc_25/pf_goc_25";
        boxes_names[89] = "_game_art/blocks/chest/goc_26/pf_goc_26";
        boxes_names[90] = "_game_art/blocks/chest/goc_27/pf_goc_27";
        boxes_names[91] = "_game_art/blocks/chest/goc_28/pf_goc_28";
        boxes_names[92] = "_game_art/blocks/chest/goc_29/pf_goc_29";
        boxes_names[93] = "_game_art/blocks/chest/goc_30/pf_goc_30";
        boxes_names[94] = "_game_art/blocks/chest/goc_31/pf_goc_31";
        boxes_names[95] = "_game_art/blocks/chest/goc_32/pf_goc_32";
        boxes_names[96] = "_game_art/blocks/chest/goc_33/pf_goc_33";
        boxes_names[97] = "_game_art/blocks/chest/goc_34/pf_goc_34";
        boxes_names[98] = "_game_art/blocks/chest/goc_35/pf_goc_35";
        boxes_names[99] = "_game_art/blocks/chest/goc_36/pf_goc_36";
        boxes_names[100] = "_game_art/blocks/chest/goc_37/pf_goc_37";
        boxes_names[101] = "_game_art/blocks/chest/goc_38/pf_goc_38";
        boxes_names[102] = "_game_art/blocks/chest/goc_39/pf_goc_39";
        boxes_names[103] = "_game_art/blocks/chest/goc_40/pf_goc_40";
        boxes_names[104] = "_game_art/blocks/metal_block/pf_metal_block_1";
        boxes_names[105] = "_game_art/blocks/metal_block/pf_metal_block_2";
        boxes_names[106] = "_game_art/blocks/metal_block/pf_metal_block_3";
        boxes_names[107] = "_game_art/items/keys/pf_key_1";
        boxes_names[109] = "_game_art/blocks/stone/pf_stone_2";
        boxes_names[110] = "_game_art/blocks/stone/pf_stone_3";
        boxes_names[111] = "_game_art/blocks/chest/nonamed/pf_nonamed";
        boxes_names[112] = "_game_art/blocks/chest/nonamed_2/pf_nonamed_2";
        boxes_names[113] = "_game_art/items/apple/pf_apple_1";
        boxes_names[114] = "_game_art/items/apple/pf_apple_2";
        boxes_names[115] = "_game_art/items/carrot/pf_carrot";
        boxes_names[116] = "_game_art/items/chocolate/pf_chocolate";
        boxes_names[117] = "_game_art/items/mail/pf_mail";
        boxes_names[118] = "_game_art/blocks/stone/fence_4_2/pf_fence_4_2";
        boxes_names[119] = "_game_art/blocks/stone/fence_5_2/pf_fence_5_2";
        boxes_names[120] = "_game_art/blocks/stone/fence_6_2/pf_fence_6_2";
        boxes_names[121] = "_game_art/blocks/stone/fence_7_2/pf_fence_7_2";
        boxes_names[122] = "_game_art/blocks/stone/fence_8_2/pf_fence_8_2";
        boxes_names[123] = "_game_art/blocks/stone/fence_9_2/pf_fence_9_2";
        boxes_names[124] = "_game_art/blocks/stone/fence_10_2/pf_fence_10_2";
        boxes_names[125] = "_game_art/blocks/stone/fence_11_2/pf_fence_11_2";
        boxes_names[126] = "_game_art/items/artefact/pf_artefact";
        boxes_names[127] = "_game_art/blocks/door/new_pf/pf_secret_door";
        boxes_names[128] = "_game_art/blocks/chest/_ice/pf_ice_1";
        boxes_names[129] = "_game_art/blocks/chest/_ice/pf_ice_2";
        boxes_names[130] = "_game_art/blocks/chest/_ice/pf_ice_3";
        boxes_names[131] = "_game_art/blocks/chest/_ice/pf_ice_4";
        boxes_names[132] = "_game_art/blocks/chest/_ice/pf_ice_5";
        boxes_names[133] = "_game_art/blocks/chest/_ice/pf_ice_6";
        boxes_names[134] = "_game_art/blocks/chest/_ice/pf_ice_7";

        // Seven slots, 0 to 6, one for each path below. LoadIceBlock's guard goes up to 7.
        ice_blocks = new GameObject[7];
        ice_block_names = new string[7];
        ice_block_names[0] = "_game_art/blocks/block_ice/1";
        ice_block_names[1] = "_game_art/blocks/block_ice/2";
        ice_block_names[2] = "_game_art/blocks/block_ice/3";
        ice_block_names[3] = "_game_art/blocks/block_ice/4";
        ice_block_names[4] = "_game_art/blocks/block_ice/5";
        ice_block_names[5] = "_game_art/blocks/block_ice/6";
        ice_block_names[6] = "_game_art/blocks/block_ice/7";

        // The decoration tables get 180 slots. Paths are assigned at 1 to 66, 74 to 138 and 144 to
        // 168, and every other index stays null.
        flowers = new GameObject[180];
        flowers_names = new string[180];
        flowers_names[1] = "_game_art/environment/flower/pf_flower";
        flowers_names[2] = "_game_art/environment/sunflower/pf_sunflower";
        flowers_names[3] = "_game_art/environment/grass/pf_grass";
        flowers_names[4] = "_game_art/environment/grass/pf_grass_2";
        flowers_names[5] = "_game_art/environment/tree_1/pf_tree_1";
        flowers_names[6] = "_game_art/environment/butterfly/pf_butterfly_1";
        flowers_names[7] = "_game_art/environment/oil/pf_oil_1";
        flowers_names[8] = "_game_art/environment/oil/pf_oil_2";
        flowers_names[9] = "_game_art/environment/oil/pf_oil_3";
        flowers_names[10] = "_game_art/environment/oil/pf_oil_4";
        flowers_names[11] = "_game_art/environment/flowers_on_tile/pf_flowers_on_tile";
        flowers_names[12] = "_game_art/environment/flowers/broom/pf_broom";
        flowers_names[13] = "_game_art/environment/flowers/broom_2/pf_broom_2";
        flowers_names[14] = "_game_art/environment/flowers/bucket/pf_bucket";
        flowers_names[15] = "_game_art/environment/flowers/bucket_2/pf_bucket_2";
        flowers_names[16] = "_game_art/environment/flowers/stump/pf_stump";
        flowers_names[17] = "_game_art/environment/flowers/stump_2/pf_stump_2";
        flowers_names[18] = "_game_art/environment/flowers/bush/pf_bush";
        flowers_names[19] = "_game_art/environment/flowers/bush_2/pf_bush_2";
        flowers_names[20] = "_game_art/environment/flowers/cabin/pf_cabin";
        flowers_names[21] = "_game_art/environment/flowers/cabin_2/pf_cabin_2";
        flowers_names[22] = "_game_art/environment/flowers/chuck/pf_chuck";
        flowers_names[23] = "_game_art/environment/flowers/chuck_2/pf_chuck_2";
        flowers_names[24] = "_game_art/environment/flowers/fishing_rod/pf_fishing_rod";
        flowers_names[25] = "_game_art/environment/flowers/fishing_rod_2/pf_fishing_rod_2";
        flowers_names[26] = "_game_art/environment/flowers/flower2/pf_flower2";
        flowers_names[27] = "_game_art/environment/flowers/flower2_2/pf_flower2_2";
        flowers_names[28] = "_game_art/environment/flowers/paw/pf_paw";
        flowers_names[29] = "_game_art/environment/flowers/paw_2/pf_paw_2";
        flowers_names[30] = "_game_art/environment/flowers/scarecrow/pf_scarecrow";
        flowers_names[31] = "_game_art/environment/flowers/scarecrow_2/pf_scarecrow_2";
        flowers_names[32] = "_game_art/environment/flowers/shower/pf_shower";
        flowers_names[33] = "_game_art/environment/flowers/shower_2/pf_shower_2";
        flowers_names[34] = "_game_art/environment/flowers/stone2/pf_stone2";
        flowers_names[35] = "_game_art/environment/flowers/stone2_2/pf_stone2_2";
        flowers_names[36] = "_game_art/environment/flowers/corn/pf_corn";
        flowers_names[37] = "_game_art/environment/flowers/flower_1/pf_flower_1";
        flowers_names[38] = "_game_art/environment/flowers/flower_2/pf_flower_2";
        flowers_names[39] = "_game_art/environment/flowers/flower_3/pf_flower_3";
        flowers_names[40] = "_game_art/environment/flowers/flower_4/pf_flower_4";
        flowers_names[41] = "_game_art/environment/flowers/flower_5/pf_flower_5";
        flowers_names[42] = "_game_art/environment/flowers/flower_6/pf_flower_6";
        flowers_names[43] = "_game_art/environment/flowers/lily/pf_lily";
        flowers_names[44] = "_game_art/environment/flowers/cheek/pf_cheek";
        flowers_names[45] = "_game_art/environment/flowers/fence_1/pf_fence_1";
        flowers_names[46] = "_game_art/environment/flowers/fence_1_1/pf_fence_1_1";
        flowers_names[47] = "_game_art/environment/flowers/fence_2/pf_fence_2";
        flowers_names[48] = "_game_art/environment/flowers/fence_2_1/pf_fence_2_1";
        flowers_names[49] = "_game_art/environment/flowers/fence_3/pf_fence_3";
        flowers_names[50] = "_game_art/environment/flowers/fence_3_1/pf_fence_3_1";
        flowers_names[51] = "_game_art/environment/flowers/well/pf_well";
        flowers_names[52] = "_game_art/environment/flowers/wheelbarrow/pf_wheelbarrow";
        flowers_names[53] = "_game_art/environment/flowers/wheelbarrow_1/pf_wheelbarrow_1";
        flowers_names[54] = "_game_art/environment/flowers/bag_1/pf_bag_1";
        flowers_names[55] = "_game_art/environment/flowers/bag_2/pf_bag_2";
        flowers_names[56] = "_game_art/environment/flowers/bag_3/pf_bag_3";
        flowers_names[57] = "_game_art/environment/flowers/bag_4/pf_bag_4";
        flowers_names[58] = "_game_art/environment/flowers/bag_5/pf_bag_5";
        flowers_names[59] = "_game_art/environment/flowers/bench/pf_bench";
        flowers_names[60] = "_game_art/environment/flowers/pear_1/pf_pear_1";
        flowers_names[61] = "_game_art/environment/flowers/pear_2/pf_pear_2";
        flowers_names[62] = "_game_art/environment/flowers/pears/pf_pears";
        flowers_names[63] = "_game_art/environment/flowers/pumpkin/pf_pumpkin";
        flowers_names[64] = "_game_art/environment/flowers/pumpkin_2/pf_pumpkin_2";
        flowers_names[65] = "_game_art/environment/flowers/pumpkin_3/pf_pumpkin_3";
        flowers_names[66] = "_game_art/environment/flowers/rye/pf_rye";
        flowers_names[74] = "_game_art/environment/flowers/tractor_1/pf_tractor_1";
        flowers_names[75] = "_game_art/environment/flowers/tractor_2/pf_tractor_2";
        flowers_names[76] = "_game_art/environment/flowers/ded/pf_ded";
        flowers_names[77] = "_game_art/environment/flowers/milk/pf_milk";
        flowers_names[78] = "_game_art/environment/flowers/car/pf_car";
        flowers_names[79] = "_game_art/environment/flowers/hydrate/pf_hydrate";
        flowers_names[80] = "_game_art/environment/flowers/house/pf_house";
        flowers_names[81] = "_game_art/environment/flowers/gof_1/pf_gof_1";
        flowers_names[82] = "_game_art/environment/flowers/gof_2/pf_gof_2";
        flowers_names[83] = "_game_art/environment/flowers/gof_3/pf_gof_3";
        flowers_names[84] = "_game_art/environment/flowers/gof_4/pf_gof_4";
        flowers_names[85] = "_game_art/environment/flowers/gof_5/pf_gof_5";
        flowers_names[86] = "_game_art/environment/flowers/gof_6/pf_gof_6";
        flowers_names[87] = "_game_art/environment/flowers/gof_7/pf_gof_7";
        flowers_names[88] = "_game_art/environment/flowers/gof_8/pf_gof_8";
        flowers_names[89] = "_game_art/environment/flowers/gof_9/pf_gof_9";
        flowers_names[90] = "_game_art/environment/flowers/gof_10/pf_gof_10";
        flowers_names[91] = "_game_art/environment/flowers/gof_11/pf_gof_11";
        flowers_names[92] = "_game_art/environment/flowers/gof_12/pf_gof_12";
        flowers_names[93] = "_game_art/environment/flowers/gof_13/pf_gof_13";
        flowers_names[94] = "_game_art/environment/flowers/gof_14/pf_gof_14";
        flowers_names[95] = "_game_art/environment/flowers/gof_15/pf_gof_15";
        flowers_names[96] = "_game_art/environment/flowers/gof_16/pf_gof_16";
        flowers_names[97] = "_game_art/environment/flowers/gof_17/pf_gof_17";
        flowers_names[98] = "_game_art/environment/flowers/gof_18/pf_gof_18";
        flowers_names[99] = "_game_art/environment/flowers/gof_19/pf_gof_19";
        flowers_names[100] = "_game_art/environment/flowers/gof_20/pf_gof_20";
        flowers_names[101] = "_game_art/environment/flowers/brand/pf_brand";
        flowers_names[102] = "_game_art/environment/flowers/cageB/pf_cageB";
        flowers_names[103] = "_game_art/environment/flowers/garbage/pf_garbage";
        flowers_names[104] = "_game_art/environment/flowers/linen/pf_linen";
        flowers_names[105] = "_game_art/environment/flowers/mantel_piece/pf_mantelpiece";
        flowers_names[106] = "_game_art/environment/flowers/mushroom/pf_mushroom";
        flowers_names[107] = "_game_art/environment/flowers/mushroom_1/pf_mushroom_1";
        flowers_names[108] = "_game_art/environment/flowers/mushroom_2/pf_mushroom_2";
        flowers_names[109] = "_game_art/environment/flowers/pan/pf_pan";
        flowers_names[110] = "_game_art/environment/flowers/pan_2/pf_pan_2";
        flowers_names[111] = "_game_art/environment/flowers/pointer/pf_pointer";
        flowers_names[112] = "_game_art/environment/flowers/rose/pf_rose";
        flowers_names[113] = "_game_art/environment/flowers/sacks/pf_sacks";
        flowers_names[114] = "_game_art/environment/flowers/spider/pf_spider";
        flowers_names[115] = "_game_art/environment/flowers/trap/pf_trap";
        flowers_names[116] = "_game_art/environment/flowers/trap_2/pf_trap_2";
        flowers_names[117] = "_game_art/environment/flowers/chestB/pf_chestB";
        flowers_names[118] = "_game_art/environment/flowers/beehive/pf_beehive";
        flowers_names[119] = "_game_art/environment/flowers/beehive_2/pf_beehive_2";
        flowers_names[120] = "_game_art/environment/flowers/beehive_3/pf_beehive_3";
        flowers_names[121] = "_game_art/environment/flowers/bridge/pf_bridge";
        flowers_names[122] = "_game_art/environment/flowers/clutch/pf_clutch";
        flowers_names[123] = "_game_art/environment/flowers/detritus/pf_detritus";
        flowers_names[124] = "_game_art/environment/flowers/detritus_2/pf_detritus_2";
        flowers_names[125] = "_game_art/environment/flowers/detritus_3/pf_detritus_3";
        flowers_names[126] = "_game_art/environment/flowers/detritus_4/pf_detritus_4";
        flowers_names[127] = "_game_art/environment/flowers/gate/pf_gate";
        flowers_names[128] = "_game_art/environment/flowers/gate_2/pf_gate_2";
        flowers_names[129] = "_game_art/environment/flowers/house_1/pf_house_1";
        flowers_names[130] = "_game_art/environment/flowers/house_2/pf_house_2";
        flowers_names[131] = "_game_art/environment/flowers/light/pf_light";
        flowers_names[132] = "_game_art/environment/flowers/light_2/pf_light_2";
        flowers_names[133] = "_game_art/environment/flowers/light_3/pf_light_3";
        flowers_names[134] = "_game_art/environment/flowers/log/pf_log";
        flowers_names[135] = "_game_art/environment/flowers/mushroom_3/pf_mushroom_3";
        flowers_names[136] = "_game_art/environment/flowers/mushroom_4/pf_mushroom_4";
        flowers_names[137] = "_game_art/environment/flowers/mushroom_5/pf_mushroom_5";
        flowers_names[138] = "_game_art/environment/flowers/plant/pf_plant";
        flowers_names[144] = "_game_art/environment/flowers/ball/pf_ball";
        flowers_names[145] = "_game_art/environment/flowers/barbecue/pf_barbecue";
        flowers_names[146] = "_game_art/environment/flowers/basket_ball/pf_basket_ball";
        // Index 147 repeats the bridge path from index 121, and index 165 uses the same artefact
        // path as block index 126. Each slot is filled by its own load call.
        flowers_names[147] = "_game_art/environment/flowers/bridge/pf_bridge";
        flowers_names[148] = "_game_art/environment/flowers/cabin_3/pf_cabin_3";
        flowers_names[149] = "_game_art/environment/flowers/flowers/pf_flowers";
        flowers_names[150] = "_game_art/environment/flowers/flowers_2/pf_flowers_2";
        flowers_names[151] = "_game_art/environment/flowers/flowers_3/pf_flowers_3";
        flowers_names[152] = "_game_art/environment/flowers/horsehide/pf_horsehide";
        flowers_names[153] = "_game_art/environment/butterfly/pf_butterfly_2";
        flowers_names[154] = "_game_art/environment/butterfly/pf_butterfly_3";
        flowers_names[155] = "_game_art/environment/butterfly/pf_butterfly_4";
        flowers_names[156] = "_game_art/environment/butterfly/pf_butterfly_5";
        flowers_names[157] = "_game_art/environment/butterfly/pf_butterfly_6";
        flowers_names[158] = "_game_art/environment/grassB/pf_grassB";
        flowers_names[159] = "_game_art/environment/grassB/pf_grassB_no_anim";
        flowers_names[160] = "_game_art/environment/rye/pf_rye_animated";
        flowers_names[161] = "_game_art/environment/rye/pf_rye_static";
        flowers_names[162] = "_game_art/environment/sunflower/pf_flower_static";
        flowers_names[163] = "_game_art/environment/flowers_on_tile/pf_flowers_on_tile_2";
        flowers_names[164] = "_game_art/environment/flowers_on_tile/pf_flowers_on_tile_3";
        flowers_names[165] = "_game_art/items/artefact/pf_artefact";
        flowers_names[166] = "_game_art/blocks/hole/pf_hole_1";
        flowers_names[167] = "_game_art/blocks/hole/pf_hole_2";
        flowers_names[168] = "_game_art/blocks/hole/pf_hole_3";
    }

    /// <summary>
    /// Drops the cached references in every array cache, the prefab arrays and the three block
    /// material arrays, then forces a garbage collection. The arrays and their path tables remain,
    /// so the next request for any slot loads it again. The single prefab fields, the liquid and
    /// shadow materials and the sound prefab are not changed.
    /// </summary>
    public static void UnloadAll()
    {
        // Each array is tested for null first, so UnloadAll can be called before LoadResourses
        // without a NullReferenceException on the loop.
        if (background_tiles != null)
        {
            for (int i = 0; i < background_tiles.Length; i++)
            {
                if (background_tiles[i] != null)
                {
                    background_tiles[i] = null;
                }
            }
        }

        if (boxes != null)
        {
            for (int i = 0; i < boxes.Length; i++)
            {
                if (boxes[i] != null)
                {
                    boxes[i] = null;
                }
            }
        }

        if (ice_blocks != null)
        {
            for (int i = 0; i < ice_blocks.Length; i++)
            {
                if (ice_blocks[i] != null)
                {
                    ice_blocks[i] = null;
                }
            }
        }


        if (characters != null)
        {
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i] != null)
                {
                    characters[i] = null;
                }
            }
        }

        if (flowers != null)
        {
            for (int i = 0; i < flowers.Length; i++)
            {
                if (flowers[i] != null)
                {
                    flowers[i] = null;
                }
            }
        }

        if (sky_boxes != null)
        {
            for (int i = 0; i < sky_boxes.Length; i++)
            {
                if (sky_boxes[i] != null)
                {
                    sky_boxes[i] = null;
                }
            }
        }

        // Clearing block_from_newborn is what lets LoadBlockMaterials reload an index, because its
        // cache check looks only at that array.
        if (block_from_newborn != null)
        {
            for (int i = 0; i < block_from_newborn.Length; i++)
            {
                if (block_from_newborn[i] != null)
                {
                    block_from_newborn[i] = null;
                }
            }
        }

        if (block_main != null)
        {
            for (int i = 0; i < block_main.Length; i++)
            {
                if (block_main[i] != null)
                {
                    block_main[i] = null;
                }
            }
        }

        if (block_push != null)
        {
            for (int i = 0; i < block_push.Length; i++)
            {
                if (block_push[i] != null)
                {
                    block_push[i] = null;
                }
            }
        }
        // Forces a full managed garbage collection right away, so objects left unreferenced by the
        // loops above can be reclaimed now instead of at the runtime's next scheduled collection.
        System.GC.Collect();
    }
}

/*
 * Loads one level from an XML text asset into the state of `Level`: grids, lighting and fog, sky
 * and weather objects, dialogs, magic-bottle settings and artefact-derived weapon values. It also
 * holds the scripted "nexus" sequences that run on particular pack/level pairs. `LoadLevelFromXml`
 * must run first. It fills the maps, calls `ResetLevel`, and arms `check_nexus_spawn_chest`
 * through `CheckNexusSpawnChest`. `UpdateCheckNexusSpawnChest` and `CheckGirlPassForBlock` then
 * react to the hero reaching spawn points and clear their own flags when done. The sequences are
 * chained with `Invoke` by method name and with delayed coroutines. Magic is fired by mimicking
 * player input: the shared `selected_magic` and `mouse_point` are set, then `ApplyMagic` is
 * called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class Level : BaseObj
{
    /// <summary>
    /// Returns false only when deserialization yields null, leaving the previous level state
    /// untouched. Otherwise it applies every setting below and returns true. The order matters: the
    /// maps must exist before `ResetLevel`, and `ChangeEnvironmentStart` runs last, after every
    /// environment field is filled.
    /// </summary>
    public bool LoadLevelFromXml(TextAsset some_text)
    {
        // Cancels coroutines still waiting on this component, such as delayed `NexusMagicBomb` or
        // `NexusLightning` calls, so they cannot fire into the newly loaded level.
        StopAllCoroutines();

        SomeInfo t_info = new SomeInfo();
        // `unxmlMe` takes a template instance plus the asset and returns an object that is cast
        // back to `SomeInfo`. The null check below is the only failure path of this method.
        t_info = (SomeInfo)(xmlDo.unxmlMe(t_info, some_text));
        if (t_info == null)
        {
            return false;
        }

        level_size_x = t_info.levelsize_x;
        level_size_y = t_info.levelsize_y;
        newborn_count = t_info.blocks_per_turn;
        block_on_level_to_start_decreasing = t_info.block_on_level_to_start_decreasing_blocks_per_turn;
        // The spawn count per turn starts at `blocks_per_turn`, except on pack 2 level 1, where it
        // starts at 0.
        curr_newborn_count = newborn_count;
        if (pack_num == 2 && level_num == 1)
        {
            curr_newborn_count = 0;
        }

        FindMouseCursor();
        if (mouse_cursor != null)
        {
            // A low and a high scroll limit both equal to 1 is treated as a level without
            // scrolling, so the cursor's scroll pointers are hidden. This part is skipped entirely
            // when no mouse cursor was found.
            if (t_info.level_scroll_limit_low == 1 && t_info.level_scroll_limit_high == 1)
            {
                show_scroll_pointers = false;
                mouse_cursor.can_scroll_top_show = false;
                mouse_cursor.can_scroll_bottom_show = false;
            }
            else
            {
                show_scroll_pointers = true;
                mouse_cursor.can_scroll_top_show = true;
                mouse_cursor.can_scroll_bottom_show = true;
            }
        }

        // The same test is repeated outside the cursor check so that `mms` and the camera are
        // configured even without a cursor. Only the scrolling case copies the limits, so a
        // non-scrolling level keeps whatever `topscroll_limit` and `bottomscroll_limit` held
        // before.
        if (t_info.level_scroll_limit_low == 1 && t_info.level_scroll_limit_high == 1)
        {
            mms.bottom_scrolling_enabled = false;
            mms.top_scrolling_enabled = false;
            // `DontRequireReceiver` means no error is raised when no component on the camera
            // object implements `SetScrollable`.
            Camera.main.gameObject.SendMessage("SetScrollable", false, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            mms.bottom_scrolling_enabled = true;
            mms.top_scrolling_enabled = true;
            Camera.main.gameObject.SendMessage("SetScrollable", true, SendMessageOptions.DontRequireReceiver);
            mms.level_start_scroll_limit = t_info.level_scroll_limit_low;
            mms.level_end_scroll_limit = t_info.level_scroll_limit_high;

            topscroll_limit = t_info.level_scroll_limit_low;
            bottomscroll_limit = t_info.level_scroll_limit_high;
        }
       

        //set colors
        light_color = t_info.light_color;
        light_color_2 = t_info.light_color_2;
        // Each `*_current` field starts at the first value. The second values, change and pingpong
        // flags and times copied below are stored next to them for later transitions.
        light_color_current = light_color;
        // Ambient light is set through the player's brightness option rather than written straight
        // from `light_color`.
        SetAmbientLight(InsertHighScore.GetOptionsBrightnessValue());

        //without fog if HIGH graphics not supported (Mac)
        if (SceneManager.s_mac_version || !GameSettings.FlagHQ)
        {
            RenderSettings.fog = false;
        }
        else
        {
            RenderSettings.fog = true;
            if (InsertHighScore.GetBugFlag_TurnOffFog() == 1)
                RenderSettings.fog = false;
        }
        RenderSettings.fogColor = t_info.fog_color;
        fog_color = t_info.fog_color;
        fog_color_current = fog_color;
        RenderSettings.fogDensity = t_info.fog_density;
        fog_density = t_info.fog_density;
        fog_density_current = fog_density;
        fog_color_2 = t_info.fog_color_2;
        fog_density_2 = t_info.fog_density_2;

        sunlight_color = t_info.sunlight_color;
        sunlight_color_current = t_info.sunlight_color;
        sunlight_intensity = t_info.sunlight_intensity;
        sunlight_intensity_current = sunlight_intensity;
        // The main directional light gets the first sunlight colour and intensity immediately. The
        // second values are only stored.
        maine_base_direct_light.color = sunlight_color;
        maine_base_direct_light.intensity = sunlight_intensity;
        sunlight_color_2 = t_info.sunlight_color_2;
        sunlight_intensity_2 = t_info.sunlight_intensity_2;

        fog_color_change = t_info.fog_color_change;
        fog_color_pingpong = t_info.fog_color_pingpong;
        fog_density_change = t_info.fog_density_change;
        fog_density_pingpong = t_info.fog_density_pingpong;

        light_color_change = t_info.light_color_change;
        light_color_pingpong = t_info.light_color_pingpong;

        sunlight_color_change = t_info.sunlight_color_change;
        sunlight_color_pingpong = t_info.sunlight_color_pingpong;
        sunlight_intensity_change = t_info.sunlight_intensity_change;
        sunlight_intensity_pingpong = t_info.sunlight_intensity_pingpong;

        light_color_time = t_info.light_color_time;
        fog_color_time = t_info.fog_color_time;
        fog_density_time = t_info.fog_density_time;
        sunlight_color_time = t_info.sunlight_color_time;
        sunlight_intensity_time = t_info.sunlight_intensity_time;

        mouse_light_color = t_info.mouse_light_color;
        mouse_light_color_2 = t_info.mouse_light_color_2;
        mouse_light_color_change = t_info.mouse_light_color_change;
        mouse_light_color_pingpong = t_info.mouse_light_color_pingpong;
        mouse_light_color_time = t_info.mouse_light_color_time;

        mouse_light_intensity = t_info.mouse_light_intensity;
        mouse_light_intensity_2 = t_info.mouse_light_intensity_2;
        mouse_light_intensity_change = t_info.mouse_light_intensity_change;
        mouse_light_intensity_pingpong = t_info.mouse_light_intensity_pingpong;
        mouse_light_intensity_time = t_info.mouse_light_intensity_time;

        // The mouse light likewise starts at its first colour and intensity.
        mouse_light.color = mouse_light_color;
        mouse_light.intensity = mouse_light_intensity;

        // Each grid is level_size_x by level_size_y. The XML arrays are flat with x varying
        // fastest, so cell (i, j) is at i + level_size_x * j. For example, with level_size_x = 30,
        // cell (2, 1) reads index 32. Every flat array needs at least level_size_x * level_size_y
        // entries, or indexing throws.
        background_map = new int[level_size_x, level_size_y];
        blocks_map = new int[level_size_x, level_size_y];
        second_blocks_map = new int[level_size_x, level_size_y];
        crosses_map = new int[level_size_x, level_size_y];
        nospawn_map = new int[level_size_x, level_size_y];

        for (int i = 0; i < level_size_x; i++)
        {
            for (int j = 0; j < level_size_y; j++)
            {
                background_map[i, j] = t_info.back[i + level_size_x * j];
                blocks_map[i, j] = t_info.level1[i + level_size_x * j];
                second_blocks_map[i, j] = t_info.level2[i + level_size_x * j];
                crosses_map[i, j] = t_info.crosses[i + level_size_x * j];
                nospawn_map[i, j] = t_info.nospawns[i + level_size_x * j];
            }
        }
        // Slot 0 stays 0 and slots 1 to 14 take block_chances[0] to [13]. `all_chance` is their
        // sum; for example, chances of 5 and 15 with the rest 0 give 20.
        box_appear_chances = new int[15];
        all_chance = 0;
        for (int i = 1; i < 15; i++)
        {
            box_appear_chances[i] = t_info.block_chances[i - 1];
            all_chance += box_appear_chances[i];
        }
        LoadFindingArtefacts();

        // Runs only once the maps and chances are in place. The coin and gem block arrays walked
        // below are cleared at the end of this method.
        ResetLevel(true);

        // Any flower parent from a previous level is destroyed, and a fresh empty one is created
        // before the flowers of this level are made.
        if (flowers_parent != null)
            Destroy(flowers_parent);
        flowers_parent = new GameObject("FlowersParent");

        //flowers
        for (int i = 0; i < t_info.Flowers.Length; i++)
        {
            CreateFlower(t_info.Flowers[i].myX, t_info.Flowers[i].myY, t_info.Flowers[i].myType);
        }

        //coins and gems count
        int[] t_coins_and_gems_count;
        // Count layout: indices 0 to 2 are the three coin kinds and index 3 is the coin total;
        // indices 4 to 7 are the four gem kinds and index 8 is the gem total. Both totals are
        // recomputed here from the individual counts.
        GetCountCoinsAndGems(out t_coins_and_gems_count);
        for (int i = 0; i < 9; i++)
        {
            coins_and_gems_count_on_level[i] = t_coins_and_gems_count[i];
        }
        coins_and_gems_count_on_level[3] = coins_and_gems_count_on_level[0] + coins_and_gems_count_on_level[1] + coins_and_gems_count_on_level[2];
        coins_and_gems_count_on_level[8] = coins_and_gems_count_on_level[4] + coins_and_gems_count_on_level[5] + coins_and_gems_count_on_level[6] + coins_and_gems_count_on_level[7];

        //hide founded hidden coins and gems
        InsertHighScore.GetFoundedCoinsOnLevel(pack_num, level_num, out t_coins_and_gems_count[0], out t_coins_and_gems_count[1], out t_coins_and_gems_count[2]);
        InsertHighScore.GetFoundedGemsOnLevel(pack_num, level_num, out t_coins_and_gems_count[4], out t_coins_and_gems_count[5], out t_coins_and_gems_count[6], out t_coins_and_gems_count[7]);

        // For each kind found n times, up to n matching blocks lose that item. A block showing it
        // is marked `NeedDelete`, and a block hiding it as a bonus gets `hidden_bonus_type` 0.
        // Coin kinds map to types 63 to 65 (63 + i) and gem kinds to 66 to 69 (66 + i - 4). For
        // example, a found count of 2 at i = 1 strips the first two blocks carrying type 64.
        for (int i = 0; i < t_coins_and_gems_count.Length; i++)
        {
            if (t_coins_and_gems_count[i] > 0)
            {
                int t_count_to_remove = t_coins_and_gems_count[i];

                if (i < 3)
                {
                    foreach (Block blk in coins_block_array)
                    {
                        if (blk.object_type == 63 + i)
                        {
                            blk.NeedDelete = true;
                            t_count_to_remove--;
                        }
                        else if (blk.hidden_bonus_type == 63 + i)
                        {
                            blk.hidden_bonus_type = 0;
                            t_count_to_remove--;
                        }

                        if (t_count_to_remove <= 0)
                            break;
                    }
                }
                if (i > 3 && i < 9)
                {
                    foreach (Block blk in gems_block_array)
                    {
                        if (blk.object_type == 66 + i - 4)
                        {
                            blk.NeedDelete = true;
                            t_count_to_remove--;
                        }

                        if (blk.hidden_bonus_type == 66 + i - 4)
                        {
                            blk.hidden_bonus_type = 0;
                            t_count_to_remove--;
                        }
                        if (t_count_to_remove <= 0)
                            break;
                    }
                }
            }
        }
        // Both arrays are emptied once used. `CalcSecretItems` runs half a second later by name.
        coins_block_array.Clear();
        gems_block_array.Clear();
        Invoke("CalcSecretItems", 0.5f);

        //dialogs
        dialogs = new List<DialogData>();
        for (int i = 0; i < t_info.Dialogues.Length; i++)
		{
            DialogData t_dialog = new DialogData();
            t_dialog.position.column = (int)t_info.Dialogues[i].dialogue_x;
            t_dialog.position.row = (int)t_info.Dialogues[i].dialogue_y;
            t_dialog.number = t_info.Dialogues[i].dialogue_number;
            t_dialog.logic_num = t_info.Dialogues[i].logic_num;
            dialogs.Add(t_dialog);
		}
        // When a START_NEXUS dialog exists and dialog checking is on, the static
        // `Character.add_time_for_block` takes that character's pre-dialog pause.
        if (check_dialog_if_exist && IsDialogExist(DilaogLogic.START_NEXUS))
        {
            Character.add_time_for_block = check_dialog_character.pause_before_dialog;
        }
        //check spawn
        CheckNexusSpawnChest();

        //sky box
        if (sky_box_1 != null)
        {
            Destroy(sky_box_1);
        }
        if (sky_box_2 != null)
        {
            Destroy(sky_box_2);
        }
        if (sky_box_3 != null)
        {
            Destroy(sky_box_3);
        }
        if (sky_box_4 != null)
        {
            Destroy(sky_box_4);
        }

        if (t_info.sky > 0)
        {
            if (sky_box_1 != null)
            {
                Destroy(sky_box_1);
            }
            // Without the HQ setting, sky indices 10 and 30 are skipped, so that level has no sky
            // object.
            if (GameSettings.FlagHQ || (!GameSettings.FlagHQ && t_info.sky != 10 && t_info.sky != 30))
            {

                sky_box_1 = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.SKYBOX, t_info.sky), Vector3.zero, Quaternion.identity);
                // Parented to the camera at local z 583 so it follows the camera. The instance is
                // then statically batched.
                sky_box_1.transform.parent = Camera.mainCamera.transform;
                sky_box_1.transform.localPosition = new Vector3(0, 0, 583);
                StaticBatchingUtility.Combine(sky_box_1);
            }
        }

        if (t_info.weather_effect_1 > 0)
        {
            if (sky_box_2 != null)
            {
                Destroy(sky_box_2);
            }
            sky_box_2 = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.SKYBOX, t_info.weather_effect_1), Vector3.zero, Quaternion.identity);
            sky_box_2.transform.parent = Camera.mainCamera.transform;
            sky_box_2.transform.localPosition = new Vector3(0, 0, 583);
            StaticBatchingUtility.Combine(sky_box_2);
        }
        
        if (t_info.weather_effect_2 > 0)
        {
            if (sky_box_3 != null)
            {
                Destroy(sky_box_3);
            }
            sky_box_3 = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.SKYBOX, t_info.weather_effect_2), Vector3.zero, Quaternion.identity);
            sky_box_3.transform.parent = Camera.mainCamera.transform;
            sky_box_3.transform.localPosition = new Vector3(0, 0, 583);
            StaticBatchingUtility.Combine(sky_box_3);
        }

        if (t_info.weather_effect_3 > 0)
        {
            if (sky_box_4 != null)
            {
                Destroy(sky_box_4);
            }
            // Unlike the other three, this object is left at the world origin and not parented to
            // the camera. Static batching is skipped for pack 7 levels 1 to 4 and pack 8 levels 1
            // to 6; `&&` binds tighter than `||`, so the condition groups exactly that way.
            sky_box_4 = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.SKYBOX, t_info.weather_effect_3), Vector3.zero, Quaternion.identity);

            if (pack_num == 7 && (level_num >= 1 && level_num <= 4) ||
                pack_num == 8 && (level_num >= 1 && level_num <= 6))
            {
            }
            else
            {
                StaticBatchingUtility.Combine(sky_box_4);
            }

            
        }

        mms.ResetScroll();
        if (mms.bottom_scrolling_enabled && mms.top_scrolling_enabled)
        {
            // When scrolling is on and the hero sits above 0.87 of viewport height (the top 13% of
            // the view), `ShowLevel` is set.
            if (Camera.mainCamera.WorldToViewportPoint(hero_script.transform.position).y > 0.87f)
            {
                mms.ShowLevel = true;
            }
        }

        // Fixed slot order for the eight bottles. The autofill order is clone, gift, chain,
        // teleport, bomb, earthquake, tile, impuls. The mana costs are recalculated right after.
        dirty_bottles[0] = t_info.bottle_dirty_1;
        dirty_bottles[1] = t_info.bottle_dirty_2;
        dirty_bottles[2] = t_info.bottle_dirty_3;
        dirty_bottles[3] = t_info.bottle_dirty_4;
        dirty_bottles[4] = t_info.bottle_dirty_5;
        dirty_bottles[5] = t_info.bottle_dirty_6;
        dirty_bottles[6] = t_info.bottle_dirty_7;
        dirty_bottles[7] = t_info.bottle_dirty_8;


        auto_fill_magic_bottles[0] = t_info.autofill_clone;
        auto_fill_magic_bottles[1] = t_info.autofill_gift;
        auto_fill_magic_bottles[2] = t_info.autofill_chain;
        auto_fill_magic_bottles[3] = t_info.autofill_teleport;
        auto_fill_magic_bottles[4] = t_info.autofill_bomb;
        auto_fill_magic_bottles[5] = t_info.autofill_earthquake;
        auto_fill_magic_bottles[6] = t_info.autofill_tile;
        auto_fill_magic_bottles[7] = t_info.autofill_impuls;

        GameLoop.SetMagicButtonManaCost();

        // Each value is raised only when the artefact is in use and its bonus flag is set: bomb
        // radius goes from 1 to 2, magic bomb from 1 to 2, dynamite from 2 to 3, rockets from 3 to
        // 6, teleport distance doubles, and impuls goes from 1 to 2.
        bomb_radius = CheckUseArtefact((int)ARTEFACT.BOMB) && artefact_bomb_bonus ? 2 : 1;
        bomb_radius_magic = CheckUseArtefact((int)ARTEFACT.BOMB_MAGIC) && artefact_bomb_magic ? 2 : 1;
        dynamite_radius = CheckUseArtefact((int)ARTEFACT.DYNAMITE) && artefact_dynamite_bonus ? 3 : 2;
        rocket_count = CheckUseArtefact((int)ARTEFACT.ROCKET) && artefact_rocket_bonus ? 6 : 3;
        max_distance_for_teleport = CheckUseArtefact((int)ARTEFACT.TELEPORT_MAGIC) && artefact_teleport_magic ? distance_for_teleport * 2 : distance_for_teleport;
        start_impuls_strenght = CheckUseArtefact((int)ARTEFACT.IMPULS_MAGIC) && artefact_impuls_magic ? 2 : 1;

        // Pack 3 levels 7 and 9 force bomb radius 3 and dynamite radius 4 whatever the artefacts.
        // `bomb_radius_magic` is not affected.
        if (pack_num == 3)
        {
            if (level_num == 7 || level_num == 9)
            {
                bomb_radius = 3;
                dynamite_radius = 4;
            }
        }

        ChangeEnvironmentStart();

        return true;
    }

    /// <summary>
    /// Aims at cell (23, 23) and moves to a nearby empty cell if a layer-1 block occupies it.
    /// Spawns character resource 8 there at height 0. The grid column and row are set before
    /// `Landing` so the landing uses the final cell.
    /// </summary>
    public void SuperHareFly()
    {
        //column 23 row 23 build box (Statue Area Back) find point near

        POINT t_find_point = new POINT(23, 23);

        if (FindBlock(t_find_point, 1) != null)
        {
            t_find_point = FindEmptyPointNear(t_find_point);
        }

        GameObject h_object = null;
        h_object = (GameObject)Instantiate(ResLoader.GetResource(ResLoader.ResourceType.CHARACTER, 8), new Vector3(CalcPosX(t_find_point.column), 0, CalcPosY(t_find_point.row)), Quaternion.identity);
        Character t_new_hare = (Character)h_object.GetComponent(typeof(Character));
        if (t_new_hare != null)
        {
            t_new_hare.character_type = 251;
            t_new_hare.is_super_hare = true;
            //hare landing animation
            t_new_hare.column = t_find_point.column;
            t_new_hare.row = t_find_point.row;
            t_new_hare.magic_cycles_count = 1; //for hare

            t_new_hare.Landing();
            Debug.Log("super hare fly");
        }
    }

    /// <summary>
    /// Schedules, by delay: bombs at 1.0 s on (29,19) and 1.6 s on (19,29) with radius 2; lightning
    /// on block type 7 at 2.4 s and type 1 at 2.9 s; bombs at 3.4 s on (25,30) and 4.1 s on (30,25)
    /// with radius 1. Each bomb overwrites `bomb_radius_magic` with its own radius.
    /// </summary>
    public void CreateSuperHareMagic()
    {
        StartCoroutine(NexusMagicBomb(1.6f, 19, 29, 2));
        StartCoroutine(NexusMagicBomb(1.0f, 29, 19, 2));

        StartCoroutine(NexusMagicBomb(4.1f, 30, 25, 1));
        StartCoroutine(NexusMagicBomb(3.4f, 25, 30, 1));

        StartCoroutine(NexusLightning(2.4f, 7));

        StartCoroutine(NexusLightning(2.9f, 1));
        
    }
#region Nexus logic

    /// <summary>
    /// Fires impuls magic at a cell after a delay, using the same steps as the player: magic mode,
    /// then select the magic, set the target and apply.
    /// </summary>
    IEnumerator NexusMagicImpuls(float _time, int _column, int _row)
    {
        yield return new WaitForSeconds(_time);

        SetMagicMode();
        selected_magic = MAGIC.M_IMPULS;
        mouse_point.column = _column;
        mouse_point.row = _row;
        ApplyMagic();
    }

    /// <summary>
    /// The flag is true exactly when the level lists at least one possible additional chest spawn
    /// point.
    /// </summary>
    private void CheckNexusSpawnChest()
    {
        check_nexus_spawn_chest = false;
        if (nexus_can_additional_chest_spawn.Count > 0)
        {
            check_nexus_spawn_chest = true;
        }
    }

    /// <summary>
    /// Reacts when the hero reaches a listed spawn point. With no chest types and
    /// `level_dont_appear` false, it clears the flag and stops. Only the first matching point is
    /// handled, because every handled case breaks out of the loop.
    /// </summary>
    private void UpdateCheckNexusSpawnChest()
    {
        if (chest_object_type_list.Count == 0 && !level_dont_appear)
        {
            check_nexus_spawn_chest = false;
            return;
        }

        for (int i = 0; i < nexus_can_additional_chest_spawn.Count; i++)
        {
            // Pack 1 level 5 triggers instead when any spawn point has no layer-1 block, or a
            // block whose type is not 16. It locks the mouse and runs `NexusLogicFor5` one second
            // later.
            if (pack_num == 1 && level_num == 5)
            {
                Block t_blk = FindBlock(nexus_can_additional_chest_spawn[i].column, nexus_can_additional_chest_spawn[i].row, 1);
                if (t_blk == null || (t_blk != null && t_blk.block_type != 16))
                {
                    disable_mouse_reaction = true;
                    Invoke("NexusLogicFor5", 1);
                    check_nexus_spawn_chest = false;
                    break;
                }
            }
            else
            {
                // The hero's world x and z are converted to a grid column and row and compared
                // with the spawn point.
                if (BaseObj.CalcColumn(hero_script.transform.position.x) == nexus_can_additional_chest_spawn[i].column)
                {
                    if (BaseObj.CalcRow(hero_script.transform.position.z) == nexus_can_additional_chest_spawn[i].row)
                    {
                        // If something is moving, the girl-pass check is armed and the hero
                        // recomputes its next point, so `CheckGirlPassForBlock` can stop the hero
                        // on its path.
                        if (moving_object != null)
                        {
                            check_girl_pass_for_block = true;
                            hero_script.check_next_point = true;
                            hero_script.FindNextPoint();
                        }

                        // Pack 2 level 6 plays the exit sound at 1.5 s, 2.3 s and 3.0 s, creates
                        // spawn 3, and runs the earthquake sequence at 1.5 s.
                        if (pack_num == 2 && level_num == 6)
                        {
                            Invoke("NexusHaHa", 1.5f);
                            Invoke("NexusHaHa", 1.5f + 0.8f);
                            Invoke("NexusHaHa", 1.5f + 0.8f + 0.7f);
                            CreateNexusSpawn(3);
                            Invoke("RunLevel_7_6", 1.5f);
                            check_nexus_spawn_chest = false;
                            break;
                        }
                        if (pack_num == 1 && (level_num == 7 || level_num == 10))
                        {
                            if (level_num == 7)
                            {
                                CreateNexusMagicFor7();
                            }
                            else
                            {
                                CreateNexusMagic();
                            }
                        }
                        else
                        {
                            // A level flagged `level_dont_appear` now gets its blocks initialised,
                            // without generating new ones or a door. Pack 1 level 4 does nothing
                            // here; its chest comes from `CheckGirlPassForBlock`.
                            if (level_dont_appear)
                            {
                                level_dont_appear = false;
                                generate_new = false;
                                dont_create_door = true;
                                InitBlocks();
                            }
                            else if (pack_num == 1 && level_num == 4)
                            {
                            }
                            else
                            {
                                if (pack_num == 1 && level_num == 2)
                                {
                                    NexusLogicFor2();
                                }
                                else
                                {
                                    CreateNexusChest();
                                }
                            }
                        }

                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fires earthquake magic through the normal magic path, then marks the level as ending.
    /// </summary>
    void RunLevel_7_6()
    {
        SetMagicMode();
        selected_magic = MAGIC.M_EARTHQUAKE;
        ApplyMagic();
        run_level_7_6 = true;
        end_level = true;
    }

    void NexusHaHa()
    {
        sound_control.PlaySound("nexus_exit", Vector3.zero, null);
    }

    /// <summary>
    /// Starts a 2-second earthquake of strength 1 directly, without the magic path. The camera
    /// position is saved first, as the base for the shake.
    /// </summary>
    void EatherquakeFor_7_6()
    {
        earthquake = true;
        curr_earthquake_time = 2f;
        save_camera_pos = Camera.mainCamera.transform.position;
        earthquake_strength = 1;
        sound_control.PlaySound("magic_apply_earthquake", Vector3.zero, null);
    }


    /// <summary>
    /// Works only while the hero is the moving object; otherwise it disarms itself. The flag stays
    /// set until the hero is stopped, so the check repeats on each call until then.
    /// </summary>
    private void CheckGirlPassForBlock()
    {
        if (moving_object != hero_script.gameObject)
        {
            check_girl_pass_for_block = false;
            return;
        }

        // On pack 1 level 4, while the move target is (13,13), the method returns early until the
        // hero is on that cell. After that, an armed chest check is cleared and `CreateNexusChest`
        // is scheduled for 0.5 s later.
        if (pack_num == 1 && level_num == 4)
        {
            if (move_pos_x == 13 && move_pos_y == 13)
            {
                if (hero_script.column != 13 || hero_script.row != 13)
                    return;
            }

            if (check_nexus_spawn_chest)
            {
                check_nexus_spawn_chest = false;
                Invoke("CreateNexusChest", 0.5f);
            }
        }
        
        hero_script.FindNextPoint();

        bool case_nexus_additional_chest_spawn = false;
        for (int i = 0; i < nexus_additional_chest_spawn.Count; i++)
        {
            if (nexus_additional_chest_spawn[i].column == hero_script.next_point_column)
            {
                if (nexus_additional_chest_spawn[i].row == hero_script.next_point_row)
                {
                    case_nexus_additional_chest_spawn = true;
                }
            }
        }
        // The hero is stopped on its current cell if its next cell is an additional spawn point,
        // or holds a layer-1 block of a type that cannot be taken.
        Block t_blk = FindBlock(hero_script.next_point_column, hero_script.next_point_row, 1);
        if (case_nexus_additional_chest_spawn || (t_blk != null && !BlockCanTake(t_blk.block_type)))
        {
            hero_script.nexus_appear_pos.x = BaseObj.CalcPosX(hero_script.column);
            hero_script.nexus_appear_pos.y = BaseObj.CalcPosY(hero_script.row);
            hero_script.nexus_appear_point = true;
            hero_script.SetNexusAppearPoint();
            SetSaveCameraPos();
            SmallShake(2);
            hero_script.Pisk();
            if (girl_stop_effect != null)
            {
                GameObject g = (GameObject)Instantiate(girl_stop_effect, hero_script.transform.position, Quaternion.identity);
                // Rotates the stop effect 270 degrees about x.
                g.transform.Rotate(new Vector3(270, 0, 0));
            }
            check_girl_pass_for_block = false;
        }
    }

    /// <summary>
    /// Reached only for pack 1 levels 7 and 10, and level 7 uses `CreateNexusMagicFor7`. In
    /// practice, `nexus_magic` is therefore set on level 10.
    /// </summary>
    void CreateNexusMagic()
    {
        hole_down = true;
        check_nexus_spawn_chest = false;
        if (pack_num == 1 && level_num == 10)
        {
            nexus_magic = true;
        }
    }

    void CreateNexusMagicFor7()
    {
        // Stopping a coroutine by string only affects one started by that same string name.
        StopCoroutine("WaitEndAndStartFairyTipsDialog");

        if (dialogue_script.CheckStartedDialogue() != 0)
        {
            dialogue_script.CloseDialogue();
        }

        // Locks exits and the mouse for the scripted sequence. Timeline: spawn 4 now, bombs from
        // 1.5 s to 3.0 s, chests at 4.0 s, magic fly to the girl at 5.8 s. `CreateNexusChestOnly`
        // lowers `hole_down` and restores the mouse.
        hole_down = true;
        check_nexus_spawn_chest = false;
        Block.cant_exit = true;
        exit_already_find = false;
        disable_mouse_reaction = true;

        CreateNexusSpawn(4);
        Invoke("NexusBomb", 1.5f);
        Invoke("NexusMagicFlyToGirl", 5.8f);
        Invoke("CreateNexusChestOnly", 4.0f);
    }

    void CreateNexusSpawnFor10()
    {
        CreateNexusSpawn(3);
    }

    /// <summary>
    /// After the wait, strikes only the first block in `blocks_array` with the given type. If none
    /// exists, nothing happens.
    /// </summary>
    IEnumerator NexusLightning(float _wait_time, int _block_type)
    {
        yield return new WaitForSeconds(_wait_time);

        foreach (Block blk in blocks_array)
        {
            if (blk.block_type == _block_type)
            {
                SetMagicMode();
                selected_magic = MAGIC.M_LIGHTNING_BOLT;
                mouse_point.column = blk.column;
                mouse_point.row = blk.row;
                ApplyMagic();
                break;
            }
        }
    }

    void NexusBomb()
    {
        // Six bombs 0.3 s apart on fixed cells. The radius is read from `bomb_radius_magic` when
        // `NexusBomb` runs, not when each bomb lands.
        StartCoroutine(NexusMagicBomb(0f, 15, 7, bomb_radius_magic));
        StartCoroutine(NexusMagicBomb(0.3f, 12, 20, bomb_radius_magic));
        StartCoroutine(NexusMagicBomb(0.6f, 14, 13, bomb_radius_magic));
        StartCoroutine(NexusMagicBomb(0.9f, 20, 12, bomb_radius_magic));
        StartCoroutine(NexusMagicBomb(1.2f, 8, 12, bomb_radius_magic));
        StartCoroutine(NexusMagicBomb(1.5f, 19, 19, bomb_radius_magic));
    }

    IEnumerator NexusMagicBomb(float _time, int _column, int _row, int _radius)
    {
        yield return new WaitForSeconds(_time);

        // Leaves the given radius in `bomb_radius_magic` after the bomb, so later magic bombs use
        // it too.
        bomb_radius_magic = _radius;
        SetMagicMode();
        selected_magic = MAGIC.M_BOMB;
        mouse_point.column = _column;
        mouse_point.row = _row;
        ApplyMagic();
    }

    /// <summary>
    /// On pack 1 level 7, moves the hero to (16,16) if needed. It then stops new spawns, removes
    /// moving blocks and lays out a fixed set of blocks (types 5, 3, 2, 1 and 133), each marked as
    /// a nexus spawn.
    /// </summary>
    void CreateNexusChestOnly()
    {
        if (pack_num == 1 && level_num == 7)
        {
            if (hero_script.column != 16 || hero_script.row != 16)
            {
                hero_script.Impuls(16, 16);
            }
            curr_newborn_count = 0;
            RemoveAllMovingBlock();
            Block t_nb = CreateBlock(9, 15, 5);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(10, 15, 3);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(9, 16, 3);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(11, 15, 2);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(10, 16, 2);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(9, 17, 1);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(11, 16, 5);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(11, 17, 3);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(16, 10, 133);
            t_nb.nexus_chest_spawn = true;
            t_nb = CreateBlock(13, 13, 5);
            t_nb.nexus_chest_spawn = true;
            GameLoop.disable_help = false;
        }
        
        // Every spawn point that is empty, or holds a block marked `for_explode`, gets a random
        // chest, except the hero's cell. The int `Random.Range` excludes its maximum, so the index
        // runs from 0 to Count - 1, and the chest type list must not be empty.
        for (int i = 0; i < nexus_additional_chest_spawn.Count; i++)
        {
            
            Block t_blk = FindBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, 1);
            if (t_blk == null || (t_blk != null && t_blk.for_explode == true))
            {
                if (hero_script.column == nexus_additional_chest_spawn[i].column)
                {
                    if (hero_script.row == nexus_additional_chest_spawn[i].row)
                    {
                        continue;
                    }
                }
                Block blk_chest = CreateBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, chest_object_type_list[(int)UnityEngine.Random.Range(0, chest_object_type_list.Count)]);
                blk_chest.nexus_chest_spawn = true;
            }
        }

        hole_down = false;
        disable_mouse_reaction = false;
    }

    /// <summary>
    /// Marks for explosion the layer-1 blocks at spawn points inside columns 14 to 18 and rows 15
    /// to 19, plus (16,17). Chests follow at 1.2 s and the magic fly to the girl at 2.8 s.
    /// </summary>
    void NexusLogicFor2()
    {
        check_nexus_spawn_chest = false;
        CreateNexusSpawn(2);
        Block.cant_exit = true;
        for (int i = 0; i < nexus_additional_chest_spawn.Count; i++)
        {
            if (nexus_additional_chest_spawn[i].column >= 14 && nexus_additional_chest_spawn[i].column <= 18)
            {
                if (nexus_additional_chest_spawn[i].row >= 15 && nexus_additional_chest_spawn[i].row <= 19)
                {
                    Block t_blk = FindBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, 1);
                    if (t_blk != null)
                    {
                        t_blk.for_explode = true;
                    }
                }
            }
        }
        Block t_bl = FindBlock(16, 17, 1);
        if (t_bl != null)
        {
            t_bl.for_explode = true;
        }
        Invoke("CreateNexusChestFor2", 1.2f);
        Invoke("NexusMagicFlyToGirl", 2.8f);
    }

    /// <summary>
    /// Puts a type 133 block at (16,17), recounts secret items, then fills only the spawn points
    /// inside the 14 to 18 by 15 to 19 box. It rebuilds the blocks map at the end.
    /// </summary>
    void CreateNexusChestFor2()
    {
        Block t_nb = CreateBlock(16, 17, 133);
        t_nb.nexus_chest_spawn = true;
        CalcSecretItems();
        for (int i = 0; i < nexus_additional_chest_spawn.Count; i++)
        {

            Block t_blk = FindBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, 1);
            if (t_blk == null || (t_blk != null && t_blk.for_explode == true))
            {
                if (hero_script.column == nexus_additional_chest_spawn[i].column)
                {
                    if (hero_script.row == nexus_additional_chest_spawn[i].row)
                    {
                        continue;
                    }
                }
                if (nexus_additional_chest_spawn[i].column >= 14 && nexus_additional_chest_spawn[i].column <= 18)
                {
                    if (nexus_additional_chest_spawn[i].row >= 15 && nexus_additional_chest_spawn[i].row <= 19)
                    {
                        t_nb = CreateBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, chest_object_type_list[(int)UnityEngine.Random.Range(0, chest_object_type_list.Count)]);
                        t_nb.nexus_chest_spawn = true;
                    }
                }
            }
        }
        CreateBlocksMap();
    }

    /// <summary>
    /// Moves the hero to (29,24) unless it is already there. Chests follow at 1.2 s and the magic
    /// fly to the door at 2.8 s. `Block.cant_exit` stays set after this sequence ends.
    /// </summary>
    void NexusLogicFor5()
    {
        check_nexus_spawn_chest = false;
        CreateNexusSpawn(2);
        Block.cant_exit = true;
        if (hero_script.column != 29 || hero_script.row != 24)
        {
            hero_script.Impuls(29, 24);
        }

        Invoke("CreateNexusChestFor5", 1.2f);
        Invoke("NexusMagicFlyToDoor", 2.8f);
    }

    void CreateNexusChestFor5()
    {
        curr_newborn_count = 0;
        RemoveAllExcessBlock();
        Block t_nb = CreateBlock(25, 23, 13);//fake doors
        t_nb.nexus_chest_spawn = true;
        t_nb = CreateBlock(25, 25, 13);//fake doors
        t_nb.nexus_chest_spawn = true;
        t_nb = CreateBlock(30, 26, 10);//box
        t_nb.nexus_chest_spawn = true;
        t_nb = CreateBlock(30, 22, 10);//box
        t_nb.nexus_chest_spawn = true;
        t_nb = CreateBlock(19, 26, 10);//box
        t_nb.nexus_chest_spawn = true;
        t_nb = CreateBlock(18, 21, 3);//saucer
        t_nb.nexus_chest_spawn = true;
        t_nb = CreateBlock(18, 27, 3);//saucer
        t_nb.nexus_chest_spawn = true;

        // The existing block at (23,18) is marked for explosion before the type 133 block is
        // created on the same cell.
        Block t_blk = FindBlock(23, 18, 1);
        if (t_blk != null)
        {
            t_blk.for_explode = true;
        }
        t_nb = CreateBlock(23, 18, 133);//doors over
        t_nb.nexus_chest_spawn = true;
        CalcSecretItems();
        // Same chest fill as in `CreateNexusChestOnly`: empty or exploding spawn points, skipping
        // the hero's cell. Afterwards the map is rebuilt and help, exit search and the mouse are
        // re-enabled.
        for (int i = 0; i < nexus_additional_chest_spawn.Count; i++)
        {

            Block blk = FindBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, 1);
            if (blk == null || (blk != null && blk.for_explode == true))
            {
                if (hero_script.column == nexus_additional_chest_spawn[i].column)
                {
                    if (hero_script.row == nexus_additional_chest_spawn[i].row)
                    {
                        continue;
                    }
                }
                t_nb = CreateBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, chest_object_type_list[(int)UnityEngine.Random.Range(0, chest_object_type_list.Count)]);
                t_nb.nexus_chest_spawn = true;
            }
        }
        CreateBlocksMap();
        GameLoop.disable_help = false;
        exit_already_find = false;
        disable_mouse_reaction = false;
    }

#endregion
}

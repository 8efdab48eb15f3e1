/*
 * Level logic for nexus chests, cleanup, artefacts, collectibles and scene lighting. At startup it
 * places the nexus chest spawns, including two scripted layouts for specific pack and level
 * numbers, and sends magic-fly effects from the nexus spawn to the hero or the door. Two cleanup
 * routines remove blocks in the same two steps: first flag the blocks, then sweep them out of
 * blocks_array and the pathfinding grids, then rebuild the block map. It also loads artefact flags
 * from storage and counts coins and gems placed or collected. ChangeEnvironmentStart launches
 * coroutines that animate ambient light, fog and two lights frame by frame using game_delta_time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// скрипт который висит на игровом уровне

public partial class Level : BaseObj
{
    // запускаем эффект полёта магии от спавна нексуса к герою
    void NexusMagicFlyToGirl()
    {
        // Nothing happens without a nexus spawn. The block loop only looks for a block that holds
        // the fly-effect prefab.
        if (nexus_spawn_temp != null)
        {
            for (int b = 0; b < blocks_array.Count; b++)
            {
                if (blocks_array[b].magic_add_9_effect != null)
                {
                    // The first block found with a magic_add_9_effect prefab supplies it. The
                    // effect is created at the nexus spawn position, and the break below ensures
                    // only one effect flies.
                    GameObject dst = (GameObject)Instantiate(blocks_array[b].magic_add_9_effect, nexus_spawn_temp.transform.position, Quaternion.identity);
                    MagicFlyEffect dst_effect = (MagicFlyEffect)dst.GetComponent(typeof(MagicFlyEffect));
                    dst_effect.SetGoToCharacter(hero_script.gameObject, 0);
                    break;
                }
            }
        }
    }

    // запускаем эффект полёта магии от спавна нексуса к двери
    void NexusMagicFlyToDoor()
    {
        // Only the first block with is_door set is used as the target. If there is no door, or no
        // nexus spawn, no effect is created.
        Block door_block = null;
        for (int b = 0; b < blocks_array.Count; b++)
        {
            if (blocks_array[b].is_door)
            {
                door_block = blocks_array[b];
                break;
            }
        }
        if (nexus_spawn_temp != null && door_block != null)
        {
            for (int b = 0; b < blocks_array.Count; b++)
            {
                if (blocks_array[b].magic_add_9_effect != null)
                {
                    // The effect is created with the same prefab lookup as NexusMagicFlyToGirl,
                    // but it is aimed at the door block's GameObject instead of the hero.
                    GameObject dst = (GameObject)Instantiate(blocks_array[b].magic_add_9_effect, nexus_spawn_temp.transform.position, Quaternion.identity);
                    MagicFlyEffect dst_effect = (MagicFlyEffect)dst.GetComponent(typeof(MagicFlyEffect));
                    dst_effect.SetGoToCharacter(door_block.gameObject, 0);
                    break;
                }
            }
        }
    }

    // здесь спавним специальные коробки нексус-сундуки - только один раз при старте прописываем эту функцию
    void CreateNexusChest()
    {
        // Clearing this flag before anything else marks the chest spawn as done, so the routine is
        // not triggered again.
        check_nexus_spawn_chest = false;

        CreateNexusSpawn(1);

        // This is a scripted setup for pack 1, level 4. The hero gets an impulse, every block of
        // type 1..14 is removed, and three blocks in column 10 are marked for explosion before the
        // fixed chests are placed.
        if (pack_num == 1 && level_num == 4) // фантастическая презентация для демо-версии
        {
            hero_script.Impuls(13, 11);

            // The newborn counter is reset here, and RemoveAllMovingBlock below also empties the
            // newborn lists, so nothing queued from earlier spawns into the scripted layout.
            curr_newborn_count = 0;

            RemoveAllMovingBlock();

            Block blc = FindBlock(10, 13, 1);
            // The block is only flagged with for_explode, not removed. The additional-spawn loop
            // below treats a flagged cell as free, so a new chest may be created on it.
            if (blc != null) { blc.for_explode = true; }
            blc = FindBlock(10, 11, 1);
            if (blc != null) { blc.for_explode = true; }
            blc = FindBlock(10, 15, 1);
            if (blc != null) { blc.for_explode = true; }

            // The arguments are column, row and object type, as the additional-spawn loop below
            // also shows. Every block created here is marked as a nexus chest spawn.
            blc = CreateBlock(14, 16, 13, false, 1);
            blc.nexus_chest_spawn = true;

            blc = CreateBlock(12, 14, 13, false, 1);
            blc.nexus_chest_spawn = true;

            blc = CreateBlock(10, 13, 13, false, 1);
            blc.nexus_chest_spawn = true;

            blc = CreateBlock(19, 15, 13, false, 1);
            blc.nexus_chest_spawn = true;

            blc = CreateBlock(18, 18, 2, false, 1);
            blc.nexus_chest_spawn = true;

            blc = CreateBlock(21, 13, 2, false, 1);
            blc.nexus_chest_spawn = true;

            GameLoop.disable_help = false;
        }
        // фантастическая презентация для полной версии
        if (pack_num == 4 && level_num == 2)
        {
            // Blocks in the 3x3 area of columns 7..9 and rows 11..13 are removed before the chests
            // are placed.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Block blc = FindBlock(7 + j, 11 + i, 1);
                    if (blc != null)
                    {
                        blc.RemoveFromLevel();
                    }
                }
            }



            // Eight chests refill that area. Cell (8, 11) is the only one left empty: the created
            // cells are (9,11), (9,12), (9,13), (8,13), (8,12), (7,13), (7,12) and (7,11).
            Block block = CreateBlock(9, 11, 3, false, 1);
            block.nexus_chest_spawn = true;
            
            block = CreateBlock(9, 12, 4, false, 1);
            block.nexus_chest_spawn = true;

            block = CreateBlock(9, 13, 5, false, 1);
            block.nexus_chest_spawn = true;

            block = CreateBlock(8, 13, 3, false, 1);
            block.nexus_chest_spawn = true;

            block = CreateBlock(8, 12, 6, false, 1);
            block.nexus_chest_spawn = true;

            block = CreateBlock(7, 13, 4, false, 1);
            block.nexus_chest_spawn = true;

            block = CreateBlock(7, 12, 5, false, 1);
            block.nexus_chest_spawn = true;

            block = CreateBlock(7, 11, 4, false, 1);
            block.nexus_chest_spawn = true;
            // Only the chest at (7, 11) is also set to ice.
            block.ice = true;



            // In this scripted layout, four named magic buttons are switched to IsOil.
            GameLoop.GetMagicButtonScript("game bomb").IsOil = true;
            GameLoop.GetMagicButtonScript("game chain").IsOil = true;
            GameLoop.GetMagicButtonScript("game clone").IsOil = true;
            GameLoop.GetMagicButtonScript("game gift").IsOil = true;

            // The chests are exploded right away, and the block map is rebuilt so the grid matches
            // the new layout before the generic spawn loop runs.
            ExplodeChests();

            CreateBlocksMap();
        }

        for (int i = 0; i < nexus_additional_chest_spawn.Count; i++)
        {
            // A spawn point is filled when its cell has no block, or has one already marked for
            // explosion. Any other occupant keeps its cell.
            Block blc = FindBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, 1);
            if (blc == null || (blc != null && blc.for_explode))
            {
                // The cell the hero stands on is skipped, so a chest never spawns on top of the
                // hero.
                if (hero_script.column == nexus_additional_chest_spawn[i].column && hero_script.row == nexus_additional_chest_spawn[i].row) { continue; }

                // Random.Range with int arguments excludes the upper bound, so the index falls in
                // 0..Count-1 and each chest type in chest_object_type_list is equally likely.
                Block block = CreateBlock(nexus_additional_chest_spawn[i].column, nexus_additional_chest_spawn[i].row, chest_object_type_list[UnityEngine.Random.Range(0, chest_object_type_list.Count)], false, 1);
                block.nexus_chest_spawn = true;
            }
        }

        // The block map is rebuilt once, after all spawns, so the map includes every chest added
        // above.
        CreateBlocksMap();
    }

    // удаляет объекты с уровня, кроме некоторых
    private void RemoveAllExcessBlock()
    {
        // Inside the foreach, blocks are only flagged through RemoveFromLevel or for_explode.
        // Removing them from blocks_array is left to the backward loop below, because changing a
        // List while a foreach runs over it throws.
        foreach (Block block in blocks_array)
        {
            // Object types 1..14 are removed unconditionally. This is the same range
            // RemoveAllMovingBlock clears.
            if (block.block_type >= 1 && block.block_type <= 14)
            {
                block.RemoveFromLevel();
            }
            else
            {
                // The flag starts true only when spawn points exist, so with no spawn points no
                // other block is removed.
                bool flag = nexus_additional_chest_spawn.Count > 0;
                for (int i = 0; i < nexus_additional_chest_spawn.Count; i++)
                {
                    // The test does not depend on i. A block that can be taken, is a door or has
                    // type 10000 clears the flag on the first pass and is kept. Any other block is
                    // kept only if it sits on one of the spawn points.
                    if (!BlockCanTake(block.block_type) && !IsDoorBlock(block.block_type) && block.block_type != 10000)
                    {
                        if (block.column == nexus_additional_chest_spawn[i].column && block.row == nexus_additional_chest_spawn[i].row)
                        {
                            flag = false;
                            break;
                        }
                    }
                    else
                    {
                        flag = false;
                        break;
                    }
                }

                if (flag)
                {
                    // A block with a hidden bonus is marked for explosion rather than removed
                    // quietly. Other flagged blocks are removed directly.
                    if (block.hidden_bonus_type != 0)
                    {
                        block.for_explode = true;
                    }
                    else
                    {
                        block.RemoveFromLevel();
                    }
                }
            }
        }

        // The loop walks backwards, so removing entry i does not shift the entries still to be
        // visited. Each removed block's GameObject is destroyed after 3 seconds. Its cell is set
        // to 0 in both pathfinding grids, using the point read before removal.
        for (int i = blocks_array.Count - 1; i >= 0; i--)
        {
            Block bl = blocks_array[i];
            if (bl != null && bl.remove_from_level)
            {
                POINT tmp = bl.GetPoint();
                blocks_array.Remove(blocks_array[i]);
                Destroy(bl.gameObject, 3.0f);
                this.pathfinding_map_for_hero[tmp.column, tmp.row] = 0;
                this.pathfinding_map[tmp.column, tmp.row] = 0;
            }
        }

        // The block map is rebuilt only after every removal, so it reflects the final set of
        // blocks.
        CreateBlocksMap();

        // newborn_blocks, newborn_types and newborn_box are walked together by index from the end,
        // and each newborn box GameObject is destroyed before its entry is removed.
        for (int i = newborn_blocks.Count - 1; i >= 0; i--)
        {
            newborn_blocks.Remove(newborn_blocks[i]);
            newborn_types.Remove(newborn_types[i]);
            Destroy(newborn_box[i]);
            newborn_box.Remove(newborn_box[i]);
        }
    }

    // удаляет с уровня все движущиеся объекты
    private void RemoveAllMovingBlock()
    {
        // This is the narrower version of RemoveAllExcessBlock: only object types 1..14 are
        // removed. The same sweep, map rebuild and newborn clearing then follow.
        foreach (Block block in blocks_array)
        {
            if (block.block_type >= 1 && block.block_type <= 14)
            {
                block.RemoveFromLevel();
            }
        }

        for (int i = blocks_array.Count - 1; i >= 0; i--)
        {
            Block bl = blocks_array[i];
            if (bl != null && bl.remove_from_level)
            {
                POINT tmp = bl.GetPoint();
                blocks_array.Remove(blocks_array[i]);
                Destroy(bl.gameObject, 3.0f);
                this.pathfinding_map_for_hero[tmp.column, tmp.row] = 0;
                this.pathfinding_map[tmp.column, tmp.row] = 0;
            }
        }

        CreateBlocksMap();

        for (int i = newborn_blocks.Count - 1; i >= 0; i--)
        {
            newborn_blocks.Remove(newborn_blocks[i]);
            newborn_types.Remove(newborn_types[i]);
            Destroy(newborn_box[i]);
            newborn_box.Remove(newborn_box[i]);
        }
    }

    // проверяем какими артефактами должен пользоваться человек
    void LoadFindingArtefacts()
    {
        // The loaded array needs at least 15 entries. Entries 0..6 become individual bonus and
        // magic flags, and entries 7..14 fill artefact_magic_cost[0..7] in order.
        InsertHighScore.GetAvailableArtefacts(out artefacts);

        artefact_bomb_bonus = artefacts[0];
        artefact_dynamite_bonus = artefacts[1];
        artefact_rocket_bonus = artefacts[2];
        artefact_bomb_magic = artefacts[3];
        artefact_teleport_magic = artefacts[4];
        artefact_earthquake_magic = artefacts[5];
        artefact_impuls_magic = artefacts[6];
        artefact_magic_cost[0] = artefacts[7];
        artefact_magic_cost[1] = artefacts[8];
        artefact_magic_cost[2] = artefacts[9];
        artefact_magic_cost[3] = artefacts[10];
        artefact_magic_cost[4] = artefacts[11];
        artefact_magic_cost[5] = artefacts[12];
        artefact_magic_cost[6] = artefacts[13];
        artefact_magic_cost[7] = artefacts[14];

        // using_artefacts holds the chosen artefact numbers, and CheckUseArtefact compares them
        // against the first three slots.
        InsertHighScore.GetArtefacts(out using_artefacts);
    }

    /// <summary>
    /// Only the availability flags are written back. using_artefacts is not saved here.
    /// </summary>
    public void SaveFindingArtefacts()
    {
        InsertHighScore.SetAvailableArtefacts(artefacts);
    }

    // проверяем какие артефакты надо использовать (купленные, но используются только 3 из них)
    public static bool CheckUseArtefact(int _artefact_num)
    {
        // An artefact counts as in use only if three things hold: its number is in 0..14, its flag
        // in artefacts is true, and it appears in one of the slots using_artefacts[0..2]. Any
        // other number returns false. For example, artefact 5 owned but placed in slot 3 returns
        // false.
        if (_artefact_num >= 0 && _artefact_num <= 14)
        {
            if (artefacts[_artefact_num])
            {
                if (using_artefacts[0] == _artefact_num || using_artefacts[1] == _artefact_num || using_artefacts[2] == _artefact_num)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // ищет монетки и драгоценности
    public void GetCountCoinsAndGems(out int[] temp_coins, bool minus_started = false)
    {
        // There are nine counters. Coin object types 63..65 map to slots 0..2 and gem types 66..69
        // map to slots 4..7. For example, type 64 goes to slot 1 and type 68 goes to slot 6 (68 -
        // 66 + 4). The scans never increment slots 3 and 8.
        temp_coins = new int[9] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        foreach (Block bl in blocks_array)
        {
            if (bl != null)
            {
                // A block's visible object_type and its hidden_bonus_type are both checked, so one
                // block can count twice and be added to the block lists twice.
                int obj_type = bl.object_type;
                int h_type = bl.hidden_bonus_type;
                if (obj_type >= 63 && obj_type <= 65)
                {
                    temp_coins[obj_type - 63]++;
                    // Blocks are recorded into coins_block_array or gems_block_array only on the
                    // initial count (minus_started false). These lists are appended to, not
                    // cleared, on each such call.
                    if (!minus_started)
                    {
                        coins_block_array.Add(bl);
                    }
                }
                if (obj_type >= 66 && obj_type <= 69)
                {
                    temp_coins[(obj_type - 66) + 4]++;
                    if (!minus_started)
                    {
                        gems_block_array.Add(bl);
                    }
                }
                if (h_type >= 63 && h_type <= 65)
                {
                    temp_coins[h_type - 63]++;
                    if (!minus_started)
                    {
                        coins_block_array.Add(bl);
                    }
                }
                if (h_type >= 66 && h_type <= 69)
                {
                    temp_coins[(h_type - 66) + 4]++;
                    if (!minus_started)
                    {
                        gems_block_array.Add(bl);
                    }
                }
            }
        }

        // The same classification runs over second_blocks_array, so blocks in both collections add
        // to the totals.
        foreach(Block bl in second_blocks_array)
        {
            if (bl != null)
            {
                int obj_type = bl.object_type;
                int h_type = bl.hidden_bonus_type;
                if (obj_type >= 63 && obj_type <= 65)
                {
                    temp_coins[obj_type - 63]++;
                    if (!minus_started)
                    {
                        coins_block_array.Add(bl);
                    }
                }
                if (obj_type >= 66 && obj_type <= 69)
                {
                    temp_coins[(obj_type - 66) + 4]++;
                    if (!minus_started)
                    {
                        gems_block_array.Add(bl);
                    }
                }
                if (h_type >= 63 && h_type <= 65)
                {
                    temp_coins[h_type - 63]++;
                    if (!minus_started)
                    {
                        coins_block_array.Add(bl);
                    }
                }
                if (h_type >= 66 && h_type <= 69)
                {
                    temp_coins[(h_type - 66) + 4]++;
                    if (!minus_started)
                    {
                        gems_block_array.Add(bl);
                    }
                }
            }
        }

        // In this mode the result is the number collected: the level's stored total minus what
        // remains. For example, a total of 5 in slot 0 with 2 still present gives 3.
        if (minus_started)
        {
            for(int i = 0; i < temp_coins.Length; i++)
            {
                temp_coins[i] = (coins_and_gems_count_on_level[i] - temp_coins[i]);
            }
            // письма не суммируем, потому что они не собираются героем
            temp_coins[3] = coins_and_gems_count_on_level[3];
            // Slots 3 and 8 are taken straight from the stored totals instead of being computed as
            // a difference.
            temp_coins[8] = coins_and_gems_count_on_level[8];
        }
    }

    #region LERP STAFF

    // запускаем анимацию (интерполяции) в уровне
    private void ChangeEnvironmentStart()
    {
        // запускаем все анимации - либо они загорятся, либо нет
        if (light_color_change) { if (light_color_pingpong) StartCoroutine(PingPongLightColor()); else StartCoroutine(LerpLightColor()); }
        // Each of the seven properties is independent. If its change flag is set, exactly one
        // coroutine starts for it: the repeating ping-pong version when the pingpong flag is set,
        // otherwise the one-shot version.
        if (fog_color_change) { if (fog_color_pingpong) StartCoroutine(PingPongFogColor()); else StartCoroutine(LerpFogColor()); }
        if (fog_density_change) { if (fog_density_pingpong) StartCoroutine(PingPongFogDensity()); else StartCoroutine(LerpFogDensity()); }
        if (sunlight_color_change) { if (sunlight_color_pingpong) StartCoroutine(PingPongSunlightColor()); else StartCoroutine(LerpSunlightColor()); }
        if (sunlight_intensity_change) { if (sunlight_intensity_pingpong) StartCoroutine(PingPongSunlightIntensity()); else StartCoroutine(LerpSunlightIntensity()); }
        if (mouse_light_color_change) { if (mouse_light_color_pingpong) StartCoroutine(PingPongMouseLightColor()); else StartCoroutine(LerpMouseLightColor()); }
        if (mouse_light_intensity_change) { if (mouse_light_intensity_pingpong) StartCoroutine(PingPongMouseLightIntensity()); else StartCoroutine(LerpMouseLightIntensity()); }
    }

    // меняет общий свет сцены
    void SetAmbientLight(float br)
    {
        // Each RGB channel of the current light colour is scaled by the brightness factor. The
        // three-argument Color constructor leaves alpha at 1. For example, (0.8, 0.6, 0.4) with br
        // 0.5 gives (0.4, 0.3, 0.2).
        RenderSettings.ambientLight = new Color(light_color_current.r * br, light_color_current.g * br, light_color_current.b * br);
    }

    // эффект который меняет свет в игре на этом уровне - проиграть весь эффект и потом с первого начать
    IEnumerator PingPongLightColor()
    {
        // t advances by game_delta_time once per frame (yield return 0 waits one frame), and t /
        // light_color_time is the Lerp fraction. With a time of 2 and t = 0.5, the colour is a
        // quarter of the way to light_color_2. While game_delta_time is zero, t stays put and the
        // colour holds.
        for (float t = 0f; t < light_color_time; t += game_delta_time)
        {
            light_color_current = Color.Lerp(light_color, light_color_2, t / light_color_time);
            // The brightness value is read anew every frame, so a brightness change applies during
            // the animation.
            SetAmbientLight(GamePausedWindow.brightness_value);
            yield return 0;
        }
        // The second pass runs the same duration in reverse, from light_color_2 back to
        // light_color.
        for (float t = 0f; t < light_color_time; t += game_delta_time)
        {
            light_color_current = Color.Lerp(light_color_2, light_color, t / light_color_time);
            SetAmbientLight(GamePausedWindow.brightness_value);
            yield return 0;
        }
        // Repetition works by starting a fresh copy of this coroutine, after which the current one
        // ends. The cycle continues until the coroutines on this object are stopped.
        StartCoroutine(PingPongLightColor());
    }

    // проиграть эффект один раз
    IEnumerator LerpLightColor()
    {
        // This is the forward half of PingPongLightColor run once. If light_color_time is zero or
        // negative, the loop body never runs and ambient light is left unchanged.
        for (float t = 0f; t < light_color_time; t += game_delta_time)
        {
            light_color_current = Color.Lerp(light_color, light_color_2, t / light_color_time);
            SetAmbientLight(GamePausedWindow.brightness_value);
            yield return 0;
        }
    }

    // эффект который меняет цвет тумана в игре на этом уровне - проиграть весь эффект и потом с первого начать
    IEnumerator PingPongFogColor()
    {
        // This follows the same two-pass pattern as the light colour, but the lerped colour is
        // written to RenderSettings.fogColor directly, with no brightness scaling.
        for (float t = 0f; t < fog_color_time; t += game_delta_time)
        {
            fog_color_current = Color.Lerp(fog_color, fog_color_2, t / fog_color_time);
            RenderSettings.fogColor = fog_color_current;
            yield return 0;
        }
        for (float t = 0f; t < fog_color_time; t += game_delta_time)
        {
            fog_color_current = Color.Lerp(fog_color_2, fog_color, t / fog_color_time);
            RenderSettings.fogColor = fog_color_current;
            yield return 0;
        }
        // The cycle repeats by restarting itself, like PingPongLightColor.
        StartCoroutine(PingPongFogColor());
    }

    // проиграть эффект один раз
    IEnumerator LerpFogColor()
    {
        // The fog colour moves once from fog_color toward fog_color_2 and then stops changing.
        for (float t = 0f; t < fog_color_time; t += game_delta_time)
        {
            fog_color_current = Color.Lerp(fog_color, fog_color_2, t / fog_color_time);
            RenderSettings.fogColor = fog_color_current;
            yield return 0;
        }
    }

    // эффект который меняет плотность тумана в игре на этом уровне - проиграть весь эффект и потом с первого начать
    IEnumerator PingPongFogDensity()
    {
        // Fog density is interpolated with Mathf.Lerp, which clamps the fraction to 0..1, and
        // written to RenderSettings.fogDensity each frame.
        for (float t = 0f; t < fog_density_time; t += game_delta_time)
        {
            fog_density_current = Mathf.Lerp(fog_density, fog_density_2, t / fog_density_time);
            RenderSettings.fogDensity = fog_density_current;
            yield return 0;
        }
        for (float t = 0f; t < fog_density_time; t += game_delta_time)
        {
            fog_density_current = Mathf.Lerp(fog_density_2, fog_density, t / fog_density_time);
            RenderSettings.fogDensity = fog_density_current;
            yield return 0;
        }
        // The density cycle repeats by restarting itself.
        StartCoroutine(PingPongFogDensity());
    }

    // проиграть эффект один раз
    IEnumerator LerpFogDensity()
    {
        // The density moves once from fog_density toward fog_density_2.
        for (float t = 0f; t < fog_density_time; t += game_delta_time)
        {
            fog_density_current = Mathf.Lerp(fog_density, fog_density_2, t / fog_density_time);
            RenderSettings.fogDensity = fog_density_current;
            yield return 0;
        }
    }

    // эффект который меняет цвет солнца в игре на этом уровне - проиграть весь эффект и потом с первого начать
    IEnumerator PingPongSunlightColor()
    {
        // Unlike the light and fog versions, this coroutine repeats through an endless loop inside
        // one coroutine instead of restarting itself. It runs until it is stopped.
        for (; ; )
        {
            for (float t = 0f; t < sunlight_color_time; t += game_delta_time)
            {
                sunlight_color_current = Color.Lerp(sunlight_color, sunlight_color_2, t / sunlight_color_time);
                // The colour is still computed each frame when maine_base_direct_light is null. It
                // is only written to the light when one exists.
                if (maine_base_direct_light != null)
                {
                    maine_base_direct_light.color = sunlight_color_current;
                }
                yield return 0;
            }
            for (float t = 0f; t < sunlight_color_time; t += game_delta_time)
            {
                sunlight_color_current = Color.Lerp(sunlight_color_2, sunlight_color, t / sunlight_color_time);
                if (maine_base_direct_light != null)
                {
                    maine_base_direct_light.color = sunlight_color_current;
                }
                yield return 0;
            }
        }
    }

    // проиграть эффект один раз
    IEnumerator LerpSunlightColor()
    {
        // The sun colour moves once from sunlight_color toward sunlight_color_2, and the light is
        // updated only if it exists.
        for (float t = 0f; t < sunlight_color_time; t += game_delta_time)
        {
            sunlight_color_current = Color.Lerp(sunlight_color, sunlight_color_2, t / sunlight_color_time);
            if (maine_base_direct_light != null)
            {
                maine_base_direct_light.color = sunlight_color_current;
            }
            yield return 0;
        }
    }

    // эффект который меняет интенсивность солнца в игре на этом уровне - проиграть весь эффект и потом с первого начать
    IEnumerator PingPongSunlightIntensity()
    {
        // Sun intensity loops forever, forward and then back over sunlight_intensity_time per
        // pass.
        for (; ; )
        {
            for (float t = 0f; t < sunlight_intensity_time; t += game_delta_time)
            {
                sunlight_intensity_current = Mathf.Lerp(sunlight_intensity, sunlight_intensity_2, t / sunlight_intensity_time);
                if (maine_base_direct_light != null)
                {
                    // The light is written only when it exists. sunlight_intensity_current keeps
                    // updating either way.
                    maine_base_direct_light.intensity = sunlight_intensity_current;
                }
                yield return 0;
            }
            for (float t = 0f; t < sunlight_intensity_time; t += game_delta_time)
            {
                sunlight_intensity_current = Mathf.Lerp(sunlight_intensity_2, sunlight_intensity, t / sunlight_intensity_time);
                if (maine_base_direct_light != null)
                {
                    maine_base_direct_light.intensity = sunlight_intensity_current;
                }
                yield return 0;
            }
        }
    }

    // проиграть эффект один раз
    IEnumerator LerpSunlightIntensity()
    {
        // The intensity runs once, from sunlight_intensity toward sunlight_intensity_2.
        for (float t = 0f; t < sunlight_intensity_time; t += game_delta_time)
        {
            sunlight_intensity_current = Mathf.Lerp(sunlight_intensity, sunlight_intensity_2, t / sunlight_intensity_time);
            if (maine_base_direct_light != null)
            {
                maine_base_direct_light.intensity = sunlight_intensity_current;
            }
            yield return 0;
        }
    }

    // эффект который меняет цвет курсорного света в игре на этом уровне - проиграть весь эффект и потом с первого начать
    IEnumerator PingPongMouseLightColor()
    {
        // The cursor light colour cycles endlessly between mouse_light_color and
        // mouse_light_color_2.
        for (; ; )
        {
            for (float t = 0f; t < mouse_light_color_time; t += game_delta_time)
            {
                mouse_light_color_current = Color.Lerp(mouse_light_color, mouse_light_color_2, t / mouse_light_color_time);
                // Without a mouse_light, only mouse_light_color_current changes.
                if (mouse_light != null)
                {
                    mouse_light.color = mouse_light_color_current;
                }
                yield return 0;
            }
            for (float t = 0f; t < mouse_light_color_time; t += game_delta_time)
            {
                mouse_light_color_current = Color.Lerp(mouse_light_color_2, mouse_light_color, t / mouse_light_color_time);
                if (mouse_light != null)
                {
                    mouse_light.color = mouse_light_color_current;
                }
                yield return 0;
            }
        }
    }

    // проиграть эффект один раз
    IEnumerator LerpMouseLightColor()
    {
        // The cursor light colour is lerped once toward mouse_light_color_2.
        for (float t = 0f; t < mouse_light_color_time; t += game_delta_time)
        {
            mouse_light_color_current = Color.Lerp(mouse_light_color, mouse_light_color_2, t / mouse_light_color_time);
            if (mouse_light != null)
            {
                mouse_light.color = mouse_light_color_current;
            }
            yield return 0;
        }
    }

    // эффект который меняет интенсивность курсорного света в игре на этом уровне - проиграть весь эффект и потом с первого начать
    IEnumerator PingPongMouseLightIntensity()
    {
        // The cursor light intensity cycles endlessly, each half lasting
        // mouse_light_intensity_time.
        for (; ; )
        {
            for (float t = 0f; t < mouse_light_intensity_time; t += game_delta_time)
            {
                mouse_light_intensity_current = Mathf.Lerp(mouse_light_intensity, mouse_light_intensity_2, t / mouse_light_intensity_time);
                if (mouse_light != null)
                {
                    mouse_light.intensity = mouse_light_intensity_current;
                }
                yield return 0;
            }
            for (float t = 0f; t < mouse_light_intensity_time; t += game_delta_time)
            {
                mouse_light_intensity_current = Mathf.Lerp(mouse_light_intensity_2, mouse_light_intensity, t / mouse_light_intensity_time);
                if (mouse_light != null)
                {
                    mouse_light.intensity = mouse_light_intensity_current;
                }
                yield return 0;
            }
        }
    }

    // проиграть эффект один раз
    IEnumerator LerpMouseLightIntensity()
    {
        // The cursor light intensity moves once toward mouse_light_intensity_2, and the light is
        // skipped when absent.
        for (float t = 0f; t < mouse_light_intensity_time; t += game_delta_time)
        {
            mouse_light_intensity_current = Mathf.Lerp(mouse_light_intensity, mouse_light_intensity_2, t / mouse_light_intensity_time);
            if (mouse_light != null)
            {
                mouse_light.intensity = mouse_light_intensity_current;
            }
            yield return 0;
        }
    }
    #endregion
}

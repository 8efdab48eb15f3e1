/*
 * Applies the player's selected magic to the level grid and handles block explosions and impulse
 * pushes. ApplyMagic is the entry point: it branches on selected_magic, reads the clicked cell
 * from mouse_point or GetCurrentPointInMap, and changes blocks_array, background_map,
 * pathfinding_map and pathfinding_map_for_hero. Most branches then call CreateBlocksMap so the
 * maps match the blocks again. At the end it clears selected_magic, magic_mode and
 * GameLoop.num_mana_button. The impulse helpers push blocks, or the hero, from a ring of cells
 * around the click to a random free cell further out. The explode methods mark blocks with
 * for_explode and start bomb or rocket chains.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Level : BaseObj
{
    /// <summary>
    /// Runs the effect of the currently selected magic at the clicked cell. The shared reset at the
    /// bottom runs after every branch except an earthquake that is already active, which returns at
    /// once with the selection still set.
    /// </summary>
    public void ApplyMagic()
    {
        was_magic = true;
        // The cursor id is changed before the branch, so it is set even when the chosen branch
        // does nothing on the clicked cell.
        mouse_cursor.CursorID = 3;
        switch (selected_magic)
        {
            case MAGIC.M_IMPULS:
                // The camera position is saved before SmallShake, so the shake starts from a known
                // position.
                SetSaveCameraPos();
                SmallShake(start_impuls_strenght);
                ApplyImpuls(mouse_point.column, mouse_point.row);
                sound_control.PlaySound("magic_apply_impuls", new Vector3(CalcPosX(mouse_point.column), 0, CalcPosY(mouse_point.row)));
                // The effect prefab depends only on the impulse strength: strength 1 uses
                // magic_impuls_effect and anything higher uses magic_impuls_effect_2.
                if (start_impuls_strenght > 1)
                {
                    Instantiate(magic_impuls_effect_2, new Vector3(CalcPosX(mouse_point.column), 0, CalcPosY(mouse_point.row)), Quaternion.identity);
                }
                else
                {
                    Instantiate(magic_impuls_effect, new Vector3(CalcPosX(mouse_point.column), 0, CalcPosY(mouse_point.row)), Quaternion.identity);
                }
                break;
            case MAGIC.M_BOMB:
                Instantiate(magic_click_effect, new Vector3(CalcPosX(mouse_point.column), 0, CalcPosY(mouse_point.row)), Quaternion.identity);
                ExplodeMagicBomb(mouse_point);
                break;
            case MAGIC.M_LIGHTNING_BOLT:
                Instantiate(magic_click_effect, new Vector3(CalcPosX(mouse_point.column), 0, CalcPosY(mouse_point.row)), Quaternion.identity);
                Block block_mb = FindBlock(mouse_point.column, mouse_point.row);
                // Lightning only works on a normal block of type 1..14. An empty cell or a block
                // of any other type gets the click effect and nothing else.
                if (block_mb != null && block_mb.block_type >= 1 && block_mb.block_type <= 14)
                {
                    sound_control.PlaySound("magic_apply_chain", new Vector3(CalcPosX(mouse_point.column), 0, CalcPosY(mouse_point.row)));
                    for (int i = 0; i < blocks_array.Count; ++i)
                    {
                        Block block = blocks_array[i];
                        // Reads as (not the clicked block and not iced) or (is the clicked block).
                        // Iced blocks elsewhere are skipped, but the clicked block is always
                        // considered, even when it is iced.
                        if (block != block_mb && !block.ice || block == block_mb)
                        {
                            // This branch does not explode anything itself. Each same-typed block
                            // not yet marked for explosion gets a chain-light object, and its
                            // MeteoritMove is told the block's cell through SetPoint.
                            if (!block.for_explode && block.block_type == block_mb.block_type)
                            {
                                GameObject go_glow = (GameObject)Instantiate(fx_chain_light_for_magic, block.gameObject.transform.position, Quaternion.identity);
                                MeteoritMove mm = go_glow.GetComponent<MeteoritMove>();
                                mm.SetPoint(block.column, block.row);
                            }
                        }
                    }
                }
                break;
            case MAGIC.M_EARTHQUAKE:
                // The earthquake flag stops a second cast while one is running. The return skips
                // the reset at the end of the method.
                if (earthquake == true) return;
                earthquake = true;
                for (int i = 0; i < blocks_array.Count; ++i)
                {
                    Block block = blocks_array[i];
                    // Percent chances, tested with Random.Range(0, 100) < chance, which picks from
                    // 0..99. With 20, the values 0..19 pass, so the chance is 20 in 100. Artefact
                    // 5 together with artefact_earthquake_magic doubles both chances to 40 and 20.
                    int chance_mage_chest = 20;
                    int chance_mage_block = 10;
                    if (CheckUseArtefact(5) && artefact_earthquake_magic == true)
                    {
                        chance_mage_chest = 40;
                        chance_mage_block = 20;
                    }
                    // Blocks that hide a bonus are never picked for the chain light and never
                    // moved.
                    if (block != null && block.hidden_bonus_type == 0)
                    {
                        // Type 16 blocks roll against chance_mage_chest and types 1..14 against
                        // chance_mage_block. Each block rolls at most once, because the || stops
                        // after the first side that is true.
                        if (block.block_type == 16 && UnityEngine.Random.Range(0, 100) < chance_mage_chest || (block.block_type >= 1 && block.block_type <= 14) && UnityEngine.Random.Range(0, 100) < chance_mage_block)
                        {
                            if (!block.ice && !block.for_explode)
                            {
                                GameObject go_glow = (GameObject)Instantiate(fx_chain_light_for_magic, block.gameObject.transform.position, Quaternion.identity);
                                MeteoritMove mm = go_glow.GetComponent<MeteoritMove>();
                                mm.SetPoint(block.column, block.row);
                            }
                            // A block that wins the roll is never shaken, even when ice or
                            // for_explode stopped it from getting the chain light.
                            continue;
                        }
                    }
                    if (block != null && !block.ice && block.hidden_bonus_type == 0)
                    {
                        // Other unfrozen blocks get CheckAndMoveBlock with random arguments 2..4
                        // and 1..4, since Random.Range with int bounds leaves out the upper bound.
                        CheckAndMoveBlock(block, UnityEngine.Random.Range(2, 5), UnityEngine.Random.Range(1, 5));
                    }
                }
                if (earthquake_effect != null)
                {
                    Instantiate(earthquake_effect, Vector3.zero, Quaternion.identity);
                }
                // curr_earthquake_time and earthquake_strength are set, and the camera position is
                // saved here, for the ongoing shake.
                curr_earthquake_time = earthquake_time;
                save_camera_pos = Camera.mainCamera.transform.position;
                earthquake_strength = 1;
                sound_control.PlaySound("magic_apply_earthquake", Vector3.zero);
                // Starts two NexusMagicBomb coroutines on random background tiles. len_num_map
                // counts the starts still to do, and send_left makes the first tile come from the
                // left half of the viewport and the second from the right half.
                int len_num_map = 2;
                bool send_left = true;
                int count_ln = 0;
                while (len_num_map > 0)
                {
                    count_ln++;
                    BackTile back_tile = back_tiles[UnityEngine.Random.Range(0, back_tiles.Count)];
                    Vector3 viewport = Camera.main.WorldToViewportPoint(back_tile.position);
                    // A tile qualifies only when crosses_map is 0 there and the tile is vertically
                    // inside the viewport (y from 0 to 1).
                    if (back_tile != null && crosses_map[back_tile.column, back_tile.row] == 0 && viewport.y >= 0 && viewport.y <= 1)
                    {
                        if ((send_left == true && viewport.x <= 0.5f) || (send_left == false && viewport.x >= 0.5f))
                        {
                            send_left = !send_left;
                            len_num_map--;
                            // len_num_map is decremented first, so the first argument is 1 * 0.5 =
                            // 0.5 for the first tile and 0 for the second.
                            StartCoroutine(NexusMagicBomb(len_num_map * 0.5f, back_tile.column, back_tile.row, 1));
                        }
                    }
                    // The random search is capped at 1000 tries, so the loop ends even when no
                    // visible tile fits, and fewer than two coroutines may start.
                    if (count_ln > 1000) break;
                }
                break;
            case MAGIC.M_CREATE_BACK_TILE:
                // This branch reads the cell from GetCurrentPointInMap, not from mouse_point.
                POINT create_bt_point = GetCurrentPointInMap();
                Instantiate(magic_click_effect, new Vector3(CalcPosX(create_bt_point.column), 0, CalcPosY(create_bt_point.row)), Quaternion.identity);
                // A tile is only created on a cell whose background_map value is 0. Otherwise only
                // the click effect plays.
                if (background_map[create_bt_point.column, create_bt_point.row] == 0)
                {
                    // Random.Range(1, 3) gives 1 or 2 as the new background value. It is written
                    // before CreateBackTile is called.
                    background_map[create_bt_point.column, create_bt_point.row] = UnityEngine.Random.Range(1, 3);
                    CreateBackTile(create_bt_point.column, create_bt_point.row);
                    if (create_tile_effect != null)
                    {
                        Instantiate(create_tile_effect, new Vector3(CalcPosX(create_bt_point.column), 0, CalcPosY(create_bt_point.row)), Quaternion.identity);
                    }
                    sound_control.PlaySound("magic_apply_tile", new Vector3(CalcPosX(create_bt_point.column), 0, CalcPosY(create_bt_point.row)));
                    // The create_tile_for_magic object is taken out of tiles_for_magic. It fades
                    // out when it has a FadeObject and is destroyed at once otherwise.
                    if (create_tile_for_magic != null)
                    {
                        tiles_for_magic.Remove(create_tile_for_magic);
                        FadeObject fader = (FadeObject)create_tile_for_magic.GetComponent(typeof(FadeObject));
                        if (fader != null)
                        {
                            fader.Play();
                        }
                        else
                        {
                            Destroy(create_tile_for_magic);
                        }
                    }
                }
                break;
            case MAGIC.M_TELEPORT_HERO:
                POINT point_for_teleport = GetCurrentPointInMap();
                Instantiate(magic_click_effect, new Vector3(CalcPosX(point_for_teleport.column), 0, CalcPosY(point_for_teleport.row)), Quaternion.identity);
                // The target needs a background tile and a 0 in pathfinding_map_for_hero.
                // CanTeleportHere then applies its own check.
                if (background_map[point_for_teleport.column, point_for_teleport.row] > 0 && pathfinding_map_for_hero[point_for_teleport.column, point_for_teleport.row] == 0)
                {
                    if (CanTeleportHere(point_for_teleport.column, point_for_teleport.row))
                    {
                        // Both maps are cleared at the old cell and marked at the new one before
                        // TeleportHero runs, because hero_script.column and row still hold the old
                        // cell at this point.
                        pathfinding_map[hero_script.column, hero_script.row] = 0;
                        pathfinding_map[point_for_teleport.column, point_for_teleport.row] = 1;
                        pathfinding_map_for_hero[hero_script.column, hero_script.row] = 0;
                        pathfinding_map_for_hero[point_for_teleport.column, point_for_teleport.row] = 1;
                        hero_script.TeleportHero(point_for_teleport.column, point_for_teleport.row);
                        if (teleport_apply_effect != null)
                        {
                            GameObject p_effect = (GameObject)Instantiate(teleport_apply_effect, new Vector3(CalcPosX(point_for_teleport.column), 0, CalcPosY(point_for_teleport.row)), Quaternion.identity);
                            // The effect is turned 270 degrees about X after it is created.
                            p_effect.transform.Rotate(new Vector3(270, 0, 0));
                        }
                        sound_control.PlaySound("magic_apply_teleport", new Vector3(CalcPosX(point_for_teleport.column), 0, CalcPosY(point_for_teleport.row)));
                    }
                }
                break;
            case MAGIC.M_CLONE:
                Instantiate(magic_click_effect, new Vector3(CalcPosX(mouse_point.column), 0, CalcPosY(mouse_point.row)), Quaternion.identity);
                Block block_cl = FindBlock(mouse_point.column, mouse_point.row);
                // Cloning needs a normal block of type 1..14 on the clicked cell.
                if (block_cl != null && block_cl.block_type >= 1 && block_cl.block_type <= 14)
                {
                    List<POINT> points_clone = new List<POINT>();
                    // Collects up to four orthogonal neighbours whose pathfinding_map value is 0
                    // as clone targets.
                    if (pathfinding_map[mouse_point.column - 1, mouse_point.row] == 0)
                    {
                        POINT pt;
                        pt = new POINT();
                        pt.column = mouse_point.column - 1;
                        pt.row = mouse_point.row;
                        points_clone.Add(pt);
                    }
                    if (pathfinding_map[mouse_point.column + 1, mouse_point.row] == 0)
                    {
                        POINT pt;
                        pt = new POINT();
                        pt.column = mouse_point.column + 1;
                        pt.row = mouse_point.row;
                        points_clone.Add(pt);
                    }
                    if (pathfinding_map[mouse_point.column, mouse_point.row - 1] == 0)
                    {
                        POINT pt;
                        pt = new POINT();
                        pt.column = mouse_point.column;
                        pt.row = mouse_point.row - 1;
                        points_clone.Add(pt);
                    }
                    if (pathfinding_map[mouse_point.column, mouse_point.row + 1] == 0)
                    {
                        POINT pt;
                        pt = new POINT();
                        pt.column = mouse_point.column;
                        pt.row = mouse_point.row + 1;
                        points_clone.Add(pt);
                    }
                    int s_clone = clone_strenght;
                    // Types 10..14 clone only once. Other types clone clone_strenght times but
                    // never more than the free neighbours, because each used point is removed from
                    // points_clone. Example: clone_strenght 3 with two free neighbours gives two
                    // clones.
                    if (block_cl.block_type >= 10 && block_cl.block_type <= 14) s_clone = 1;
                    for (int i = 0; i < s_clone; i++)
                    {
                        if (points_clone.Count > 0)
                        {
                            int idx = UnityEngine.Random.Range(0, points_clone.Count);
                            POINT pt_cloning = points_clone[idx];
                            CreateBlock(pt_cloning.column, pt_cloning.row, block_cl.block_type);
                            points_clone.Remove(points_clone[idx]);
                            // The sound plays once for each clone made, always at the clicked
                            // cell.
                            sound_control.PlaySound("magic_apply_clone", new Vector3(CalcPosX(mouse_point.column), 0, CalcPosY(mouse_point.row)));
                        }
                    }
                }
                break;
            case MAGIC.M_GIFT:
                int count_gifts = gift_count;
                // The tutorial gift places three fixed blocks (types 13, 10 and 13) at fixed
                // cells. It marks both pathfinding maps whether or not CreateBlock returned a
                // block, then leaves through the same reset as the rest of the method.
                if (tutorial_gift == true)
                {
                    Block block_g = CreateBlock(29, 24, 13);
                    pathfinding_map[29, 24] = 1;
                    pathfinding_map_for_hero[29, 24] = 1;
                    if (block_g != null)
                    {
                        block_g.is_gift = true;
                        Instantiate(magic_click_effect, new Vector3(CalcPosX(29), 0, CalcPosY(24)), Quaternion.identity);
                        sound_control.PlaySound("magic_apply_gift", Vector3.zero, null, true);
                    }
                    block_g = CreateBlock(26, 22, 10);
                    pathfinding_map[26, 22] = 1;
                    pathfinding_map_for_hero[26, 22] = 1;
                    if (block_g != null)
                    {
                        block_g.is_gift = true;
                        Instantiate(magic_click_effect, new Vector3(CalcPosX(26), 0, CalcPosY(22)), Quaternion.identity);
                    }
                    block_g = CreateBlock(21, 29, 13);
                    pathfinding_map[21, 29] = 1;
                    pathfinding_map_for_hero[21, 29] = 1;
                    if (block_g != null)
                    {
                        block_g.is_gift = true;
                        Instantiate(magic_click_effect, new Vector3(CalcPosX(21), 0, CalcPosY(29)), Quaternion.identity);
                    }
                    selected_magic = MAGIC.M_NONE;
                    magic_mode = false;
                    GameLoop.num_mana_button = -1;
                    CreateBlocksMap();
                    break;
                }
                // Pack 8 level 3 always uses gift type 13. A negative type means no gift is
                // unlocked yet, and the magic is cancelled.
                int cur_gift_type = GetGiftType();
                if (pack_num == 8 && level_num == 3)
                {
                    cur_gift_type = 13;
                }
                if (cur_gift_type < 0)
                {
                    selected_magic = MAGIC.M_NONE;
                    magic_mode = false;
                    GameLoop.num_mana_button = -1;
                    break;
                }
                // FindEmptyBlocks(true) fills empty_back. With no empty cells the branch ends and
                // no gift is placed.
                FindEmptyBlocks(true);
                if (empty_back.Count == 0) break;
                // The centre defaults to cell (12, 12). It is replaced by the cell under the
                // screen centre on a BackgroundPlane hit. When several hits are BackgroundPlanes,
                // the last one in hits_c wins.
                POINT center_pt = new POINT(12, 12);
                Ray ray_c = Camera.main.ScreenPointToRay(new Vector3(Camera.mainCamera.pixelWidth * 0.5f, Camera.mainCamera.pixelHeight * 0.5f, 0));
                RaycastHit[] hits_c = Physics.RaycastAll(ray_c);
                for (int i = 0; i < hits_c.Length; ++i)
                {
                    BackgroundPlane back = (BackgroundPlane)hits_c[i].collider.gameObject.GetComponent(typeof(BackgroundPlane));
                    if (back != null)
                    {
                        center_pt.column = CalcColumn(hits_c[i].point.x + 15f);
                        center_pt.row = CalcRow(hits_c[i].point.z + 15f);
                    }
                }
                List<POINT> empty_back_cop = new List<POINT>();
                for (int i = 0; i < empty_back.Count; ++i)
                {
                    POINT eb = empty_back[i];
                    // Keeps empty cells strictly within 7 cells of the centre on both axes, a 15
                    // by 15 window. Example: centre column 20 keeps columns 13..27.
                    if (center_pt.column - 8 < eb.column && center_pt.column + 8 > eb.column && center_pt.row - 8 < eb.row && center_pt.row + 8 > eb.row)
                    {
                        // Inside that window, a cell left of the centre column is also dropped
                        // when its row is less than center_pt.row minus its own column.
                        if (eb.column < center_pt.column && eb.row < center_pt.row - eb.column) continue;
                        empty_back_cop.Add(eb);
                    }
                }
                // Each pass places at most one gift. Passes whose picked cell already holds a
                // block use up their count without placing anything.
                for (int c = 0; c < count_gifts; ++c)
                {
                    POINT pos_gift;
                    // Gifts come from the near-centre list first and from the whole empty list
                    // once that list runs out. The chosen point is removed so two gifts never
                    // share a cell. If both lists are empty, no further gifts are placed.
                    if (empty_back_cop.Count > 0)
                    {
                        int eb_idx = UnityEngine.Random.Range(0, empty_back_cop.Count);
                        pos_gift = empty_back_cop[eb_idx];
                        empty_back_cop.Remove(empty_back_cop[eb_idx]);
                        // On pack 2 level 1 the four orthogonal neighbours of each placed gift are
                        // removed from the list being used, so gifts there never touch side by
                        // side.
                        if (pack_num == 2 && level_num == 1)
                        {
                            RemoveAllPointsNear(ref empty_back_cop, pos_gift);
                        }
                    }
                    else
                    {
                        if (empty_back.Count == 0) break;
                        int eb_idx = UnityEngine.Random.Range(0, empty_back.Count);
                        pos_gift = empty_back[eb_idx];
                        empty_back.Remove(empty_back[eb_idx]);
                        if (pack_num == 2 && level_num == 1)
                        {
                            RemoveAllPointsNear(ref empty_back, pos_gift);
                        }
                    }
                    if (FindBlock(pos_gift.column, pos_gift.row) == null)
                    {
                        Block block_g = CreateBlock(pos_gift.column, pos_gift.row, cur_gift_type);
                        if (block_g != null)
                        {
                            block_g.is_gift = true;
                            Instantiate(magic_click_effect, new Vector3(CalcPosX(pos_gift.column), 0, CalcPosY(pos_gift.row)), Quaternion.identity);
                            // The gift sound plays only when the first pass creates a block. If
                            // that pass places nothing, no sound plays.
                            if (c == 0)
                            {
                                sound_control.PlaySound("magic_apply_gift", Vector3.zero, null, true);
                            }
                        }
                        CreateBlocksMap();
                    }
                    // A new type is drawn for each gift, so one cast can mix types. Pack 8 level 3
                    // again forces 13.
                    cur_gift_type = GetGiftType();
                    if (pack_num == 8 && level_num == 3)
                    {
                        cur_gift_type = 13;
                    }
                }
                break;
        }
        selected_magic = MAGIC.M_NONE;
        magic_mode = false;
        GameLoop.num_mana_button = -1;
    }
    /// <summary>
    /// Removes from the list any point directly left, right, above or below pos. Diagonal points
    /// stay.
    /// </summary>
    private void RemoveAllPointsNear(ref List<POINT> _empty_point, POINT pos)
    {
        // The list is walked from the end so that removing an entry does not shift entries not yet
        // visited.
        for (int i = _empty_point.Count - 1; i >= 0; --i)
        {
            if (_empty_point[i].column == pos.column - 1)
            {
                if (_empty_point[i].row == pos.row)
                {
                    _empty_point.Remove(_empty_point[i]);
                    continue;
                }
            }
            if (_empty_point[i].column == pos.column + 1)
            {
                if (_empty_point[i].row == pos.row)
                {
                    _empty_point.Remove(_empty_point[i]);
                    continue;
                }
            }
            if (_empty_point[i].column == pos.column)
            {
                if (_empty_point[i].row == pos.row - 1)
                {
                    _empty_point.Remove(_empty_point[i]);
                    continue;
                }
            }
            if (_empty_point[i].column == pos.column)
            {
                if (_empty_point[i].row == pos.row + 1)
                {
                    _empty_point.Remove(_empty_point[i]);
                    continue;
                }
            }

        }
        
    }
    /// <summary>
    /// Picks a random unlocked gift block type: 10 bomb, 11 impulse, 12 pipe, 13 clone, or -1 when
    /// none is unlocked. With _only_round set, clone and pipe are never offered.
    /// </summary>
    private int GetGiftType(bool _only_round=false)
    {
        // Progress is the higher of the stored last easy level and the current level, compared as
        // pack and level separately. Example: stored pack 1 level 7 while playing pack 1 level 3
        // gives pack 1, level 7, which unlocks bomb and clone.
        int lelve_easy = InsertHighScore.GetLastLevelEasy();
        int pack = InsertHighScore.GetPackNum(lelve_easy);
        int lelve = InsertHighScore.GetLevelInPackNum(lelve_easy);
        int max_pack_num = pack_num;
        int max_level_num = level_num;
        if (pack < max_pack_num)
        {
            pack = max_pack_num;
        }
        if (lelve < max_level_num)
        {
            lelve = max_level_num;
        }
        bool use_bomb = false;
        bool use_impuls = false;
        bool use_pipe = false;
        bool use_clone = false;
        int avaliable_gifts = 0;
        // Clone unlocks from pack 1 level 6, bomb from pack 1 level 5, and any pack above 1
        // unlocks both. magic_cheat unlocks both at any progress.
        if ((pack == 1 && lelve >= 6) || pack > 1 || magic_cheat)
        {
            if (!_only_round)
            {
                use_clone = true;
                avaliable_gifts++;
            }
        }
        if ((pack == 1 && lelve >= 5) || pack > 1 || magic_cheat)
        {
            use_bomb = true;
            avaliable_gifts++;
        }

        // On pack 8 level 3 the pack > 2 rule is switched off. There the impulse comes only from
        // its own clause and the pipe is never offered.
        bool cannot_use_similar_gifts = true;
        if (pack_num == 8 && level_num == 3)
        {
            cannot_use_similar_gifts = false;
        }
        // The impulse and pipe checks use pack_num and level_num for pack 2, but the combined pack
        // for packs above 2.
        if ((pack_num == 2 && level_num >= 4) || (pack > 2 && cannot_use_similar_gifts) || (pack_num == 8 && level_num == 3))
        {
            use_impuls = true;
            avaliable_gifts++;
        }
        if ((pack_num == 2 && level_num >= 4) || (pack > 2 && cannot_use_similar_gifts))
        {
            if (!_only_round)
            {
                use_pipe = true;
                avaliable_gifts++;
            }
        }
        // Random.Range(10, 14) gives 10..13 and is drawn again until it hits an enabled type. At
        // least one type is enabled whenever avaliable_gifts is nonzero, so the loop ends. Type 14
        // is never returned.
        if (avaliable_gifts!=0)
        {
            do
            {

                int b_type = UnityEngine.Random.Range(10, 14);
                switch (b_type)
                {
                    case 10:
                        if (use_bomb) return (10);
                        break;
                    case 11:
                        if (use_impuls) return (11);
                        break;
                    case 12:
                        if (use_pipe) return (12);
                        break;
                    case 13:
                        if (use_clone) return (13);
                        break;
                }
            }
            while(true);            
        }      
        return (-1);
    }
    /// <summary>
    /// Finds the block at the cell and explodes it. An empty cell is ignored by the null guard in
    /// the other overload.
    /// </summary>
    public void ExplodeBlock(int _column, int _row, bool _magic)
    {
        ExplodeBlock(FindBlock(_column, _row), _magic);
    }
    /// <summary>
    /// Sets off every bonus block among the four orthogonal neighbours as a magic explosion.
    /// Diagonal neighbours are not checked.
    /// </summary>
    public void ExplodeBonusesNearBlock(int _column, int _row)
    {
        Block block;
        block = FindBlock(_column - 1, _row);
        if (block!=null)
        {
            if (IsBonusBlock(block.block_type))
            {
                ExplodeBlock(block, true);
            }
        }
        block = FindBlock(_column + 1, _row);
        if (block != null)
        {
            if (IsBonusBlock(block.block_type))
            {
                ExplodeBlock(block, true);
            }
        }
        block = FindBlock(_column, _row - 1);
        if (block != null)
        {
            if (IsBonusBlock(block.block_type))
            {
                ExplodeBlock(block, true);
            }
        }
        block = FindBlock(_column, _row + 1);
        if (block != null)
        {
            if (IsBonusBlock(block.block_type))
            {
                ExplodeBlock(block, true);
            }
        }

    }
    /// <summary>
    /// Marks one block for explosion and starts its special effect. Blocks already marked, or
    /// flagged nexus_chest_spawn, are skipped, so a block set off twice in a chain is counted once.
    /// </summary>
    public void ExplodeBlock(Block block, bool _magic)
    {
        if (block == null || block.for_explode || block.nexus_chest_spawn) return;
        if (_magic)
        {
            block.magic_explode = true;
        }
        // Types 10 and 13 start a bomb explosion centred on the block, with the third argument
        // true only for type 13. The block is then marked with a waiting time of 0.
        if (block.block_type == 10 || block.block_type == 13)
        {
            POINT destroy_p;
            destroy_p.column = block.column;
            destroy_p.row = block.row;
            SetSaveCameraPos();
            ExplodeBomb(0, destroy_p, block.block_type == 13, false);
            block.for_explode = true;
            block.waiting_time_for_explode = 0.0f;
        }
        else
        {
            block.for_explode = true;
            // Type 12 also fires ExplodeRocket. Other types are only marked for_explode.
            if (block.block_type == 12)
            {
                ExplodeRocket(block);
            }
        }
        // Each accepted explosion adds 10 points, and ExplodeChests runs after it.
        this_level_score += 10;
        ExplodeChests();
    }
    /// <summary>
    /// Pushes blocks outward from the cell in square rings, working from the outer ring inward,
    /// then gives the centre block a random direction 1..4. Cells on the top edge (row offset -i)
    /// are pushed in direction 1 and the bottom edge in direction 2, while the remaining cells on
    /// the left and right edges are pushed in directions 3 and 4. Example: strength 2 visits 16
    /// cells on ring 2, then 8 on ring 1, then the centre.
    /// </summary>
    private void ApplyImpuls(int _col, int _row)
    {
        for (int i = start_impuls_strenght; i > 0; --i)
        {
            for (int iy = -i; iy < i + 1; ++iy)
            {
                int _dir = 0;
                if ((iy == -i || iy == i))
                {
                    for (int ix = -i; ix < i + 1; ++ix)
                    {
                        if (iy == -i)
                        {
                            _dir = 1;
                        }
                        else
                        {
                            _dir = 2;
                        }
                        CheckAndMoveImpulsBlock(_col + ix, _row + iy, start_impuls_strenght - i + 12, _dir);
                    }
                }
                else
                {
                    CheckAndMoveImpulsBlock(_col - i, _row + iy, start_impuls_strenght - i + 12, 3);
                    CheckAndMoveImpulsBlock(_col + i, _row + iy, start_impuls_strenght - i + 12, 4);
                }
            }
        }
        //central mob
        CheckAndMoveImpulsBlock(_col, _row, start_impuls_strenght + 11, UnityEngine.Random.Range(1, 5));
    }
    /// <summary>
    /// Pushes whatever is on the cell: a block, or the hero when no block is there (except on pack
    /// 2 level 7). Only the hero and blocks of types 1..14 or 16 without a hidden bonus are pushed.
    /// It tries the given direction, then the two sideways directions in random order.
    /// </summary>
    private bool CheckAndMoveImpulsBlock(int _col, int _row, int _strenght, int _dir)
    {
        bool apply = false;
        BaseObj block;
        block = FindBlock(_col, _row);
        bool is_hero = false;
        if (block == null && hero_script.column == _col && hero_script.row == _row)
        {
            if (!(pack_num == 2 && level_num == 7))
            {
                is_hero = true;
                block = hero_script;
            }
        }
        if (block != null)
        {
            if (is_hero || (((Block)block).hidden_bonus_type == 0 && ((((Block)block).block_type >= 1 && ((Block)block).block_type <= 14) || ((Block)block).block_type == 16)))
            {
                apply = CheckAndMoveImpulsBlock(block, _dir);
                if (!apply)
                {
                    int _dir1, _dir2;
                    GetImpulsDir(_dir, out _dir1, out _dir2);
                    apply = CheckAndMoveImpulsBlock(block, _dir1);
                    if (!apply)
                    {
                        apply = CheckAndMoveImpulsBlock(block, _dir2);
                    }
                }
                if (!apply)
                {
                    // As a last try, an object that is not yet moving is pushed in the opposite
                    // direction. The return value reflects only the first three tries.
                    if ((is_hero && moving_object == null) || (!is_hero && ((Block)block).moving_object == null))
                    {
                        CheckAndMoveImpulsBlock(block, BackDir(_dir));
                    }
                }
            }
        }
        return (apply);
    }
    /// <summary>
    /// Directions come in opposite pairs: 1 and 2, 3 and 4. Any other value gives 1.
    /// </summary>
    private int BackDir(int _dir)
    {
        if (_dir == 1) return (2);
        if (_dir == 2) return (1);
        if (_dir == 3) return (4);
        if (_dir == 4) return (3);
        return (1);
    }
    /// <summary>
    /// Gives the two directions at right angles to _dir in random order. Example: for 1 or 2 the
    /// result is 3,4 or 4,3.
    /// </summary>
    private void GetImpulsDir(int _dir, out int _dir_1, out int _dir_2)
    {
        if (_dir == 1 || _dir == 2)
        {
            _dir_1 = UnityEngine.Random.Range(3, 5);
            if (_dir_1 == 3)
                _dir_2 = 4;
            else
                _dir_2 = 3;
        }
        else
        {
            _dir_1 = UnityEngine.Random.Range(1, 3);
            if (_dir_1 == 1)
                _dir_2 = 2;
            else
                _dir_2 = 1;
        }
    }
    /// <summary>
    /// Moves one object to a random free cell in the given direction and reports whether a move
    /// happened. An object that is already moving is refused. The hero counts as moving when the
    /// level's moving_object is set, and a block when its own moving_object is set.
    /// </summary>
    private bool CheckAndMoveImpulsBlock(BaseObj block, int _dir)
    {
        bool is_hero = false;
        if (hero_script.column == block.column && hero_script.row == block.row)
        {
            is_hero = true;
        }
        if ((is_hero && moving_object != null) || (!is_hero && ((Block)block).moving_object != null))
        {
            return (false);
        }
        bool apply = false;
        int left = block.column;
        int up = block.row;
        // The push goes ahead only when FindBlock with the extra argument 2 finds nothing at the
        // object's cell.
        Block block_2 = FindBlock(left, up, 2);
        // Candidate distances are 2..4 cells for blocks and 4..10 for the hero.
        int _min_s = 2;
        int _max_s = 4;
        if (is_hero)
        {
            _min_s = 4;
            _max_s = 10;
        }
        if (block_2 == null && block!=null)
        {
            if ((hero_script.column == block.column && hero_script.row == block.row) || (((Block)block).block_type >= 1 && ((Block)block).block_type <= 14 || ((Block)block).block_type == 16))
            {
                List<POINT> points = new List<POINT>();
                // For directions 1 and 2, each distance d gives one row at d cells up (1) or down
                // (2), spanning columns -d..+d. Example: a block at (10,10) with direction 2 looks
                // at rows 12, 13 and 14, over columns 8..12, 7..13 and 6..14.
                if (_dir == 1 || _dir == 2)
                {
                    for (int _is = _min_s; _is <= _max_s; ++_is)
                    {
                        int _dir_x = -1;
                        if (_dir == 2)
                        {
                            _dir_x = 1;
                        }
                        for (int _ix = -_is; _ix < _is + 1; ++_ix)
                        {
                            // A candidate must lie inside the level, have a background tile, have
                            // a 0 in pathfinding_map, and not be a nexus_additional_chest_spawn
                            // cell.
                            if (left + _ix >= 0 && left + _ix < BaseObj.level_size_x && up + _is * _dir_x >= 0 && up + _is * _dir_x < BaseObj.level_size_y 
                                && background_map[left + _ix, up + _is * _dir_x] != 0 && pathfinding_map[left + _ix, up + _is * _dir_x] == 0)
                            {
                                bool nexus_chest = false;
                                for (int i = 0; i < nexus_additional_chest_spawn.Count; ++i)
                                {
                                    if (nexus_additional_chest_spawn[i].column == left + _ix)
                                    {
                                        if (nexus_additional_chest_spawn[i].row == up + _is * _dir_x)
                                        {
                                            nexus_chest = true;
                                        }
                                    }
                                }
                                if (!nexus_chest)
                                {
                                    POINT pt;
                                    pt = new POINT();
                                    pt.column = left + _ix;
                                    pt.row = up + _is * _dir_x;
                                    points.Add(pt);
                                }
                            }
                        }
                    }
                }
                if (_dir == 3 || _dir == 4)
                {
                    // For directions 3 and 4 the same band is built on columns at d cells left (3)
                    // or right (4), spanning rows -d..+d.
                    for (int _is = _min_s; _is <= _max_s; ++_is)
                    {
                        int _dir_x = -1;
                        if (_dir == 4)
                        {
                            _dir_x = 1;
                        }
                        for (int _iy = -_is; _iy < _is + 1; ++_iy)
                        {
                            if (left + _is * _dir_x >= 0 && left + _is * _dir_x < BaseObj.level_size_x && up + _iy >= 0 && up + _iy < BaseObj.level_size_y 
                                && background_map[left + _is * _dir_x, up + _iy] != 0 && pathfinding_map[left + _is * _dir_x, up + _iy] == 0)
                            {
                                bool nexus_chest = false;
                                for (int i = 0; i < nexus_additional_chest_spawn.Count; ++i)
                                {
                                    if (nexus_additional_chest_spawn[i].column == left + _is * _dir_x)
                                    {
                                        if (nexus_additional_chest_spawn[i].row == up + _iy)
                                        {
                                            nexus_chest = true;
                                        }
                                    }
                                }
                                if (!nexus_chest)
                                {
                                    POINT pt;
                                    pt = new POINT();
                                    pt.column = left + _is * _dir_x;
                                    pt.row = up + _iy;
                                    points.Add(pt);
                                }
                            }
                        }
                    }
                }
                if (points.Count > 0)
                {
                    int r_pt = UnityEngine.Random.Range(0, points.Count);
                    // Impuls receives a random candidate, and CreateBlocksMap is then called so
                    // the maps reflect the move.
                    block.Impuls(points[r_pt].column, points[r_pt].row);
                    apply = true;
                    points.Remove(points[r_pt]);
                    CreateBlocksMap();
                }
            }
        }
        return (apply);
    }
    /// <summary>
    /// Looks for a cell for the block to walk to along a path. Distances run from _strenght -
    /// _radius up to _strenght, and the half-width of each band shrinks by one per step. Example:
    /// strength 5 and radius 2 give distances 3, 4, 5 with half-widths 5, 4, 3. The first candidate
    /// reachable by CalcPath wins.
    /// </summary>
    private bool CheckAndMoveImpulsBlockOld(Block block, int _strenght, int _dir, int _radius)
    {
        if (block.moving_object != null)
        {
            return (false);
        }
        bool apply = false;
        int left = block.column;
        int up = block.row;
        Block block_2 = FindBlock(left, up, 2);
        if (block_2 == null && block != null)
        {
            if (block.block_type >= 1 && block.block_type <= 14 || block.block_type == 16)
            {
                List<POINT> points = new List<POINT>();
                if (_dir == 1 || _dir == 2)
                {
                    // _is keeps the starting strength as the upper bound, while _strenght itself
                    // is decremented to narrow the next band.
                    for (int _is = _strenght, __is = _strenght - _radius; __is <= _is; ++__is)
                    {
                        int _dir_x = -1;
                        if (_dir == 2)
                        {
                            _dir_x = 1;
                        }
                        for (int _ix = -_strenght; _ix < _strenght + 1; ++_ix)
                        {
                            if (background_map[left + _ix, up + __is * _dir_x] != 0 && pathfinding_map[left + _ix, up + __is * _dir_x] == 0)
                            {
                                POINT pt;
                                pt = new POINT();
                                pt.column = left + _ix;
                                pt.row = up + __is * _dir_x;
                                points.Add(pt);
                            }
                        }
                        _strenght--;
                    }
                }
                if (_dir == 3 || _dir == 4)
                {
                    for (int _is = _strenght, __is = _strenght - _radius; __is <= _is; ++__is)
                    {
                        int _dir_x = -1;
                        if (_dir == 4)
                        {
                            _dir_x = 1;
                        }
                        for (int _iy = -_strenght; _iy < _strenght + 1; ++_iy)
                        {
                            if (background_map[left + __is * _dir_x, up + _iy] != 0 && pathfinding_map[left + __is * _dir_x, up + _iy] == 0)
                            {
                                POINT pt;
                                pt = new POINT();
                                pt.column = left + __is * _dir_x;
                                pt.row = up + _iy;
                                points.Add(pt);
                            }
                        }
                        _strenght--;
                    }
                }
                while (points.Count > 0)
                {
                    int r_pt = UnityEngine.Random.Range(0, points.Count);
                    POINT pos = points[r_pt];
                    Block[] blocks = new Block[8];
                    blocks[0] = FindBlock(pos.column - 1, pos.row);
                    blocks[1] = FindBlock(pos.column + 1, pos.row);
                    blocks[2] = FindBlock(pos.column - 1, pos.row - 1);
                    blocks[3] = FindBlock(pos.column, pos.row - 1);
                    blocks[4] = FindBlock(pos.column + 1, pos.row - 1);
                    blocks[5] = FindBlock(pos.column - 1, pos.row + 1);
                    blocks[6] = FindBlock(pos.column, pos.row + 1);
                    blocks[7] = FindBlock(pos.column + 1, pos.row + 1);
                    bool is_block = false;
                    // A candidate is rejected when any of its eight neighbours is the same type as
                    // the block or of type 10..14.
                    for (int b = 0; b < 8; ++b)
                    {
                        if (blocks[b] != null)
                            if (blocks[b].block_type == block.block_type || (blocks[b].block_type >= 10 && blocks[b].block_type <= 14))
                            {
                                is_block = true;
                                break;
                            }
                    }
                    // CalcPath writes the route into the block's path fields. A failed or rejected
                    // candidate is removed and another is drawn, until one works or the list is
                    // empty.
                    if (!is_block && CalcPath(out block.path_final_vector, out block.path_final, left, up, pos.column, pos.row, true))
                    {
                        block.path_count = 0;
                        // FindPathForMove works on selected_object and move_pos_x/move_pos_y, so
                        // the block is made the selection for the call and the previous selection
                        // is put back right after.
                        GameObject temp = selected_object;
                        selected_object = block.gameObject;
                        move_pos_x = points[r_pt].column;
                        move_pos_y = points[r_pt].row;
                        FindPathForMove(false);
                        selected_object = temp;
                        apply = true;
                        break;
                    }
                    points.Remove(points[r_pt]);

                }
            }
        }
        return (apply);
    }
}

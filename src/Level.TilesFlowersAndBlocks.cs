/*
 * Builds the level's scene objects from its integer maps: background tiles, decorative and bonus
 * flowers, and blocks on two layers. Each is a prefab picked by type code and placed at the cell's
 * position, and each cell's walkability is written to pathfinding_map and
 * pathfinding_map_for_hero. Bonus and hole flowers are either hidden inside a block already found
 * at their cell or spawned directly. Flower type 226 records the secret door cell, which
 * CreateBlock later checks for door type 18. InitBlocks rebuilds the block parents, creates both
 * block layers with start_block_init set, then adds snow and random hidden bonuses after
 * CreateBlocksMap.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public partial class Level : BaseObj
{
	/// <summary>
	/// Creates one background cell from background_map and registers it in back_tiles; when magic
	/// is true the new tile fades in and the early-level rule that hides tile visuals is skipped.
	/// </summary>
	public void CreateBackTile(int column, int row, bool magic)
	{
		bool flag = false;
		// flag means the cell keeps its BackTile and pathfinding data but gets no visual tile. It
		// is set for non-magic calls in packs below 4 and in pack 4 levels below 6, and for any
		// call in pack 6 level 10.
		if (!magic && (this.pack_num < 4 || (this.pack_num == 4 && this.level_num < 6)))
		{
			flag = true;
		}
		if (this.pack_num == 6 && this.level_num == 10)
		{
			flag = true;
		}
		GameObject gameObject = null;
		// Both maps start at 0 here; the branches below set 1 only for empty cells, crossed cells,
		// or the early return.
		this.pathfinding_map[column, row] = 0;
		this.pathfinding_map_for_hero[column, row] = 0;
		// flag2 marks a cell whose broken-tile value was generated at runtime, so the tile is
		// later given a random destroy pause.
		bool flag2 = false;
		if (this.pack_num == 7 && this.level_num == 6)
		{
			// In pack 7 level 6, empty cells in columns 22..35 and rows 16..31 get a random value
			// from 234 to 249, since Random.Range with ints excludes its upper bound.
			if (this.background_map[column, row] == 0 && column >= 22 && column <= 35 && row >= 16 && row <= 31)
			{
				this.background_map[column, row] = 234 + UnityEngine.Random.Range(0, 16);
				flag2 = true;
			}
			// In that level every cell whose value is outside 234..249 gets no visual tile,
			// whatever the pack rules above decided.
			if (this.background_map[column, row] < 234 || this.background_map[column, row] > 249)
			{
				flag = true;
			}
		}
		if (this.background_map[column, row] < 3)
		{
			// A value of 0 marks both maps with 1 and returns before a BackTile is created, so
			// empty cells never appear in back_tiles.
			if (this.background_map[column, row] == 0)
			{
				this.pathfinding_map[column, row] = 1;
				this.pathfinding_map_for_hero[column, row] = 1;
				return;
			}
			if (!flag)
			{
				// Values 1 and 2 load the tile resource with that same index.
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.TILE, this.background_map[column, row]), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
			}
		}
		else if (!flag)
		{
			// From value 3 upward, each run of 16 values shares one resource: 50 gives (50-3)/16 =
			// 2, so resource 5.
			int num = (this.background_map[column, row] - 3) / 16;
			if (this.background_map[column, row] >= 234 && this.background_map[column, row] <= 249)
			{
				// The 234..249 band is shifted by 10 instead of 3 so that all sixteen values give
				// 14; with the shift of 3, 249 would give 246/16 = 15 and load resource 18 instead
				// of 17.
				num = (this.background_map[column, row] - 10) / 16;
			}
			if (this.background_map[column, row] >= 225 && this.background_map[column, row] <= 232)
			{
				// Values 225..232 always use resource 17 and skip the rotation below.
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.TILE, 17), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
			}
			else
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.TILE, 3 + num), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
			}
		}
		// Crossed cells are marked 1 in both maps even when they have a tile.
		if (this.background_map[column, row] == 0 || this.crosses_map[column, row] != 0)
		{
			this.pathfinding_map[column, row] = 1;
			this.pathfinding_map_for_hero[column, row] = 1;
		}
		if (!flag)
		{
			if (!(this.background_map[column, row] >= 225 && this.background_map[column, row] <= 232))
			{
				// The 270° turn about X is applied to every tile except the 225..232 band.
				gameObject.transform.Rotate(new Vector3(270f, 0f, 0f));
			}
			if (this.background_map[column, row] >= 3)
			{
				AnimatedUVBrush animatedUVBrush = (AnimatedUVBrush)gameObject.GetComponent(typeof(AnimatedUVBrush));
				if (animatedUVBrush != null)
				{
					// The position inside the 16-value run becomes the brush's fps value: 50 gives
					// (50-3)%16 = 15, and 240 gives 237%16 = 13.
					animatedUVBrush.fps = (this.background_map[column, row] - 3) % 16;
					animatedUVBrush.SetStartParam();
				}
			}
		}
		BackTile t = new BackTile(column, row);
		if (this.crosses_map[column, row] != 0)
		{
			t.x_cross = true;
		}
		// For 234..249 the instance is kept as broken_tile and queued in
		// tiles_destroy_after_end_list whether or not it is visible.
		if (this.background_map[column, row] >= 234 && this.background_map[column, row] <= 249)
		{
			t.broken_tile = gameObject;
			t.broken = true;
			this.tiles_destroy_after_end_list.Add(gameObject);
			if (flag2)
			{
				// Only tiles generated in the pack 7 level 6 area get need_destroy, with a pause
				// drawn from 1.2 to 2.5.
				t.need_destroy = true;
				t.destroy_pause = UnityEngine.Random.Range(1.2f, 2.5f);
			}
		}
		else if (this.background_map[column, row] < 225 || this.background_map[column, row] > 232)
		{
			if (!flag)
			{
				// Magic tiles and values 163..177 go to tiles_destroy_after_end_list; other
				// visible tiles are parented under tile_parent.
				if (magic || (this.background_map[column, row] >= 163 && this.background_map[column, row] <= 177))
				{
					this.tiles_destroy_after_end_list.Add(gameObject);
					if (magic)
					{
						// The fade runs once from minimum 1 to maximum 0 at speed 2 and starts at
						// once.
						FadeObject fadeObject = gameObject.AddComponent(typeof(FadeObject)) as FadeObject;
						fadeObject.maximum = 0f;
						fadeObject.minimum = 1f;
						fadeObject.speed = 2f;
						fadeObject.play_automatically = true;
						fadeObject.flipflop = false;
						fadeObject.one_shot = true;
						fadeObject.Play();
					}
				}
				else
				{
					gameObject.transform.parent = this.tile_parent.transform;
				}
			}
		}
		this.back_tiles.Add(t);
	}

	/// <summary>
	/// Same as the three-argument overload with magic false, so the early-level hiding rule
	/// applies.
	/// </summary>
	public void CreateBackTile(int column, int row)
	{
		this.CreateBackTile(column, row, false);
	}

	/// <summary>
	/// Removes the first back_tiles entry at the given cell, sets its background value to 0 and
	/// marks both pathfinding maps 1; a cell with no entry leaves every map unchanged. The tile's
	/// GameObject is not touched here.
	/// </summary>
	public void RemoveBackTile(int _column, int _row)
	{
		for (int i = 0; i < this.back_tiles.Count; i++)
		{
			BackTile backTile = this.back_tiles[i];
			if (_column == backTile.column && _row == backTile.row)
			{
				this.back_tiles.Remove(this.back_tiles[i]);
				this.background_map[_column, _row] = 0;
				this.pathfinding_map[_column, _row] = 1;
				this.pathfinding_map_for_hero[_column, _row] = 1;
				break;
			}
		}
	}

	private void InitFlowers()
	{
	}

	/// <summary>
	/// Handles one flower entry by flower_type: spawn point markers, holes, hidden or direct
	/// bonuses, and decorative flower prefabs, in that order of checks.
	/// </summary>
	private void CreateFlower(float flower_pos_x, float flower_pos_y, int flower_type)
	{
		// Types 262 and 263 only record a grid point in one of two nexus chest spawn lists;
		// nothing is instantiated.
		if (flower_type == 262)
		{
			this.nexus_additional_chest_spawn.Add(new BaseObj.POINT(Level.CalcColumn(flower_pos_x), Level.CalcRow(flower_pos_y)));
			return;
		}
		if (flower_type == 263)
		{
			this.nexus_can_additional_chest_spawn.Add(new BaseObj.POINT(Level.CalcColumn(flower_pos_x), Level.CalcRow(flower_pos_y)));
			return;
		}
		// A hole is created when the cell has no layer-1 block, or one whose block_type is 1..14
		// and not ice; any other layer-1 block keeps the raw hole type as its hidden_bonus_type.
		if (flower_type >= HOLE_1 && flower_type <= HOLE_3)
		{
			int column = Level.CalcColumn(flower_pos_x);
			int num = Level.CalcRow(flower_pos_y);
			Block block = FindBlock(column, num, 1);
			if (block == null || (block != null && block.block_type >= 1 && block.block_type <= 14 && !block.ice))
			{
				this.CreateHole(Level.CalcColumn(flower_pos_x), Level.CalcRow(flower_pos_y), flower_type);
			}
			else
			{
				block.hidden_bonus_type = flower_type;
			}
			return;
		}
		Vector3 b = new Vector3(flower_pos_x, 10f, flower_pos_y);
		// These bonus types are converted with ConvertFlowerBonusToBlock and either hidden or
		// spawned directly.
		if ((flower_type >= 95 && flower_type <= 101) || (flower_type >= 167 && flower_type <= 171) || flower_type == 226 || (flower_type >= 243 && flower_type <= 258))
		{
			int column2 = Level.CalcColumn(flower_pos_x);
			int num2 = Level.CalcRow(flower_pos_y);
			// Type 226 also sets the static secret door position; CreateBlock only reads it for
			// doors created after this point.
			if (flower_type == 226)
			{
				Level.level_have_secret_door = true;
				Level.secret_door_pos.column = column2;
				Level.secret_door_pos.row = num2;
			}
			Block block2 = FindBlock(column2, num2, 1);
			Block block3 = FindBlock(column2, num2, 2);
			Block block4 = FindBlock(column2, num2, 3);
			// The bonus goes into the highest layer present, checking 3, then 2, then 1. The
			// layer-1 block must exist, so a block only on layer 2 or 3 still leads to a direct
			// spawn.
			if (block2 != null)
			{
				if (block4 != null)
				{
					block4.hidden_bonus_type = this.ConvertFlowerBonusToBlock(flower_type);
				}
				else if (block3 != null)
				{
					block3.hidden_bonus_type = this.ConvertFlowerBonusToBlock(flower_type);
				}
				else
				{
					block2.hidden_bonus_type = this.ConvertFlowerBonusToBlock(flower_type);
				}
			}
			else
			{
				CreateBonusFromBlock(column2, num2, this.ConvertFlowerBonusToBlock(flower_type));
			}
			return;
		}
		bool flag = false;
		// The same pack and level rule as CreateBackTile hides decorative flowers, but type 27 is
		// always shown.
		if (this.pack_num < 4 || (this.pack_num == 4 && this.level_num < 6))
		{
			flag = true;
		}
		if (this.pack_num == 6 && this.level_num == 10)
		{
			flag = true;
		}
		if (!flag || flower_type == 27)
		{
			GameObject gameObject;
			// Most ranges of eight consecutive types share one prefab and differ only in the fps
			// set below; 28..31 and 40..185 map one to one, for example 45 gives resource 12 + 45
			// - 40 = 17.
			if (flower_type >= 2 && flower_type <= 9)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 2), b, Quaternion.identity);
			}
			else if (flower_type >= 10 && flower_type <= 17)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 3), b, Quaternion.identity);
			}
			else if (flower_type >= 18 && flower_type <= 25)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 4), b, Quaternion.identity);
			}
			else if (flower_type == 26)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 5), b, Quaternion.identity);
			}
			else if (flower_type == 27)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 6), b, Quaternion.identity);
			}
			else if (flower_type >= 28 && flower_type <= 31)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 7 + flower_type - 28), b, Quaternion.identity);
			}
			else if (flower_type >= 32 && flower_type <= 39)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 11), b, Quaternion.identity);
			}
			else if (flower_type >= 40 && flower_type <= 185)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 12 + flower_type - 40), b, Quaternion.identity);
			}
			else if (flower_type >= 186 && flower_type <= 193)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 158), b, Quaternion.identity);
			}
			else if (flower_type >= 194 && flower_type <= 201)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 159), b, Quaternion.identity);
			}
			else if (flower_type >= 202 && flower_type <= 209)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 160), b, Quaternion.identity);
			}
			else if (flower_type >= 210 && flower_type <= 217)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 161), b, Quaternion.identity);
			}
			else if (flower_type >= 218 && flower_type <= 225)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 162), b, Quaternion.identity);
			}
			else if (flower_type >= 227 && flower_type <= 234)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 163), b, Quaternion.identity);
			}
			else if (flower_type >= 235 && flower_type <= 242)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 164), b, Quaternion.identity);
			}
			else
			{
				// Any type matched by no range, including values from 0 to 1, 94, 102..166 handled
				// above only in part, and 259..261, loads flower resource 1.
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.FLOWER, 1), b, Quaternion.identity);
			}
			if (gameObject)
			{
				FlowerScript flowerScript = (FlowerScript)gameObject.GetComponent(typeof(FlowerScript));
				if (flowerScript)
				{
					flowerScript.flower_type = flower_type;
				}
				// Flat flowers are laid down with a 270° turn about X, while types 64..94 except
				// 87 get the 316.65° and 45° turn below.
				if ((flower_type >= 2 && flower_type <= 63) || (flower_type >= 186 && flower_type <= 225) || (flower_type >= 227 && flower_type <= 242))
				{
					gameObject.transform.Rotate(270f, 0f, 0f);
				}
				if (flower_type > 63 && flower_type < 95 && flower_type != 87)
				{
					gameObject.transform.Rotate(316.65f, 45f, 0f);
				}
				// Each eight-type group passes its offset 0..7 to the animation brush as fps, for
				// example type 5 gives 3. UV brushes also need SetStartParam after the change.
				if (flower_type >= 2 && flower_type <= 9)
				{
					AnimatedTextureBrush animatedTextureBrush = (AnimatedTextureBrush)gameObject.GetComponent(typeof(AnimatedTextureBrush));
					if (animatedTextureBrush != null)
					{
						animatedTextureBrush.fps = flower_type - 2;
					}
				}
				if (flower_type >= 10 && flower_type <= 17)
				{
					AnimatedTextureBrush animatedTextureBrush2 = (AnimatedTextureBrush)gameObject.GetComponent(typeof(AnimatedTextureBrush));
					if (animatedTextureBrush2 != null)
					{
						animatedTextureBrush2.fps = flower_type - 10;
					}
				}
				if (flower_type >= 18 && flower_type <= 25)
				{
					AnimatedUVBrush animatedUVBrush = (AnimatedUVBrush)gameObject.GetComponent(typeof(AnimatedUVBrush));
					if (animatedUVBrush != null)
					{
						animatedUVBrush.fps = flower_type - 18;
						animatedUVBrush.SetStartParam();
					}
				}
				if (flower_type >= 32 && flower_type <= 39)
				{
					AnimatedUVBrush animatedUVBrush2 = (AnimatedUVBrush)gameObject.GetComponent(typeof(AnimatedUVBrush));
					if (animatedUVBrush2 != null)
					{
						animatedUVBrush2.fps = flower_type - 32;
						animatedUVBrush2.SetStartParam();
					}
				}
				if (flower_type >= 186 && flower_type <= 193)
				{
					AnimatedTextureBrush animatedTextureBrush3 = (AnimatedTextureBrush)gameObject.GetComponent(typeof(AnimatedTextureBrush));
					if (animatedTextureBrush3 != null)
					{
						animatedTextureBrush3.fps = flower_type - 186;
					}
				}
				if (flower_type >= 194 && flower_type <= 201)
				{
					AnimatedUVBrush animatedUVBrush3 = (AnimatedUVBrush)gameObject.GetComponent(typeof(AnimatedUVBrush));
					if (animatedUVBrush3 != null)
					{
						animatedUVBrush3.fps = flower_type - 194;
						animatedUVBrush3.SetStartParam();
					}
				}
				if (flower_type >= 202 && flower_type <= 209)
				{
					AnimatedTextureBrush animatedTextureBrush4 = (AnimatedTextureBrush)gameObject.GetComponent(typeof(AnimatedTextureBrush));
					if (animatedTextureBrush4 != null)
					{
						animatedTextureBrush4.fps = flower_type - 202;
					}
				}
				if (flower_type >= 210 && flower_type <= 217)
				{
					AnimatedUVBrush animatedUVBrush4 = (AnimatedUVBrush)gameObject.GetComponent(typeof(AnimatedUVBrush));
					if (animatedUVBrush4 != null)
					{
						animatedUVBrush4.fps = flower_type - 210;
						animatedUVBrush4.SetStartParam();
					}
				}
				if (flower_type >= 218 && flower_type <= 225)
				{
					AnimatedUVBrush animatedUVBrush5 = (AnimatedUVBrush)gameObject.GetComponent(typeof(AnimatedUVBrush));
					if (animatedUVBrush5 != null)
					{
						animatedUVBrush5.fps = flower_type - 218;
						animatedUVBrush5.SetStartParam();
					}
				}
				if (flower_type >= 227 && flower_type <= 234)
				{
					AnimatedUVBrush animatedUVBrush6 = (AnimatedUVBrush)gameObject.GetComponent(typeof(AnimatedUVBrush));
					if (animatedUVBrush6 != null)
					{
						animatedUVBrush6.fps = flower_type - 227;
						animatedUVBrush6.SetStartParam();
					}
				}
				if (flower_type >= 235 && flower_type <= 242)
				{
					AnimatedUVBrush animatedUVBrush7 = (AnimatedUVBrush)gameObject.GetComponent(typeof(AnimatedUVBrush));
					if (animatedUVBrush7 != null)
					{
						animatedUVBrush7.fps = flower_type - 235;
						animatedUVBrush7.SetStartParam();
					}
				}
				// Flowers from the UV-brush groups are parented under flowers_parent, and every
				// other shown flower is kept in flowers_list.
				if ((flower_type >= 18 && flower_type <= 25) || (flower_type >= 32 && flower_type <= 39) || (flower_type >= 194 && flower_type <= 201) || (flower_type >= 210 && flower_type <= 225) || (flower_type >= 227 && flower_type <= 242))
				{
					gameObject.transform.parent = this.flowers_parent.transform;
				}
				else
				{
					this.flowers_list.Add(gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Maps a bonus flower type to the block code stored as hidden_bonus_type or passed to
	/// CreateBonusFromBlock; any type not listed returns 0.
	/// </summary>
	private int ConvertFlowerBonusToBlock(int _flower_type)
	{
		int num = 0;
		switch (_flower_type)
		{
		case 95:
			num = 63;
			break;
		case 96:
			num = 64;
			break;
		case 97:
			num = 65;
			break;
		case 98:
			num = 66;
			break;
		case 99:
			num = 67;
			break;
		case 100:
			num = 68;
			break;
		case 101:
			num = 69;
			break;
		case 167:
			num = 131;
			break;
		case 168:
			num = 132;
			break;
		case 169:
			num = 133;
			break;
		case 170:
			num = 134;
			break;
		case 171:
			num = 135;
			break;
		case 226:
			num = 18;
			break;
		case 258:
			num = 125;
			break;
		}
		// Types 243..257 map in order onto 144..158, for example 250 gives 151; 258 is handled by
		// the switch and gives 125.
		if (_flower_type >= 243 && _flower_type <= 257)
		{
			num = 144 + (_flower_type - 243);
		}
		return num;
	}
	/// <summary>
	/// Rebuilds all block objects from blocks_map and second_blocks_map, destroying the fence,
	/// chest and block parents left from a previous call first.
	/// </summary>
	private void InitBlocks()
	{
		this.current_sound_for_fruits = Level.SOUND_FOR_FRUITS.NONE;
		if (this.fences_parent != null)
		{
			UnityEngine.Object.Destroy(this.fences_parent);
		}
		this.fences_parent = new GameObject("FencesParent");
		this.chest_object_type_list = new List<int>();
		if (this.chest_parents != null)
		{
			GameObject[] array = this.chest_parents;
			for (int i = 0; i < array.Length; i++)
			{
				GameObject gameObject = array[i];
				if (gameObject != null)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
		}
		// Sixteen chest parent slots cover the indices 0..15 that CreateBlock passes to
		// GetChestTransform.
		this.chest_parents = new GameObject[16];
		// While start_block_init is true, CreateBlock flags plain layer-1 blocks with appear_far.
		this.start_block_init = true;
		if (this.blocks_parent != null)
		{
			UnityEngine.Object.Destroy(this.blocks_parent);
		}
		this.blocks_parent = new GameObject("BlocksParent");
		for (int j = 0; j < BaseObj.level_size_y; j++)
		{
			for (int k = 0; k < BaseObj.level_size_x; k++)
			{
				// Layer 1 and layer 2 are created for the same cell before moving on, so the block
				// count used below includes both layers.
				Block block = this.CreateBlock(k, j, this.blocks_map[k, j], false, 1);
				this.CreateBlock(k, j, this.second_blocks_map[k, j], false, 2);
				// With dont_create_door set, every created layer-1 block is marked as a nexus
				// chest spawn and appear_far is cleared again.
				if (block != null && this.dont_create_door)
				{
					block.appear_far = false;
					block.nexus_chest_spawn = true;
				}
			}
		}
		this.start_block_init = false;
		if (Level.snow_percent > 0)
		{
			List<Block> list = new List<Block>();
			foreach (Block current in this.blocks_array)
			{
				if (current.block_type >= 1 && current.block_type <= 14)
				{
					list.Add(current);
				}
			}
			// The snow count is a percentage of plain blocks, truncated: 37 blocks at 30 percent
			// give (int)11.1 = 11.
			int num = (int)((float)list.Count / 100f * (float)Level.snow_percent);
			if (num > 0)
			{
				for (int l = 0; l < num; l++)
				{
					if (list.Count > 0)
					{
						// Each pick is removed from the list, so no block is chosen twice and the
						// count check stops early once the list is empty.
						int index = UnityEngine.Random.Range(0, list.Count);
						list[index].block_with_snow = true;
						list.Remove(list[index]);
					}
				}
			}
		}
		this.CreateBlocksMap();
		foreach (Block current2 in this.blocks_array)
		{
			// object_type 163 matches both checks, so it ends with a random bonus; 159..162 get a
			// random block type and 164 a random bonus.
			if (current2.object_type >= 159 && current2.object_type <= 163)
			{
				current2.hidden_bonus_type = this.GetRandomTypeBlock();
			}
			if (current2.object_type >= 163 && current2.object_type <= 164)
			{
				current2.hidden_bonus_type = this.GetRandomTypeBonus();
			}
		}
	}
	/// <summary>
	/// Instantiates the block for one cell and type code and returns its Block component, or null
	/// for empty or skipped types, fences, or a prefab without a Block.
	/// </summary>
	private Block CreateBlock(int column, int row, int type, bool newborn = false, int layer = 1)
	{
		if (IsCharacter(type))
		{
			return null;
		}
		if (this.level_dont_appear && type != 18)
		{
			return null;
		}
		if (this.dont_create_door && type == 18)
		{
			return null;
		}
		// Blocks are made only on cells whose background value is not 0, so a block over an empty
		// cell is silently dropped.
		if (this.background_map[column, row] != 0 && type != 0)
		{
			GameObject gameObject;
			// Plain, frozen, ice and double-frozen codes all use block resource 1; their
			// block_type and flags are set further down.
			if ((type >= 1 && type <= 14) || (type >= 35 && type <= 43) || (type >= 165 && type <= 173) || (type >= 44 && type <= 52))
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.BLOCK, 1), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
			}
			else if (type < 51)
			{
				// Codes from 15 up to 34 use the resource with the same index, except that a door
				// of type 18 at the recorded secret door cell uses resource 127.
				if (type == 18 && Level.secret_door_pos.column == column && Level.secret_door_pos.row == row)
				{
					gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.BLOCK, 127), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
				}
				else
				{
					gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.BLOCK, type), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
				}
			}
			else if (type >= 144 && type <= 158)
			{
				// Codes 144..158 each check one entry of Level.artefacts; if it is set, the cell
				// becomes a door of type 18 and the start and finish dialogs are turned off.
				int num = type - 144;
				if (Level.artefacts[num])
				{
					type = 18;
					this.dont_show_start_and_finish_dialogs = true;
					gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.BLOCK, type), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
				}
				else
				{
					gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.BLOCK, 126), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
				}
			}
			else if (type < 144)
			{
				// Codes 53..143 use the resource 18 lower, for example 100 gives 82; codes above
				// 158 use the resource 31 lower, for example 160 gives 129.
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.BLOCK, type - 18), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
			}
			else
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(ResLoader.GetResource(ResLoader.ResourceType.BLOCK, type - 31), new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
			}
			// Fence codes block both pathfinding maps and go under fences_parent, then return
			// null, so they never enter blocks_array.
			if ((type >= 74 && type <= 81) || (type >= 136 && type <= 143) || (type >= 102 && type <= 104))
			{
				this.pathfinding_map[column, row] = 1;
				this.pathfinding_map_for_hero[column, row] = 1;
				gameObject.transform.parent = this.fences_parent.transform;
				return null;
			}
			// Each chest code is placed under its own chest parent slot, and codes 159..164 share
			// slot 15.
			if (type == 15)
			{
				gameObject.transform.parent = this.GetChestTransform(0);
			}
			if (type == 27 || type == 29)
			{
				gameObject.transform.parent = this.GetChestTransform(1);
			}
			if (type == 28 || type == 30)
			{
				gameObject.transform.parent = this.GetChestTransform(2);
			}
			if (type == 33)
			{
				gameObject.transform.parent = this.GetChestTransform(3);
			}
			if (type == 34)
			{
				gameObject.transform.parent = this.GetChestTransform(4);
			}
			if (type == 57)
			{
				gameObject.transform.parent = this.GetChestTransform(5);
			}
			if (type == 58)
			{
				gameObject.transform.parent = this.GetChestTransform(6);
			}
			if (type == 86)
			{
				gameObject.transform.parent = this.GetChestTransform(7);
			}
			if (type == 87)
			{
				gameObject.transform.parent = this.GetChestTransform(8);
			}
			if (type == 90)
			{
				gameObject.transform.parent = this.GetChestTransform(9);
			}
			if (type == 91)
			{
				gameObject.transform.parent = this.GetChestTransform(10);
			}
			if (type == 92)
			{
				gameObject.transform.parent = this.GetChestTransform(11);
			}
			if (type == 93)
			{
				gameObject.transform.parent = this.GetChestTransform(12);
			}
			if (type == 127)
			{
				gameObject.transform.parent = this.GetChestTransform(13);
			}
			if (type == 128)
			{
				gameObject.transform.parent = this.GetChestTransform(14);
			}
			if (type >= 159 && type <= 164)
			{
				gameObject.transform.parent = this.GetChestTransform(15);
			}
			if (type >= 1 && type <= 9 && this.blocks_parent != null)
			{
				gameObject.transform.parent = this.blocks_parent.transform;
			}
			// Codes 131..133, 134 and 135 set the fruit sound; the last such block created on the
			// level decides its value.
			if (type >= 131 && type <= 133)
			{
				this.current_sound_for_fruits = Level.SOUND_FOR_FRUITS.FOOD;
			}
			if (type == 134)
			{
				this.current_sound_for_fruits = Level.SOUND_FOR_FRUITS.CHOCOLATE;
			}
			if (type == 135)
			{
				this.current_sound_for_fruits = Level.SOUND_FOR_FRUITS.MAIL;
			}
			Block block = (Block)gameObject.GetComponent(typeof(Block));
			if (block == null)
			{
				return null;
			}
			block.object_type = type;
			// Chests, except codes 159..173, get a random offset of up to 0.1 on X and Z, and
			// their object_type is recorded in chest_object_type_list.
			if (block.block_type == 16 && (type < 159 || type > 173))
			{
				gameObject.transform.position = new Vector3(gameObject.transform.position.x + UnityEngine.Random.Range(-0.1f, 0.1f), gameObject.transform.position.y, gameObject.transform.position.z + UnityEngine.Random.Range(-0.1f, 0.1f));
				this.chest_object_type_list.Add(block.object_type);
			}
			if (type >= 144 && type <= 158)
			{
				block.block_type = 144;
			}
			if (type >= 1 && type <= 14)
			{
				block.block_type = type;
			}
			if (type == 20)
			{
				block.block_type = 20;
			}
			// Frozen variants map back to plain types: 38 gives block_type 4 with frozen, 47 gives
			// 4 with frozen and double_frozen, and 168 gives 4 with ice.
			if (type >= 35 && type <= 43)
			{
				block.block_type = type - 35 + 1;
				block.frozen = true;
			}
			if (type >= 165 && type <= 173)
			{
				block.block_type = type - 165 + 1;
				block.ice = true;
			}
			if (type >= 44 && type <= 52)
			{
				block.block_type = type - 44 + 1;
				block.frozen = true;
				block.double_frozen = true;
			}
			// A door blocks the cell up and to the left and marks the cells to its left and above
			// as no-spawn, so a door needs column and row of at least 1.
			if (BaseObj.IsDoorBlock(block.block_type))
			{
				this.pathfinding_map[column - 1, row - 1] = 1;
				this.pathfinding_map_for_hero[column - 1, row - 1] = 1;
				this.nospawn_map[column - 1, row] = 1;
				this.nospawn_map[column, row - 1] = 1;
			}
			if (type <= 14 || (type > 24 && type < 27) || (type > 34 && type < 57) || (type > 58 && type < 61) || type == 16)
			{
				gameObject.transform.Rotate(new Vector3(270f, 0f, 0f));
			}
			if (block.block_type == 23)
			{
				gameObject.transform.Rotate(new Vector3(270f, 0f, 0f));
			}
			// A newborn block is kept in newborn_box without a collider and is not counted, given
			// a grid point or added to blocks_array.
			if (newborn)
			{
				this.newborn_box.Add(gameObject);
				block.newborn = true;
				UnityEngine.Object.Destroy(gameObject.collider);
			}
			else
			{
				if (block.block_type >= 1 && block.block_type <= 14)
				{
					// These per-type counts feed GetRandomTypeBlock, and both layers add to them.
					this.block_types_on_level[block.block_type]++;
				}
				BaseObj.POINT point = default(BaseObj.POINT);
				point.column = column;
				point.row = row;
				block.SetPoint(point);
				switch (layer)
				{
				case 1:
					// A layer-1 block with a block above it in second_blocks_map goes to layer 2;
					// appear_far is only set when there is none.
					if (this.second_blocks_map[column, row] != 0)
					{
						gameObject.layer = 2;
					}
					else if (this.start_block_init && type >= 1 && type <= 14)
					{
						block.appear_far = true;
					}
					this.blocks_array.Add(block);
					this.pathfinding_map[column, row] = 1;
					// Every layer-1 block blocks pathfinding_map, but for the hero some block
					// types leave the cell open.
					if (!BlockTransparentForHero(block.block_type))
					{
						this.pathfinding_map_for_hero[column, row] = 1;
					}
					else
					{
						this.pathfinding_map_for_hero[column, row] = 0;
					}
					// Door types 19, 70 and 71 get a lock object and join lock_for_key_array, type
					// 21 joins lock_for_map_array, and type 20 joins lock_for_gems_array.
					if (block.block_type == 19)
					{
						GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(this.lock_for_door, new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
						gameObject2.transform.Rotate(new Vector3(270f, 0f, 0f));
						block.lock_for_door = gameObject2;
						this.lock_for_key_array.Add(block);
					}
					if (block.block_type == 70)
					{
						GameObject gameObject3 = (GameObject)UnityEngine.Object.Instantiate(this.lock_for_door_2, new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
						gameObject3.transform.Rotate(new Vector3(270f, 0f, 0f));
						block.lock_for_door = gameObject3;
						this.lock_for_key_array.Add(block);
					}
					if (block.block_type == 71)
					{
						GameObject gameObject4 = (GameObject)UnityEngine.Object.Instantiate(this.lock_for_door_3, new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
						gameObject4.transform.Rotate(new Vector3(270f, 0f, 0f));
						block.lock_for_door = gameObject4;
						this.lock_for_key_array.Add(block);
					}
					if (block.block_type == 21)
					{
						GameObject gameObject5 = (GameObject)UnityEngine.Object.Instantiate(this.lock_for_door, new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
						gameObject5.transform.Rotate(new Vector3(270f, 0f, 0f));
						block.lock_for_door = gameObject5;
						this.lock_for_map_array.Add(block);
					}
					if (block.block_type == 20)
					{
						GameObject gameObject6 = (GameObject)UnityEngine.Object.Instantiate(this.lock_for_door, new Vector3(Level.CalcPosX(column), 0f, Level.CalcPosY(row)), Quaternion.identity);
						gameObject6.transform.Rotate(new Vector3(270f, 0f, 0f));
						block.lock_for_door = gameObject6;
						this.lock_for_gems_array.Add(block);
					}
					break;
				case 2:
					// Layer-2 blocks are lifted to a height of 25 and do not change either
					// pathfinding map.
					gameObject.layer = 2;
					gameObject.transform.position = new Vector3(gameObject.transform.position.x, 25f, gameObject.transform.position.z);
					this.second_blocks_array.Add(block);
					break;
				}
			}
			return block;
		}
		return null;
	}

	/// <summary>
	/// Picks, with equal chance, one of the block types 1..8 or 13 that has at least one counted
	/// block on the level, or returns 0 when none do.
	/// </summary>
	private int GetRandomTypeBlock()
	{
		List<int> list = new List<int>();
		for (int i = 1; i < 9; i++)
		{
			if (this.block_types_on_level[i] > 0)
			{
				list.Add(i);
			}
		}
		if (this.block_types_on_level[13] > 0)
		{
			list.Add(13);
		}
		if (list.Count > 0)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		return 0;
	}

	/// <summary>
	/// Returns the gift type from GetGiftType when it is positive; zero or negative results become
	/// 0.
	/// </summary>
	private int GetRandomTypeBonus()
	{
		int giftType = GetGiftType(true);
		if (giftType > 0)
		{
			return giftType;
		}
		return 0;
	}
}

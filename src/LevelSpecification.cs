/*
 * Gives every level entity a numeric ID, with each kind of entity in its own range of 500 that
 * starts at one of the offset constants. Each enum member is its index within the group plus that
 * group's offset, so the group can be told from the value alone. For example, WaterA = 10 + 1501 =
 * 1511, which falls in 1501-2000, the tiles range.
 */
using UnityEngine;

public class LevelSpecification : MonoBehaviour {

	/// <summary>
	/// The offsets are 500 apart, so a group can hold at most 500 members before its values run
	/// into the next group.
	/// </summary>
	public const int blocks_offset = 1; //1-500
	public const int items_offset = 501; //501-1000
	public const int obstacles_offset = 1001; //1001-1500
	public const int tiles_offset = 1501; //1501-2000
	public const int bonuses_offset = 2001; //2001-2500
	public const int rewards_offset = 2501; //2501-3000
	public const int characters_offset = 3001; //3001-3500
	public const int npcs_offset = 3501; //3501-4000
	public const int quest_items_offset = 4001; //4001-4500
	public const int flowers_offset = 4501; //4501-5000

	/// <summary>
	/// A member's group is set only by the offset it adds. A new member takes the next free index
	/// after its group's offset, and each group starts counting again from zero.
	/// </summary>
	public enum LevelEntityNames {
		MagmaOreA = blocks_offset,
		MagmaOreB = 1 + blocks_offset,
		IceA = 2 + blocks_offset,
		IceB = 3 + blocks_offset,
		BoxA = 4 + blocks_offset,
		BoxB = 5 + blocks_offset,
		PotA = 6 + blocks_offset,
		PotB = 7 + blocks_offset,
		MagicalSubstanceA = 8 + blocks_offset,
		MagicalSubstanceB = 9 + blocks_offset,
		PlantInBoxA = 10 + blocks_offset,
		PlantInBoxB = 11 + blocks_offset,
		
		StonePillarA = items_offset,
		StonePillarB = 1 + items_offset,
		FenceA = 2 + items_offset,
		FenceB = 3 + items_offset,
		WellA = 4 + items_offset,
		WellB = 5 + items_offset,
		BarrelWithWaterA = 6 + items_offset,
		BarrelWithWaterB = 7 + items_offset,
		SpadeAndPitchforkA = 8 + items_offset,
		SpadeAndPitchforkB = 9 + items_offset,
		SackOfGrainA = 10 + items_offset,
		SackOfGrainB = 11 + items_offset,
		BridgeA = 12 + items_offset,
		BridgeB = 13 + items_offset,
		
		ObstacleA = obstacles_offset,
		ObstacleB = 1 + obstacles_offset,
		
		GroundLightA = tiles_offset,
		GroundLightB = 1 + tiles_offset,
		GroundDarkA = 2 + tiles_offset, 
		GroundDarkB = 3 + tiles_offset,
		GrassHighA = 4 + tiles_offset,
		GrassHighB = 5 + tiles_offset,
		GrassAverageA = 6 + tiles_offset,
		GrassAverageB = 7 + tiles_offset,
		GrassLowA = 8 + tiles_offset,
		GrassLowB = 9 + tiles_offset,
		WaterA = 10 + tiles_offset,
		WaterB = 11 + tiles_offset,
		WaterfallA = 12 + tiles_offset,
		WaterfallB = 13 + tiles_offset,
		StonesA = 14 + tiles_offset,
		StonesB = 15 + tiles_offset,
		TreeA = 16 + tiles_offset,
		TreeB = 17 + tiles_offset,
		
		PlaygroundBonusA = bonuses_offset,
		PlaygroundBonusB = 1 + bonuses_offset,
		PassiveBonusA = 2 + bonuses_offset,
		PassiveBonusB = 3 + bonuses_offset,
		ActiveBonusA = 4 + bonuses_offset,
		ActiveBonusB = 5 + bonuses_offset,

		RewardA = rewards_offset,
		
		Girl = characters_offset,
		Fairy = 1 + characters_offset,

		SomeNPC = npcs_offset,
		RabbitWithCarrot = 1 + npcs_offset,

		ExitDoorA = quest_items_offset,
		ExitDoorB = 1 + quest_items_offset,
		MapPieceA = 2 + quest_items_offset,
		MapPieceB = 3 + quest_items_offset,
		
		FlowerA = flowers_offset,
		FlowerB = 1 + flowers_offset,
		FlowerC = 2 + flowers_offset,
	};
}

/*
 * Plays real boards of pack 3 by issuing hero moves and running the game loop until board state or
 * log lines show the outcome. The tests check what the hero collects, holes that move the hero, a
 * goblin mage answering the player's move, and the boss losing life. StartLevel enters a board;
 * Move and TypeAt act on cells given as column and row. Each test ends by asserting that no
 * exception was logged.
 */
using UnityEngine;
using Xunit;

/// <summary>The hero's walk and what it takes, the opponents' turns, the boss's life, holes.</summary>
public class CharacterTests : LevelTest
{
    [Fact]
    public void TheHeroTakesCoinGemAndKeyOnTheWayOpensTheLockAndTheWinSavesThem()
    {
        // The win of a level past the first ones goes back to the map (the splash scene, here
        // only its main camera).
        GameObject splash = new GameObject("PF_SPLASH");
        // The resource carries a camera tagged MainCamera, so loading the splash after the win
        // finds a main camera.
        splash.AddComponent(typeof(Camera));
        splash.tag = "MainCamera";
        PlayerLoop.AddResource("_common_pf/PF_SPLASH", splash);
        StartLevel(3, 3);
        Assert.Equal(BaseObj.DOOR_CLOSED_WITH_KEY_1, TypeAt(10, 6));

        Move(2, 2, 8, 2);
        // The coin, gem and key cells read 0 once taken, and the key turns the locked door at (10,
        // 6) into a plain door.
        Assert.True(RunUntil(() => TypeAt(4, 2) + TypeAt(6, 2) + TypeAt(8, 2) == 0 && TypeAt(10, 6) == BaseObj.DOOR, 8f));
        Assert.Equal(1, level.add_coins_count);
        Assert.Equal(1, level.add_gems1_count);
        Assert.Equal(90, Level.this_level_score);

        Move(8, 2, 10, 6);
        // The win first logs the load request and then the actual load of _Splash; the coin and
        // gem are saved only after that.
        Assert.True(RunUntil(() => PlayerLoop.log.Contains("try load _Splash"), 15f));
        Assert.True(RunUntil(() => PlayerLoop.log.Exists(l => l.StartsWith("Load _Splash")), 10f));
        Assert.Equal(1, InsertHighScore.GetCoins());
        int[] gems;
        InsertHighScore.GetGems(out gems);
        Assert.Equal(1, gems[0]);
        AssertNoExceptions();
    }

    [Fact]
    public void TheHeroFallsIntoAHoleAndComesOutBesideTheOther()
    {
        StartLevel(3, 3);
        Move(2, 2, 2, 5);
        // The walk over (2, 5) must leave the hero one cell away from (9, 9), measured as
        // |column-9| + |row-9| = 1.
        Assert.True(RunUntil(() => Mathf.Abs(Level.hero_script.column - 9) + Mathf.Abs(Level.hero_script.row - 9) == 1, 10f));
        AssertNoExceptions();
    }

    [Fact]
    public void TheGoblinMageMovesABlockAfterThePlayersMove()
    {
        StartLevel(3, 5);
        // The blocks on layer 1 that the mage could move; any one of them starting to move counts.
        Block[] others = { level.FindBlock(6, 6, 1), level.FindBlock(7, 6, 1), level.FindBlock(5, 10, 1), level.FindBlock(9, 10, 1), level.FindBlock(10, 10, 1) };
        Move(9, 8, 9, 7);
        Assert.True(RunUntil(() => System.Array.Exists(others, b => b.moving_object != null), 5f));
        Assert.True(RunUntil(() => !level.FindMovingBlock(), 5f));
        // After the move settles, the cell the hero's move targeted holds type 2.
        Assert.Equal(2, TypeAt(9, 7));
        AssertNoExceptions();
    }

    [Fact]
    public void ExplodedNinesFlyToTheBossAndTakeItsLife()
    {
        StartLevel(3, 10);
        LifeIndicator boss_life = level.FindCharacter(BaseObj.CHARACTER_NEXUS).GetComponentInChildren<LifeIndicator>();
        Assert.Equal(100f, boss_life.LifePercent);
        Move(5, 10, 8, 7);
        // The nines exploded by the move cost the boss 15 percent, so its life goes from 100 to
        // 85.
        Assert.True(RunUntil(() => boss_life.LifePercent == 85f, 8f));
        AssertNoExceptions();
    }
}

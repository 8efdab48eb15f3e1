using UnityEngine;
using Xunit;

/// <summary>Job 7: the match-3 level, from Level.Start and GameLoop to the saved win.</summary>
public class LevelTests : LevelTest
{
    [Fact]
    public void MovesMatchWalkToTheDoorWinSaveAndPlayTheNextLevel()
    {
        StartLevel(1, 1);
        Assert.Equal(4, TypeAt(12, 9));
        Assert.Equal(BaseObj.DOOR, TypeAt(15, 12));

        // No match: the block lands and the newborn waiting on 15,15 arrives.
        Move(9, 13, 9, 15);
        Assert.True(RunUntil(() => TypeAt(9, 15) == 3 && TypeAt(15, 15) == 1, 5f));

        // Three of type 1 in row 12 explode; the wall in column 13 opens.
        Move(10, 14, 12, 12);
        Assert.True(RunUntil(() => TypeAt(11, 12) + TypeAt(12, 12) + TypeAt(13, 12) == 0, 5f));
        Assert.Equal(30, Level.this_level_score);

        // The hero walks through the gap to the door and the level is won.
        Move(10, 10, 15, 12);
        Assert.True(RunUntil(() => level.level_num == 2, 20f));
        Assert.Equal(1030, InsertHighScore.GetCurrentPlayerScore());
        int[] progress;
        InsertHighScore.GetLevelProgress(out progress);
        Assert.Equal(new[] { 2, 1, 0 }, new[] { progress[0], progress[1], progress[2] });

        // Level 1-2 has two plain blocks, so new ones arrive at once.
        Assert.True(RunUntil(() => level.CheckSimpleBlockCount() > 3, 5f), "no refill on the next level");
        AssertNoExceptions();
    }
}

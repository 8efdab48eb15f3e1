/*
 * Checks InsertHighScore's saved data through PlayerPrefs and its getters. The tests cover which
 * values belong to MegaGUI.current_player and which are shared, how the eight-row high-score table
 * takes a new score, what deleting a profile clears, and how level indices map to pack and level
 * numbers. Each test sets the current player first, since per-player values are read and written
 * under that name.
 */
using UnityEngine;
using Xunit;

/// <summary>Player profiles, progress, options and the high-score table (InsertHighScore).</summary>
public class ProfileTests : GameTest
{
    /// <summary>
    /// Reads the eight rows from the "|i|Name|" and "|i|Score|" keys and joins them as "name:score"
    /// with spaces between. Trim drops the space after the last row.
    /// </summary>
    private static string Table()
    {
        string table = "";
        for (int i = 0; i < 8; i++)
        {
            table += PlayerPrefs.GetString("|" + i + "|Name|") + ":" + PlayerPrefs.GetInt("|" + i + "|Score|") + " ";
        }
        return table.Trim();
    }

    [Fact]
    public void AnotherProfileHasNoneOfAProfilesProgressButTheSameOptions()
    {
        MegaGUI.current_player = "Ann";
        InsertHighScore.SetDefaultGameProgress();
        InsertHighScore.SetLevelProgressSide(new int[] { 1, 0, 0 });
        InsertHighScore.AddCoin();
        InsertHighScore.AddCoin();
        InsertHighScore.SetCurrentPlayerScore(4200);
        InsertHighScore.SetOptionsFromDisc(40f, 60f, false, false, 0.5f);

        // Bob has none of Ann's progress, but the same options.
        MegaGUI.current_player = "Bob";
        Assert.Equal(0, InsertHighScore.GetCoins());
        // A player with no score yet reads back as -1.
        Assert.Equal(-1, InsertHighScore.GetCurrentPlayerScore());
        int[] side;
        Assert.False(InsertHighScore.GetLevelProgressSide(out side));
        Assert.Equal(40f, InsertHighScore.GetOptionsSoundVolume());
    }

    /// <summary>
    /// The input holds pairs of (last score, new score), where -1 means no earlier score. 4200
    /// enters between 5000 and 3000 and pushes 100 off the bottom. 100 only ties the last row, so
    /// it stays out. 2000 first lands between 3000 and 1800; then a new 6000 with last 2000 moves
    /// Ann's one row up to second place instead of adding another.
    /// </summary>
    [Theory]
    [InlineData(new[] { -1, 4200 }, "---:10000 ---:5000 Ann:4200 ---:3000 ---:1800 ---:1200 ---:700 ---:300")]
    [InlineData(new[] { -1, 100 }, "---:10000 ---:5000 ---:3000 ---:1800 ---:1200 ---:700 ---:300 ---:100")]
    [InlineData(new[] { -1, 2000, 2000, 6000 }, "---:10000 Ann:6000 ---:5000 ---:3000 ---:1800 ---:1200 ---:700 ---:300")]
    public void AScoreGoesInWhereItBeatsOneAndRaisesThePlayersOwnEntry(int[] last_and_new, string table)
    {
        MegaGUI.current_player = "Ann";
        InsertHighScore.SetFirstLaunchFlag(true);
        for (int i = 0; i < last_and_new.Length; i += 2)
        {
            InsertHighScore.CheckHighScoreValidity(last_and_new[i], last_and_new[i + 1]);
        }
        Assert.Equal(table, Table());
    }

    [Theory]
    [InlineData(1, 10, 0)]
    public void ADeletedProfileLeavesNothingToANewOneOfTheSameName(int pack, int level, int gem_door)
    {
        MegaGUI.current_player = "Ann";
        InsertHighScore.SetDefaultGameProgress();
        InsertHighScore.SetCoins(7);
        InsertHighScore.SetFoundedCoinsOnLevel(pack, level, 1, 1, 1, 3);
        InsertHighScore.SetViewedGemDoor(gem_door, 1);

        // Ann stays current, so the getters below read the emptied profile under the same name a
        // new player would get.
        InsertHighScore.CleanPlayerProfile("Ann");
        Assert.Equal(0, InsertHighScore.GetCoins());
        Assert.Equal(0, InsertHighScore.GetLastLevelEasy());
        int c1, c2, c3;
        Assert.Equal(0, InsertHighScore.GetFoundedCoinsOnLevel(pack, level, out c1, out c2, out c3));
        Assert.Equal(0, InsertHighScore.GetViewedGemDoor(gem_door));
    }

    [Fact]
    public void EveryLevelIndexMapsToItsPackAndLevelAndBack()
    {
        // Index i counts from 0 and the line number from 1, so every index must come back as i +
        // 1.
        for (int i = 0; i < InsertHighScore.level_count; i++)
        {
            int pack = InsertHighScore.GetPackNum(i);
            int level = InsertHighScore.GetLevelInPackNum(i);
            Assert.InRange(level, 1, 10);
            Assert.Equal(i + 1, InsertHighScore.GetLevelNumberLine(pack, level));
        }
    }

    /// <summary>
    /// The last non-zero entry is the level reached. In {0,0,2,0} that is index 2, so indices 0 and
    /// 1 read back as 1, while its own 2 and the later 0 stay. With nothing reached the last level
    /// is -1, yet the read still reports success.
    /// </summary>
    [Theory]
    [InlineData(new[] { 0, 0, 2, 0 }, new[] { 1, 1, 2, 0 }, 2)]
    [InlineData(new[] { 0, 0, 0, 0 }, new[] { 0, 0, 0, 0 }, -1)]
    public void LevelsBeforeTheLastReachedOneCountAsOpen(int[] saved, int[] read, int last)
    {
        MegaGUI.current_player = "Ann";
        InsertHighScore.SetLevelProgress(saved);
        int[] progress;
        Assert.True(InsertHighScore.GetLevelProgress(out progress));
        Assert.Equal(read, progress);
        Assert.Equal(last, InsertHighScore.GetLastLevelEasy());
    }
}

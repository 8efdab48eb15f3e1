using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The match-3 level, from Level.Start and GameLoop to the saved win.</summary>
public class LevelTests : LevelTest
{
    [Fact]
    public void MovesMatchWalkToTheDoorWinSaveAndPlayTheNextLevel()
    {
        // Level 1-1 is the tutorial level: the player makes the moves its fairy asks for.
        StartLevel(1, 1);
        Assert.Equal(3, TypeAt(18, 12));
        Assert.Equal(BaseObj.DOOR, TypeAt(22, 14));
        Assert.True(RunUntil(() => Level.dialogue_script.CheckStartedDialogue() != 0, 10f));
        PlayerLoop.Run(1f);
        Program.ClickFairyButton(true);

        // No match: the block lands and the newborn waiting on 15,15 arrives.
        Move(18, 12, 13, 18);
        Assert.True(RunUntil(() => TypeAt(13, 18) == 3 && TypeAt(15, 15) == 1, 5f));
        Move(15, 13, 20, 14);
        Assert.True(RunUntil(() => TypeAt(20, 14) == 2, 5f));

        // Three of type 1 in row 15 explode; the hero is free.
        Move(15, 15, 19, 15);
        Assert.True(RunUntil(() => TypeAt(19, 15) + TypeAt(20, 15) + TypeAt(21, 15) == 0, 5f));
        Assert.Equal(30, Level.this_level_score);

        // The hero walks to the door and the level is won.
        Move(20, 16, 22, 14);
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

/// <summary>The rules the level rests on: matches, paths, explosions, refills, loss, magic unlocks.</summary>
public class LevelRuleTests : LevelTest
{
    // Board 3-2: 1 at 5,3 with a bomb at 6,3 (chest 5,2 above, 3s at 7,4 and 9,4), 2s at 5,6 and
    // 5,7, a lone 2 at 8,8; movers: 1 at 1,10 and 2 at 2,9.
    [Theory]
    [InlineData(1, 10, 4, 3, "4,3 5,3 6,3 7,4 5,2", "9,4 5,6")]   // a line with a bomb: its square and the chest go
    [InlineData(2, 9, 4, 6, "4,6 5,6 5,7", "5,3 8,8")]            // a bent group of three
    [InlineData(2, 9, 8, 9, "", "8,9 8,8 5,6")]                   // two of a kind stay
    public void ConnectedGroupsOfThreeExplodeWithBombsAndChests(int c, int r, int to_c, int to_r, string exploded, string kept)
    {
        StartLevel(3, 2);
        Move(c, r, to_c, to_r);
        Assert.True(RunUntil(() => level.moving_object == null && !level.FindMovingBlock(), 5f));
        PlayerLoop.Run(1f);
        foreach (int[] cell in Cells(exploded))
        {
            Assert.Equal(0, TypeAt(cell[0], cell[1]));
        }
        foreach (int[] cell in Cells(kept))
        {
            Assert.NotEqual(0, TypeAt(cell[0], cell[1]));
        }
        AssertNoExceptions();
    }

    [Theory]
    [InlineData(1, 10, 4, 4, true)]     // around the blocks in the way
    [InlineData(2, 9, 10, 10, false)]   // a corner walled in by blocks
    public void BlocksMoveOnlyWhereAFreePathLeads(int c, int r, int to_c, int to_r, bool moves)
    {
        StartLevel(3, 2);
        int type = TypeAt(c, r);
        Move(c, r, to_c, to_r);
        PlayerLoop.Run(2f);
        Assert.Equal(moves ? type : 0, TypeAt(to_c, to_r));
        Assert.Equal(moves ? 0 : type, TypeAt(c, r));
    }

    [Fact]
    public void ABoardWithNoMoveLeftRestarts()
    {
        StartLevel(3, 8);
        Move(2, 9, 2, 10);
        Assert.True(RunUntil(() => TypeAt(2, 10) == 1, 3f));
        Assert.True(RunUntil(() => TypeAt(2, 9) == 1 && TypeAt(2, 10) == 0, 15f));
        AssertNoExceptions();
    }

    [Fact]
    public void ABoardWithNoMoveLeftRestartsOnceTheFairyTipOpenAtTheCheckIsClosed()
    {
        StartLevel(3, 8);
        Move(2, 9, 2, 10);
        Assert.True(RunUntil(() => TypeAt(2, 10) == 1, 3f));
        // A fairy tip, of the kind the help button opens, keeps the level running; it stays open
        // past the check.
        Assert.True(Level.dialogue_script.StartFairyDialogue(1, 1, Level.dialog_ok, Level.dialog_no, true, Level.hero_script.GetFairy().transform, new Vector2(), false));
        PlayerLoop.Run(10f);
        Level.dialogue_script.CloseDialogue();
        Assert.True(RunUntil(() => TypeAt(2, 9) == 1 && TypeAt(2, 10) == 0, 15f));
        AssertNoExceptions();
    }

    // On level 1-2 the fairy is in play for a few seconds before her tutorial begins. There a
    // dialogue of the given logic (dialogue 1-2-2) is asked for while the story dialogue 1-1-1
    // runs; it must wait, and the story dialogue is then closed.
    private void AskForADialogueWhileAStoryDialogueRuns(int logic_num, Level.DilaogLogic logic)
    {
        NewPlayer();
        level = GameScene.Build(1, 2);
        Assert.True(RunUntil(() => Level.hero_script != null && Level.hero_script.CheckFairyInGame(), 2f));
        DialogData data = new DialogData();
        data.number = 2;
        data.logic_num = logic_num;
        (typeof(Level).GetField("dialogs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level) as List<DialogData>).Add(data);
        Assert.True(Level.dialogue_script.StartDialogue(1, 1, 1));
        level.StartDialog(logic);
        PlayerLoop.Run(0.5f);
        Assert.Equal("Where am I? This forest is so dark.", Phrase());
        Level.dialogue_script.CloseDialogue();
    }

    [Fact]
    public void AnExitDialogueAskedForWhileAStoryDialogueRunsOpensOnceThatOneHasEnded()
    {
        AskForADialogueWhileAStoryDialogueRuns(4, Level.DilaogLogic.GO_TO_EXIT);
        Assert.True(RunUntil(() => Phrase() == "Walk the hero to the item to take it.", 2f));
        AssertNoExceptions();
    }

    [Fact]
    public void AFairyTipAskedForWhileAStoryDialogueRunsOpensOnceThatOneHasEnded()
    {
        AskForADialogueWhileAStoryDialogueRuns(7, Level.DilaogLogic.FAIRY_TIPS);
        Assert.True(RunUntil(() => Tutorial.fairy_tips_started && Phrase() == "Walk the hero to the item to take it.", 2f));
        AssertNoExceptions();
    }

    [Fact]
    public void NewBlocksTakeEachTypeByItsChance()
    {
        // Level 1-2 gives types 1 and 2 the chance 1 each (its tutorial holds the mouse).
        NewPlayer();
        level = GameScene.Build(1, 2);
        Assert.True(RunUntil(() => level.blocks_array != null && level.CheckSimpleBlockCount() > 3, 5f));
        // The first five new blocks are all of type 1 here; they match, and the next ones take type 2 too.
        Assert.True(RunUntil(() => level.blocks_array.Exists(b => b.block_type == 2 && !(b.column == 10 && b.row == 12)), 5f));
        Assert.Contains(level.blocks_array, b => b.block_type == 1 && !(b.column == 11 && b.row == 18));
    }

    [Fact]
    public void MagicUnlocksFollowTheFurthestLevelReached()
    {
        // Saved progress reaches pack 4 level 1; playing 3-8 must not unlock the tile magic of 4-6.
        int[] progress = new int[InsertHighScore.level_count];
        for (int i = 0; i <= 30; i++)
        {
            progress[i] = 2;
        }
        StartLevel(3, 8, progress);
        Assert.True(GameObject.Find("game teleport").transform.Find("N").renderer.enabled);
        Assert.False(GameObject.Find("game tile").transform.Find("N").renderer.enabled);
    }
}

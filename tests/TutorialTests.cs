using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The tutorial of the first levels (Tutorial), started with the level.</summary>
public class TutorialTests : LevelTest
{
    /// <summary>
    /// Whether the newest tutorial arrow points at the cell: near its middle (over a block or
    /// beside the hero) or at its far corner, where the arrow of a marked tile stands.
    /// </summary>
    bool ArrowOver(int column, int row)
    {
        List<GameObject> arrows = typeof(Tutorial).GetField("created_arrow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level.GetComponent<Tutorial>()) as List<GameObject>;
        if (arrows.Count == 0)
        {
            return false;
        }
        Vector3 p = arrows[arrows.Count - 1].transform.position;
        float dx = p.x - BaseObj.CalcPosX(column);
        float dz = p.z - BaseObj.CalcPosY(row);
        return (Mathf.Abs(dx) <= 12f && Mathf.Abs(dz) <= 12f) || (Mathf.Abs(dx - 15f) <= 1f && Mathf.Abs(dz - 15f) <= 1f);
    }

    /// <summary>Level 1-1 until the fairy's tutorial has begun and her first Next is pressed.</summary>
    void StartFirstTutorial()
    {
        StartLevel(1, 1);
        Assert.True(RunUntil(() => Level.dialogue_script.CheckStartedDialogue() != 0, 6f));
        Assert.Equal("Let me show you how to play.", Phrase());
        PlayerLoop.Run(1f);
        Program.ClickFairyButton(true);
        Assert.Equal("Click the glowing block to pick it up.", Phrase());
    }

    [Fact]
    public void TheFirstLevelsTutorialWaitsForEachAskedMoveAndEnds()
    {
        StartFirstTutorial();
        Assert.True(Level.disable_mouse_reaction);
        Assert.True(ArrowOver(18, 12));

        Program.ClickCell(18, 12);
        Assert.Equal("Now click the marked tile to move the block there.", Phrase());
        Assert.True(level.FindBackTile(13, 18).tile_for_tutorial);
        Assert.True(ArrowOver(13, 18));
        Program.ClickCell(13, 18);
        Assert.True(RunUntil(() => Phrase() == "Well done! Click the next glowing block.", 5f));
        Assert.True(ArrowOver(15, 13));

        Move(15, 13, 20, 14);
        Assert.True(RunUntil(() => Phrase() == "Good. Click one more block.", 5f));
        Move(15, 15, 19, 15);
        Assert.True(RunUntil(() => Phrase() == "Now click the hero.", 5f));
        // Row 15 matched and the hero is free; the arrow over her comes after two seconds.
        Assert.True(RunUntil(() => ArrowOver(20, 16), 3f));
        Program.ClickCell(20, 16);
        Assert.Equal("Click the marked tile to walk the hero there.", Phrase());
        Assert.True(ArrowOver(22, 14));
        Program.ClickCell(22, 14);

        // At the door the dialogue closes, the mouse is free and the fairy leaves.
        Assert.True(RunUntil(() => Level.dialogue_script.CheckStartedDialogue() == 0, 5f));
        Assert.False(Level.disable_mouse_reaction);
        Assert.True(RunUntil(() => Level.hero_script.CheckFairyInGame(), 3f));
        Assert.True(RunUntil(() => level.level_num == 2, 10f));
        AssertNoExceptions();
    }

    [Theory]
    [InlineData(15, 13, 13, 18)]   // another block, then the marked tile
    [InlineData(20, 16, 13, 18)]   // the hero, then the marked tile
    [InlineData(18, 12, 16, 18)]   // the asked block, then a tile not marked
    public void AMoveTheTutorialDidNotAskForIsNotTaken(int column, int row, int to_column, int to_row)
    {
        StartFirstTutorial();
        Move(column, row, to_column, to_row);
        PlayerLoop.Run(2f);
        Assert.Equal(3, TypeAt(18, 12));
        Assert.Equal(2, TypeAt(15, 13));
        Assert.Equal(0, TypeAt(to_column, to_row));
        Assert.Equal(new[] { 20, 16 }, new[] { Level.hero_script.column, Level.hero_script.row });
        Assert.NotEqual("Well done! Click the next glowing block.", Phrase());
        Assert.True(Level.disable_mouse_reaction);
    }

    [Fact]
    public void ARestartInTheMiddleStartsTheTutorialOver()
    {
        StartFirstTutorial();
        Move(18, 12, 13, 18);
        Assert.True(RunUntil(() => Phrase() == "Well done! Click the next glowing block.", 5f));

        // As the pause window's restart does; the level is built again after a fade.
        GameLoop.reset_level = true;
        Assert.True(RunUntil(() => TypeAt(18, 12) == 3, 2f));
        Assert.Equal(0, Level.dialogue_script.CheckStartedDialogue());
        Assert.Null(GameObject.Find("pf_arrow(Clone)"));
        Assert.True(RunUntil(() => Level.dialogue_script.CheckStartedDialogue() != 0, 6f));
        Assert.Equal("Let me show you how to play.", Phrase());
        // The fairy is still flying to her place, and her button with her, when Next is clicked.
        Program.ClickFairyButton(true);
        Assert.Equal("Click the glowing block to pick it up.", Phrase());
        AssertNoExceptions();
    }

    [Fact]
    public void TheSecondLevelsTutorialHoldsTheMouseUntilTheHeroWalksToTheMarkedTile()
    {
        // The hero comes in by her door, then the tutorial begins.
        NewPlayer();
        level = GameScene.Build(1, 2);
        Assert.True(RunUntil(() => Level.dialogue_script.CheckStartedDialogue() != 0, 8f));
        Assert.Equal("Some blocks cannot be moved.", Phrase());
        Assert.NotNull(GameObject.Find("pf_arrow_ring(Clone)"));
        Assert.True(Level.disable_mouse_reaction);
        PlayerLoop.Run(1f);
        Program.ClickFairyButton(false);
        Assert.Equal("Move the marked block to the marked tile.", Phrase());
        Assert.True(ArrowOver(11, 18));

        Move(11, 18, 16, 16);
        Assert.True(RunUntil(() => Phrase() == "Now walk the hero to the marked tile.", 5f));
        Assert.True(ArrowOver(13, 10));
        PlayerLoop.Run(1f);
        Assert.True(Level.disable_mouse_reaction);

        // A double click on the marked tile sends the hero there.
        Program.ClickCell(13, 10);
        Program.ClickCell(13, 10);
        Assert.True(RunUntil(() => Level.hero_script.column == 13 && Level.hero_script.row == 10, 5f));
        Assert.True(RunUntil(() => !Level.disable_mouse_reaction && Level.dialogue_script.CheckStartedDialogue() == 0, 2f));
        AssertNoExceptions();
    }
}

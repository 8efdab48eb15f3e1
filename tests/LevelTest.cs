using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the level tests: a new player starts a level in the game scene (GameScene), and the
/// test clicks board cells where the screen shows them, as the start (Program) does.
/// </summary>
public abstract class LevelTest : GameTest
{
    protected Level level;

    /// <summary>
    /// A new player's game on the level (with the saved level progress, if given), run until its
    /// blocks have landed.
    /// </summary>
    protected Level StartLevel(int pack, int lev, int[] progress = null)
    {
        NewPlayer(progress);
        return EnterLevel(pack, lev);
    }

    /// <summary>The current player's game on the level, run until its blocks have landed.</summary>
    protected Level EnterLevel(int pack, int lev)
    {
        level = GameScene.Build(pack, lev);
        Assert.True(RunUntil(() => level.blocks_array != null && !level.CheckFlyingBlock() && !Level.disable_mouse_reaction, 10f));
        // The hero has come in by its door and stands.
        Assert.True(RunUntil(() => Level.hero_script.transform.Find("hero_main(Clone)") != null, 10f));
        return level;
    }

    /// <summary>A new player (with the saved level progress, if given), as the menu makes one.</summary>
    protected static void NewPlayer(int[] progress = null)
    {
        MegaGUI.current_player = "Tester";
        InsertHighScore.SetDefaultGameProgress();
        if (progress != null)
        {
            InsertHighScore.SetLevelProgress(progress);
        }
    }

    /// <summary>Selects the block or hero on the first cell and sends it to the second.</summary>
    protected static void Move(int column, int row, int to_column, int to_row)
    {
        Program.ClickCell(column, row);
        Program.ClickCell(to_column, to_row);
    }

    /// <summary>The block type on the cell, 0 when empty.</summary>
    protected int TypeAt(int column, int row)
    {
        Block b = level.FindBlock(column, row, 1);
        return b == null ? 0 : b.block_type;
    }

    /// <summary>"c,r c,r ..." as cells.</summary>
    protected static int[][] Cells(string cells)
    {
        if (cells == "")
        {
            return new int[0][];
        }
        return System.Array.ConvertAll(cells.Split(' '), c => System.Array.ConvertAll(c.Split(','), int.Parse));
    }

    /// <summary>The phrase the dialogue window or the fairy's bubble shows.</summary>
    protected static string Phrase()
    {
        return typeof(DialogueScript).GetField("dialogue_line_current", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Level.dialogue_script) as string;
    }

    protected static void AssertNoExceptions()
    {
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }
}

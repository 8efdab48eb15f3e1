using UnityEngine;
using Xunit;

/// <summary>Magic buttons fill with mana and their spells change the board (board 3-1).</summary>
public class MagicTests : LevelTest
{
    /// <summary>Saved progress up to pack 6: every spell is unlocked.</summary>
    private void StartMagicLevel(int lev = 1)
    {
        int[] progress = new int[InsertHighScore.level_count];
        for (int i = 0; i <= 55; i++)
        {
            progress[i] = 2;
        }
        StartLevel(3, lev, progress);
    }

    private static MagicButton Button(string purpose)
    {
        return GameObject.Find(purpose).transform.Find("button").GetComponent<MagicButton>();
    }

    private static void ClickButton(string purpose)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(Button(purpose).transform.position);
        PlayerLoop.MoveMouse(p.x, p.y);
        PlayerLoop.Frame();
        PlayerLoop.Click(p.x, p.y);
        PlayerLoop.Run(0.2f);
    }

    [Fact]
    public void ExplodedBlocksFillTheirButtonWithMana()
    {
        StartMagicLevel();
        Assert.Equal(0, Button("game clone").ManaCount);
        // Three blocks of type 1 feed the first button, the clone.
        Move(4, 5, 7, 6);
        Assert.True(RunUntil(() => Button("game clone").ManaCount == 3, 5f));
        PlayerLoop.Run(5f);
        Assert.Equal(3, Button("game clone").ManaCount); // once, though the block is destroyed a frame later
        Assert.Equal(0, Button("game bomb").ManaCount);
        AssertNoExceptions();
    }

    [Theory]
    [InlineData("game bomb", 8, 6, "gone 8,6")]
    [InlineData("game chain", 6, 6, "gone 6,6 8,6 10,6")]
    [InlineData("game clone", 4, 4, "more 4")]
    [InlineData("game teleport", 5, 3, "hero 5,3")]
    [InlineData("game impuls", 6, 9, "moved 6,9 7,9")]
    [InlineData("game tile", 1, 5, "tile 1,5")]
    [InlineData("game earthquake", -1, -1, "moved")]
    [InlineData("game gift", -1, -1, "gifts 5")]
    public void EachSpellTakesManaAndChangesTheBoard(string purpose, int c, int r, string expect)
    {
        StartMagicLevel();
        // The typed cheat fills every button.
        PlayerLoop.Type("madab");
        PlayerLoop.Run(1.5f);
        Block[] before = level.blocks_array.ToArray();
        int[][] was = System.Array.ConvertAll(before, b => new[] { b.column, b.row, b.block_type });
        ClickButton(purpose);
        Assert.True(Button(purpose).ManaCount < 30);
        if (c >= 0)
        {
            Program.ClickCell(c, r);
        }
        int falling_gifts = level.blocks_array.FindAll(b => b.is_gift).Count;
        PlayerLoop.Run(6f);
        string[] words = expect.Split(' ');
        int[][] cells = Cells(string.Join(" ", words, 1, words.Length - 1));
        switch (words[0])
        {
            case "gone":
                foreach (int[] cell in cells)
                {
                    Assert.Equal(0, TypeAt(cell[0], cell[1]));
                }
                break;
            case "more":
                int type = int.Parse(words[1]);
                Assert.True(level.blocks_array.FindAll(b => b.block_type == type).Count > System.Array.FindAll(was, w => w[2] == type).Length);
                break;
            case "gifts":
                // Gift blocks fall in on parachutes; once down they play as any block.
                Assert.Equal(int.Parse(words[1]), falling_gifts);
                break;
            case "hero":
                Assert.Equal(cells[0][0], Level.hero_script.column);
                Assert.Equal(cells[0][1], Level.hero_script.row);
                break;
            case "tile":
                Assert.NotNull(level.FindBackTile(cells[0][0], cells[0][1]));
                break;
            case "moved":
                // The blocks of the cells (any block, when none are named) left their cells.
                int left = 0;
                for (int i = 0; i < before.Length; i++)
                {
                    bool named = cells.Length == 0 || System.Array.Exists(cells, cell => cell[0] == was[i][0] && cell[1] == was[i][1]);
                    if (named && (before[i] == null || before[i].column != was[i][0] || before[i].row != was[i][1]))
                    {
                        left++;
                    }
                }
                Assert.True(left >= System.Math.Max(1, cells.Length));
                break;
        }
        AssertNoExceptions();
    }

    /// <summary>On board 3-2 blocks lie near the border: the earthquake pushes them inside the level.</summary>
    [Fact]
    public void AnEarthquakeShakesBlocksNearTheBorderWithinTheLevel()
    {
        StartMagicLevel(2);
        PlayerLoop.Type("madab");
        PlayerLoop.Run(1.5f);
        ClickButton("game earthquake");
        PlayerLoop.Run(6f);
        AssertNoExceptions();
    }

    [Theory]
    [InlineData(4, 8, 8, 9, 7)]     // a rocket in the line sends three rockets at three other blocks
    [InlineData(4, 10, 5, 11, 5)]   // chain lightning strikes the other blocks of the line's type
    [InlineData(4, 4, 6, 4, 4)]     // dynamite blasts the cross two cells out: 8,6 too
    public void RocketsChainLightningAndDynamiteInALineExplodeMore(int c, int r, int to_c, int to_r, int gone)
    {
        StartLevel(3, 1);
        int count = level.blocks_array.Count;
        Move(c, r, to_c, to_r);
        PlayerLoop.Run(6f);
        Assert.Equal(count - gone, level.blocks_array.Count);
        AssertNoExceptions();
    }
}

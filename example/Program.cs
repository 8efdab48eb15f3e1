using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start. Unity would open the loader scene and run the game's scripts; this does that part
/// and nothing more. By default it builds the loader scene, lets the stand-in's player loop run it
/// for the seconds given (default 5), and prints the game's Debug output as it comes, with a line
/// on what the screen shows every half second. With "level" it builds the game scene, starts level
/// pack 1 level 1 and plays it with a few scripted clicks, printing the log and the board as text.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "level")
        {
            return PlayLevel();
        }
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
        Application.loadedLevelName = "_LOADER";
        LoaderScene.Build(true);
        float next_report = 0f;
        while (Time.time < seconds)
        {
            PlayerLoop.Frame();
            if (Time.time >= next_report)
            {
                Report();
                next_report += 0.5f;
            }
        }
        Console.WriteLine("(the scene prefabs _common_pf/PF_* are engine scenes and are not shipped, so Unity's Instantiate gives the error above at the spawn)");
        return 0;
    }

    private static void Report()
    {
        string objects = "";
        foreach (Transform t in (Transform[])UnityEngine.Object.FindSceneObjectsOfType(typeof(Transform)))
        {
            objects += " " + t.name;
        }
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.00} s] fade {1:0.00}, scene '{2}', objects:{3}",
            Time.time, SceneManager.GetFadeAlpha(), SceneManager.CurrentScenePrefabName, objects));
    }

    /// <summary>
    /// Level 1-1 as a player would play it: it is the tutorial level, so the player presses the
    /// fairy's Next and makes the moves she asks for: two moves that match nothing (the newborn on
    /// 15,15 arrives), the move that matches three and frees the hero, then the hero walks to the
    /// door and the level is won, saved and followed by the next one.
    /// </summary>
    private static int PlayLevel()
    {
        // A new game of a new player, as the menu starts it.
        MegaGUI.current_player = "Player";
        InsertHighScore.SetDefaultGameProgress();
        Level level = GameScene.Build(1, 1);
        PlayerLoop.Run(6f);
        Board(level, "level 1-1 loaded, the fairy's tutorial starts: " + Fairy());
        ClickFairyNext();
        Console.WriteLine("fairy: " + Fairy());
        int[][] moves = { new[] { 18, 12, 13, 18 }, new[] { 15, 13, 20, 14 }, new[] { 15, 15, 19, 15 } };
        foreach (int[] m in moves)
        {
            Click(m[0], m[1]);
            Click(m[2], m[3]);
            PlayerLoop.Run(3f);
            Board(level, "moved the block at " + m[0] + "," + m[1] + " to " + m[2] + "," + m[3] + "; fairy: " + Fairy());
        }
        Click(20, 16);
        Click(22, 14);
        PlayerLoop.Run(2f);
        Board(level, "the hero walks to the door");
        PlayerLoop.Run(8f);
        Board(level, "level won and saved; the game goes on to the next level (only 1-1 ships, so 1-1 again)");
        Console.WriteLine("saved score " + InsertHighScore.GetCurrentPlayerScore() + ", level progress " + PlayerPrefs.GetString("LevelProgress@" + MegaGUI.current_player));
        return 0;
    }

    /// <summary>Points the mouse at the cell and clicks it, as on the screen.</summary>
    private static void Click(int column, int row)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(BaseObj.CalcPosX(column), 10f, BaseObj.CalcPosY(row)));
        PlayerLoop.MoveMouse(p.x, p.y);
        PlayerLoop.Frame();
        PlayerLoop.Click(p.x, p.y);
        PlayerLoop.Run(0.1f);
    }

    /// <summary>The phrase of the tutorial dialogue (pack 1 level 1 dialogue 2) the fairy shows.</summary>
    private static string Fairy()
    {
        return Level.dialogue_script.gt.dialogue_phrases_pack1_text[16 + Level.dialogue_script.dialogue_screen_number];
    }

    /// <summary>Clicks the Next button under the fairy's bubble, which stands left of her.</summary>
    private static void ClickFairyNext()
    {
        Camera cam = Camera.main;
        Vector3 fairy = cam.WorldToScreenPoint(Level.hero_script.GetFairy().transform.position);
        PlayerLoop.Click(fairy.x - 230f * cam.pixelWidth / 1024f, fairy.y - 59f * cam.pixelHeight / 768f);
        PlayerLoop.Run(0.2f);
    }

    /// <summary>The board as text: block types, D a door, H the hero, . an empty tile.</summary>
    private static void Board(Level level, string title)
    {
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "--- [{0:0.0} s] {1}: level {2}-{3}, score {4}", Time.time, title, level.pack_num, level.level_num, Level.this_level_score));
        for (int r = 0; r < BaseObj.level_size_y; r++)
        {
            string line = "";
            for (int c = 0; c < BaseObj.level_size_x; c++)
            {
                Block b = level.FindBlock(c, r, 1);
                string cell = level.background_map[c, r] == 0 ? " " : ".";
                if (b != null)
                {
                    cell = b.is_door ? "D" : (b.block_type < 10 ? b.block_type.ToString() : "#");
                }
                if (Level.hero_script != null && Level.hero_script.column == c && Level.hero_script.row == r)
                {
                    cell = "H";
                }
                line += cell;
            }
            if (line.Trim().Length > 0)
            {
                Console.WriteLine(line.TrimEnd());
            }
        }
    }
}

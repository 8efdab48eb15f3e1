using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start. Unity would open the loader scene and run the game's scripts; this does that part
/// and nothing more. By default it builds the loader scene, lets the stand-in's player loop run it
/// for the seconds given (default 5), and prints the game's Debug output as it comes, with a line
/// on what the screen shows every half second. With "level" it builds the game scene, starts level
/// pack 1 level 1 and hands it the player's moves read from standard input, printing the log and
/// the board as text after each.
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
    /// Level 1-1, the tutorial level, for a new player: the player's moves come from standard
    /// input, one command a line ("click COLUMN ROW" on a board cell, "next" for the fairy's Next
    /// button, "wait SECONDS"). After each the game's log so far and the board are printed; the
    /// game ends with the input.
    /// </summary>
    private static int PlayLevel()
    {
        // A new game of a new player, as the menu starts it.
        MegaGUI.current_player = "Player";
        InsertHighScore.SetDefaultGameProgress();
        Level level = GameScene.Build(1, 1);
        PlayerLoop.Run(6f);
        Board(level, "level 1-1 loaded; fairy: " + Fairy());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 3 && words[0] == "click")
            {
                ClickCell(int.Parse(words[1]), int.Parse(words[2]));
            }
            else if (words.Length == 1 && words[0] == "next")
            {
                ClickFairyButton(true);
            }
            else if (words.Length == 2 && words[0] == "wait")
            {
                PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            }
            else
            {
                Console.WriteLine("commands: click COLUMN ROW, next, wait SECONDS");
                continue;
            }
            Board(level, line + "; fairy: " + Fairy());
        }
        Console.WriteLine("saved score " + InsertHighScore.GetCurrentPlayerScore() + ", level progress " + PlayerPrefs.GetString("LevelProgress@" + MegaGUI.current_player));
        return 0;
    }

    /// <summary>Points the mouse at the cell (at block height) for a moment and clicks it, as on the screen.</summary>
    public static void ClickCell(int column, int row)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(BaseObj.CalcPosX(column), 10f, BaseObj.CalcPosY(row)));
        PlayerLoop.MoveMouse(p.x, p.y);
        PlayerLoop.Run(0.1f);
        PlayerLoop.Click(p.x, p.y);
        PlayerLoop.Frame();
        PlayerLoop.Frame();
    }

    /// <summary>The phrase of the tutorial dialogue (pack 1 level 1 dialogue 2) the fairy shows.</summary>
    private static string Fairy()
    {
        return Level.dialogue_script.gt.dialogue_phrases_pack1_text[16 + Level.dialogue_script.dialogue_screen_number];
    }

    /// <summary>
    /// Clicks the button under the fairy's bubble: the bubble stands left of the fairy (mode 2) or
    /// right of it (mode 4), raised by 35% of its height, laid out for 1024x768 and scaled to the camera.
    /// </summary>
    public static void ClickFairyButton(bool left)
    {
        Camera cam = Camera.main;
        Vector3 fairy = cam.WorldToScreenPoint(Level.hero_script.GetFairy().transform.position);
        float sx = cam.pixelWidth / 1024f;
        float sy = cam.pixelHeight / 768f;
        float x = fairy.x + ((left ? -430f : 30f) + 200f) * sx;
        float y = fairy.y + (400f * 0.35f - 250f + 75f - 24f) * sy;
        PlayerLoop.Click(x, y);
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

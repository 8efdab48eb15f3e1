using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start. Unity would open the loader scene and run the game's scripts; this does that part
/// and nothing more: it builds the loader scene, lets the stand-in's player loop run it for the
/// seconds given (default 5), and prints the game's Debug output as it comes, with a line on what
/// the screen shows every half second.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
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
}

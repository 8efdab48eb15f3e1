using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a new run of the stand-in (no objects, time 0, no input) with its own
/// PlayerPrefs file and data folder, so no test sees another's saves.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        PlayerLoop.Reset();
        PlayerLoop.echo_log = false;
        Directory.CreateDirectory(folder);
        PlayerPrefs.folder = Path.Combine(folder, "prefs");
        Application.dataPath = Path.Combine(folder, "Data");
        Application.loadedLevelName = "_LOADER";
        UnityEngine.Random.seed = 1;
        // A scene load that an earlier test left under way would hold back every later LoadLevel.
        typeof(SceneManager).GetField("start_cor", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        try
        {
            Directory.Delete(folder, true);
        }
        catch (IOException)
        {
        }
    }

    /// <summary>Runs frames until the condition holds or the seconds of game time have passed.</summary>
    protected static bool RunUntil(Func<bool> condition, float seconds)
    {
        float end = Time.time + seconds;
        while (!condition())
        {
            if (Time.time > end)
            {
                return false;
            }
            PlayerLoop.Frame();
        }
        return true;
    }
}

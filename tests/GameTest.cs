using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a new run, as if the player had just started: the stand-in has no objects,
/// time 0 and no input, the game's static fields hold their starting values, and the test has
/// its own PlayerPrefs file and data folder, so no test sees another's state or saves.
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
        ResetGameStatics();
    }

    /// <summary>Clears every static field of the game's classes and runs their static initializers again.</summary>
    private static void ResetGameStatics()
    {
        foreach (Type type in typeof(SceneManager).Assembly.GetTypes())
        {
            if (type.IsGenericTypeDefinition)
            {
                continue;
            }
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
            if (type.TypeInitializer != null)
            {
                type.TypeInitializer.Invoke(null, null);
            }
        }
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
    public static bool RunUntil(Func<bool> condition, float seconds)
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

using System;
using UnityEngine;

/// <summary>
/// Builds the objects of a minigame seen from above (sokoban, memory cards, mail, frogs,
/// glowworms) in the minigame scene of MinigameScene, whose shared flow a win or a loss calls into.
/// </summary>
public static class MinigameStage
{
    /// <summary>An object built inactive (MinigameScene.Begin) with the components, tag and position; activate it after setting fields.</summary>
    public static GameObject Obj(string name, string tag, Vector3 pos, params Type[] components)
    {
        GameObject go = With(MinigameScene.Begin(name), tag, components);
        go.transform.position = pos;
        return go;
    }

    /// <summary>A prefab asset (MinigameScene.Prefab) with the components (no calls until instantiated).</summary>
    public static GameObject Prefab(string name, string tag, params Type[] components)
    {
        return With(MinigameScene.Prefab(name), tag, components);
    }

    private static GameObject With(GameObject go, string tag, Type[] components)
    {
        if (tag != null)
        {
            go.tag = tag;
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>
    /// The minigame scene (MinigameScene) the menu routed to, with its camera looking down from the
    /// height on the 1024x768 area from world (x0, z0). The player has seen the minigame's
    /// tutorial before, so the game starts at once.
    /// </summary>
    public static Camera Build(string scene_name, MinigameType type, float x0, float z0, float height, params Type[] camera_components)
    {
        MinigameScene.Build(scene_name, type);
        InsertHighScore.SetMinigameTutorialShown(GenericMinigameLogic.GetMinigameTutorialId(type, GenericMinigameLogic.difficulty_mode), true);
        Camera camera = MinigameScene.camera;
        camera.transform.position = new Vector3(x0 + 512f, height, z0 + 384f);
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        camera.farClipPlane = 2f * height;
        With(camera.gameObject, null, camera_components);
        return camera;
    }

    /// <summary>The screen pixel where the player sees the world point (x, 0, z).</summary>
    public static Vector3 Pixel(float x, float z)
    {
        return MinigameScene.camera.WorldToScreenPoint(new Vector3(x, 0f, z));
    }

    /// <summary>The saved passed-minigame flag at the index (PuzzlePicture's map of minigames).</summary>
    public static bool Passed(int index)
    {
        return PlayerPrefs.GetString("MinigamesPassed@" + MegaGUI.current_player, "000000000000000")[index] == '1';
    }

    /// <summary>A waypoint of an AISystem graph, linked to the given indices.</summary>
    public static Waypoint Point(float x, float z, TypeLink type, string event_point, params int[] links)
    {
        Waypoint w = new Waypoint();
        w.position = new Vector3(x, 0, z);
        w.typePoint = type;
        w.eventPoint = event_point;
        w.linkPoint.AddRange(links);
        return w;
    }

    /// <summary>The AISystem object with its template AI (fields set by the caller before activation).</summary>
    public static AISystem AiSystem(string name, Type ai, GameObject model, int count, params Waypoint[] points)
    {
        GameObject go = Obj(name, null, Vector3.zero, typeof(AISystem), ai);
        AISystem system = (AISystem)go.GetComponent(typeof(AISystem));
        system.aiScript = Prefab(ai.Name, null); // the script asset, known by its name
        system.prefabs.Add(new Prefab(model, count));
        system.waypoints.AddRange(points);
        return system;
    }
}

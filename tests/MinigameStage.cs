using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the parts a minigame scene holds around its own game: the top-down main camera, the
/// Music object with SoundControl, and the minimum of the shared minigame flow that a win or a
/// loss calls into (PuzzlePicture, and GenericMinigameLogic / DialogueScript awake only, so
/// their singletons are set as in the scene; their own Start belongs to other jobs).
/// </summary>
public static class MinigameStage
{
    public const string player = "Tester";

    /// <summary>An object built inactive with the components, tag and position; activate it after setting fields.</summary>
    public static GameObject Obj(string name, string tag, Vector3 pos, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.active = false;
        if (tag != null)
        {
            go.tag = tag;
        }
        go.transform.position = pos;
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>A prefab asset with the components (no calls until instantiated).</summary>
    public static GameObject Prefab(string name, string tag, params Type[] components)
    {
        GameObject go = PlayerLoop.Prefab(new GameObject(name));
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

    /// <summary>A child object under the parent.</summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>
    /// The scene as loaded by SceneManager under its prefab name, with an orthographic camera looking
    /// down from the height so that screen pixel (x, y) lies over world (x0 + x, z0 + y).
    /// </summary>
    public static Camera Build(string scene_name, float x0, float z0, float height, params Type[] camera_components)
    {
        typeof(SceneManager).GetField("current_scene_prefab_name", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, scene_name);
        MegaGUI.current_player = player;

        PlayerLoop.AddResource("_common_pf/pf_sound", Prefab("pf_sound", null, typeof(AudioSource), typeof(DestroySoundObject)));
        GameObject music = Obj("Music", null, Vector3.zero, typeof(SoundControl));
        music.active = true;

        GameObject cam = Obj("Camera", "MainCamera", new Vector3(x0 + 512f, height, z0 + 384f), typeof(Camera), typeof(AudioSource));
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        Camera camera = cam.camera;
        camera.orthographic = true;
        camera.orthographicSize = 384f;
        camera.farClipPlane = 2f * height;
        foreach (Type t in camera_components)
        {
            cam.AddComponent(t);
        }
        cam.active = true;

        GameObject puzzle = Obj("PuzzlePicture", null, Vector3.zero, typeof(MeshRenderer), typeof(PuzzlePicture));
        puzzle.active = true;
        GameObject flow = Obj("gamepausedwindow", null, Vector3.zero, typeof(DialogueScript), typeof(GenericMinigameLogic));
        ((MonoBehaviour)flow.GetComponent(typeof(DialogueScript))).enabled = false;
        ((MonoBehaviour)flow.GetComponent(typeof(GenericMinigameLogic))).enabled = false;
        flow.active = true;
        return camera;
    }

    /// <summary>The saved passed-minigame flag at the index (PuzzlePicture's map of minigames).</summary>
    public static bool Passed(int index)
    {
        return PlayerPrefs.GetString("MinigamesPassed@" + player, "000000000000000")[index] == '1';
    }

    /// <summary>The minigame handed its loss to the shared flow (GenericMinigameLogic.LoseCor ran).</summary>
    public static bool LoseDialogueStarted()
    {
        return PlayerLoop.log.Contains("Start lose dialogue!");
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

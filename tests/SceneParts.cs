using UnityEngine;

/// <summary>
/// Objects that both the menu scene and a level scene hold, built as the scene would hold them:
/// the loader, "GlobalGo" with the game text, "Music", the GUI skin and the window targets whose
/// clips slide the game's IMGUI windows in and out. Also the scripted click on a GUI rect.
/// </summary>
public static class SceneParts
{
    public static GUISkin skin;

    /// <summary>
    /// A fresh run with the scene of that name loaded (the loader counts it as current, as when it
    /// is opened in the editor), and the objects every scene finds by name.
    /// </summary>
    public static void Common(string scene_name)
    {
        showFPS.need_test = false;
        Application.loadedLevelName = scene_name;

        LoaderScene.Build(false);
        // The scene brings its own main camera.
        GameObject.Find("Camera").tag = "Untagged";

        GameObject global = MinigameScene.Begin("GlobalGo");
        TextTmp text = global.AddComponent(typeof(TextTmp)) as TextTmp;
        text.english = Resources.Load("_text/English/English") as TextAsset;
        global.active = true;

        GameObject music = MinigameScene.Begin("Music");
        music.AddComponent(typeof(SoundControl));
        music.AddComponent(typeof(MusicControl));
        music.active = true;
        // The prefab each played sound is spawned from.
        GameObject sound = new GameObject("pf_sound");
        sound.AddComponent(typeof(AudioSource));
        (sound.AddComponent(typeof(DestroySoundObject)) as DestroySoundObject).remove_game_object = true;
        PlayerLoop.AddResource("_common_pf/pf_sound", sound);

        skin = new GUISkin();
        foreach (string name in new string[] { "labelBubble", "hint", "hint_medium", "hint_big" })
        {
            skin.customStyles = Append(skin.customStyles, Style(name, 0f));
            skin.FindStyle(name).normal.background = new Texture2D(200, 100);
        }
        skin.button.normal.background = new Texture2D(133, 49);
        // Labels of one fixed height, so a window's buttons lie where the test reckons them.
        skin.label.fixedHeight = 40f;
        skin.customStyles = Append(skin.customStyles, Style("windowTitle2", 40f));
        skin.customStyles = Append(skin.customStyles, Style("changeLabel", 40f));
        foreach (string name in new string[] { "yesnoWindow", "splashChangePlayers", "helpWindow", "playerSlot", "playerSlotSelected",
            "buttonKrestik", "tinyButton", "label2", "escapeMenuButton", "windowEscape", "escapeOptions", "escapeOptionsLabel",
            "escapeOptionsLabel2", "bubbleButton3", "windowDialogue", "lentaKrestik" })
        {
            skin.customStyles = Append(skin.customStyles, Style(name, 0f));
        }
        PlayerLoop.MoveMouse(Screen.width * 0.5f, Screen.height * 0.5f);
    }

    /// <summary>The scene's main camera with the dialogue and the mouse cursor on it.</summary>
    public static GameObject MainCamera(string name)
    {
        GameObject cam = MinigameScene.Begin(name);
        cam.tag = "MainCamera";
        cam.AddComponent(typeof(Camera));
        cam.AddComponent(typeof(FadeGUI));
        DialogueScript dialogue = cam.AddComponent(typeof(DialogueScript)) as DialogueScript;
        dialogue.fairy_gui_skin = skin;
        dialogue.tx_bubble_tip_top = new Texture2D(20, 20);
        MouseCursor cursor = cam.AddComponent(typeof(MouseCursor)) as MouseCursor;
        cursor.my_skin = skin;
        cursor.normalCursor = new Texture2D(64, 64);
        return cam;
    }

    /// <summary>
    /// A window target under the camera: "Take 001" brings it in front of the camera's middle,
    /// "Take 002" takes it above the screen, where it starts.
    /// </summary>
    public static Transform WindowTarget(GameObject cam, string name)
    {
        GameObject t = MinigameScene.Begin(name);
        t.transform.parent = cam.transform;
        Animation anim = t.AddComponent(typeof(Animation)) as Animation;
        anim.AddClip(new AnimationClip("Take 001", 1f), "Take 001");
        anim.AddClip(new AnimationClip("Take 002", 1f), "Take 002");
        t.AddComponent(typeof(WindowClips));
        t.transform.localPosition = WindowClips.hidden;
        t.active = true;
        return t.transform;
    }

    /// <summary>Clicks the GUI point (top-left pixels, before GUI.matrix) in the next frame.</summary>
    public static void ClickGui(float x, float y)
    {
        // The game scales its GUI by CheckResolutions.k around the middle of the screen.
        float k = CheckResolutions.k;
        float sx = Screen.width * 0.5f + (x - Screen.width * 0.5f) * k;
        float sy = Screen.height * 0.5f + (y - Screen.height * 0.5f) * k;
        PlayerLoop.Click(sx, Screen.height - sy);
    }

    /// <summary>Clicks the middle of the object's collider as the camera sees it.</summary>
    public static void ClickObject(GameObject go)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
        PlayerLoop.Click(p.x, p.y);
    }

    /// <summary>Clicks the point (x, y) of the window (623x417 unless given) the game centres on the target.</summary>
    public static void ClickInWindow(Transform target, float x, float y, float width = 623f, float height = 417f)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(target.position);
        ClickGui(p.x - width * 0.5f + x, Screen.height - p.y - height * 0.5f + y);
    }

    /// <summary>A child carrying a renderer, as the art's quads do.</summary>
    public static GameObject Quad(GameObject parent, string name)
    {
        GameObject go = GameScene.Child(parent, name);
        go.AddComponent(typeof(MeshRenderer));
        return go;
    }

    public static bool NoExceptions()
    {
        return !PlayerLoop.log.Exists(l => l.StartsWith("Exception"));
    }

    private static GUIStyle Style(string name, float height)
    {
        GUIStyle style = new GUIStyle();
        style.name = name;
        style.fixedHeight = height;
        return style;
    }

    private static GUIStyle[] Append(GUIStyle[] styles, GUIStyle style)
    {
        GUIStyle[] list = new GUIStyle[styles.Length + 1];
        styles.CopyTo(list, 0);
        list[styles.Length] = style;
        return list;
    }
}

/// <summary>
/// Stands in for the clips of a window target (art, not shipped): while "Take 001" plays the
/// target is in front of the camera's middle, while "Take 002" plays it is above the screen.
/// </summary>
public class WindowClips : MonoBehaviour
{
    public static readonly Vector3 shown = new Vector3(0f, 0f, 100f);
    public static readonly Vector3 hidden = new Vector3(0f, 300f, 100f);

    void LateUpdate()
    {
        if (animation.IsPlaying("Take 001"))
        {
            transform.localPosition = shown;
        }
        else if (animation.IsPlaying("Take 002"))
        {
            transform.localPosition = hidden;
        }
    }
}

/*
 * Builds the scene in dependency order: global objects and the Music controller with its pf_sound
 * resource first, then the camera and its components, then the cursor, and the loader scene last.
 * The camera and the cursor are each created inactive, filled in, and only then activated. Skin
 * builds one GUISkin that DialogueScript, GamePausedWindow and MouseCursor all share. Texture
 * supplies every texture by resource name. The caller gets back the DialogueScript to drive the
 * dialogue.
 */
using UnityEngine;

/// <summary>
/// The least of a level scene that the dialogue needs, built as the scene holds it: GlobalGo with
/// the text and fonts, "Music" with SoundControl, the level camera carrying FadeGUI, DialogueScript
/// and GamePausedWindow (whose OnGUI draws the dialogue), the cursor, and the loader scene.
/// </summary>
public static class DialogueScene
{
    public static DialogueScript Build()
    {
        GameScene.Global();
        GameObject music = new GameObject("Music");
        music.AddComponent(typeof(SoundControl));
        GameObject sound = new GameObject("pf_sound");
        sound.AddComponent(typeof(AudioSource));
        // The pf_sound object, carrying an AudioSource, is registered under the resource path
        // _common_pf/pf_sound.
        PlayerLoop.AddResource("_common_pf/pf_sound", sound);

        GUISkin skin = Skin();
        GameObject cam = new GameObject("Main Camera");
        // The camera stays inactive while its components' fields are set below and is activated at
        // the end, so the components are switched on with their skin, icons, prefabs and curves
        // already in place.
        cam.active = false;
        cam.tag = "MainCamera";
        cam.AddComponent(typeof(Camera));
        cam.AddComponent(typeof(FadeGUI));
        // The as cast gives null instead of throwing if the component is not a DialogueScript, and
        // the next line would then fail.
        DialogueScript ds = cam.AddComponent(typeof(DialogueScript)) as DialogueScript;
        ds.fairy_gui_skin = skin;
        ds.tx_bubble_tip_top = Texture("tx_bubble_tip_top");
        ds.icon_character_hero = Texture("tx_icon_hero");
        ds.icon_character_fairy = Texture("tx_icon_fairy");
        ds.icon_character_hare = Texture("tx_icon_hare");
        GameObject message = new GameObject("message");
        message.AddComponent(typeof(GText));
        ds.message_prefab = PlayerLoop.Prefab(message);
        GameObject message_normal = new GameObject("message_normal");
        message_normal.AddComponent(typeof(GText));
        ds.message_prefab_normal = PlayerLoop.Prefab(message_normal);
        ds.new_item_mat_template = Resources.Load("mt_new_item", typeof(Material)) as Material;
        // The in-curve is a straight ramp from 0 at time 0 to 1 at time 1. The side curve rises to
        // 1 at 0.5 and falls back to 0 at 1. The out and fly-offset curves reuse the in-curve.
        ds.new_item_offset_in_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        ds.new_item_side_offset_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        ds.new_item_offset_out_curve = ds.new_item_offset_in_curve;
        ds.new_item_flyoffset_curve = ds.new_item_offset_in_curve;
        ds.target_msg_pos_transform = new GameObject("score").transform;
        GamePausedWindow gpw = cam.AddComponent(typeof(GamePausedWindow)) as GamePausedWindow;
        gpw.fairy_gui_skin = skin;
        cam.active = true;

        GameObject cursor = new GameObject("Cursor");
        // As with the camera, the cursor is activated only after its skin and texture are set.
        cursor.active = false;
        MouseCursor mc = cursor.AddComponent(typeof(MouseCursor)) as MouseCursor;
        mc.my_skin = skin;
        mc.normalCursor = Texture("tx_cursor");
        cursor.active = true;

        LoaderScene.Build(false);
        // This flag is cleared after the loader scene is built, so the pause window starts hidden
        // whatever the earlier steps left in it.
        GamePausedWindow.game_paused_window_show = false;
        return ds;
    }

    static GUISkin Skin()
    {
        GUISkin skin = new GUISkin();
        string[] names = { "labelBubble", "labelBubble2", "hint", "hint_medium", "hint_big", "bubbleButton2", "bubbleButton3", "dialogueMenuButton", "windowDialogue", "tipsLabel", "showDialoguesToggle", "tipsToggle", "lentaKrestik" };
        // The array is sized to names, so customStyles[i] is the style named names[i]. For
        // example, index 2 is "hint", and it gets the texture "tx_hint".
        skin.customStyles = new GUIStyle[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            skin.customStyles[i] = new GUIStyle();
            skin.customStyles[i].name = names[i];
            skin.customStyles[i].normal.background = Texture("tx_" + names[i]);
        }
        skin.button.normal.background = Texture("tx_button");
        // The bubble labels are as tall as the bubble lets them (MaxHeight 250), so its button sits at a known place.
        skin.FindStyle("labelBubble").fixedHeight = 250f;
        skin.FindStyle("labelBubble2").fixedHeight = 250f;
        return skin;
    }

    static Texture2D Texture(string name)
    {
        // The as cast yields null, not an exception, when the loaded object is not a Texture2D. A
        // wrong name therefore shows up later as a null texture.
        return Resources.Load(name, typeof(Texture2D)) as Texture2D;
    }
}

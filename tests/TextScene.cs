using UnityEngine;

/// <summary>
/// Builds "GlobalGo" as the game scenes hold it for text: TextTmp with the English text asset and
/// GFontXmlConfigHandler with font1, its placeholder texture (512x256 in the font XML) and the
/// letter prefab, a quad with GCharUV.
/// </summary>
public static class TextScene
{
    public static GameObject Global()
    {
        GameObject global = new GameObject("GlobalGo");
        global.active = false;
        TextTmp text = global.AddComponent(typeof(TextTmp)) as TextTmp;
        text.english = Resources.Load("_text/English/English") as TextAsset;
        global.AddComponent(typeof(MeshRenderer));
        GFontXmlConfigHandler fonts = global.AddComponent(typeof(GFontXmlConfigHandler)) as GFontXmlConfigHandler;
        fonts.font_xml_asset = Resources.Load("_fonts/font1") as TextAsset;
        fonts.font_texture = Resources.Load("_fonts/tx_font1", typeof(Texture2D)) as Texture2D;
        fonts.texture_width = 512f;
        fonts.texture_height = 256f;
        fonts.gfont_letter = PlayerLoop.Prefab(Letter());
        global.active = true;
        return global;
    }

    static GameObject Letter()
    {
        GameObject letter = new GameObject("gfont_letter");
        Mesh quad = new Mesh();
        quad.vertices = new Vector3[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
        quad.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
        quad.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
        (letter.AddComponent(typeof(MeshFilter)) as MeshFilter).sharedMesh = quad;
        letter.AddComponent(typeof(MeshRenderer));
        letter.AddComponent(typeof(GCharUV));
        return letter;
    }
}

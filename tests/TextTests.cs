using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Game text in the chosen language, bitmap-font text and its letter effects.</summary>
public class TextTests : GameTest
{
    static GText Text(string name)
    {
        GameObject go = new GameObject(name);
        return go.AddComponent(typeof(GText)) as GText;
    }

    static GCharUV[] Letters(GText text)
    {
        return text.GetComponentsInChildren<GCharUV>();
    }

    [Fact]
    public void TextTmpReadsEnglishAndGTextLaysOutFontLettersThatTextEffectsFlyAway()
    {
        GameScene.Global();
        GameText gt = TextTmp.I.game_text;
        Assert.Equal("English", PlayerPrefs.GetString("language"));
        Assert.Equal("Hello, ", gt.hello);
        Assert.Equal(13, gt.help_window_title_text2.Length);

        GText text = Text("gfont_hello");
        text.RewriteText(gt.hello + "Ann!");
        GCharUV[] letters = Letters(text);
        // "Hello, Ann!" less its two spaces; each glyph of font1 is 32 px wide, advances 20 px, at size 2.5.
        Assert.Equal("Hello,Ann!", new string(System.Array.ConvertAll(letters, l => l.current_char)));
        Assert.Equal(new Vector3(40f, -40f, 0f), letters[0].transform.localPosition);
        Assert.Equal(new Vector3(80f, 80f, 1f), letters[0].transform.localScale);
        Assert.Equal(40f + 7 * 50f, letters[6].transform.localPosition.x);
        // 'H' sits in column 8, row 2 of the 512x256 texture, counted from the top.
        Vector2 uv = (letters[0].GetComponent(typeof(MeshFilter)) as MeshFilter).mesh.uv[0];
        Assert.Equal(new Vector2(0.5f, 1f - 0.125f - 0.25f), uv);

        // The glade's "new items" flight (MegaGUI): letters come in, go out and fly to the button.
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent(typeof(Camera));
        cam.transform.position = new Vector3(0f, 0f, -500f);
        Transform button = new GameObject("glade_button").transform;
        button.position = new Vector3(300f, 200f, 0f);
        TextEffects fx = text.gameObject.AddComponent(typeof(TextEffects)) as TextEffects;
        Transform[] ts = text.GetComponentsInChildren<Transform>();
        Vector3[] laid_out = System.Array.ConvertAll(ts, t => t.position);
        AnimationCurve line = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        fx.InitEffectsData(ts, 500f, 500f, new Material(Shader.Find("Diffuse")), false, false);
        Assert.NotEqual(laid_out[1], ts[1].position);
        bool done = false;
        fx.StartCoroutine(Flight(fx, ts, line, button, () => done = true));
        Assert.True(RunUntil(() => done, 10f));
        for (int i = 1; i < ts.Length; i++)
        {
            Assert.True(Vector3.Distance(button.position, ts[i].position) < 0.01f);
            Assert.Equal(0f, ts[i].renderer.material.color.a);
        }
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    static System.Collections.IEnumerator Flight(TextEffects fx, Transform[] ts, AnimationCurve line, Transform target, System.Action done)
    {
        yield return fx.StartCoroutine(fx.EffectTweenIn(ts, 1f, line, line, 200f, null));
        yield return fx.StartCoroutine(fx.EffectTweenOut(ts, 1f, false, line));
        var points = fx.GetPointListForSequentialUletLeft(target, ts, false, new Vector2(75f, 25f), new Vector2(175f, 135f));
        yield return fx.StartCoroutine(fx.EffectSequentialUletBukovok(points, points, false, ts, 1f, line, target, null, EasingCurves.EaseType.linear, false));
        done();
    }

    [Theory]
    [InlineData(null, null, "Hello, ", "English")]
    [InlineData("German", "<GameText><hello>Hallo, </hello></GameText>", "Hallo, ", "German")]
    [InlineData("German", null, "Hello, ", "German")]
    [InlineData("English", "<GameText><hello>Hallo, </hello></GameText>", "Hello, ", "English")]
    public void TextTmpTakesTheChosenLanguageFileElseEnglish(string lang, string file, string hello, string answered)
    {
        if (lang != null)
        {
            PlayerPrefs.SetString("language", lang);
        }
        if (file != null)
        {
            string folder = Path.Combine(Application.dataPath, "_text", lang);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, lang + ".xml"), file);
        }
        GameScene.Global();
        Assert.Equal(hello, TextTmp.I.game_text.hello);
        Assert.Equal(answered, LanguageManager.GetLang());
    }

    [Fact]
    public void RewriteCentresReplacesLettersAndCombinesHiddenForAFader()
    {
        GameScene.Global();
        GText text = Text("hint_text");
        text.center_text = true;
        text.RewriteText("AB");
        text.RewriteText("A\u00e9C");
        GCharUV[] letters = Letters(text);
        // The old letters are gone and a character missing from the font is left out.
        Assert.Equal("AC", new string(System.Array.ConvertAll(letters, l => l.current_char)));
        // Centred on the pen's advance: 2 x 50 px, so the 80 px letters sit at -10 and 40.
        Assert.Equal(-10f, letters[0].transform.localPosition.x);
        Assert.Equal(40f, letters[1].transform.localPosition.x);

        // The hint plates (UIControl3D): merged into one mesh, transparent, and the caller told.
        bool told = false;
        text.combine_flag = true;
        text.hide_after_combine = true;
        text.write_text_finished_callback = () => told = true;
        text.RewriteText("AB");
        Assert.True(told);
        Assert.Equal(0f, text.renderer.material.color.a);
        Assert.True(text.renderer.enabled);
        Assert.All(Letters(text), l => Assert.False(l.renderer.enabled));
    }
}

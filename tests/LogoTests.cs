/*
 * Writes screenbranding files under Application.dataPath and builds the launch and download scenes
 * from plain GameObjects, then runs the player loop and reads PlayerLoop.log, Time.time and
 * Application's statics. LogoTests writes logo.xml and a PNG, builds the loader with a camera
 * carrying PublisherLogoHandler, and times how long the logos run before "_ShowLogo" is loaded.
 * The first test also registers a PF_SHOWLOGO resource so that scene can be instantiated and
 * followed to "_Splash". The theory checks that launch still goes on when the XML is absent,
 * empty, truncated, nil or names only a missing or hidden logo. DownloadTests wires a
 * DownloadController with two 3D buttons and two slideshows and checks which address is opened and
 * that quit is requested.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Publisher logos from screenbranding/logo.xml, then the ShowLogo scene.</summary>
public class LogoTests : GameTest
{
    /// <summary>
    /// Base64 text of the PNG that Branding writes out as publisher.png.
    /// </summary>
    const string png = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAYAAAB/qH1jAAAAEklEQVR4nGP4z8DwHxkzoAsAAA8hD/EEN8afAAAAAElFTkSuQmCC";

    /// <summary>
    /// Creates the folder if needed and writes logo.xml and publisher.png, replacing any earlier
    /// copies.
    /// </summary>
    static void Branding(string logo_xml)
    {
        string dir = Path.Combine(Application.dataPath, "screenbranding");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "logo.xml"), logo_xml);
        File.WriteAllBytes(Path.Combine(dir, "publisher.png"), Convert.FromBase64String(png));
    }

    /// <summary>The launch scene: the loader's SceneManager and the logo camera with PublisherLogoHandler.</summary>
    static void BuildLaunch()
    {
        LoaderScene.Build(false);
        // The logo camera comes after the loader, so PublisherLogoHandler starts with the
        // SceneManager already in place.
        GameObject go = new GameObject("logo_camera");
        go.AddComponent(typeof(Camera));
        go.AddComponent(typeof(PublisherLogoHandler));
    }

    /// <summary>The _ShowLogo scene prefab: ShowLogo with its fader, the two logo planes and the black plane.</summary>
    static void AddShowLogoScene()
    {
        // Root of the _ShowLogo prefab: plane_1, plane_2 and black each carry a renderer, and the
        // "logo" child carries FadeGUI and ShowLogo.
        GameObject scene = new GameObject("PF_SHOWLOGO");
        foreach (string name in new[] { "plane_1", "plane_2", "black" })
        {
            GameObject plane = new GameObject(name);
            plane.AddComponent(typeof(MeshRenderer));
            plane.transform.parent = scene.transform;
        }
        GameObject logo = new GameObject("logo");
        logo.transform.parent = scene.transform;
        FadeGUI fade = logo.AddComponent(typeof(FadeGUI)) as FadeGUI;
        fade.play_automatically = false;
        FadeController black = scene.transform.Find("black").gameObject.AddComponent(typeof(FadeController)) as FadeController;
        black.play_automatically = false;
        black.time_from_level = false;
        ShowLogo show = logo.AddComponent(typeof(ShowLogo)) as ShowLogo;
        show.plane_1 = scene.transform.Find("plane_1").gameObject;
        show.plane_2 = scene.transform.Find("plane_2").gameObject;
        show.black_go = black.gameObject;
        // Loading "_common_pf/PF_SHOWLOGO" now yields this object; its instance is the
        // "PF_SHOWLOGO(Clone)" looked for later.
        PlayerLoop.AddResource("_common_pf/PF_SHOWLOGO", scene);
    }

    /// <summary>
    /// Matches a whole log line, not a prefix.
    /// </summary>
    static bool Logged(string line)
    {
        return PlayerLoop.log.Contains(line);
    }

    [Fact]
    public void LogosShowForTheirTimeStoreLanguageThenShowLogoSceneGoesToSplash()
    {
        // One logo is shown, with a 1 s sleep and speeds 2 to appear and 4 to disappear; the
        // second names a file that is not written.
        Branding("<LogoData language='German' logo_speed_appear='2' logo_speed_disappear='4'>"
            + "<Logo path='publisher.png' sleep_sec='1' /><Logo path='missing.png' /></LogoData>");
        AddShowLogoScene();
        BuildLaunch();

        Assert.True(RunUntil(() => Logged("try load _ShowLogo"), 3f));
        // The window covers the one shown logo at these speeds; the missing one adds no time, as
        // its theory case also shows.
        Assert.InRange(Time.time, 1.7f, 1.9f);
        Assert.Equal("German", PlayerPrefs.GetString("language"));
        // The missing file is logged with its path at the end of the line.
        Assert.Contains(PlayerLoop.log, l => l.StartsWith("logo NOT found!") && l.EndsWith("missing.png"));

        Assert.True(RunUntil(() => GameObject.Find("PF_SHOWLOGO(Clone)") != null, 3f));
        GameObject clone = GameObject.Find("PF_SHOWLOGO(Clone)");
        // From the clone's appearance, _Splash is loaded about 4 s later.
        float shown = Time.time;
        Assert.True(RunUntil(() => Logged("try load _Splash"), 5f));
        Assert.InRange(Time.time - shown, 3.9f, 4.1f);
        // At that point plane_1 is fully opaque and the black plane has begun to show.
        Assert.Equal(1f, clone.transform.Find("plane_1").renderer.material.color.a);
        Assert.True(clone.transform.Find("black").renderer.material.color.a > 0f);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>
    /// Every case except show='false' reaches _ShowLogo within 0.04 s; the hidden logo still takes
    /// about a second.
    /// </summary>
    [Theory]
    [InlineData(null, 0.04f)]
    [InlineData("<LogoData><Logo path='publisher.png' show='false' /></LogoData>", 1.07f)]
    [InlineData("<LogoData><Logo path='missing.png' /></LogoData>", 0.04f)]
    [InlineData("<LogoData />", 0.04f)]
    [InlineData("<LogoData><Logo path='publisher.png'", 0.04f)]
    [InlineData("<LogoData xsi:nil='true' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' />", 0.04f)]
    public void LaunchGoesOnAfterTheLogosThatCanBeShown(string logo_xml, float seconds)
    {
        // For the null case no file is written at all.
        if (logo_xml != null)
        {
            Branding(logo_xml);
        }
        BuildLaunch();
        Assert.True(RunUntil(() => Logged("try load _ShowLogo"), 6f));
        // ±0.04 s allows for the frame step.
        Assert.InRange(Time.time, seconds - 0.04f, seconds + 0.04f);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }
}

/// <summary>The download page opens the address of screenbranding/url.txt on the first quit.</summary>
public class DownloadTests : GameTest
{
    /// <summary>
    /// Set by BuildPage and read by every test.
    /// </summary>
    DownloadController page;

    /// <summary>The page: the camera, the exit and download buttons (N/H/P quads and the pressable child) and two slideshows.</summary>
    void BuildPage(string url_txt)
    {
        // With null no url.txt is written, so the page falls back to its built-in address.
        if (url_txt != null)
        {
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "screenbranding"));
            File.WriteAllText(Path.Combine(Application.dataPath, "screenbranding", "url.txt"), url_txt);
        }
        // These statics hold what the page last opened and whether it quit; clearing them makes
        // each test see only its own press.
        Application.last_url = null;
        Application.quit_requested = false;
        new GameObject("Camera").AddComponent(typeof(Camera)).tag = "MainCamera";
        GameObject go = new GameObject("download_page");
        // The page stays inactive until all its fields are set, then is activated at the end.
        go.active = false;
        page = go.AddComponent(typeof(DownloadController)) as DownloadController;
        // Index 0 is the exit button at y 0, index 1 the download button at y 3.
        page.button3d_scripts = new[] { Button("exit", 0f), Button("download", 3f) };
        page.screens_1 = new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4) };
        page.screens_2 = new Texture[] { new Texture2D(4, 4), new Texture2D(4, 4) };
        page.screen_plane_1 = Plane();
        page.screen_plane_1_2 = Plane();
        page.screen_plane_2 = Plane();
        page.screen_plane_2_2 = Plane();
        go.active = true;
    }

    static UIControl3D Button(string purpose, float y)
    {
        // The root holds the N, H and P quads; the clickable child sits at the root's position, so
        // clicking the returned control hits it.
        GameObject button = new GameObject("btn_" + purpose);
        button.transform.position = new Vector3(0f, y, 10f);
        foreach (string quad in new[] { "N", "H", "P" })
        {
            new GameObject(quad).AddComponent(typeof(MeshRenderer)).transform.parent = button.transform;
        }
        GameObject hit = new GameObject("button");
        hit.transform.parent = button.transform;
        hit.transform.localPosition = Vector3.zero;
        hit.AddComponent(typeof(BoxCollider));
        UIControl3D control = hit.AddComponent(typeof(UIControl3D)) as UIControl3D;
        control.purpose_in_menu = purpose;
        return control;
    }

    static Renderer Plane()
    {
        Renderer plane = new GameObject("screen").AddComponent(typeof(MeshRenderer)) as Renderer;
        // A tint the fade test uses to check that only alpha changes.
        plane.material.color = new Color(1f, 0.5f, 0.25f, 1f);
        return plane;
    }

    /// <summary>Clicks the object where the main camera shows it (the screen size may differ between tests).</summary>
    internal static void Click(Transform target)
    {
        // Camera.main is the camera tagged "MainCamera" in BuildPage.
        Vector3 p = Camera.main.WorldToScreenPoint(target.position);
        PlayerLoop.Click(p.x, p.y);
    }

    static void Press(UIControl3D button)
    {
        Click(button.transform);
        // One more frame lets the page act on the click.
        PlayerLoop.Frame();
    }

    [Fact]
    public void SlideshowRunsAndFirstQuitOpensTheBrandedAddress()
    {
        BuildPage("http://shop.example/talde-via");
        PlayerLoop.Frame();
        // After 3.1 s the second plane of the first slideshow shows its second screen; 3 s later
        // the second slideshow has done the same.
        Assert.Same(page.screens_1[0], page.screen_plane_1.material.mainTexture);
        PlayerLoop.Run(3.1f);
        Assert.Same(page.screens_1[1], page.screen_plane_1_2.material.mainTexture);
        PlayerLoop.Run(3f);
        Assert.Same(page.screens_2[1], page.screen_plane_2_2.material.mainTexture);

        // Button 0 is exit; the first quit opens the address from url.txt exactly as written.
        Press(page.button3d_scripts[0]);
        Assert.Equal("http://shop.example/talde-via", Application.last_url);
        Assert.True(Application.quit_requested);
    }

    [Theory]
    [InlineData(null, 0, "www.lanvomex.com")]
    [InlineData("http://shop.example/full", 1, "http://shop.example/full")]
    public void DefaultAddressAndDownloadButton(string url_txt, int button, string opened)
    {
        BuildPage(url_txt);
        PlayerLoop.Frame();
        Press(page.button3d_scripts[button]);
        Assert.Equal(opened, Application.last_url);
        Assert.True(Application.quit_requested);
    }

    [Fact]
    public void SlideFadesChangeOnlyTheAlphaOfTintedScreens()
    {
        BuildPage(null);
        // For 12 frames the first screen's red, green and blue stay at the tint; only alpha may
        // change.
        for (int i = 0; i < 12; i++)
        {
            PlayerLoop.Frame();
            Color c = page.screen_plane_1.material.color;
            Assert.Equal(new[] { 1f, 0.5f, 0.25f }, new[] { c.r, c.g, c.b });
        }
        // After those frames the second slideshow's first plane is fully transparent.
        Assert.Equal(0f, page.screen_plane_2.material.color.a);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Job 2: publisher logos from screenbranding/logo.xml, then the ShowLogo scene.</summary>
public class LogoTests : SceneTest
{
    const string png = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAYAAAB/qH1jAAAAEklEQVR4nGP4z8DwHxkzoAsAAA8hD/EEN8afAAAAAElFTkSuQmCC";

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
        GameObject go = new GameObject("logo_camera");
        go.AddComponent(typeof(Camera));
        go.AddComponent(typeof(PublisherLogoHandler));
    }

    /// <summary>The _ShowLogo scene prefab: ShowLogo with its fader, the two logo planes and the black plane.</summary>
    static void AddShowLogoScene()
    {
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
        PlayerLoop.AddResource("_common_pf/PF_SHOWLOGO", scene);
    }

    static bool Logged(string line)
    {
        return PlayerLoop.log.Contains(line);
    }

    [Fact]
    public void LogosShowForTheirTimeStoreLanguageThenShowLogoSceneGoesToSplash()
    {
        Branding("<LogoData language='German' logo_speed_appear='2' logo_speed_disappear='4'>"
            + "<Logo path='publisher.png' sleep_sec='1' /><Logo path='missing.png' /></LogoData>");
        AddShowLogoScene();
        BuildLaunch();

        Assert.True(RunUntil(() => Logged("try load _ShowLogo"), 3f));
        Assert.InRange(Time.time, 1.7f, 1.9f);
        Assert.Equal("German", PlayerPrefs.GetString("language"));
        Assert.Contains(PlayerLoop.log, l => l.StartsWith("logo NOT found!") && l.EndsWith("missing.png"));

        Assert.True(RunUntil(() => GameObject.Find("PF_SHOWLOGO(Clone)") != null, 3f));
        GameObject clone = GameObject.Find("PF_SHOWLOGO(Clone)");
        float shown = Time.time;
        Assert.True(RunUntil(() => Logged("try load _Splash"), 5f));
        Assert.InRange(Time.time - shown, 3.9f, 4.1f);
        Assert.Equal(1f, clone.transform.Find("plane_1").renderer.material.color.a);
        Assert.True(clone.transform.Find("black").renderer.material.color.a > 0f);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData(null, 0.04f)]
    [InlineData("<LogoData><Logo path='publisher.png' show='false' /></LogoData>", 1.07f)]
    [InlineData("<LogoData><Logo path='missing.png' /></LogoData>", 0.04f)]
    [InlineData("<LogoData />", 0.04f)]
    [InlineData("<LogoData xsi:nil='true' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' />", 0.04f)]
    public void LaunchGoesOnAfterTheLogosThatCanBeShown(string logo_xml, float seconds)
    {
        if (logo_xml != null)
        {
            Branding(logo_xml);
        }
        BuildLaunch();
        Assert.True(RunUntil(() => Logged("try load _ShowLogo"), 6f));
        Assert.InRange(Time.time, seconds - 0.04f, seconds + 0.04f);
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }
}

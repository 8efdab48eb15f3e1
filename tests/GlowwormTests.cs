using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The glowworms minigame from MainGlowworm.Start. The glowworms fly a square of
/// waypoints around the origin (screen centre); a loop drawn around them catches them into the
/// bottle of their colour, and a new one of the colour comes in from the respawn point.
/// </summary>
public class GlowwormTests : GameTest
{
    private MainGlowworm main;
    private MagicLine line;

    private static GameObject Model(string tag)
    {
        return MinigameStage.Prefab(tag, tag, typeof(MeshRenderer));
    }

    private void BuildScene(int blue, int red, int total_blue, int total_red)
    {
        MinigameScene.Route("_Glowworm", 2, 1);
        Camera cam = MinigameStage.Build("_Glowworm", MinigameType.GlowWorms, -512f, -384f, 1000f, typeof(MainGlowworm));
        GameObject ground = MinigameStage.Obj("ground", null, new Vector3(0, -5, 0), typeof(BoxCollider));
        ((BoxCollider)ground.collider).size = new Vector3(1200, 10, 900);
        ground.active = true;

        AISystem level = MinigameStage.AiSystem("glowworms", typeof(GlowwormAI), Model("blue_glow"), blue,
            MinigameStage.Point(-50, -50, TypeLink.nLink, "empty", 3, 1),
            MinigameStage.Point(50, -50, TypeLink.nLink, "empty", 0, 2),
            MinigameStage.Point(50, 50, TypeLink.nLink, "empty", 1, 3),
            MinigameStage.Point(-50, 50, TypeLink.nLink, "empty", 2, 0),
            MinigameStage.Point(400, 300, TypeLink.freePointEvent, "bottle"),
            MinigameStage.Point(400, -300, TypeLink.freePointEvent, "bottle"),
            MinigameStage.Point(-400, 0, TypeLink.freePointEvent, "respawn"));
        level.prefabs.Add(new Prefab(Model("red_glow"), red));
        level.waypoints[4].property.AddRange(new[] { new PropertyEvent("Radius", 5f), new PropertyEvent("Colour", "blue") });
        level.waypoints[5].property.AddRange(new[] { new PropertyEvent("Radius", 5f), new PropertyEvent("Colour", "red") });
        level.waypoints[6].property.Add(new PropertyEvent("Radius", 5f));
        GlowwormAI template = (GlowwormAI)level.GetComponent(typeof(GlowwormAI));
        template.angleSpeed = 0.02f; // turns within a few frames, so they keep to the square
        template.distanceToMouse = 50;
        level.gameObject.active = true;

        GameObject bar = MinigameStage.Obj("magic_line", null, Vector3.zero, typeof(MagicLine));
        bar.active = true;
        line = (MagicLine)bar.GetComponent(typeof(MagicLine));
        GameObject effect = MinigameStage.Obj("click_effect", null, Vector3.zero, typeof(TrailRenderer), typeof(ParticleEmitter));
        effect.active = true;
        GameObject text = MinigameStage.Obj("score", null, Vector3.zero, typeof(GText));
        text.active = true;
        MinigameStage.Obj("paint", null, Vector3.zero, typeof(MagicPaint)).active = true;

        main = (MainGlowworm)cam.GetComponent(typeof(MainGlowworm));
        main.magicLine = line;
        main.clickEffect = effect;
        main.gtext_score = (GText)text.GetComponent(typeof(GText));
        main.combo = MinigameStage.Prefab("combo", null);
        LevelGlowGame settings = new LevelGlowGame();
        settings.level = level;
        settings.countMagic = 100;
        settings.maxLenghtCircle = 200; // a stroke of 2000 pixels costs all the magic
        settings.timeFullFilling = 2;
        settings.totalCountBlue = total_blue;
        settings.totalCountRed = total_red;
        main.levels.Add(settings);
        PlayerLoop.Run(1f);
    }

    /// <summary>The player draws a stroke through the world points (x, z), a point a frame, and lets go.</summary>
    private static void Stroke(List<Vector2> points)
    {
        Vector3 first = MinigameStage.Pixel(points[0].x, points[0].y);
        PlayerLoop.MoveMouse(first.x, first.y);
        PlayerLoop.Frame();
        PlayerLoop.MouseDown(first.x, first.y, 0);
        Vector3 last = first;
        foreach (Vector2 p in points)
        {
            last = MinigameStage.Pixel(p.x, p.y);
            PlayerLoop.MoveMouse(last.x, last.y);
            PlayerLoop.Frame();
        }
        PlayerLoop.MouseUp(last.x, last.y, 0);
        PlayerLoop.Frame();
    }

    /// <summary>A loop of radius 150 around the square, ending past its start so that it crosses itself.</summary>
    private static List<Vector2> Loop()
    {
        List<Vector2> points = new List<Vector2>();
        for (int i = 0; i <= 26; i++)
        {
            float a = (i * 15 - 10) * Mathf.Deg2Rad;
            points.Add(new Vector2(150 * Mathf.Cos(a), 150 * Mathf.Sin(a) + (i == 0 ? -20 : 0)));
        }
        return points;
    }

    private static GlowwormAI[] Glowworms(string tag)
    {
        List<GlowwormAI> list = new List<GlowwormAI>();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag))
        {
            list.Add((GlowwormAI)go.GetComponent(typeof(GlowwormAI)));
        }
        return list.ToArray();
    }

    [Fact]
    public void GlowwormsFlyALoopCatchesThemIntoTheirBottlesAndTheCountWins()
    {
        BuildScene(1, 1, 1, 1);
        GlowwormAI blue = Glowworms("blue_glow")[0];
        GlowwormAI red = Glowworms("red_glow")[0];
        Vector3 before = blue.transform.position;
        PlayerLoop.Run(0.5f);
        Assert.True(Vector3.Distance(before, blue.transform.position) > 20f); // flying
        Assert.InRange(blue.transform.position.x, -80f, 80f);
        Assert.InRange(blue.transform.position.z, -80f, 80f);
        Assert.Equal(2, main.MaxScore);

        Stroke(Loop());
        Assert.True(blue.IsBottle && red.IsBottle);
        Assert.Equal(2, main.Score);
        PlayerLoop.Run(0.5f);
        Assert.InRange(Vector3.Distance(blue.transform.position, new Vector3(400, 0, 300)), 0f, 20f);
        Assert.InRange(Vector3.Distance(red.transform.position, new Vector3(400, 0, -300)), 0f, 20f);
        Assert.True(PuzzlePicture.mapVisible);
        Assert.True(MinigameStage.Passed(9));
        Assert.True(MinigameScene.WinDialogueLoadsTheSplash(4));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>A caught glowworm is replaced by a new one of its colour from the respawn point, which counts too.</summary>
    [Fact]
    public void ReplacementFromTheRespawnPointIsCaughtForTheWin()
    {
        BuildScene(1, 0, 2, 0);
        GlowwormAI first = Glowworms("blue_glow")[0];
        Stroke(Loop());
        Assert.Equal(1, main.Score);
        GlowwormAI second = System.Array.Find(Glowworms("blue_glow"), g => g != first);
        Assert.True(second.transform.position.x < -300f); // coming in from the respawn point
        Assert.False(PuzzlePicture.mapVisible);
        PlayerLoop.Run(5f);
        Assert.InRange(second.transform.position.x, -80f, 80f); // flying the square now
        Stroke(Loop());
        Assert.Equal(2, main.Score);
        PlayerLoop.Frame();
        Assert.True(PuzzlePicture.mapVisible);
    }

    /// <summary>A loop drawn after a long lead-in closes where its end crosses its start.</summary>
    [Fact]
    public void ALoopDrawnAfterALongLeadInStillCatches()
    {
        BuildScene(1, 1, 1, 1);
        List<Vector2> stroke = new List<Vector2>();
        for (int i = 0; i < 10; i++)
        {
            stroke.Add(new Vector2(300 - 15 * i, -200 + 15 * i));
        }
        stroke.AddRange(Loop());
        Stroke(stroke);
        Assert.Equal(2, main.Score);
    }

    /// <summary>A stroke that does not close catches nothing but costs magic; the pointer scares glowworms off.</summary>
    [Fact]
    public void OpenStrokeCatchesNothingAndThePointerScaresGlowwormsOff()
    {
        BuildScene(1, 1, 1, 1);
        List<Vector2> straight = new List<Vector2>();
        for (int i = 0; i < 20; i++)
        {
            straight.Add(new Vector2(-200 + 20 * i, 120));
        }
        Stroke(straight);
        Assert.Equal(0, main.Score);
        Assert.True(line.CountMagic < 100f);

        GlowwormAI blue = Glowworms("blue_glow")[0];
        Vector3 at = blue.transform.position;
        Vector3 pointer = MinigameStage.Pixel(at.x, at.z);
        PlayerLoop.MoveMouse(pointer.x, pointer.y);
        PlayerLoop.Run(0.3f);
        Assert.True(Vector3.Distance(at, blue.transform.position) > 100f); // far faster than its flight
    }
}

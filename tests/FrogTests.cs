/*
 * Plays the frog minigame on a five-waypoint path. BuildScene makes the stage, the frog model with
 * its clips, a ground collider, the AI system and the magic line. It hands one LevelMiniGame to
 * the CameraPipe, and two frames then start everything. The tests click beside the frog to scare
 * it away from the click: at +60 on x the frog is pushed toward lower x and the hole, at -60
 * toward the oil. CameraPipe holds the score and the line holds the magic that every horn spends.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The frogs minigame from CameraPipe.Start. A path of waypoints along x: a hole at x 0
/// (a frog in it scores), ground at 100..300 and oil at 400 (a frog in it is lost); clicks with
/// the horn scare frogs away from the click.
/// </summary>
public class FrogTests : GameTest
{
    private CameraPipe pipe;
    private MagicLine line;

    /// <summary>
    /// Adds an empty one-second clip under the given name, so each animation name the template uses
    /// exists on the body's Animation.
    /// </summary>
    private static AnimationClip Clip(Animation anim, string name)
    {
        AnimationClip clip = new AnimationClip(name, 1f);
        anim.AddClip(clip, name);
        return clip;
    }

    /// <summary>
    /// Speed min and max are both 1, and count and priority are 1, so playing this entry gives one
    /// fixed speed.
    /// </summary>
    private static BaseAI.AnimationsMinMax Anim(string name)
    {
        BaseAI.AnimationsMinMax a = new BaseAI.AnimationsMinMax();
        a.name = name;
        a.speedMinMax = new Vector2(1, 1);
        a.count = 1;
        a.priority = 1;
        return a;
    }

    private void BuildScene(int frogs, int to_victory, int killed_to_lose, int clicks, float magic)
    {
        MinigameScene.Route("_Frog", 1, 5);
        Camera cam = MinigameStage.Build("_Frog", MinigameType.Frogs, -312f, -384f, 1000f, typeof(CameraPipe));
        GameObject model = MinigameStage.Prefab("frog", "frog");
        GameObject body = GameScene.Child(model, "body", typeof(Animation));
        Animation anim = (Animation)body.GetComponent(typeof(Animation));
        // The clip names match the names the template is given below: jump, swim, idle, hole and
        // oil.
        foreach (string name in new[] { "jump", "swim", "idle", "hole", "oil" })
        {
            Clip(anim, name);
        }
        // A 1000 by 600 box centred at x 200, y -5 spans x -300 to 700 and z -300 to 300, with its
        // top at y 0. Every waypoint and the far ground point at x -250 therefore lie on it.
        GameObject ground = MinigameStage.Obj("ground", null, new Vector3(200, -5, 0), typeof(BoxCollider));
        ((BoxCollider)ground.collider).size = new Vector3(1000, 10, 600);
        ground.active = true;

        // Waypoints 0 to 4 run along x. The ends at 0 (hole) and 400 (oil) are free-point events
        // linked only to their neighbour, while 100, 200 and 300 link to both neighbours.
        AISystem level = MinigameStage.AiSystem("frogs", typeof(FrogMiniGameAI), model, frogs,
            MinigameStage.Point(0, 0, TypeLink.freePointEvent, "hole", 1),
            MinigameStage.Point(100, 0, TypeLink.nLink, "empty", 0, 2),
            MinigameStage.Point(200, 0, TypeLink.nLink, "empty", 1, 3),
            MinigameStage.Point(300, 0, TypeLink.nLink, "empty", 2, 4),
            MinigameStage.Point(400, 0, TypeLink.freePointEvent, "oil", 3));
        level.waypoints[0].property.Add(new PropertyEvent("Radius", 20f));
        level.waypoints[4].property.Add(new PropertyEvent("Radius", 50f));
        FrogMiniGameAI template = (FrogMiniGameAI)level.GetComponent(typeof(FrogMiniGameAI));
        template.jumpAnimation = "jump";
        template.swimAnimation = "swim";
        template.idleAnimationRnd = new[] { Anim("idle") };
        template.holeAnimation = Anim("hole");
        template.oilAnimation = Anim("oil");
        template.frequencyIdle = 100;
        template.speed = 10;
        template.lenghtJump = 2;
        template.lagTime = 0.1f;
        template.shadow = MinigameStage.Prefab("shadow", null, typeof(MeshRenderer));
        template.ripples = MinigameStage.Prefab("ripples", null, typeof(ParticleEmitter));
        level.gameObject.active = true;

        GameObject bar = MinigameStage.Obj("magic_line", null, Vector3.zero, typeof(MagicLine));
        bar.active = true;
        line = (MagicLine)bar.GetComponent(typeof(MagicLine));
        pipe = (CameraPipe)cam.GetComponent(typeof(CameraPipe));
        pipe.magicLine = line;
        LevelMiniGame settings = new LevelMiniGame();
        settings.level = level;
        settings.countMagic = magic;
        settings.maxCountClick = clicks;
        settings.timeFullFilling = 100000f; // no refill within a test
        settings.countToVictory = to_victory;
        settings.countKilledToGameOver = killed_to_lose;
        pipe.levels.Add(settings);
        GameObject text = MinigameStage.Obj("score", null, Vector3.zero, typeof(GText));
        text.active = true;
        pipe.gtext_score = (GText)text.GetComponent(typeof(GText));
        cam.gameObject.active = true;
        // Two frames let the scene start and the frog appear before a test looks for the frog tag.
        PlayerLoop.Frame();
        PlayerLoop.Frame();
    }

    /// <summary>Blows the horn at dx beside the first frog, until the condition holds.</summary>
    private static bool ScareUntil(float dx, System.Func<bool> done)
    {
        // At most eight horns, each followed by up to 1.5 seconds of waiting, so the helper gives
        // up after about 12 seconds of loop time. done is checked before each horn, so no click is
        // made once it already holds.
        for (int i = 0; i < 8 && !done(); i++)
        {
            GameObject frog = GameObject.FindWithTag("frog");
            // With the frog already gone, only the wait runs.
            if (frog != null)
            {
                // The click point is dx along x from the frog at the same z, mapped to screen
                // pixels.
                Vector3 p = MinigameStage.Pixel(frog.transform.position.x + dx, frog.transform.position.z);
                PlayerLoop.Click(p.x, p.y);
            }
            RunUntil(done, 1.5f);
        }
        return done();
    }

    [Fact]
    public void FrogsWalkTheirWaypointsAndAHornedFrogIntoTheHoleWins()
    {
        BuildScene(1, 1, 1, 10, 100);
        GameObject frog = GameObject.FindWithTag("frog");
        Vector3 start = frog.transform.position;
        // The frog is expected to start on the waypoint at 200 or the one at 300.
        Assert.True(start == new Vector3(200, 0, 0) || start == new Vector3(300, 0, 0));
        Assert.True(RunUntil(() => Vector3.Distance(frog.transform.position, start) > 50f, 10f)); // hops to a neighbour
        // After a hop it stays between waypoints 100 and 300 (80 to 320 with slack) and close to
        // the path line at z 0.
        Assert.InRange(frog.transform.position.x, 80f, 320f);
        Assert.InRange(frog.transform.position.z, -20f, 20f);

        Assert.True(ScareUntil(60f, () => pipe.Score == 1));
        Assert.True(line.CountMagic < 100f); // each horn costs magic
        Assert.True(RunUntil(() => frog == null, 2f)); // gone into the hole
        Assert.True(PuzzlePicture.mapVisible);
        Assert.True(MinigameStage.Passed(7));
        Assert.True(MinigameScene.WinDialogueLoadsTheSplash(3));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void FrogHornedIntoTheOilLosesTheGame()
    {
        BuildScene(1, 1, 1, 10, 100);
        GameObject frog = GameObject.FindWithTag("frog");
        Assert.True(ScareUntil(-60f, () => frog == null));
        Assert.Equal(0, pipe.Score);
        // 2.1 seconds lets the lose dialogue, expected as id 4, start; the map stays hidden.
        PlayerLoop.Run(2.1f);
        Assert.Equal(4, DialogueScript.I.CheckStartedDialogue()); // the lose dialogue
        Assert.False(PuzzlePicture.mapVisible);
    }

    /// <summary>A horn costs 100 / maxCountClick of magic and is refused when it would empty the line.</summary>
    [Fact]
    public void HornCostsMagicAndIsRefusedWhenTheLineWouldEmpty()
    {
        // Worked case: with maxCountClick 4, each horn costs 100 / 4 = 25. From 50 the first horn
        // leaves 25, and the second is refused because it would take the line to 0.
        BuildScene(1, 1, 1, 4, 49.9f); // 50 with the first refill tick of 0.1
        Assert.Equal(50f, line.CountMagic, 3);
        Vector3 ground = MinigameStage.Pixel(-250f, 0f); // on the ground, far from the frog
        PlayerLoop.Click(ground.x, ground.y);
        PlayerLoop.Run(0.2f);
        Assert.Equal(25f, line.CountMagic, 3);
        // With 25 left, one more horn would empty the line, and the cursor is expected to show
        // magicOff.
        Assert.Equal(IdCursor.magicOff, pipe.Cursor);
        PlayerLoop.Click(ground.x, ground.y);
        PlayerLoop.Run(0.2f);
        Assert.Equal(25f, line.CountMagic, 3);
    }
}

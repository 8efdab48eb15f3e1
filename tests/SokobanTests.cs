using UnityEngine;
using Xunit;

/// <summary>The sokoban minigame from Game.Start, cells of 100 units seen from above.</summary>
public class SokobanTests : GameTest
{
    private Game game;

    /// <summary>Floor cells x 1..4, z 1..3; the given cubes and placements; one teleport slot per cube.</summary>
    private void BuildLevel(Vector2[] cubes, Vector2[] placements)
    {
        MinigameScene.Route("_SokoBan", 4, 8);
        MinigameStage.Build("_SokoBan", MinigameType.Sokoban, 0f, 0f, 1000f);
        for (int x = 1; x <= 4; x++)
        {
            for (int z = 1; z <= 3; z++)
            {
                MinigameStage.Obj("floor", "floor", new Vector3(x * 100, 0, z * 100)).active = true;
            }
        }
        foreach (Vector2 c in cubes)
        {
            GameObject cube = MinigameStage.Obj("cube", "cube", new Vector3(c.x * 100 + 10, 0, c.y * 100 - 10), typeof(BoxCollider), typeof(MovableCube));
            ((BoxCollider)cube.collider).size = new Vector3(100, 100, 100);
            MovableCube mc = (MovableCube)cube.GetComponent(typeof(MovableCube));
            mc.pushedEffect = MinigameStage.Prefab("pushed", null).transform;
            mc.placedEffect = MinigameStage.Prefab("placed", null).transform;
            GameScene.Child(cube, "glow", typeof(ParticleEmitter));
            cube.active = true;
            GameObject slot = MinigameStage.Obj("teleport", "teleport", new Vector3(700, 0, 100 + 100 * (int)c.y), typeof(MeshRenderer));
            slot.active = true;
        }
        foreach (Vector2 p in placements)
        {
            MinigameStage.Obj("placement", "placement", new Vector3(p.x * 100, 0, p.y * 100), typeof(ParticleEmitter)).active = true;
        }
        GameObject go = MinigameStage.Obj("Game", null, Vector3.zero, typeof(AudioSource), typeof(Game));
        game = (Game)go.GetComponent(typeof(Game));
        game.player = MinigameStage.Prefab("player", null, typeof(Player)).transform;
        game.pushArrow = MinigameStage.Prefab("push_arrow", "arrow", typeof(MeshRenderer), typeof(PushArrow)).transform;
        game.blockedArrow = MinigameStage.Prefab("blocked_arrow", "arrow_blocked", typeof(MeshRenderer), typeof(PushArrow)).transform;
        go.active = true;
        Assert.True(RunUntil(() => Time.timeSinceLevelLoad > 4.1f, 5f)); // the pieces fly in first
    }

    [Fact]
    public void PushesCubeRefusesBlockedPushAndWinsWhenAllCubesArePlaced()
    {
        BuildLevel(new[] { new Vector2(4, 2) }, new[] { new Vector2(4, 3) });
        GameObject cube = GameObject.FindWithTag("cube");
        Assert.Equal(new Vector3(400, 0, 200), cube.transform.position); // snapped to its cell

        Vector3 left = MinigameStage.Pixel(365, 200); // left side: a push to the right runs into the wall
        PlayerLoop.Click(left.x, left.y);
        PlayerLoop.Run(1f);
        Assert.Equal(new Vector3(400, 0, 200), cube.transform.position);
        Assert.NotNull(GameObject.FindWithTag("arrow_blocked"));
        Assert.Null(GameObject.FindWithTag("arrow"));

        Vector3 lower = MinigameStage.Pixel(400, 165); // lower side: pushed up onto the placement
        PlayerLoop.Click(lower.x, lower.y);
        PlayerLoop.Run(0.3f);
        Assert.InRange(cube.transform.position.z, 201f, 299f);
        Assert.True(RunUntil(() => cube.tag == "Untagged", 1f));
        Assert.True(RunUntil(() => PuzzlePicture.mapVisible, 1f));
        Assert.True(RunUntil(() => cube.transform.position == new Vector3(700, 10, 300), 1f)); // teleported to its slot
        Assert.True(MinigameStage.Passed(12));
        Assert.True(MinigameScene.WinDialogueLoadsTheSplash(5));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>After each push the level is lost when a cube can no longer be moved along either axis.</summary>
    [Theory]
    [InlineData(new[] { 4, 3 }, true)]             // in a corner
    [InlineData(new[] { 2, 3, 3, 3 }, true)]       // two cubes side by side along the wall
    [InlineData(new[] { 4, 2 }, false)]            // along the wall, still movable up and down
    [InlineData(new[] { 2, 2, 3, 2 }, false)]      // two cubes side by side in the open
    public void StuckCubeLosesTheLevel(int[] cells, bool lost)
    {
        Vector2[] cubes = new Vector2[cells.Length / 2];
        for (int i = 0; i < cubes.Length; i++)
        {
            cubes[i] = new Vector2(cells[2 * i], cells[2 * i + 1]);
        }
        BuildLevel(cubes, new[] { new Vector2(1, 1) });
        PlayerLoop.Run(2.5f);
        Assert.Equal(lost ? 6 : 0, DialogueScript.I.CheckStartedDialogue()); // the lose dialogue
        Assert.False(PuzzlePicture.mapVisible);
    }

    /// <summary>On a map taller than wide, cells of different columns must not be taken for one another.</summary>
    [Fact]
    public void ACubeOnATallMapThatCanStillBePushedIsNotStuck()
    {
        string[] rows = { "11111", "10201", "10221", "10021", "10221", "10221", "12201", "12001", "11111" }; // z = 0 first
        NodeManager.CreateNodeMap(new Vector2(5, rows.Length));
        for (int z = 0; z < rows.Length; z++)
        {
            for (int x = 0; x < 5; x++)
            {
                NodeManager.SetNodePassAbility(x, z, rows[z][x] - '0');
            }
        }
        Game game = (Game)new GameObject("Game").AddComponent(typeof(Game));
        Assert.True(game.IsCellPassable(2, 2, new System.Collections.Generic.HashSet<int>()));
    }
}

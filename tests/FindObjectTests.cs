/*
 * Exercises the find-object minigame. Build sets the static minigame number and creates the
 * counter text, the FindObject host with its settings and the hint button. Each test then runs the
 * loop so the objects are placed before it clicks. With number 2 the set is four frogs named
 * frog_1 to frog_4, and totalCount counts down as they are found. Static state such as
 * FindObject.minigameNumber and GenericMinigameLogic.difficulty_mode is set before Build, so it is
 * in place when the host is activated.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The find-object minigame (crows, frogs) from FindObject.Start.</summary>
public class FindObjectTests : GameTest
{
    private FindObject find;
    private GameObject help;

    /// <summary>The _FindObject scene: the counter text, the FindObject host and the hint button.</summary>
    private void Build(int number)
    {
        // Static, so it must be set before the host is activated. In these tests, 2 gives the frog
        // set.
        FindObject.minigameNumber = number;
        MinigameScene.Build("_FindObject", MinigameType.FindObject);
        GameObject counter = MinigameScene.Begin("gfont_counter");
        GText text = counter.AddComponent(typeof(GText)) as GText;
        counter.active = true;

        GameObject host = MinigameScene.Begin("FindObject");
        find = host.AddComponent(typeof(FindObject)) as FindObject;
        find.text = text;
        // Both backgrounds share one blank 1024x768 texture.
        find.crowBackTexture = find.frogBackTexture = new Texture2D(1024, 768);
        find.minigameSpecifics = new[] { new GameObject("crows"), new GameObject("frogs") };
        find.flyinHintPrefab = MinigameScene.Prefab("pf_finger").transform;
        find.speedCurve = find.YCurve = MinigameScene.Linear();
        FindObjectSettings s = find.settings = new FindObjectSettings();
        s.materials = MinigameScene.Materials(2);
        s.flyCurve = s.spreadCurve = s.positionCurve = MinigameScene.Linear();
        s.particleSystem = MinigameScene.Particles();
        s.HintPrefab = MinigameScene.Prefab("pf_hint");
        // One prefab serves as both the click and the finish effect, so their clones cannot be
        // told apart by name.
        s.clickEffect = s.finishEffect = MinigameScene.Prefab("pf_effect").transform;
        s.overclickEffect = MinigameScene.Prefab("pf_overclick").transform;
        s.cursor = GameObject.Find("_customCursor").GetComponent(typeof(MouseCursor)) as MouseCursor;
        host.active = true;
        help = MinigameScene.HelpButton(host);
    }

    [Fact]
    public void HintShowsAFrogFindingAllWinsAndTheWinDialogueSavesAndRoutesOn()
    {
        MinigameScene.Route("_FindObject", 4, 4); // the frogs
        Build(2);
        // 1.5 seconds lets the objects be placed before totalCount and objects are read.
        PlayerLoop.Run(1.5f);
        Assert.Equal(4, find.totalCount);
        Assert.Equal(new[] { "frog_1", "frog_2", "frog_3", "frog_4" }, find.objects.ConvertAll(o => o.name));

        MinigameScene.ClickOn(help);
        Assert.True(RunUntil(() => GameObject.Find("pf_hint(Clone)") != null, 3f));
        Vector3 hint = GameObject.Find("pf_hint(Clone)").transform.position;
        // The hint is expected 10 units toward -z from a frog's collider centre. Unity's Vector3
        // == compares approximately, so tiny float drift still matches.
        Assert.Contains(find.objects, o => o.collider.bounds.center - Vector3.forward * 10 == hint);

        // objects is copied first because each find removes an entry, and enumerating a List while
        // it changes throws.
        foreach (ObjectFind frog in new List<ObjectFind>(find.objects))
        {
            MinigameScene.ClickOn(frog.gameObject);
        }
        Assert.Equal(0, find.totalCount);
        Assert.True(Game.paused);
        Assert.True(MinigameScene.WinDialogueLoadsTheSplash(5));
        Assert.Equal("000000100000000", PlayerPrefs.GetString("MinigamesPassed@Tester"));
        Assert.Equal(5000, InsertHighScore.GetCurrentPlayerScore());
        int pack, level;
        InsertHighScore.LoadLastPackAndLevel(out pack, out level);
        // The last pack and level are expected to move on from 4,4, the routed level, to 4,5.
        Assert.Equal(new[] { 4, 5 }, new[] { pack, level });
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void TwoMissesWithinASecondLockClickingUntilCantClickTimeHasPassed()
    {
        GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
        Build(2);
        PlayerLoop.Run(1.5f);
        GameObject frog = find.objects[0].gameObject;
        // Two misses at the screen corner 0.5 seconds apart, under the one second the test name
        // gives, lock clicking. The frog click straight after is refused with an overclick effect,
        // and the count stays at 4.
        PlayerLoop.Click(20f, 20f);
        PlayerLoop.Run(0.5f);
        PlayerLoop.Click(20f, 20f);
        PlayerLoop.Run(0.5f);
        MinigameScene.ClickOn(frog);
        Assert.Equal(4, find.totalCount);
        Assert.NotNull(GameObject.Find("pf_overclick(Clone)"));
        // Three more seconds pass the lock time, so the same frog now counts and the count goes
        // from 4 to 3.
        PlayerLoop.Run(3f);
        MinigameScene.ClickOn(frog);
        Assert.Equal(3, find.totalCount);
    }

    [Theory]
    [InlineData(2, 2, true)]
    [InlineData(9, 4, false)]
    public void ItemsToFindOnlyLowersTheCountAndTheGameEndsWhenTheCountRunsOut(int items, int count, bool won)
    {
        GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
        Build(2);
        // Set after Build but before the loop runs. With 2 the count drops to 2, while 9 is more
        // than the four frogs and leaves the count at 4.
        find.itemsToFind2 = items;
        PlayerLoop.Run(1.5f);
        Assert.Equal(count, find.totalCount);
        MinigameScene.ClickOn(find.objects[0].gameObject);
        // objects[0] is clicked twice because each find removes the first entry. With 2 to find,
        // the two finds end the game (paused, map shown); with 4, two remain and nothing ends.
        MinigameScene.ClickOn(find.objects[0].gameObject);
        Assert.Equal(count - 2, find.totalCount);
        Assert.Equal(won, Game.paused);
        Assert.Equal(won, PuzzlePicture.mapVisible);
    }
}

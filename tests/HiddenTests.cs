/*
 * Plays the hidden-object minigame. Build sets the static minigame number and creates the magic
 * bar under holder, the Hidden host with its curves and effects, the hint button, and a Minigame
 * that starts the hidden game itself with the same item count in every difficulty. Hidden keeps
 * toFindList, the count left per item name, and previewsScale, the preview per item; the tests
 * read both to follow finds, previews and slots. Route sets where the win and lose dialogues lead.
 * The tests cover hints, previews beyond six, the tutorial fairy, running out of magic and the
 * first hidden game's hand-off.
 */
using UnityEngine;
using Xunit;

/// <summary>The hidden-object minigame from Minigame.Start, its hint button and the minigame flow.</summary>
public class HiddenTests : GameTest
{
    private Hidden hidden;
    private GameObject help;

    /// <summary>The _Hidden scene: the magic bar under "holder", the HiddenMinigame host, the hint button and Minigame.</summary>
    private void Build(int number, int items)
    {
        // Static, so it is set before anything is activated.
        Hidden.minigameNumber = number;
        MinigameScene.Build("_Hidden", MinigameType.Hidden);
        // Builds holder > bulb, with a renderer child named in and the magic_line child whose
        // shaking line gets a full offset of 100.
        GameObject bulb = new GameObject("bulb");
        bulb.transform.parent = new GameObject("holder").transform;
        new GameObject("in").AddComponent(typeof(MeshRenderer)).transform.parent = bulb.transform;
        GameObject line = MinigameScene.Begin("magic_line");
        line.transform.parent = bulb.transform;
        (line.AddComponent(typeof(MagicLineShaking)) as MagicLineShaking).fullOffsetX = 100f;
        line.active = true;

        GameObject host = MinigameScene.Begin("HiddenMinigame");
        hidden = host.AddComponent(typeof(Hidden)) as Hidden;
        hidden.flyinHintPrefab = MinigameScene.Prefab("pf_finger").transform;
        // One linear curve serves every animation curve on the host.
        hidden.speedCurve = hidden.YCurve = hidden.scaleCurve = hidden.flyCurve = hidden.flyUpCurve = MinigameScene.Linear();
        hidden.stickEffect = MinigameScene.Prefab("pf_stick_effect");
        host.active = true;

        help = MinigameScene.HelpButton(host);

        GameObject game = MinigameScene.Begin("Minigame");
        Minigame minigame = game.AddComponent(typeof(Minigame)) as Minigame;
        // autoStartHidden makes Minigame start the hidden game once it is active, so no test calls
        // a start method.
        minigame.autoStartHidden = true;
        HiddenSettings s = minigame.hiddenSettings;
        // The same count for all three difficulty modes, so the mode under test does not change
        // how many items appear.
        s.itemsToFind1 = s.itemsToFind2 = s.itemsToFind3 = items;
        s.hintPrefab = MinigameScene.Prefab("pf_hint");
        s.stickPrefab = MinigameScene.Prefab("pf_stick");
        s.mats = MinigameScene.Materials(3);
        s.flyCurve = s.spreadCurve = s.positionCurve = MinigameScene.Linear();
        s.particleSystem = MinigameScene.Particles();
        s.clickEffect = s.finishEffect = s.overclickEffect = MinigameScene.Prefab("pf_effect").transform;
        // Six 120x90 preview slots starting at x 60 + 130 * i, so slot 0 starts at 60 and slot 5
        // at 710.
        for (int i = 0; i < 6; i++)
        {
            s.previewsWindowRects.Add(new Rect(60f + 130f * i, 10f, 120f, 90f));
        }
        s.cursor = GameObject.Find("_customCursor").GetComponent(typeof(MouseCursor)) as MouseCursor;
        s.minigameSpecifics = new[] { new GameObject("specific1"), new GameObject("specific2"), new GameObject("specific3") };
        // Activated last, after every setting is filled.
        game.active = true;
    }

    [Fact]
    public void HintShowsAnItemFindingAllWinsAndTheWinDialogueSavesAndRoutesOn()
    {
        MinigameScene.Route("_Hidden", 3, 4); // hidden-object minigame 3
        Build(3, 3);
        PlayerLoop.Frame();
        HiddenObject[] items = (HiddenObject[])Object.FindObjectsOfType(typeof(HiddenObject));
        Assert.Equal(3, items.Length);
        Assert.Equal(3, hidden.toFindList.Count);

        MinigameScene.ClickOn(help);
        // The hint-use effect appears on the click; the hint itself appears within 3 seconds.
        Assert.NotNull(GameObject.Find("pf_hint_use(Clone)"));
        Assert.True(RunUntil(() => GameObject.Find("pf_hint(Clone)") != null, 3f));
        Vector3 hint = GameObject.Find("pf_hint(Clone)").transform.position;
        // Only x and y are compared, since the hint may sit at another depth than the item.
        Assert.Contains(items, c => c.collider.bounds.center.x == hint.x && c.collider.bounds.center.y == hint.y);

        foreach (HiddenObject item in items)
        {
            MinigameScene.ClickOn(item.gameObject);
        }
        Assert.All(hidden.toFindList.Values, left => Assert.Equal(0, left));
        Assert.True(RunUntil(() => PuzzlePicture.mapVisible, 6f));
        Assert.True(MinigameScene.WinDialogueLoadsTheSplash(5));
        // The saved passed flags are compared exactly, with one flag set for this game.
        Assert.Equal("001000000000000", PlayerPrefs.GetString("MinigamesPassed@Tester"));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
        Assert.Equal(5000, InsertHighScore.GetCurrentPlayerScore());
        int pack, level;
        Assert.True(InsertHighScore.LoadLastPackAndLevel(out pack, out level));
        Assert.Equal(new[] { 3, 5 }, new[] { pack, level });
        int[] progress;
        InsertHighScore.GetLevelProgress(out progress);
        // Level progress at indices 24, 25 and 26 is expected as 2, 1 and 0 after the win.
        Assert.Equal(new[] { 2, 1, 0 }, new[] { progress[24], progress[25], progress[26] });
    }

    [Fact]
    public void TheHintButtonRestsForItsWaitTimeAfterAHint()
    {
        MinigameScene.Route("_Hidden", 3, 4);
        Build(3, 3);
        PlayerLoop.Run(0.5f);
        MinigameScene.ClickOn(help);
        PlayerLoop.Run(1f);
        // A second click one second after a hint gives no new hint. After eight more seconds a
        // third click does, making two hint clones.
        MinigameScene.ClickOn(help);
        PlayerLoop.Run(1f);
        Assert.Single(Object.FindObjectsOfType(typeof(Transform)), t => t.name == "pf_hint(Clone)");
        PlayerLoop.Run(8f);
        MinigameScene.ClickOn(help);
        PlayerLoop.Run(1f);
        Assert.Equal(2, System.Array.FindAll((Transform[])Object.FindObjectsOfType(typeof(Transform)), t => t.name == "pf_hint(Clone)").Length);
    }

    [Fact]
    public void PreviewsBeyondSixWaitAndTakeTheSlotOfAFoundItem()
    {
        MinigameScene.Route("_Hidden", 3, 4);
        Build(3, 8);
        PlayerLoop.Frame();
        // The loop keeps the first preview not shown as waiting and the first shown one as shown.
        // With eight items and six slots, only six preview renderers are on.
        Preview waiting = null;
        Preview shown = null;
        foreach (Preview p in hidden.previewsScale.Values)
        {
            // ?? keeps the first match found; a shown preview leaves waiting unchanged, and an
            // unshown one leaves shown unchanged.
            waiting = p.shown ? waiting : waiting ?? p;
            shown = p.shown ? shown ?? p : shown;
        }
        Assert.Equal(6, System.Linq.Enumerable.Count(hidden.previewsScale.Values, p => p.pr_transform.renderer.enabled));
        string waiting_item = waiting.pr_transform.name.Replace("_preview", "");
        MinigameScene.ClickOn(GameObject.Find(waiting_item));
        // The waiting item's count is expected to read 1 after the click, while the shown item's
        // count reaches 0 and frees its slot.
        Assert.Equal(1, hidden.toFindList[waiting_item]);

        string found = shown.pr_transform.name.Replace("_preview", "");
        MinigameScene.ClickOn(GameObject.Find(found));
        Assert.Equal(0, hidden.toFindList[found]);
        Assert.True(RunUntil(() => waiting.shown, 6f));
        Assert.True(waiting.pr_transform.renderer.enabled);
        // The waiting preview takes over the freed slot: the same slotRect, with its renderer
        // centred on the slot's x to 2 decimals.
        Assert.Equal(shown.slotRect, waiting.slotRect);
        Assert.Equal(shown.slotRect.center.x, waiting.pr_transform.renderer.bounds.center.x, 2);
    }

    [Theory]
    [InlineData(MinigameDifficultyMode.First, true)]
    [InlineData(MinigameDifficultyMode.Second, false)]
    public void TheTutorialFairyComesOnlyWhileItsModeIsNotMarkedShown(MinigameDifficultyMode mode, bool tutorial)
    {
        MinigameScene.Route("_Hidden", 3, 4);
        // Mode is set before Build. First is expected to bring the fairy, dialogue 3 and a pause,
        // and Second none of these. Either way, the tutorial id for that mode ends up marked
        // shown.
        GenericMinigameLogic.difficulty_mode = mode;
        Build(3, 3);
        PlayerLoop.Run(2f);
        Assert.Equal(tutorial, Object.FindObjectOfType(typeof(Fairy)) != null);
        Assert.Equal(tutorial ? 3 : 0, DialogueScript.I.CheckStartedDialogue());
        Assert.Equal(tutorial, Game.paused);
        Assert.True(InsertHighScore.GetMinigameTutorialShown(GenericMinigameLogic.GetMinigameTutorialId(MinigameType.Hidden, mode)));
        if (tutorial)
        {
            // The fairy's OK resumes the game.
            MinigameScene.ClickFairyOk();
            Assert.False(Game.paused);
        }
    }

    [Theory]
    [InlineData(588.5f, "_Splash", 25)]
    [InlineData(419.5f, "_Hidden", -1)]
    public void WhenTheMagicRunsOutTheLoseDialogueSkipsToTheMapOrRestarts(float x, string load, int last_level)
    {
        MinigameScene.Route("_Hidden", 3, 4);
        Build(3, 3);
        // No item is clicked, so up to 40 seconds of loop time lets the magic run out and dialogue
        // 7 start.
        Assert.True(RunUntil(() => DialogueScript.I.CheckStartedDialogue() == 7, 40f));
        Assert.True(Game.paused);
        // x 588.5 and 419.5 are the two dialogue buttons at y 499.5. One loads _Splash and sets
        // the last easy level to 25; the other reloads _Hidden and leaves -1.
        MinigameScene.ClickDialogue(x, 499.5f);
        Assert.True(RunUntil(() => PlayerLoop.log.Contains("try load " + load), 3f));
        Assert.True(MinigameScene.Loads(load));
        Assert.Equal(last_level, InsertHighScore.GetLastLevelEasy());
        // A lost game saves no passed flags and no score.
        Assert.False(PlayerPrefs.HasKey("MinigamesPassed@Tester"));
        Assert.Equal(0, InsertHighScore.GetCurrentPlayerScore());
    }

    [Theory]
    [InlineData(0, "_Game_scene")]
    [InlineData(4, "_Splash")]
    public void TheFirstHiddenGameEndsWithTheStickThenGoesIntoTheFirstLevelOrBackToTheMap(int last_level, string scene)
    {
        // Progress with only last_level marked, and pack and level to launch set to 2 and 3 before
        // the game starts.
        MegaGUI.current_player = "Tester";
        InsertHighScore.SetDefaultGameProgress();
        int[] progress = new int[InsertHighScore.level_count];
        progress[last_level] = 1;
        InsertHighScore.SetLevelProgress(progress);
        GameSettings.pack_to_launch = 2;
        GameSettings.level_to_launch = 3;
        GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.First;
        Build(1, 2);
        // The game scene's level, which the loader asks which level it shows.
        Level.instance = MinigameScene.Begin("Level").AddComponent(typeof(Level)) as Level;
        PlayerLoop.Run(2f);
        // Dialogue 3 is expected first; two OK clicks dismiss it and unpause.
        Assert.Equal(3, DialogueScript.I.CheckStartedDialogue());
        MinigameScene.ClickFairyOk();
        MinigameScene.ClickFairyOk();
        Assert.False(Game.paused);
        foreach (HiddenObject item in (HiddenObject[])Object.FindObjectsOfType(typeof(HiddenObject)))
        {
            MinigameScene.ClickOn(item.gameObject);
        }
        // After all the finds, dialogue 4 and a stick clone are expected instead of the map.
        Assert.True(RunUntil(() => DialogueScript.I.CheckStartedDialogue() == 4, 5f));
        Assert.NotNull(GameObject.Find("pf_stick(Clone)"));
        Assert.False(PuzzlePicture.mapVisible);
        // Two space taps 0.2 seconds apart step through the dialogue.
        PlayerLoop.TapKey(KeyCode.Space);
        PlayerLoop.Run(0.2f);
        PlayerLoop.TapKey(KeyCode.Space);
        Assert.True(RunUntil(() => PlayerLoop.log.Contains("try load " + scene), 5f));
        Assert.True(MinigameScene.Loads(scene));
        Assert.Equal(2, InsertHighScore.GetHidden0Result());
        // With level 0 marked, the game moves into _Game_scene with pack 1 and level 0. With level
        // 4 marked, it goes to _Splash and pack and level stay at 2 and 3.
        Assert.Equal(last_level == 0 ? new[] { 1, 0 } : new[] { 2, 3 }, new[] { GameSettings.pack_to_launch, GameSettings.level_to_launch });
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }
}

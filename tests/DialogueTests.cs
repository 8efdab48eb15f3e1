/*
 * Exercises DialogueScript against a built dialogue scene: story dialogues, fairy tips, floating
 * messages, mini bubbles and the sequential fairy dialogue. Text and portraits are read from
 * private fields by reflection. Buttons are clicked at pixel positions rebuilt from the GUI
 * layout, because the window is drawn, not made of scene objects. Level.paused and Game.paused are
 * static and shared, so the constructor clears them before each test. DialogueScript starts up
 * during the first frame.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Story dialogues, fairy tips, messages and bubbles through DialogueScript.</summary>
public class DialogueTests : GameTest
{
    readonly DialogueScript ds;

    /// <summary>
    /// Both pause flags are static and an earlier test may leave them set, so they are cleared
    /// before the scene is built.
    /// </summary>
    public DialogueTests()
    {
        Level.paused = false;
        Game.paused = false;
        ds = DialogueScene.Build();
        PlayerLoop.Frame();
    }

    /// <summary>What the dialogue window shows: its phrase (dialogue_line_current) or portrait (icon_id_current).</summary>
    object Shown(string field)
    {
        // GetField gives null for a name that does not exist, so a renamed field makes GetValue
        // throw a NullReferenceException.
        return typeof(DialogueScript).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ds);
    }

    string Line()
    {
        return Shown("dialogue_line_current") as string;
    }

    static string UserName()
    {
        string name = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        return name.Substring(name.IndexOf("\\") + 1);
    }

    /// <summary>Clicks the Next/OK button of the dialogue window (its 1024x768 layout scaled to the camera).</summary>
    static void ClickNext()
    {
        Rect cam = Camera.main.pixelRect;
        // The button centre in a 623x442 window that is centred on the camera; with a 1024x768
        // camera at x 0 this gives 512 - 311.5 + 225 + 106.5 = 532 and 384 - 221 + 312 + 27.5 =
        // 502.5.
        float gx = cam.x + cam.width * 0.5f - 623f * 0.5f + 225f + 213f * 0.5f;
        float gy = cam.height * 0.5f - 442f * 0.5f + 312f + 55f * 0.5f;
        // The point is scaled about the screen centre by the camera's size over 1024x768, and the
        // scaling does nothing when the camera is exactly that size.
        gx = Screen.width * 0.5f + (gx - Screen.width * 0.5f) * cam.width / 1024f;
        gy = Screen.height * 0.5f + (gy - Screen.height * 0.5f) * cam.height / 768f;
        // GUI y counts from the top and the click from the bottom, hence Screen.height - gy.
        PlayerLoop.Click(gx, Screen.height - gy);
        PlayerLoop.Run(0.2f);
    }

    /// <summary>Clicks the button of the fairy bubble beside the target (mode 4, 250 px bubble label).</summary>
    static void ClickBubble(Transform target)
    {
        Camera cam = Camera.main;
        Vector3 pos = cam.ViewportToScreenPoint(cam.WorldToViewportPoint(target.position));
        // k scales the layout to the camera height; at 768 pixels k is 1, and gy works out to 768
        // - pos.y - 140 + 207 = 835 - pos.y.
        float k = cam.pixelHeight / 768f;
        float gx = pos.x + 30f + 200f * cam.pixelWidth / 1024f;
        float gy = cam.pixelHeight - pos.y - 400f * k * 0.35f + (250f - 75f + 32f) * k;
        PlayerLoop.Click(gx, Screen.height - gy);
        PlayerLoop.Run(0.2f);
    }

    [Fact]
    public void StoryDialogueOfALevelAdvancesOnNextAndClosesOnOk()
    {
        // Pack 1, level 1, dialogue 1 starts at once and pauses the level.
        Assert.True(ds.StartDialogue(1, 1, 1));
        Assert.True(Level.paused);
        Assert.Equal(1, ds.CheckStartedDialogue());
        Assert.Equal("Where am I? This forest is so dark.", Line());
        Assert.Same(ds.icon_character_hero, Shown("icon_id_current"));

        ClickNext();
        Assert.Equal("Hello, " + UserName() + "! I am the forest fairy. The goblins stole the light of the forest.", Line());
        Assert.Same(ds.icon_character_fairy, Shown("icon_id_current"));
        ClickNext();
        ClickNext();
        // Three clicks on Next give screen number 3; the fourth click starts the close.
        Assert.Equal(3, ds.GetDialogueScreenNumber());
        ClickNext();
        // A key pressed while the window fades must not close it a second time, which is what
        // Assert.Single on "close dialogue" checks.
        PlayerLoop.TapKey(KeyCode.Space); // during the close fade
        PlayerLoop.Frame();
        Assert.Single(PlayerLoop.log, l => l == "close dialogue");
        Assert.False(Level.paused);
        Assert.True(RunUntil(() => ds.CheckStartedDialogue() == 0, 3f));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData(0, 1, 1)]
    [InlineData(1, 0, 1)]
    [InlineData(1, 1, 0)]
    [InlineData(1, 1, 7)]
    [InlineData(9, 1, 1)]
    public void NoDialogueStartsForAZeroNumberAnEmptySlotOrPastTheTable(int pack, int level, int dialogue)
    {
        Assert.False(ds.StartDialogue(pack, level, dialogue));
        Assert.False(Level.paused);
        Assert.Equal(0, ds.CheckStartedDialogue());
        // A fairy tip that cannot start leaves the game running.
        Assert.False(ds.StartFairyDialogue(pack, level, dialogue, Level.dialog_no, true, null, new Vector2()));
        Assert.False(Game.paused);
    }

    [Fact]
    public void HashRowsAreSkippedAndEveryShownRowGetsTheName()
    {
        string[] rows = ds.gt.dialogue_phrases_pack1_text;
        // Rows 96 to 100 are overwritten in place: the "#" rows are skipped, "##" ends the
        // dialogue, and #name# becomes the user name.
        rows[96] = "#";
        rows[97] = "[N][E]Who goes there, #name#?";
        rows[98] = "#";
        rows[99] = "Me, #name#.";
        rows[100] = "##";
        Assert.True(ds.StartDialogue(1, 1, 7));
        // The skipped "#" row before it makes the first shown screen number 1, and the next shown
        // one 3.
        Assert.Equal(1, ds.GetDialogueScreenNumber());
        // The odd screen shows the second speaker, [E] the hero.
        Assert.Equal("Who goes there, " + UserName() + "?", Line());
        Assert.Same(ds.icon_character_hero, Shown("icon_id_current"));
        ds.NextPhrase();
        Assert.Equal(3, ds.GetDialogueScreenNumber());
        Assert.Equal("Me, " + UserName() + ".", Line());
    }

    [Fact]
    public void FairyTipShowsBesideTheFairyAndClosesOnOk()
    {
        // As GameLoop's help button: OK text on the bubble, Game paused but not the level.
        Transform fairy = new GameObject("fairy").transform;
        fairy.position = new Vector3(-100f, 50f, 300f);
        ds.ChangeFairyButtonText(ds.gt.fairy_button_ok);
        ds.ChangeBubbleButtonStyle("bubbleButton3");
        // As a help tip, this pauses Game only; the dialogue state reads 8 while it shows.
        Assert.True(ds.StartFairyDialogue(1, 1, Level.dialog_ok, Level.dialog_no, true, fairy, new Vector2(), false));
        Assert.True(Game.paused);
        Assert.False(Level.paused);
        Assert.Equal(8, ds.CheckStartedDialogue());
        Assert.Equal("Build a path of blocks to the door, then walk the hero there.", Line());

        // Half a second lets the bubble appear before its button is clicked.
        PlayerLoop.Run(0.5f);
        ClickBubble(fairy);
        Assert.Contains("close dialogue", PlayerLoop.log);
        Assert.False(Game.paused);
        Assert.True(RunUntil(() => ds.CheckStartedDialogue() == 0, 3f));
    }

    [Theory]
    [InlineData(GText.MessageType.Psh)]
    [InlineData(GText.MessageType.PshToScore)]
    [InlineData(GText.MessageType.NextEnemyTurn)]
    public void MessageShowsItsLettersAtTheCameraAndCloses(GText.MessageType type)
    {
        ds.StartMessage("Combo x2", 1f, type);
        PlayerLoop.Frame();
        Transform message = Camera.main.transform.GetChild(0);
        // "Combo x2" has 8 characters, and the 7 letters each get a GCharUV; the space gets none.
        Assert.Equal(7, message.GetComponentsInChildren<GCharUV>().Length);
        // The message is a child of the main camera and must remove itself within 10 s.
        Assert.True(RunUntil(() => Camera.main.transform.childCount == 0, 10f));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void MiniBubbleWithTextShowsOverACharacterAndIsDestroyed()
    {
        GameObject bubble = new GameObject("mini_bubble");
        bubble.AddComponent(typeof(MeshRenderer));
        ds.mini_bubble_template = PlayerLoop.Prefab(bubble);
        Transform hare = new GameObject("hare").transform;
        ds.CreateMiniBubble(hare, new Vector3(0f, 70f, 0f), PlayerLoop.Prefab(new GameObject("note")), -1, 0, Vector3.one, Vector3.zero, Vector3.zero, "Hi!");
        PlayerLoop.Run(1.5f);
        Transform shown = hare.Find("mini_bubble(Clone)");
        // The hare stands at the origin, so the bubble's world position equals the (0, 70, 0)
        // offset.
        Assert.Equal(new Vector3(0f, 70f, 0f), shown.position);
        Assert.NotNull(shown.Find("note(Clone)"));
        // The text letters are merged into one mesh after a second.
        Transform text = shown.Find("bubble_text(Clone)");
        // "Hi!" gives 3 letter objects under the text, and the renderer of the merged mesh is on.
        Assert.Equal(3, text.GetComponentsInChildren<GCharUV>().Length);
        Assert.True(text.renderer.enabled);

        ds.DestroyBubble(hare);
        // Destroy takes effect at the end of the frame, so one frame runs before the children are
        // counted.
        PlayerLoop.Frame();
        Assert.Equal(0, hare.childCount);
    }

    [Fact]
    public void SequentialDialogueMovesTheFairyBubbleFromTargetToTarget()
    {
        GameObject girl = new GameObject("girl");
        girl.tag = "map_girl";
        girl.AddComponent(typeof(MeshRenderer));
        girl.renderer.material.mainTexture = new Texture2D(512, 512);
        girl.AddComponent(typeof(AnimatedTexture));
        Transform[] targets = { new GameObject("a").transform, new GameObject("b").transform, new GameObject("c").transform, new GameObject("d").transform };
        GameObject cam = ds.gameObject;
        // The object is switched off while the component is added, so the component's start-up
        // code runs only after its arrays are set.
        cam.active = false;
        SequentialDialogueLogic sdl = cam.AddComponent(typeof(SequentialDialogueLogic)) as SequentialDialogueLogic;
        sdl.bubble_transforms = targets;
        sdl.bubble_delays = new float[] { 1f, 1f, 1f, 1f };
        sdl.bubble_modes = new int[] { 4, 2, 4, 2 };
        sdl.bubble_dialogues = new int[] { 1, 1, 1, 1 };
        sdl.girl_animation_frames_per_dialogue = new int[] { 4, 4, 4, 4 };
        sdl.pack_with_dialogues = 1;
        sdl.level_with_dialogues = 1;
        cam.active = true;
        PlayerLoop.Frame();

        // As RoomLogic starts it.
        SequentialDialogueLogic.use_update = true;
        SequentialDialogueLogic.I.StartGirlAndDialogue();
        for (int i = 0; i < targets.Length; i++)
        {
            // The lambda runs while i still has this iteration's value, and each target's index
            // must match the dialogue's screen number.
            Assert.True(RunUntil(() => ds.dialogue_fairy_target == targets[i], 2f));
            Assert.Equal(i, ds.GetDialogueScreenNumber());
        }
        Assert.True(RunUntil(() => ds.CheckStartedDialogue() == 0, 4f));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    /// <summary>Each minigame the menu routes to finds its tutorial, win and (where set) lose dialogue in the game text.</summary>
    [Fact]
    public void EveryRoutedMinigameHasItsTutorialWinAndLoseDialogues()
    {
        for (int pack = 1; pack <= 6; pack++)
        {
            for (int level = 0; level < 10; level++)
            {
                // GetNextLevelSceneName sets these static dialogue numbers, and 0 in lose_D is
                // read as "no lose dialogue", so it is cleared before each call.
                GenericMinigameLogic.lose_D = 0;
                if (MegaGUI.GetNextLevelSceneName(pack, level) == "_Game_scene")
                {
                    // Ordinary board levels have no minigame dialogues to check.
                    continue;
                }
                Assert.True(ds.StartDialogue(GenericMinigameLogic.tutorial_P, GenericMinigameLogic.tutorial_L, GenericMinigameLogic.tutorial_D), "tutorial after " + pack + "-" + level);
                Assert.True(ds.StartDialogue(GenericMinigameLogic.win_P, GenericMinigameLogic.win_L, GenericMinigameLogic.win_D), "win after " + pack + "-" + level);
                Assert.True(GenericMinigameLogic.lose_D == 0 || ds.StartDialogue(GenericMinigameLogic.lose_P, GenericMinigameLogic.lose_L, GenericMinigameLogic.lose_D), "lose after " + pack + "-" + level);
            }
        }
    }
}

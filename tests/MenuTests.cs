/*
 * Runs the main menu scene through PlayerLoop and checks the open windows, the stored PlayerPrefs
 * and the log. MenuScene builds the menu with a given flag layout, and ReturningPlayer writes a
 * saved profile through InsertHighScore before the menu is built. A window counts as open when its
 * transform sits exactly at WindowClips.shown. Clicks go either to scene objects or to pixel
 * positions inside a window, 623 by 417 unless given. Some tests reset PlayerLoop and build a
 * second menu to check what the first run saved.
 */
using System.Security.Principal;
using UnityEngine;
using Xunit;

/// <summary>The main menu (MegaGUI) with its windows, the map and its flags.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// The pack and level of each main flag: pack 1 levels 1 to 4 and pack 2 levels 1 to 3, found
    /// in the scene as flag_&lt;pack&gt;_&lt;level&gt;.
    /// </summary>
    private static readonly int[][] flags =
    {
        new[] { 1, 1 }, new[] { 1, 2 }, new[] { 1, 3 }, new[] { 1, 4 }, new[] { 2, 1 }, new[] { 2, 2 }, new[] { 2, 3 }
    };

    /// <summary>Side flag of pack 7 level 1 for 10 coins, shown once pack 1 level 2 is reached.</summary>
    private static readonly int[][] side_flags = { new[] { 7, 1, 10, 1, 2 } };

    /// <summary>A player who has played up to the level index given (levels before it done with a star).</summary>
    private static void ReturningPlayer(string name, int last_level, int coins)
    {
        MegaGUI.current_player = name;
        InsertHighScore.SetPlayersList(new[] { name });
        InsertHighScore.SetLastActivePlayer(name);
        InsertHighScore.SetFirstLaunchFlag(true);
        InsertHighScore.SetDefaultGameProgress();
        // Every level starts at 0, the earlier levels get 2 and the given level gets 1, so
        // last_level 3 gives 2, 2, 2, 1, 0 and so on. last_level must be below level_count, or the
        // index throws.
        int[] progress = new int[InsertHighScore.level_count];
        for (int i = 0; i < last_level; i++)
        {
            progress[i] = 2;
        }
        progress[last_level] = 1;
        InsertHighScore.SetLevelProgress(progress);
        InsertHighScore.SetViewedIntroFlag(true);
        InsertHighScore.SetHidden0Result(2);
        InsertHighScore.SetAlreadyViewedMap(true);
        InsertHighScore.SetAlreadyViewedMap2(true);
        InsertHighScore.SetAlreadyViewedMap3(true);
        InsertHighScore.SetAlreadyViewedMap4(true);
        InsertHighScore.SetAlreadyViewedMap5(true);
        InsertHighScore.SetCoins(coins);
    }

    private static bool Shown(Transform target)
    {
        // Positions must be exactly equal, so a window still sliding in or out counts as not
        // shown.
        return target.localPosition == WindowClips.shown;
    }

    private static bool Loaded(string scene)
    {
        // A load is seen only through its log line, so the tests wait for it with RunUntil.
        return PlayerLoop.log.Contains("try load " + scene);
    }

    /// <summary>The menu on its title screen, with the window of the button opened.</summary>
    private static MenuScene OpenFromTitle(string button)
    {
        MenuScene menu = new MenuScene(flags, side_flags);
        // The title screen gets one second before the click, and the window gets half a second to
        // arrive.
        PlayerLoop.Run(1f);
        SceneParts.ClickObject(menu.Button(button).gameObject);
        PlayerLoop.Run(0.5f);
        return menu;
    }

    /// <summary>Opens the map from the title screen.</summary>
    private static void Play(MenuScene menu)
    {
        PlayerLoop.Run(1f);
        SceneParts.ClickObject(menu.Button("play").gameObject);
        PlayerLoop.Run(2f);
        // A camera at z −1114 marks the map, and map back returns it to 0.
        Assert.Equal(-1114f, Camera.main.transform.position.z);
    }

    private static string FlagTexture(MenuScene menu, string flag)
    {
        // A flag's state shows as the texture name on its parent, such as star, red, green or
        // disabled.
        return menu.FlagButton(flag).transform.parent.renderer.material.mainTexture.name;
    }

    [Fact]
    public void WelcomeNameMakesTheFirstProfileAndPlayStartsTheIntro()
    {
        MenuScene menu = new MenuScene(flags, side_flags);
        // On a first run the welcome window has up to eight seconds to appear.
        Assert.True(RunUntil(() => Shown(menu.target_3), 8f));
        // OK under the name field, which holds the account name.
        SceneParts.ClickInWindow(menu.target_3, 70f, 93f);
        PlayerLoop.Run(1f);
        string account = WindowsIdentity.GetCurrent().Name;
        // This drops the domain part up to a backslash. With no backslash IndexOf gives −1 and the
        // whole name stays. A name longer than six letters is cut, so abcdefgh becomes abcdef.
        account = account.Substring(account.IndexOf('\\') + 1);
        string expected = account.Length > 6 ? account.Substring(0, 6) : account;
        Assert.Equal(expected, PlayerPrefs.GetString("PlayersList"));
        Assert.Equal(expected, PlayerPrefs.GetString("Active"));
        Assert.False(Shown(menu.target_3));

        SceneParts.ClickObject(menu.Button("play").gameObject);
        Assert.True(RunUntil(() => Loaded("_Intro_start"), 2f));
        // Per-player keys join the pref name to the player with @.
        Assert.Equal(1, PlayerPrefs.GetInt("ViewedIntro@" + expected));
        Assert.True(SceneParts.NoExceptions());

        // The next run starts with that player and no welcome window.
        PlayerLoop.Reset();
        PlayerPrefs.folder = PlayerPrefs.folder;
        menu = new MenuScene(flags, side_flags);
        PlayerLoop.Run(8f);
        Assert.Equal(expected, MegaGUI.current_player);
        Assert.False(Shown(menu.target_3));
    }

    [Theory]
    [InlineData(3, "flag_1_4", "_Game_scene")]
    [InlineData(2, "flag_1_3", "_FindObject")]
    [InlineData(11, "flag_2_2", "_Glowworm")]
    public void TheCurrentFlagLaunchesTheSceneOfItsLevel(int last_level, string flag, string scene)
    {
        // Each case pairs a progress index with the flag expected to be current and the scene that
        // flag launches.
        ReturningPlayer("Ann", last_level, 0);
        MenuScene menu = new MenuScene(flags, side_flags);
        Play(menu);
        // For each of these progress values, flag_1_1 is done with a star and flag_2_3 is red,
        // with matching textures on its H and P quads.
        Assert.Equal("star", FlagTexture(menu, "flag_1_1"));
        Assert.Equal("red", FlagTexture(menu, "flag_2_3"));
        Transform red = menu.FlagButton("flag_2_3").transform.parent;
        Assert.Equal("red hover", red.Find("H").renderer.material.mainTexture.name);
        Assert.Equal("red pressed", red.Find("P").renderer.material.mainTexture.name);
        SceneParts.ClickObject(menu.FlagButton(flag));
        Assert.True(RunUntil(() => Loaded(scene), 2f));
        Assert.True(SceneParts.NoExceptions());
    }

    [Fact]
    public void ADoneFlagAsksAndReplaysItsLevel()
    {
        ReturningPlayer("Ann", 11, 0);
        MenuScene menu = new MenuScene(flags, side_flags);
        Play(menu);
        // At progress 11, flag_1_3 is already done, so clicking it asks before replaying.
        SceneParts.ClickObject(menu.FlagButton("flag_1_3"));
        PlayerLoop.Run(0.5f);
        Assert.True(Shown(menu.target_2));
        // Yes of the are-you-sure window.
        SceneParts.ClickInWindow(menu.target_2, 70f, 113f);
        Assert.True(RunUntil(() => Loaded("_FindObject"), 2f));
        Assert.True(SceneParts.NoExceptions());
    }

    [Theory]
    [InlineData(15, 5, "_Game_scene")]
    [InlineData(9, 9, null)]
    public void ASideFlagIsBoughtWithCoinsAndLaunched(int coins, int coins_after, string scene)
    {
        // Progress 2 reaches pack 1 level 2, so the side flag is visible but disabled until it is
        // bought.
        ReturningPlayer("Ann", 2, coins);
        MenuScene menu = new MenuScene(flags, side_flags);
        Play(menu);
        Assert.Equal("disabled", FlagTexture(menu, "flag_s_7_1"));
        SceneParts.ClickObject(menu.FlagButton("flag_s_7_1"));
        PlayerLoop.Run(0.5f);
        // The are-you-sure window, or the one saying the coins are too few, with its button there.
        Assert.True(Shown(menu.target_2));
        // The same spot answers either window. With 15 coins it confirms the purchase of 10 and
        // leaves 5; with 9 it only closes the too-few window and keeps all 9.
        SceneParts.ClickInWindow(menu.target_2, 70f, 113f);
        PlayerLoop.Run(0.5f);
        Assert.Equal(coins_after, InsertHighScore.GetCoins());
        int[] side;
        InsertHighScore.GetLevelProgressSide(out side);
        // Side progress becomes 1 only after a purchase, and the flag then turns green and
        // launches its scene.
        Assert.Equal(scene == null ? 0 : 1, side[0]);
        Assert.Equal(scene == null ? "disabled" : "green", FlagTexture(menu, "flag_s_7_1"));
        Assert.Equal(scene != null, RunUntil(() => Loaded(scene), 2f));
        Assert.True(SceneParts.NoExceptions());
    }

    /// <summary>Clicks in the window and lets the click's two frames run.</summary>
    private static void Click(Transform target, float x, float y, float width = 623f, float height = 417f)
    {
        SceneParts.ClickInWindow(target, x, y, width, height);
        PlayerLoop.Run(0.1f);
    }

    [Theory]
    [InlineData(true, 30f, 0)]
    [InlineData(false, 50f, 1)]
    public void OptionsAreSavedOnOkAndPutBackOnCancel(bool ok, float music, int dialogues)
    {
        ReturningPlayer("Ann", 3, 0);
        MenuScene menu = OpenFromTitle("options");
        Assert.True(Shown(menu.target));
        // Music slider at 30 %, then the dialogue and the custom cursor toggles.
        Click(menu.target, 193f + 225f * 0.3f, 177f);
        Click(menu.target, 200f, 245f);
        Click(menu.target, 200f, 305f);
        // The cursor toggle is stored at once, before OK or Cancel.
        Assert.Equal(0, PlayerPrefs.GetInt("CustomCursor"));
        // OK is at x 230 and Cancel at x 387. OK keeps 30 % music with dialogues off, while Cancel
        // puts back 50 % with dialogues on.
        Click(menu.target, ok ? 230f : 387f, 350f);
        PlayerLoop.Run(1f);
        Assert.False(Shown(menu.target));
        Assert.Equal(music, InsertHighScore.GetOptionsMusicVolume());
        Assert.Equal(dialogues, PlayerPrefs.GetInt("ShowDialogues@Ann"));
        Assert.Equal(0, PlayerPrefs.GetInt("CustomCursor"));
        // The runtime dialogue flag follows the stored value in both cases.
        Assert.Equal(dialogues == 1, GameSettings.flag_show_dialogues);
        Assert.True(SceneParts.NoExceptions());
    }

    [Fact]
    public void EscapeInTheOptionsPutsTheSavedBrightnessBack()
    {
        ReturningPlayer("Ann", 3, 0);
        InsertHighScore.SetOptionsBrightnessValue(0.4f);
        MenuScene menu = OpenFromTitle("options");
        // The brightness slider is clicked at 90 %, x 395.5, and the ambient light changes at
        // once.
        Click(menu.target, 193f + 225f * 0.9f, 82f);
        Assert.Equal(0.9f, RenderSettings.ambientLight.r, 2);
        PlayerLoop.TapKey(KeyCode.Escape);
        PlayerLoop.Run(3f);
        Assert.False(Shown(menu.target));
        // Escape restores the live ambient light to the saved 0.4, and the stored value stays 0.4.
        Assert.Equal(0.4f, RenderSettings.ambientLight.r, 2);
        Assert.Equal(0.4f, InsertHighScore.GetOptionsBrightnessValue());
    }

    [Fact]
    public void HelpPagesTurnWithinTheirThirteenPagesAndClose()
    {
        ReturningPlayer("Ann", 3, 0);
        MenuScene menu = OpenFromTitle("help");
        Assert.True(Shown(menu.target));
        // The help window takes the full 1024 by 768 size.
        Click(menu.target, 236f, 624f, 1024f, 768f);
        // Fourteen forward turns are more than the thirteen pages, so the limit at the last page
        // is exercised.
        for (int i = 0; i < 14; i++)
        {
            Click(menu.target, 396f, 624f, 1024f, 768f);
        }
        Click(menu.target, 769f, 633f, 1024f, 768f);
        PlayerLoop.Run(0.5f);
        Assert.False(Shown(menu.target));
        Assert.True(SceneParts.NoExceptions());
    }

    [Fact]
    public void ExitAsksFirstAndQuitsOnYes()
    {
        ReturningPlayer("Ann", 3, 0);
        MenuScene menu = OpenFromTitle("exit");
        // The other button of the exit window, at x 209, closes it without quitting.
        Click(menu.target_2, 209f, 113f);
        PlayerLoop.Run(0.5f);
        Assert.False(Shown(menu.target_2));
        SceneParts.ClickObject(menu.Button("exit").gameObject);
        PlayerLoop.Run(0.5f);
        PlayerLoop.TapKey(KeyCode.Escape); // as No
        PlayerLoop.Run(3f);
        Assert.False(Shown(menu.target_2));
        Assert.False(Application.quit_requested);
        SceneParts.ClickObject(menu.Button("exit").gameObject);
        PlayerLoop.Run(0.5f);
        Click(menu.target_2, 70f, 113f);
        Assert.True(Application.quit_requested);
    }

    [Fact]
    public void PlayersAreAddedChosenAndDeleted()
    {
        ReturningPlayer("Ann", 3, 0);
        MenuScene menu = OpenFromTitle("change players");
        // New, then a name typed over the default one: OK does nothing for a name taken, and a
        // new name is cut to six letters.
        Click(menu.target, 231f, 352f);
        PlayerLoop.Run(0.2f);
        Assert.True(Shown(menu.target_3));
        // Six backspaces clear the default name before the taken name is typed.
        PlayerLoop.Type("\b\b\b\b\b\bAnn");
        PlayerLoop.Run(0.2f);
        Click(menu.target_3, 70f, 93f);
        // The list still holds one player, so the taken name was refused.
        Assert.Equal("Ann", PlayerPrefs.GetString("PlayersList"));
        // Three backspaces clear the refused name, and the seven-letter name that follows is
        // stored as its first six letters.
        PlayerLoop.Type("\b\b\bRoberta");
        PlayerLoop.Run(0.2f);
        Click(menu.target_3, 70f, 93f);
        PlayerLoop.Run(0.5f);
        Assert.Equal("Ann|Robert", PlayerPrefs.GetString("PlayersList"));
        Assert.Equal("Robert", PlayerPrefs.GetString("Active"));
        // The new player starts with no easy levels done.
        Assert.Equal(0, InsertHighScore.GetLastLevelEasy());

        // Ann's slot, then Ann's delete button: Ann goes, Robert stays.
        Click(menu.target, 85f, 104f);
        Assert.Equal("Ann", MegaGUI.current_player);
        Assert.Equal(3, InsertHighScore.GetLastLevelEasy());
        // Delete sits to the right of the slot, at x 188, and asks first; Yes at 70, 113 confirms.
        Click(menu.target, 188f, 104f);
        PlayerLoop.Run(0.5f);
        Click(menu.target_2, 70f, 113f);
        PlayerLoop.Run(0.5f);
        Assert.Equal("Robert", PlayerPrefs.GetString("PlayersList"));
        Assert.Equal("Robert", MegaGUI.current_player);
        // Deleting a player also removes that player's saved progress key.
        Assert.False(PlayerPrefs.HasKey("LevelProgress@Ann"));
        Assert.True(SceneParts.NoExceptions());

        // The next run goes on with Robert, not with the deleted Ann.
        PlayerLoop.Reset();
        PlayerPrefs.folder = PlayerPrefs.folder;
        new MenuScene(flags, side_flags);
        PlayerLoop.Run(1f);
        Assert.Equal("Robert", MegaGUI.current_player);
    }

    [Fact]
    public void ASideFlagStaysHiddenUntilItsLevelIsReachedAndBackLeavesTheMap()
    {
        ReturningPlayer("Ann", 2, 15);
        // This side flag needs pack 1 level 4, which progress 2 has not reached, so it stays
        // transparent and a click on it opens no window.
        MenuScene menu = new MenuScene(flags, new int[][] { new[] { 7, 1, 10, 1, 4 } });
        Play(menu);
        GameObject flag = menu.FlagButton("flag_s_7_1");
        Assert.Equal(0f, flag.transform.parent.renderer.material.color.a);
        SceneParts.ClickObject(flag);
        PlayerLoop.Run(0.5f);
        Assert.False(Shown(menu.target_2));
        SceneParts.ClickObject(menu.Button("map back").gameObject);
        PlayerLoop.Run(1.5f);
        Assert.Equal(0f, Camera.main.transform.position.z);
        // The coins are untouched because nothing was bought.
        Assert.Equal(15, InsertHighScore.GetCoins());
        Assert.True(SceneParts.NoExceptions());
    }

    [Fact]
    public void FlagsShowAsMinigamesExactlyWhereTheirLevelLeadsToOne()
    {
        MegaGUI gui = MinigameScene.Begin("gui").AddComponent(typeof(MegaGUI)) as MegaGUI;
        for (int pack = 1; pack <= 6; pack++)
        {
            for (int level = 0; level < 10; level++)
            {
                // Packs 1 to 6 and levels 0 to 9 are checked: a flag is blue exactly when its
                // level leads to a scene other than _Game_scene.
                Assert.Equal(MegaGUI.GetNextLevelSceneName(pack, level, false) != "_Game_scene", gui.CheckIfFlagMustBeBlue(pack, level));
            }
        }
    }
}

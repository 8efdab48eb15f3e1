/*
 * Drives the pause window of a level scene with simulated key taps and clicks at fixed window
 * coordinates, then checks static game flags and saved options. Level builds a minimal scene with
 * a GamePausedWindow on the main camera and keeps its three window targets in fields, so each test
 * must call it first. Clicks land on target (the four-button menu), target_2 (the yes/no question)
 * or target_3 (the options). Each click and key tap is followed by a short simulated run, so the
 * window can move before the next assertion.
 */
using UnityEngine;
using Xunit;

/// <summary>The pause window of a level (GamePausedWindow) and its options.</summary>
public class PauseTests : GameTest
{
    /// <summary>
    /// Filled by Level from the window's own targets, so assertions and clicks use the same
    /// transforms the window moves.
    /// </summary>
    private Transform target;
    private Transform target_2;
    private Transform target_3;

    /// <summary>What the pause window touches of a level scene, for a player at the level index given.</summary>
    private void Level(int last_level)
    {
        SceneParts.Common("_Game_scene");
        MegaGUI.current_player = "Ann";
        InsertHighScore.SetFirstLaunchFlag(true);
        InsertHighScore.SetDefaultGameProgress();
        // Only the entry at last_level is marked, so the index passed decides how far this player
        // has got.
        int[] progress = new int[InsertHighScore.level_count];
        progress[last_level] = 1;
        InsertHighScore.SetLevelProgress(progress);
        // These statics outlive a test, so they are reset here to keep one test's pause, reset or
        // menu request from leaking into the next.
        global::Level.light_color_current = Color.white;
        global::Level.paused = false;
        GameLoop.reset_level = false;
        GameLoop.go_to_main_menu = false;
        GameObject cam = SceneParts.MainCamera("Main Camera");
        GamePausedWindow window = cam.AddComponent(typeof(GamePausedWindow)) as GamePausedWindow;
        window.fairy_gui_skin = SceneParts.skin;
        target = window.target = SceneParts.WindowTarget(cam, "target");
        target_2 = window.target_2 = SceneParts.WindowTarget(cam, "target_2");
        target_3 = window.target_3 = SceneParts.WindowTarget(cam, "target_3");
        cam.active = true;
        PlayerLoop.Run(0.5f);
    }

    private static bool Shown(Transform t)
    {
        // The window counts as open only when its target sits exactly at this position, not while
        // it is still moving in.
        return t.localPosition == WindowClips.shown;
    }

    private static void Click(Transform t, float x, float y)
    {
        SceneParts.ClickInWindow(t, x, y);
        PlayerLoop.Run(0.2f);
    }

    private void Escape()
    {
        // Each call doubles as a check that Escape really paused and opened the menu.
        PlayerLoop.TapKey(KeyCode.Escape);
        PlayerLoop.Run(0.2f);
        Assert.True(global::Level.paused);
        Assert.True(Shown(target));
    }

    [Fact]
    public void EscapePausesContinueGoesOnAndRestartResetsTheLevel()
    {
        Level(5);
        Escape();
        // Continue, the first of the four buttons.
        Click(target, 309f, 145f);
        Assert.False(global::Level.paused);
        Assert.False(Shown(target));

        Escape();
        // Restart level, then Escape answers No, and the next Escape pauses again.
        Click(target, 309f, 194f);
        PlayerLoop.TapKey(KeyCode.Escape);
        PlayerLoop.Run(1f);
        Assert.False(global::Level.paused);
        Escape();
        // Restart level, then Yes.
        Click(target, 309f, 194f);
        Assert.True(Shown(target_2));
        Click(target_2, 238f, 205f);
        Assert.False(global::Level.paused);
        // The reset flag is set after a delay, so it is polled for up to 1.5 seconds.
        Assert.True(RunUntil(() => GameLoop.reset_level, 1.5f));
        Assert.True(SceneParts.NoExceptions());
    }

    [Fact]
    public void ExitAsksToLeaveTheGameAndQuitsOnYes()
    {
        Level(5);
        Escape();
        // Restart level, answered No by Escape, leaves an old question behind.
        Click(target, 309f, 194f);
        PlayerLoop.TapKey(KeyCode.Escape);
        PlayerLoop.Run(1f);
        // Called straight on the window, as an Alt+F4 close would, rather than through a button.
        GamePausedWindow.I.ExitTmpAltF4();
        PlayerLoop.Run(1f);
        Assert.True(Shown(target_2));
        Assert.Equal(TextTmp.I.game_text.want_to_leave_the_game, GamePausedWindow.I.Are_you_sure_message);
        Click(target_2, 238f, 205f);
        Assert.True(Application.quit_requested);
        Assert.False(GameLoop.reset_level);
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(5, true)]
    public void BackToTheMainMenuAsksThenLeavesTheLevel(int last_level, bool to_map)
    {
        Level(last_level);
        Escape();
        Click(target, 309f, 292f);
        // No keeps the level going; the second time Yes leaves it.
        Click(target_2, 377f, 205f);
        Assert.False(global::Level.paused);
        Escape();
        Click(target, 309f, 292f);
        Click(target_2, 238f, 205f);
        Assert.True(RunUntil(() => GameLoop.go_to_main_menu, 1.5f));
        // Progress at index 2 leads back into the menu; at index 5 it leads to the map, so exactly
        // one of the two flags is set.
        Assert.Equal(to_map, MegaGUI.entered_from_game);
        Assert.Equal(!to_map, MegaGUI.entered_from_game_into_menu);
        Assert.True(SceneParts.NoExceptions());
    }

    [Theory]
    [InlineData(true, 30f)]
    [InlineData(false, 50f)]
    public void OptionsAreSavedOnOkAndPutBackOnCancel(bool ok, float music)
    {
        Level(5);
        Escape();
        Click(target, 309f, 243f);
        Assert.True(Shown(target_3));
        // Music slider at 30 %, the custom cursor toggle, then OK or Cancel.
        Click(target_3, 193f + 225f * 0.3f, 177f);
        Click(target_3, 180f, 305f);
        Click(target_3, ok ? 219f : 376f, 351f);
        Assert.False(global::Level.paused);
        // OK keeps the 30 set by the slider; Cancel must bring back 50.
        Assert.Equal(music, InsertHighScore.GetOptionsMusicVolume());
        Assert.False(InsertHighScore.GetOptionsCustomCursor());
        Assert.True(SceneParts.NoExceptions());
    }
}

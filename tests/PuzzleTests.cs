/*
 * Builds a find-differences minigame scene for a player with a given string of passed flags, calls
 * ShowMap as a win does, and watches the puzzle picture. The string holds one character per
 * minigame under "MinigamesPassed@" plus the player name. This scene's flag is index 3, so a win
 * sets that character and the picture gains one piece per '1'. Dialogue 7 follows a first win and
 * dialogue 8 a repeated one.
 */
using UnityEngine;
using Xunit;

/// <summary>The puzzle picture of passed minigames, shown when a minigame is won.</summary>
public class PuzzleTests : GameTest
{
    /// <summary>A _FindDiff scene (first photo, passed flag 3) whose player has passed the given minigames.</summary>
    private static PuzzlePicture Build(string passed)
    {
        MegaGUI.current_player = "Tester";
        PlayerPrefs.SetString("MinigamesPassed@Tester", passed);
        FindDifferencesLogic.number_photo = 1;
        GenericMinigameLogic.difficulty_mode = MinigameDifficultyMode.Second;
        GenericMinigameLogic.win_P = 1;
        GenericMinigameLogic.win_L = 6;
        GenericMinigameLogic.win_D = 7;
        MinigameScene.Build("_FindDiff", MinigameType.FindDifferences);
        PlayerLoop.Frame();
        // The picture starts hidden, so the later enabled check proves that ShowMap turned it on.
        Assert.False(PuzzlePicture.singleton.renderer.enabled);
        return PuzzlePicture.singleton;
    }

    /// <summary>
    /// "110000010000000" holds three 1s, so the win makes stage 3 + 1 = 4. "111011111111100" holds
    /// twelve, giving 13.
    /// </summary>
    [Theory]
    [InlineData("110000010000000", 4)]
    [InlineData("111011111111100", 13)]
    public void AWinShowsOnePiecePerPassedMinigameTheNewOneFadingInLast(string passed, int stage)
    {
        PuzzlePicture map = Build(passed);
        // What a minigame's win calls.
        map.ShowMap();
        Assert.True(RunUntil(() => map.renderer.enabled, 2f));
        Assert.Equal(stage, map.currStage);
        Assert.Equal(stage, map.transform.childCount);
        Renderer part = map.transform.Find("piece_" + stage).renderer;
        // Only the newest piece starts fully transparent; it is expected at alpha 1 once dialogue
        // 7 starts.
        Assert.Equal(0f, part.material.color.a);
        for (int i = 1; i <= stage; i++)
        {
            Vector2[] uv = (map.transform.Find("piece_" + i).GetComponent(typeof(MeshFilter)) as MeshFilter).mesh.uv;
            // uv[3] must lie above and to the right of uv[0], so no piece maps an empty area.
            Assert.True(uv[3].x > uv[0].x && uv[3].y > uv[0].y, "piece " + i + " shows its part of the picture");
        }
        Assert.True(RunUntil(() => DialogueScript.I.CheckStartedDialogue() == 7, 8f));
        Assert.Equal(1f, part.material.color.a);
        Assert.False(PuzzlePicture.mapVisible);
        Assert.Equal(passed.Substring(0, 3) + "1" + passed.Substring(4), PlayerPrefs.GetString("MinigamesPassed@Tester"));
    }

    [Fact]
    public void AWinOfAMinigamePassedBeforeShowsNoMapButTheWinAgainDialogue()
    {
        PuzzlePicture map = Build("000100000000000");
        map.ShowMap();
        Assert.True(RunUntil(() => DialogueScript.I.CheckStartedDialogue() == 8, 3f));
        Assert.False(map.renderer.enabled);
        Assert.True(PuzzlePicture.win_again);
    }
}

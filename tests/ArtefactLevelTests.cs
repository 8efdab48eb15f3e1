/*
 * Plays board 3-4, where an artefact sits at column 7, row 2, and checks what the player's saves
 * hold afterwards. Start writes the level progress and the artefacts already found, then enters
 * the board. The tests click or walk the hero there, run the game until the splash scene is
 * requested, and read the saves back. They cover three cases: a new artefact is recorded and opens
 * the artefacts screen, an artefact found before turns the cell into a plain door, and hovering
 * the artefact selects the hero.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The artefact in a level: the hero opens an artefact, it is saved for the player and the level ends.</summary>
public class ArtefactLevelTests : LevelTest
{
    /// <summary>Board 3-4 (the hero at 2,2, artefact id 4 at 7,2) reached, with these artefacts found before.</summary>
    void Start(params int[] found)
    {
        // The first 23 entries get 2 and entry 23 gets 1; the second test expects entry 24 to read
        // 1 once the hero leaves this board.
        int[] progress = new int[InsertHighScore.level_count];
        for (int i = 0; i < 23; i++)
        {
            progress[i] = 2;
        }
        progress[23] = 1;
        NewPlayer(progress);
        // Fifteen flags, the same count that Found reads back with Enumerable.Range(0, 15).
        bool[] saved = new bool[15];
        foreach (int id in found)
        {
            saved[id] = true;
        }
        InsertHighScore.SetAvailableArtefacts(saved);
        EnterLevel(3, 4);
    }

    static int[] Found()
    {
        bool[] found;
        InsertHighScore.GetAvailableArtefacts(out found);
        return Enumerable.Range(0, 15).Where(i => found[i]).ToArray();
    }

    static bool LevelEnded()
    {
        // The level counts as ended once the log shows the request to load the splash scene.
        return PlayerLoop.log.Contains("try load _Splash");
    }

    [Fact]
    public void TheHeroOpensTheArtefactItIsSavedAndTheLevelEndsIntoTheArtefactsScreen()
    {
        Start(2);
        Assert.Equal(BaseObj.ARTEFACT, TypeAt(7, 2));
        Program.ClickCell(7, 2);
        Assert.True(RunUntil(LevelEnded, 20f));
        // Found lists ids in ascending order, so the earlier id 2 and the new id 4 give {2, 4}.
        Assert.Equal(new[] { 2, 4 }, Found());
        int last;
        InsertHighScore.GetLastFoundArtefact(out last);
        Assert.Equal(4, last);
        Assert.True(MegaGUI.entered_from_game_into_artefacts);
        AssertNoExceptions();
    }

    [Fact]
    public void AnArtefactFoundBeforeIsAPlainDoorTheHeroLeavesBy()
    {
        Start(4);
        // Because id 4 is already saved, the same cell holds a door instead of the artefact.
        Assert.Equal(BaseObj.DOOR, TypeAt(7, 2));
        Move(2, 2, 7, 2);
        Assert.True(RunUntil(LevelEnded, 20f));
        // Leaving by the door adds nothing, and the artefacts screen flag stays false.
        Assert.Equal(new[] { 4 }, Found());
        Assert.False(MegaGUI.entered_from_game_into_artefacts);
        int[] progress;
        InsertHighScore.GetLevelProgress(out progress);
        Assert.Equal(1, progress[24]);
        AssertNoExceptions();
    }

    [Fact]
    public void HoveringTheArtefactOffersTheHeroAndMovingAwayDropsIt()
    {
        Start();
        GameObject hero = Level.hero_script.gameObject;
        // CalcPosX and CalcPosY turn column and row into world x and z, and 10 is the height that
        // is projected to the screen.
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(BaseObj.CalcPosX(7), 10f, BaseObj.CalcPosY(2)));
        PlayerLoop.MoveMouse(p.x, p.y);
        PlayerLoop.Run(0.2f);
        Assert.Same(hero, level.selected_object);
        p = Camera.main.WorldToScreenPoint(new Vector3(BaseObj.CalcPosX(9), 10f, BaseObj.CalcPosY(6)));
        PlayerLoop.MoveMouse(p.x, p.y);
        PlayerLoop.Run(0.2f);
        Assert.Null(level.selected_object);
        Assert.Equal(BaseObj.ARTEFACT, TypeAt(7, 2));
    }
}

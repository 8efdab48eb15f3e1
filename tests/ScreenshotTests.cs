/*
 * Presses F12 in level 1-1 with the working directory moved to the test folder and expects exactly
 * one png there. The finally block restores the old directory so later tests are unaffected.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The screenshot key in a level (GameLoop.Update).</summary>
public class ScreenshotTests : LevelTest
{
    [Fact]
    public void F12WritesAPngOfTheScreenInTheWorkingFolder()
    {
        string working = Directory.GetCurrentDirectory();
        try
        {
            Directory.SetCurrentDirectory(folder);
            StartLevel(1, 1);
            PlayerLoop.TapKey(KeyCode.F12);
            PlayerLoop.Run(0.5f);
            string[] shots = Directory.GetFiles(folder, "TaldeVia2_screenshot*.png");
            Assert.Single(shots);
            AssertNoExceptions();
        }
        finally
        {
            Directory.SetCurrentDirectory(working);
        }
    }
}

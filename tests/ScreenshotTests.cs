using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Job 13: the screenshot key in a level (GameLoop.Update).</summary>
public class ScreenshotTests : LevelTest
{
    [Fact]
    public void F12WritesAPngOfTheScreenInTheWorkingFolder()
    {
        string working = Directory.GetCurrentDirectory();
        // On Windows the game also copies it into Pictures and Documents with Windows paths; this
        // host runs the game as its Linux player, which writes the one file.
        Application.platform = RuntimePlatform.LinuxPlayer;
        try
        {
            Directory.SetCurrentDirectory(folder);
            StartLevel(1, 1);
            PlayerLoop.TapKey(KeyCode.F12);
            PlayerLoop.Run(0.5f);
            string[] shots = Directory.GetFiles(folder, "TaldeVia2_screenshot*.png");
            Assert.Single(shots);
            byte[] png = File.ReadAllBytes(shots[0]);
            Assert.Equal(Screen.width, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
            Assert.Equal(Screen.height, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
            AssertNoExceptions();
        }
        finally
        {
            Directory.SetCurrentDirectory(working);
            Application.platform = RuntimePlatform.WindowsPlayer;
        }
    }
}

/*
 * Drives the find-the-differences minigame through a simulated player loop. Build lays out the
 * scene and wires the logic host. The helpers read back the difference layers, the effect clones
 * and the marker materials, and the tests click through the game with them. Both tests need Build
 * to run first, including its 2.5 seconds of loop time, before any click. Found state is read from
 * the material names Build assigns, so MarkersFound works only while those names stay as set here.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The find-the-differences minigame from FindDifferencesLogic.Start.</summary>
public class FindDifferencesTests : GameTest
{
    /// <summary>
    /// Photo roots created by Build. The tests expect ten difference_ children under each once the
    /// game has started.
    /// </summary>
    private GameObject left;
    private GameObject right;
    /// <summary>
    /// Hint button from MinigameScene.HelpButton. One click on it is expected to leave two hint
    /// effect clones.
    /// </summary>
    private GameObject help;

    /// <summary>
    /// The _FindDiff scene: the two photos (flying in to their places side by side), the ten
    /// markers, the FindDifferencesLogic host and the hint button. Set as the menu does for the
    /// first photo after pack 6 level 4.
    /// </summary>
    private void Build()
    {
        MinigameScene.Route("_FindDiff", 6, 4);
        MinigameScene.Build("_FindDiff", MinigameType.FindDifferences);
        // The camera sees the two 1024x768 photos side by side.
        MinigameScene.camera.orthographicSize = 768f;
        MinigameScene.camera.transform.position = new Vector3(1024f, 384f, -1000f);
        left = new GameObject("LeftPhoto");
        right = new GameObject("RightPhoto");
        // Both photos start 900 below their finish positions (y -800 against y 100), and they
        // share an empty y offset curve and a linear x curve.
        left.transform.position = new Vector3(0f, -800f, -50f);
        right.transform.position = new Vector3(1024f, -800f, -50f);
        // The parent named marker holds marker_1 to marker_10. Each has a MeshRenderer whose
        // material can be swapped, and MarkersFound finds this parent by name.
        GameObject marker = new GameObject("marker");
        for (int i = 1; i <= 10; i++)
        {
            GameObject m = new GameObject("marker_" + i);
            m.AddComponent(typeof(MeshRenderer));
            m.transform.parent = marker.transform;
        }

        GameObject host = MinigameScene.Begin("FindDifferences");
        FindDifferencesLogic logic = host.AddComponent(typeof(FindDifferencesLogic)) as FindDifferencesLogic;
        logic.left_finish_pos = new Vector3(0f, 100f, -50f);
        logic.right_finish_pos = new Vector3(1024f, 100f, -50f);
        logic.left_y_offset = logic.right_y_offset = new AnimationCurve();
        logic.left_x = logic.right_x = MinigameScene.Linear();
        logic.photo_material = new Material(Shader.Find("Transparent/Diffuse"));
        // These names matter. MarkersFound counts materials whose name contains mt_marker_found,
        // and mt_marker does not contain that text, so an unfound marker never counts.
        logic.marker_find = new Material(Shader.Find("Diffuse"));
        logic.marker_find.name = "mt_marker_found";
        logic.marker_dont_find = new Material(Shader.Find("Diffuse"));
        logic.marker_dont_find.name = "mt_marker";
        logic.find_effect = MinigameScene.Prefab("pf_find_effect");
        logic.marker_effect = MinigameScene.Prefab("pf_marker_effect");
        logic.hint_effect = MinigameScene.Prefab("pf_hint_effect");
        logic.overclickEffect = MinigameScene.Prefab("pf_overclick");
        // GameObject.Find returns null when _customCursor is absent, and GetComponent on it would
        // then throw. The scene must therefore hold the cursor before this line.
        logic.cursor = GameObject.Find("_customCursor").GetComponent(typeof(MouseCursor)) as MouseCursor;
        // Activation comes after every field is filled, so the logic sees them all on its first
        // loop run.
        host.active = true;
        help = MinigameScene.HelpButton(host);
        PlayerLoop.Run(2.5f);
    }

    /// <summary>The difference layers of a photo (those with a collider, found or not).</summary>
    private static List<GameObject> Differences(GameObject photo)
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Transform t in photo.transform)
        {
            // A difference_ child without a collider is skipped, so the list holds only layers
            // that can still be hit by a click.
            if (t.name.StartsWith("difference_") && t.collider != null)
            {
                list.Add(t.gameObject);
            }
        }
        return list;
    }

    private static int Count(string name)
    {
        // Exact-name match over every Transform that FindObjectsOfType returns, so clones are
        // counted by their (Clone) names.
        return new List<Transform>((Transform[])Object.FindObjectsOfType(typeof(Transform))).FindAll(t => t.name == name).Count;
    }

    private static int MarkersFound()
    {
        int found = 0;
        foreach (Transform m in GameObject.Find("marker").transform)
        {
            // Reading renderer.material gives an instance whose name gains an " (Instance)"
            // suffix, hence Contains rather than equality.
            found += m.renderer.material.name.Contains("mt_marker_found") ? 1 : 0;
        }
        return found;
    }

    [Fact]
    public void AFindMarksItOnBothPhotosAndAllTenWinTheMapAndTheWinDialogue()
    {
        Build();
        Assert.Equal(10, Differences(left).Count);
        Assert.Equal(10, Differences(right).Count);
        // Right-side layers start hidden; a find on the right is expected to show its layer.
        Assert.All(Differences(right), d => Assert.False(d.renderer.enabled));

        MinigameScene.ClickOn(help);
        Assert.Equal(2, Count("pf_hint_effect(Clone)"));

        GameObject on_left = Differences(left)[0];
        MinigameScene.ClickOn(on_left);
        Assert.Null(GameObject.Find("difference_1(Clone)"));
        // A destroyed object compares equal to null under Unity's overloaded ==, so this checks
        // that the left layer was destroyed by the click.
        Assert.True(on_left == null);
        GameObject on_right = Differences(right)[0];
        MinigameScene.ClickOn(on_right);
        Assert.True(on_right.renderer.enabled);
        // The object with the found layer's name minus (Clone) is expected to have lost its
        // collider.
        Assert.Null(GameObject.Find(on_right.name.Replace("(Clone)", "")).collider);
        // After one left find and one right find, two find effects and two found markers are
        // expected, one of each per find.
        Assert.Equal(2, Count("pf_find_effect(Clone)"));
        Assert.Equal(2, MarkersFound());

        // Differences builds its list once, so the loop walks a snapshot and layers destroyed by
        // earlier clicks do not disturb it.
        foreach (GameObject d in Differences(left))
        {
            MinigameScene.ClickOn(d);
        }
        Assert.True(RunUntil(() => PuzzlePicture.mapVisible, 4f));
        Assert.True(MinigameScene.WinDialogueLoadsTheSplash(7));
        // The saved passed flags and the score of 5000 are compared exactly, so any change in how
        // the win is recorded fails here.
        Assert.Equal("000100000000000", PlayerPrefs.GetString("MinigamesPassed@Tester"));
        Assert.Equal(5000, InsertHighScore.GetCurrentPlayerScore());
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Exception"));
    }

    [Theory]
    [InlineData(300f, 0)]
    [InlineData(60f, 1)]
    public void TwoQuickMissesLockClickingWhileTheBottomStripIsIgnored(float y, int found)
    {
        Build();
        // Worked cases: y 300 is a miss inside the play area, and the two misses 0.3 seconds apart
        // lock clicking. The next click on a real difference is then refused, no marker turns
        // found and one overclick clone appears. At y 60, in the bottom strip, the misses are
        // ignored, so the find goes through with no overclick.
        PlayerLoop.Click(960f, y);
        PlayerLoop.Run(0.3f);
        PlayerLoop.Click(960f, y);
        PlayerLoop.Run(0.3f);
        MinigameScene.ClickOn(Differences(left)[0]);
        Assert.Equal(found, MarkersFound());
        // 1 - found gives one overclick clone when clicking is locked and none otherwise.
        Assert.Equal(1 - found, Count("pf_overclick(Clone)"));
    }
}

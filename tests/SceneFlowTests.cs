/*
 * Registers a prefab as the _Glade scene, builds the loader and follows LoadLevel through its
 * stages: fade to full, clearing of old objects, the loading screen, the prefab clone's spawn,
 * then the loading screen's removal while the loader survives. RestartScene then runs the same
 * load again and must leave exactly one clone.
 */
using UnityEngine;
using Xunit;

/// <summary>The scene flow through SceneManager, started from the loader scene.</summary>
public class SceneFlowTests : GameTest
{
    [Fact]
    public void LoadLevelClearsShowsLoadingScreenSpawnsAndRestarts()
    {
        PlayerLoop.AddResource("_common_pf/PF_GLADE", new GameObject("PF_GLADE"));
        GameObject loader = LoaderScene.Build(false);
        GameObject leftover = new GameObject("old scene object");

        SceneManager.LoadLevel("_Glade");
        Assert.True(RunUntil(() => SceneManager.GetFadeAlpha() >= 1f, 2f));
        PlayerLoop.Frame();
        PlayerLoop.Frame();
        // This uses Unity's destroyed-object equality, not a real null reference.
        Assert.True(leftover == null);
        Assert.NotNull(GameObject.Find("pf_loading_screen(Clone)"));

        Assert.True(RunUntil(() => GameObject.Find("PF_GLADE(Clone)") != null, 5f));
        Assert.Equal("_Glade", SceneManager.CurrentScenePrefabName);
        Assert.True(RunUntil(() => PlayerLoop.log.Exists(l => l.StartsWith("Load _Glade")), 5f));
        Assert.Null(GameObject.Find("pf_loading_screen(Clone)"));
        Assert.True(loader != null);

        SceneManager.RestartScene();
        Assert.Contains("try load _Glade", PlayerLoop.log);
        Assert.True(RunUntil(() => PlayerLoop.log.FindAll(l => l.StartsWith("Load _Glade")).Count == 2, 8f));
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Transform)), t => ((Transform)t).name == "PF_GLADE(Clone)");
    }
}

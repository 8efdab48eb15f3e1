using UnityEngine;

/// <summary>
/// Builds the loader scene as Unity would load it: the loader camera carrying SceneManager (with
/// the splash to load and the loading-screen prefab) and CheckResolutions, and under it the
/// "Camera" that CheckResolutions looks up, the main camera until a scene brings its own. Fields are set while the object is
/// inactive, so Awake sees them, as with a scene's serialized fields.
/// </summary>
public static class LoaderScene
{
    public static GameObject Build(bool load_splash)
    {
        GameObject loader = new GameObject("_LOADER");
        loader.active = false;
        loader.AddComponent(typeof(Camera));
        GameObject black = new GameObject("Camera");
        black.tag = "MainCamera";
        black.AddComponent(typeof(Camera));
        black.transform.parent = loader.transform;
        SceneManager manager = loader.AddComponent(typeof(SceneManager)) as SceneManager;
        manager.load_splash = load_splash;
        manager.loading_screen = PlayerLoop.Prefab(new GameObject("pf_loading_screen"));
        loader.AddComponent(typeof(CheckResolutions));
        loader.active = true;
        return loader;
    }
}

using System;
using System.Reflection;

/// <summary>
/// Base of tests that load scenes: SceneManager keeps its load queue and white fade in statics,
/// so a load cut short by the end of a test would hold the next test's loads. Both are freed after
/// each test.
/// </summary>
public abstract class SceneTest : GameTest, IDisposable
{
    void IDisposable.Dispose()
    {
        typeof(SceneManager).GetField("start_cor", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(SceneManager).GetField("need_white", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Dispose();
    }
}

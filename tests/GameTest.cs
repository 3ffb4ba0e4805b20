using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test opens a fresh world with its own PlayerPrefs file.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsFile);
        Scene.Open();
    }

    public void Dispose()
    {
        File.Delete(prefsFile);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine stand-in afresh, with its own save folder.
public abstract class Scene : IDisposable
{
    protected readonly string saveDir;

    protected Scene()
    {
        saveDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveDir);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", saveDir);
        PlayerLoop.Reset();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(saveDir, true); } catch (IOException) { }
    }
}

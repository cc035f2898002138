using System;
using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

/// <summary>Each test starts from an empty engine and empty player prefs in a folder of its own.</summary>
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        Engine.Reset();
        PlayerPrefs.Reload();
    }

    public void Dispose() => Engine.Reset();
}

using System;
using UnityEngine;
using Xunit;

// Tests that touch the engine stand-in's static state (objects, time, PlayerPrefs, scenes) run one at a time.
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

// Base for tests in the "Engine" collection (mark the class [Collection("Engine")] too): each test starts and ends
// with a reset engine and its own temporary persistentDataPath.
[Collection("Engine")]
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        EngineHost.Reset();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
    }
}

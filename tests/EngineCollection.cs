using System;
using System.Reflection;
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

    // Sets a serialized field, as the scene's serializer would; the field may be private or in a base class.
    protected static T Set<T>(T target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null)
            {
                f.SetValue(target, value);
                return target;
            }
        }
        throw new MissingFieldException(field);
    }
}

using System.Linq;
using System.Reflection;
using Jalrinor.Scenes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene at time 0, with every singleton of the game made anew.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Engine.Reset();
        var singletons = typeof(SceneManager).Assembly.GetTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            .Where(f => f.FieldType == f.DeclaringType);
        foreach (var field in singletons)
        {
            field.SetValue(null, null);
        }
    }
}

using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a clean world, and objects made as Unity loads a scene (inactive while
/// their components are added and their fields set, then activated).
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Reset();
    }

    protected static GameObject Inactive(string name, Transform parent = null, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.SetActive(false);
        if (parent != null)
            go.transform.parent = parent;
        return go;
    }

    // Adds a component and sets its fields from name, value pairs.
    protected static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
        return With(go.AddComponent<T>(), fields);
    }

    protected static T Asset<T>(params object[] fields) where T : ScriptableObject
    {
        return With(ScriptableObject.CreateInstance<T>(), fields);
    }

    protected static T With<T>(T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
            Host.Set(target, (string)fields[i], fields[i + 1]);
        return target;
    }
}

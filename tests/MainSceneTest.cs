using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the tests on the host's main scene: the game's C# singletons live for the whole
/// process, so each test here starts and ends with fresh ones.
/// </summary>
public abstract class MainSceneTest : EngineTest, IDisposable
{
    protected MainSceneTest() => FreshServices();

    protected static GameObject Find(string name) => EngineHost.AllObjects.Last(o => o.name == name && o.activeInHierarchy);

    static void FreshServices()
    {
        foreach (Type type in typeof(PlayerService).Assembly.GetTypes().Where(t => t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(CSharpSingleton<>)))
        {
            object instance = type.BaseType.GetProperty("Instance").GetValue(null), fresh = Activator.CreateInstance(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                field.SetValue(instance, field.GetValue(fresh));
        }
    }

    public new void Dispose()
    {
        base.Dispose();
        NewDevice();
        FreshServices();
    }
}

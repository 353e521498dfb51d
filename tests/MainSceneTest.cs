using System;
using System.Linq;
using System.Reflection;
using CrosswordHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of the tests on the host's main scene: the game's C# singletons live for the whole
/// process, so each test here starts and ends with fresh ones.
/// </summary>
public abstract class MainSceneTest : EngineTest, IDisposable
{
    protected MainSceneTest() => FreshServices();

    protected static GameObject Find(string name) => EngineHost.AllObjects.Last(o => o.name == name && o.activeInHierarchy);

    protected static void Click(string name) => Find(name).GetComponent<Button>().onClick.Invoke();

    /// <summary>The main scene, on its home screen with the player online.</summary>
    protected static UIManagerScript Home()
    {
        MainScene.Build();
        var ui = UIManagerScript.Instance;
        Assert.True(Until(() => ui.IsEnableStartUpPanel && PlayerService.Instance.IsOnline, 20));
        return ui;
    }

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

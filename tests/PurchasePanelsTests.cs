using System;
using System.Linq;
using System.Reflection;
using CrosswordHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 16: the panels only a paid purchase opens, opened on the main scene as that flow would.</summary>
[Collection("Engine")]
public class PurchasePanelsTests : EngineTest, IDisposable
{
    public PurchasePanelsTests() => FreshServices();

    [Fact]
    public void PassesCompleteFliesTheGainAndWarningLogsInWithFacebook()
    {
        StartGameServer();
        MainScene.Build();
        var ui = UIManagerScript.Instance;
        Assert.True(Until(() => ui.IsEnableStartUpPanel && PlayerService.Instance.IsOnline, 20));
        int balance = PlayerService.Instance.Player.player.balance.season_pass;
        ui.IsEnableSubscriptionPanel = true;
        Assert.True(Until(() => ui.IsEnableSubscriptionPanel));
        EngineHost.TakeRecords();

        ui.purchasePassesCompletePanel.SetOldAmount(balance - 2);
        ui.IsEnablePurchasePassesCompletePanel = true;
        Assert.True(Until(() => ui.IsEnablePurchasePassesCompletePanel && !ui.IsEnableSubscriptionPanel));
        Assert.Contains("2 Season Passes", Find("PurchasedPassesText").GetComponent<Text>().text);
        Assert.Contains("animator PassIcon: Fly", EngineHost.TakeRecords());
        Find("PassIcon").GetComponent<AnimatioEventListener>().OnEventTrigered();
        Assert.True(Until(() => Find("GreenPassesAmount").GetComponent<Text>().text == balance.ToString()));
        Find("PassesCompleteCloseButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(Until(() => !ui.IsEnablePurchasePassesCompletePanel));

        ui.IsEnablePurchaseWarningPanel = true;
        Assert.True(Until(() => ui.IsEnablePurchaseWarningPanel));
        EngineHost.TakeRecords();
        Find("WarningFacebookButton").GetComponent<Button>().onClick.Invoke();
        Assert.True(Until(() => !ui.IsEnablePurchaseWarningPanel));
        EngineHost.RunUntilIdle(10);
        Assert.Contains(EngineHost.TakeRecords(), r => r.StartsWith("facebook login "));
    }

    static GameObject Find(string name) => EngineHost.AllObjects.Last(o => o.name == name && o.activeInHierarchy);

    // The game's C# singletons live for the whole process: each test here starts and ends with fresh ones.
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

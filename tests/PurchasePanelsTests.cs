/*
 * Opens the passes-complete and purchase-warning panels on a live main scene by setting their
 * UIManagerScript flags. It then drives them as a purchase flow would: the gain text, the pass
 * icon's animation and event, the close button and the warning's sign-in button.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The panels only a paid purchase opens, opened on the main scene as that flow would.</summary>
[Collection("Engine")]
public class PurchasePanelsTests : MainSceneTest
{
    [Fact]
    public void PassesCompleteFliesTheGainAndWarningLogsInWithFacebook()
    {
        StartGameServer();
        var ui = Home();
        int balance = PlayerService.Instance.Player.player.balance.season_pass;
        ui.IsEnableSubscriptionPanel = true;
        Assert.True(Until(() => ui.IsEnableSubscriptionPanel));
        EngineHost.TakeRecords();

        // The old amount is set two below the current balance. The panel then shows a gain of 2
        // and, after the icon's animation event, reaches the current balance.
        ui.purchasePassesCompletePanel.SetOldAmount(balance - 2);
        ui.IsEnablePurchasePassesCompletePanel = true;
        Assert.True(Until(() => ui.IsEnablePurchasePassesCompletePanel && !ui.IsEnableSubscriptionPanel));
        Assert.Contains("2 Season Passes", Find("PurchasedPassesText").GetComponent<Text>().text);
        Assert.Contains("animator PassIcon: Fly", EngineHost.TakeRecords());
        Find("PassIcon").GetComponent<AnimatioEventListener>().OnEventTrigered();
        Assert.True(Until(() => Find("GreenPassesAmount").GetComponent<Text>().text == balance.ToString()));
        Click("PassesCompleteCloseButton");
        Assert.True(Until(() => !ui.IsEnablePurchasePassesCompletePanel));

        ui.IsEnablePurchaseWarningPanel = true;
        Assert.True(Until(() => ui.IsEnablePurchaseWarningPanel));
        EngineHost.TakeRecords();
        Click("WarningFacebookButton");
        Assert.True(Until(() => !ui.IsEnablePurchaseWarningPanel));
        EngineHost.RunUntilIdle(10);
        Assert.Contains(EngineHost.TakeRecords(), r => r.StartsWith("facebook login "));
    }
}

/*
 * Drives the real main scene against the test game server, or for the email check against a
 * listener that never answers. It checks what the host's screen text cannot show: the cell layout
 * of My Puzzles, a closed store list that ignores later player changes, the canvas scaler after
 * rotating, the email link and the daily popup's play button. Tests reach the scene through Home
 * or MainScene.Build and wait with Until for each panel flag. They then act by clicking buttons or
 * setting panel flags, and read components directly.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CrosswordHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

#pragma warning disable CS0618 // PuzzleMetadata's [Obsolete] fields are the server's field names.

/// <summary>
/// What the host's screen text doesn't show, on the main scene: My Puzzles' grid cells, a closed
/// store season list, the canvas scaler in the play area, the settings' email and the daily
/// popup's continue button.
/// </summary>
[Collection("Engine")]
public class MainScenePanelsTests : MainSceneTest
{
    [Fact]
    public void MyPuzzlesPadsEachCategoryToWholeRowsOfThree()
    {
        StartGameServer();
        var ui = Home();
        BaseAPI bought = null;
        // The purchase goes through the server and reports back through the callback, so the test
        // waits until the result is set and successful before opening My Puzzles.
        PlayerStoreService.Instance.PurchaseSeason("c2", new PuzzleTitleSeason { SubCategoryID = "t3", SeasonID = "s4" }, r => bought = r);
        Assert.True(Until(() => bought != null) && bought.Success);

        ui.IsEnableMyPuzzlePanel = true;
        Transform grid = ui.MyPuzzlePanel.GetComponent<MyPuzzlePanelScript>().gridLayout.transform;
        Assert.True(Until(() => grid.childCount > 0));
        // Cell names are read in child order without the "(Clone)" suffix, so the grid reads as
        // rows of three. Each category takes a row of blank, header, blank, then its titles padded
        // with blanks, for example one title plus two blanks.
        string[] cells = Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).name.Replace("(Clone)", "")).ToArray();
        Assert.Equal(new[] { "BlankCell", "CategoryHeader1", "BlankCell", "The Moss Lantern", "BlankCell", "BlankCell",
            "BlankCell", "CategoryHeader2", "BlankCell", "Foghorn Street", "BlankCell", "BlankCell" }, cells);
    }

    [Fact]
    public void AClosedStoreSeasonListNoLongerFollowsThePlayerData()
    {
        StartGameServer();
        var ui = Home();
        PuzzleCategoryManager.Instance.Category = "c1";
        PuzzleCategoryManager.Instance.SubCategory = "t1";
        ui.IsEnablePuzzleStoreSeasonListPanel = true;
        Assert.True(Until(() => ui.IsEnablePuzzleStoreSeasonListPanel));
        // The footer is kept as a reference so its state can still be read after the panel closes.
        GameObject footer = ui.puzzleStoreSeasonList.transform.Find("FooterSpacer").gameObject;
        ui.IsEnablePuzzleStoreSeasonListPanel = false;
        Assert.True(Until(() => !ui.IsEnablePuzzleStoreSeasonListPanel));
        // Once the panel is closed, a subscription change followed by UpdateLastMyPuzzlesOpenTime
        // must not touch the list, so the footer is expected to stay inactive.
        PlayerService.Instance.Player.subscription = "monthly"; // as a paid subscription would leave it
        PlayerService.UpdateLastMyPuzzlesOpenTime();
        Assert.False(footer.activeSelf);
    }

    [Fact]
    public void PortraitAfterLandscapeInThePlayAreaGivesBackTheCanvasScalerMatch()
    {
        StartGameServer();
        var ui = Home();
        var scaler = Find("Canvas").GetComponent<CanvasScaler>();
        // This is the portrait match value, which must come back after the landscape round trip.
        float portrait = scaler.matchWidthOrHeight;
        // Find takes only active objects and throws when none match, so the click waits until
        // TodayPuzzle is shown.
        Assert.True(Until(() => EngineHost.AllObjects.Any(o => o.name == "TodayPuzzle" && o.activeInHierarchy)));
        Click("TodayPuzzle");
        Assert.True(Until(() => ui.IsEnableAdSupportPanel));
        Click("PlayDailyButton");
        Assert.True(Until(() => OrientationManager.Instance.isPlayAreaOn));
        // Inside the play area, turning the host's device to landscape must change the scaler's
        // match value.
        EngineHost.DeviceOrientation = ScreenOrientation.LandscapeLeft;
        Assert.True(Until(() => OrientationManager.Instance.isLandscapeOrientation));
        Assert.NotEqual(portrait, scaler.matchWidthOrHeight);
        EngineHost.DeviceOrientation = ScreenOrientation.Portrait;
        Assert.True(Until(() => !OrientationManager.Instance.isLandscapeOrientation));
        Assert.Equal(portrait, scaler.matchWidthOrHeight);
    }

    [Fact]
    public void EmailUsOpensTheMailWhileTheRemoteConfigIsStillLoading()
    {
        // Port 0 picks a free port. The listener accepts the connection but never replies, so the
        // remote config request stays pending and the player is still null at the click.
        var silent = new TcpListener(IPAddress.Loopback, 0); // takes the connection, never answers
        silent.Start();
        try
        {
            UseServer("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
            MainScene.Build();
            var ui = UIManagerScript.Instance;
            Assert.True(Until(() => ui.IsEnableStartUpPanel));
            ui.IsEnableSettingPanel = true;
            Assert.True(Until(() => ui.IsEnableSettingPanel));
            Assert.Null(PlayerService.Instance.Player);
            // This clears earlier records, so only what the click produces is searched.
            EngineHost.TakeRecords();
            Click("EmailUsButton");
            Assert.Contains(EngineHost.TakeRecords(), r => r.StartsWith("open url mailto:"));
        }
        finally
        {
            silent.Stop();
        }
    }

    [Fact]
    public void DailyPopupTakesOneTapWhileThePuzzleWaitsForTheCatalog()
    {
        StartGameServer();
        var ui = Home();
        // The popup's puzzle is set directly instead of coming from the home screen's data.
        TodayPuzzlePopup.SetPuzzle(new PuzzleMetadata { PuzzleID = "p9", CategoryID = "c9", SubCategoryID = "t9", SeasonID = "s9" });
        ui.IsEnableAdSupportPanel = true;
        Assert.True(Until(() => ui.IsEnableAdSupportPanel));
        Button play = Find("PlayDailyButton").GetComponent<Button>();
        Assert.True(play.interactable);
        play.onClick.Invoke();
        // Half a second of frames lets the click's work run. The panel is still open and the
        // button is no longer interactable, so one tap was taken and further taps are blocked.
        EngineHost.RunFor(0.5f);
        Assert.True(ui.IsEnableAdSupportPanel);
        Assert.False(play.interactable);
    }
}

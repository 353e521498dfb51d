using UnityEngine;
using UnityEngine.UI;

namespace CrosswordHost
{
    /// <summary>
    /// The home screen (today's puzzles, new seasons, header and bottom bar) with its item prefabs
    /// and today's puzzle popup; the other menus and popups are in HomeSectionPopups.cs.
    /// </summary>
    public static partial class HomeSection
    {
        public static void Build(SceneParts scene)
        {
            iapIcons = null;
            scene.Screens = Kit.Obj("Screens", scene.Canvas).transform;
            var prefabs = Kit.Obj("HomePrefabs", scene.Canvas, false).transform;
            BuildHome(scene, prefabs);
            Kit.Set(scene.UI, "backImage", Kit.Img("BackImage", scene.Canvas).gameObject);
            scene.UI.backImage.SetActive(false);
            BuildDailyPopup(scene);
            BuildWelcome(scene);
            BuildSettings(scene);
            BuildSubscription(scene);
            scene.Popups = Kit.Obj("Popups", scene.Canvas).transform;
            BuildRating(scene);
            BuildPurchasePanels(scene);
            BuildAlerts(scene);
        }

        static void BuildHome(SceneParts scene, Transform prefabs)
        {
            var home = Kit.Add<StartUpPanel>("HomePanel", scene.Screens);
            Transform t = home.transform;
            Kit.Set(scene.UI, "startUpPanel", home.gameObject);

            Kit.Btn("SettingsButton", t, home.OnSettingButtonClick);
            PassesButton(t);

            var today = Kit.Add<TodayPuzzlePanel>("TodayPuzzles", t);
            var todayLabel = Localized("TodayLabel", today.transform, "today_puzzle", "Today's Puzzle");
            var todayPlural = Localized("TodayLabelPlural", today.transform, "today_puzzles", "Today's Puzzles");
            todayPlural.gameObject.SetActive(false);
            var scroll = Kit.Add<ScrollRect>("TodayScroll", today.transform);
            Kit.Set(today, "todayPuzzleLabel", todayLabel.gameObject);
            Kit.Set(today, "todayPuzzlePluralLabel", todayPlural.gameObject);
            Kit.Set(today, "scroller", scroll);
            Kit.Set(today, "panelContainer", Kit.Obj("TodayList", scroll.transform).transform);
            Kit.Set(today, "entryBlueprint", TodayEntryPrefab(prefabs));

            var seasons = Kit.Add<NewSeasonPanel>("NewSeasons", t);
            Kit.Label("new_seasons_title", seasons.transform).gameObject.AddComponent<SetLabelText>();
            Kit.Btn("SeeAllButton", seasons.transform, home.OnSeeAllClicked, "See all");
            Kit.Set(seasons, "panelContainer", Kit.Obj("NewSeasonList", seasons.transform).transform);
            Kit.Set(seasons, "loadingIndicator", Spinner("NewSeasonsLoading", seasons.transform));
            Kit.Set(seasons, "entryBlueprint", NewSeasonPrefab(prefabs));

            var homeButton = Kit.Btn("HomeButton", t, home.OnHomeButtonClick);
            var storeButton = Kit.Btn("StoreButton", t, home.OnPuzzleStoreButtonClick, "Store");
            var resume = Kit.Btn("ResumeButton", t, home.OnResumeButtonClick);
            resume.gameObject.SetActive(false);
            home.homeButton = homeButton.gameObject;
            home.storeButton = storeButton.gameObject;
            home.resumeButton = resume.gameObject;
            home.resumeButtonText = Kit.Label("ResumeText", resume.transform);

            var myPuzzles = Kit.Btn("MyPuzzlesButton", t, home.OnMyPuzzleButtonClick, "My Puzzles");
            var badge = Kit.Label("MyPuzzlesBadge", myPuzzles.transform, "NEW").gameObject;
            badge.SetActive(false);
            myPuzzles.gameObject.AddComponent<MyPuzzleNotification>().badgeIcon = badge;
            var bubble = Kit.Label("FreeBubble", myPuzzles.transform, "FREE").gameObject;
            bubble.SetActive(false);
            Kit.Set(home, "freeBubleObject", bubble);
            Kit.Set(home, "todayPuzzlePanel", today);
            Kit.Set(home, "newSeasonPanel", seasons);
        }

        /// <summary>The season-pass balance and its button, which opens the season-pass tab.</summary>
        static void PassesButton(Transform parent)
        {
            var button = Kit.Btn("PassesButton", parent);
            var balance = button.gameObject.AddComponent<SeasonPassesBalanceUI>();
            button.onClick.AddListener(balance.OnPassesButtonClicked);
            Kit.Set(balance, "seasonPassesAmountText", Kit.Label("PassesAmount", button.transform));
        }

        static TodayPuzzleEntry TodayEntryPrefab(Transform prefabs)
        {
            var entry = Kit.Add<TodayPuzzleEntry>("TodayPuzzleEntry", prefabs);
            var cover = Kit.Btn("TodayPuzzle", entry.transform, entry.OnPlayTodaysPuzzleButtonClick);
            entry.puzzleImage = cover.GetComponent<Image>();
            entry.puzzleNameText = Kit.Label("PuzzleName", entry.transform);
            entry.seasonNumberContainer = Kit.Obj("SeasonNumber", entry.transform);
            entry.seasonNumberText = Kit.Label("SeasonNumberText", entry.seasonNumberContainer.transform);
            entry.loadingIndicator = Spinner("Loading", entry.transform);
            return entry;
        }

        static AvailableSeasonItem NewSeasonPrefab(Transform prefabs)
        {
            var item = Kit.Add<AvailableSeasonItem>("NewSeason", prefabs);
            item.gameObject.AddComponent<Image>();
            Kit.Set(item, "seasonImage", Kit.Img("SeasonImage", item.transform));
            Kit.Set(item, "seasonText", Kit.Label("SeasonText", item.transform));
            Kit.Set(item, "loadingObject", Spinner("Loading", item.transform));
            return item;
        }

        /// <summary>Today's puzzle popup (the UI's adSupportPanel).</summary>
        static void BuildDailyPopup(SceneParts scene)
        {
            var popup = Kit.Add<TodayPuzzlePopup>("DailyPuzzlePopup", scene.Canvas, false);
            Transform t = popup.transform;
            popup.description = Kit.Label("DailyDescription", t);
            popup.continueButton = Kit.Btn("PlayDailyButton", t, popup.OnWatchVideoButtonClick);
            popup.watchAdLabel = Kit.Label("WatchAdLabel", popup.continueButton.transform, "Watch an ad and play").gameObject;
            popup.playWithoutAdLabel = Kit.Label("PlayLabel", popup.continueButton.transform, "Play").gameObject;
            Kit.Btn("KillAdsButton", t, popup.OnKillAdsForeverButtonClick, "Kill ads forever");
            Kit.Btn("DailyCloseButton", t, popup.OnCloseButtonClick);
            Kit.Set(scene.UI, "adSupportPanel", popup.gameObject);
        }

        /// <summary>A label whose text LocalizeLabel replaces from the CSV (text is the fallback).</summary>
        static Text Localized(string name, Transform parent, string key, string text)
        {
            var label = Kit.Label(name, parent, text);
            label.gameObject.AddComponent<LocalizeLabel>().key = key;
            return label;
        }

        /// <summary>A spinning loading indicator, inactive until a script shows it.</summary>
        static GameObject Spinner(string name, Transform parent)
        {
            var spin = Kit.Add<ObjectRotateInAxis>(name, parent, false);
            spin.gameObject.AddComponent<Image>();
            spin.objectRotationAxis = Steering.zAxis;
            spin.rotationSpeed = -180f;
            return spin.gameObject;
        }
    }
}

/*
 * Builds the list screens reached from play. These are three My Puzzles levels (titles, seasons,
 * episodes), the store front, a store category's titles, a title's seasons, and the by-season
 * purchase panel. Every screen is created inactive under scene.Screens and registered on scene.UI.
 * The five list screens each get a ScrollContent holding a GridLayoutGroup plus an item template
 * under the shared prefabs holder. Six screens share the navigation bar from Nav: My Puzzles
 * screens link to the store, and store screens link back to My Puzzles.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CrosswordHost
{
    /// <summary>
    /// My Puzzles (titles, seasons, episodes with preview grids) and the store (categories, a
    /// category's titles, a title's seasons, the by-season panel), with their item prefabs.
    /// </summary>
    public static class PlaySectionLists
    {
        public static void Build(SceneParts scene, Transform prefabs)
        {
            UIManagerScript ui = scene.UI;

            var my = Kit.Add<MyPuzzlePanelScript>("MyPuzzlePanel", scene.Screens, false);
            ui.MyPuzzlePanel = my.gameObject;
            Kit.Label("Header", my.transform, "My Puzzles");
            // List returns the grid and writes the ScrollContent through the out argument straight
            // into the panel's field.
            my.gridLayout = List(my.transform, out my.scrollContent);
            my.myPuzzleSubCategoryItem = MyPuzzleItem(prefabs);
            // This plain template object becomes the panel's blank grid cell.
            my.blankGridCell = Kit.Obj("BlankCell", prefabs);
            // Exactly three header templates, named CategoryHeader1 to CategoryHeader3, each an
            // Image object under the prefabs holder.
            my.myPuzzleCategories = new GameObject[3];
            for (int i = 0; i < my.myPuzzleCategories.Length; i++)
            {
                my.myPuzzleCategories[i] = Kit.Img("CategoryHeader" + (i + 1), prefabs).gameObject;
            }
            my.dontHavePuzzle = Kit.Label("NoPuzzles", my.transform, "You don't have any puzzles yet.").gameObject;
            // Passing "StoreButton" makes Nav caption the cross-link Store. Its home, resume and
            // resume-text outputs land directly in the panel's fields.
            Nav(my.transform, my.OnBackButtonClick, my.OnSettingButtonClick, "StoreButton", my.OnPuzzleStoreButtonClick,
                my.OnHomeButtonClick, my.OnResumeButtonClick, out my.homeButton, out my.resumeButton, out my.resumeButtonText);

            var seasons = Kit.Add<MyPuzzleSeasonListPanel>("MyPuzzleSeasons", scene.Screens, false);
            ui.puzzleSeasonList = seasons.gameObject;
            seasons.seasonTitleText = Kit.Label("SeasonTitle", seasons.transform);
            // The same List and Nav pattern repeats for the seasons screen, which adds a season
            // title label.
            seasons.gridLayout = List(seasons.transform, out seasons.scrollContent);
            seasons.myPuzzleSeasonItem = MyPuzzleSeasonItem(prefabs);
            Nav(seasons.transform, seasons.OnBackButtonClick, seasons.OnSettingButtonClick, "StoreButton", seasons.OnPuzzleStoreButtonClick,
                seasons.OnHomeButtonClick, seasons.OnResumeButtonClick, out seasons.homeButton, out seasons.resumeButton, out seasons.resumeButtonText);

            var episodes = Kit.Add<MyPuzzleEpisodeListPanel>("MyPuzzleEpisodes", scene.Screens, false);
            ui.puzzleEpisodeListPanel = episodes.gameObject;
            episodes.subCategoryTitleText = Kit.Label("TitleName", episodes.transform);
            episodes.seasonTitleText = Kit.Label("SeasonTitle", episodes.transform);
            // The episodes screen shows both a title name and a season title above its list.
            episodes.gridLayout = List(episodes.transform, out episodes.scrollContent);
            episodes.myPuzzleEpisodeItem = EpisodeItem(prefabs);
            Nav(episodes.transform, episodes.OnBackButtonClick, episodes.OnSettingButtonClick, "StoreButton", episodes.OnPuzzleStoreButtonClick,
                episodes.OnHomeButtonClick, episodes.OnResumeButtonClick, out episodes.homeButton, out episodes.resumeButton, out episodes.resumeButtonText);

            var store = Kit.Add<PuzzleStorePanelScript>("StorePanel", scene.Screens, false);
            ui.puzzleStorePanel = store.gameObject;
            // There are four slots: three category buttons built with no handler and no caption
            // argument, then the Season Pass button at index 3 with a null handler.
            store.storeCategoryItem = new GameObject[4];
            for (int i = 0; i < 3; i++)
            {
                store.storeCategoryItem[i] = Kit.Btn("CategoryButton" + (i + 1), store.transform).gameObject;
            }
            store.storeCategoryItem[3] = Kit.Btn("SeasonPassButton", store.transform, null, "Season Pass").gameObject;
            // Any name other than StoreButton, here MyPuzzlesButton, captions the cross-link My
            // Puzzles.
            Nav(store.transform, store.OnBackButtonClick, store.OnSettingButtonClick, "MyPuzzlesButton", store.OnMyPuzzleButtonClick,
                store.OnHomeButtonClick, store.OnResumeButtonClick, out store.homeButton, out store.resumeButton, out store.resumeButtonText);

            var titles = Kit.Add<PuzzleStoreSubCategoryPanel>("StoreTitles", scene.Screens, false);
            ui.puzzleStoreCategoryList = titles.gameObject;
            titles.titleText = Kit.Label("CategoryName", titles.transform);
            titles.gridLayout = List(titles.transform, out titles.scrollContent);
            titles.storeSubCategoryItem = StoreTitleItem(prefabs);
            // The Coming soon label is built visible, and the panel receives it as a GameObject.
            titles.commingSoon = Kit.Label("ComingSoon", titles.transform, "Coming soon!").gameObject;
            Nav(titles.transform, titles.OnBackButtonClick, titles.OnSettingButtonClick, "MyPuzzlesButton", titles.OnMyPuzzleButtonClick,
                titles.OnHomeButtonClick, titles.OnResumeButtonClick, out titles.homeButton, out titles.resumeButton, out titles.resumeButtonText);

            var storeSeasons = Kit.Add<PuzzleStoreSeasonPanel>("StoreSeasons", scene.Screens, false);
            ui.puzzleStoreSeasonList = storeSeasons.gameObject;
            Transform s = storeSeasons.transform;
            storeSeasons.categoryTitleText = Kit.Label("CategoryName", s);
            storeSeasons.subCategoryTitleText = Kit.Label("TitleName", s);
            // This label for the season count is named SeasonCount in the hierarchy but stored as
            // TotalSeasonText.
            storeSeasons.TotalSeasonText = Kit.Label("SeasonCount", s);
            storeSeasons.gridLayout = List(s, out storeSeasons.scrollContent);
            storeSeasons.storeSeasonItem = StoreSeasonItem(prefabs);
            Kit.Set(storeSeasons, "subscriptionButtonObject", Kit.Btn("SubscribeButton", s, storeSeasons.OnSubscriptionButtonClick, "Subscribe").gameObject);
            // An empty spacer object is handed over as footerDummyObject.
            Kit.Set(storeSeasons, "footerDummyObject", Kit.Obj("FooterSpacer", s));
            Nav(s, storeSeasons.OnBackButtonClick, storeSeasons.OnSettingButtonClick, "MyPuzzlesButton", storeSeasons.OnMyPuzzleButtonClick,
                storeSeasons.OnHomeButtonClick, storeSeasons.OnResumeButtonClick, out storeSeasons.homeButton, out storeSeasons.resumeButton, out storeSeasons.resumeButtonText);

            // The by-season screen has buttons but no Nav bar and no list.
            var bySeason = Kit.Add<BySeasonPanelScript>("BySeasonPanel", scene.Screens, false);
            ui.bySeasionPanel = bySeason.gameObject;
            bySeason.seasionPanelTitle = Kit.Label("SeasonTitle", bySeason.transform);
            Kit.Btn("MonthButton", bySeason.transform, bySeason.OnMonthToMonthSubscriptionButtonClick, "Month to month");
            // The middle button gets an empty caption, and its Text label becomes
            // seasionButtonTitle.
            bySeason.seasionButtonTitle = PlaySection.LabelOf(Kit.Btn("BySeasonButton", bySeason.transform, bySeason.OnBySeasonButtonClick, ""));
            Kit.Btn("YearButton", bySeason.transform, bySeason.OnOneYearSubscriptionButtonClick, "One year");
            Kit.Btn("CloseButton", bySeason.transform, bySeason.OnCloseButtonClick, "Close");
        }

        /// <summary>A scroll content holding the list's grid.</summary>
        static GridLayoutGroup List(Transform panel, out RectTransform scrollContent)
        {
            // ScrollContent is a child of the panel and List is a child of ScrollContent, so the
            // grid lays out inside the content object.
            scrollContent = Kit.Add<RectTransform>("ScrollContent", panel);
            return Kit.Add<GridLayoutGroup>("List", scrollContent);
        }

        /// <summary>The bar every list panel has: back, settings, store or My Puzzles, home, resume.</summary>
        static void Nav(Transform panel, UnityAction back, UnityAction settings, string otherName, UnityAction other,
            UnityAction home, UnityAction resume, out GameObject homeButton, out GameObject resumeButton, out Text resumeText)
        {
            // The five buttons are created in this order, so their hierarchy order, and so the
            // Clickables order, is back, settings, cross-link, home, resume.
            Kit.Btn("BackButton", panel, back, "Back");
            Kit.Btn("SettingsButton", panel, settings, "Settings");
            // The caption follows the name: StoreButton shows Store, while MyPuzzlesButton or any
            // other name shows My Puzzles.
            Kit.Btn(otherName, panel, other, otherName == "StoreButton" ? "Store" : "My Puzzles");
            homeButton = Kit.Btn("HomeButton", panel, home, "Home").gameObject;
            // Resume starts with an empty caption; its label is returned through resumeText
            // alongside the button object.
            Button button = Kit.Btn("ResumeButton", panel, resume, "");
            resumeButton = button.gameObject;
            resumeText = PlaySection.LabelOf(button);
        }

        /// <summary>
        /// The title tile template puts its image and button on the item object, with a Loading
        /// child.
        /// </summary>
        static GameObject MyPuzzleItem(Transform prefabs)
        {
            var item = Kit.Add<MyPuzzleItem>("MyPuzzleItem", prefabs);
            Kit.Set(item, "thumbnailImage", item.gameObject.AddComponent<Image>());
            Kit.Set(item, "button", item.gameObject.AddComponent<Button>());
            Kit.Set(item, "loadingObject", Kit.Obj("Loading", item.transform));
            return item.gameObject;
        }

        static GameObject MyPuzzleSeasonItem(Transform prefabs)
        {
            var item = Kit.Add<MyPuzzleSeasonListItem>("SeasonItem", prefabs);
            Kit.Set(item, "seasonImage", item.gameObject.AddComponent<Image>());
            Kit.Set(item, "button", item.gameObject.AddComponent<Button>());
            Kit.Set(item, "loadingObject", Kit.Obj("Loading", item.transform));
            // SeasonName sits under SeasonTitleBg, so deactivating the background also hides the
            // name.
            item.seasonTitleBg = Kit.Img("SeasonTitleBg", item.transform).gameObject;
            Kit.Set(item, "seasonNameText", Kit.Label("SeasonName", item.seasonTitleBg.transform));
            return item.gameObject;
        }

        /// <summary>An episode: clicked as a whole (PreventDoubleClickComponent), marks and a preview grid.</summary>
        static GameObject EpisodeItem(Transform prefabs)
        {
            var item = Kit.Add<MyEpisodeListItem>("EpisodeItem", prefabs);
            Transform t = item.transform;
            Kit.Set(item, "image", item.gameObject.AddComponent<Image>());
            Kit.Set(item, "title", Kit.Label("EpisodeTitle", t));
            Kit.Set(item, "episodeNumberText", Kit.Label("EpisodeNumber", t));
            // The preview grid is a GridLayoutGroup child passed to the item as a GameObject.
            Kit.Set(item, "puzzleGridObject", Kit.Add<GridLayoutGroup>("PreviewGrid", t).gameObject);
            // The Progress label is a child of InProgress, so it shows only while InProgress is
            // active.
            var resume = Kit.Obj("InProgress", t);
            Kit.Set(item, "resumeObject", resume);
            Kit.Set(item, "progressText", Kit.Label("Progress", resume.transform));
            // Completed and Locked are labels built visible with fixed text, and the item receives
            // their GameObjects.
            Kit.Set(item, "completeObject", Kit.Label("Completed", t, "Completed").gameObject);
            Kit.Set(item, "lockObject", Kit.Label("Locked", t, "Locked").gameObject);
            return item.gameObject;
        }

        /// <summary>
        /// The store title template has the same shape as the My Puzzles title item: image, button
        /// and a Loading child.
        /// </summary>
        static GameObject StoreTitleItem(Transform prefabs)
        {
            var item = Kit.Add<StoreSubCategoryItem>("TitleItem", prefabs);
            Kit.Set(item, "categoryImage", item.gameObject.AddComponent<Image>());
            Kit.Set(item, "button", item.gameObject.AddComponent<Button>());
            Kit.Set(item, "loadingObject", Kit.Obj("Loading", item.transform));
            return item.gameObject;
        }

        /// <summary>A store season: the item and its buy button both run its guarded click event.</summary>
        static GameObject StoreSeasonItem(Transform prefabs)
        {
            var item = Kit.Add<StoreSeasonItem>("StoreSeasonItem", prefabs);
            Transform t = item.transform;
            Kit.Set(item, "seasonImage", item.gameObject.AddComponent<Image>());
            Kit.Set(item, "seasonInfoText", Kit.Label("SeasonInfo", t));
            // Three status labels with fixed text, New!, Owned and Unlock with a season pass, are
            // all built visible.
            Kit.Set(item, "newestImageObject", Kit.Label("Newest", t, "New!").gameObject);
            Kit.Set(item, "alreadyOwnedObject", Kit.Label("Owned", t, "Owned").gameObject);
            Kit.Set(item, "nonOwnedObject", Kit.Label("NotOwned", t, "Unlock with a season pass").gameObject);
            // Unlike the other items, the button is a separate BuyButton child wired to
            // OnBuySeasonButtonClick.
            Kit.Set(item, "button", Kit.Btn("BuyButton", t, item.OnBuySeasonButtonClick, "Get"));
            Kit.Set(item, "loadingObject", Kit.Obj("Loading", t));
            return item.gameObject;
        }
    }
}

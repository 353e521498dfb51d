/*
 * Builds the crossword play screen and its popups, wiring each button to a handler on the
 * component it belongs to. The GameManager object under the canvas carries GameManagerScript,
 * GridInteraction and HintButtonUI, while the play area starts inactive under scene.Screens. Cell
 * and key templates go to an inactive PlayPrefabs holder that PlaySectionLists.Build also uses.
 * Popup roots hang under scene.Popups and hold a portrait and a landscape copy, and one
 * HintButtonUI is shared by both next-episode copies.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CrosswordHost
{
    /// <summary>
    /// The play area (grid, keyboard, clue, title, back and hint buttons) with GameManagerScript,
    /// GridInteraction and OrientationManager, and the popups over it: hints, next episode, season
    /// complete. My Puzzles and the store are in PlaySectionLists.
    /// </summary>
    public static class PlaySection
    {
        public static void Build(SceneParts scene)
        {
            Transform canvas = scene.Canvas;
            Transform prefabs = Kit.Obj("PlayPrefabs", canvas, false).transform;
            UIManagerScript ui = scene.UI;

            // GameManager is created without the false flag, so it stays active even while
            // PlayArea is hidden.
            var managers = Kit.Obj("GameManager", canvas);
            var game = managers.AddComponent<GameManagerScript>();
            var grid = managers.AddComponent<GridInteraction>();
            // Each sprite is a separate object. ScreenPrinter.Cell tells cell states apart by
            // comparing a cell's sprite with these exact references.
            grid.greenSprite = Kit.Blank("cell_green");
            grid.wordSelectedSprite = Kit.Blank("cell_word_selected");
            grid.wordCompleteSprite = Kit.Blank("cell_word_complete");
            grid.cellNormalSprite = Kit.Blank("cell_normal");

            // PlayArea starts hidden; game.playArea gives GameManagerScript a handle on it.
            Transform play = Kit.Obj("PlayArea", scene.Screens, false).transform;
            game.playArea = play.gameObject;
            var title = Kit.Add<RectTransform>("TitlePanel", play);
            game.titleText = Kit.Label("Title", title);
            Kit.Btn("BackButton", title, game.OnBackButtonClick, "Back");
            var gridBackground = Kit.Add<RectTransform>("GridBackground", play);
            game.gridParent = Kit.Add<RectTransform>("Grid", gridBackground);
            grid.clueText = Kit.Label("Clue", play);
            game.keyboardParent = Kit.Add<RectTransform>("Keyboard", play);
            // No caption argument is passed here; the visible HINTS text is a separate Caption
            // label added under the button below.
            var hintButton = Kit.Btn("HintButton", play, game.OnHintButtonClick);
            // On the always-active manager, not the button: its Start must subscribe before the first game.
            var hint = game.hintButtonUI = managers.AddComponent<HintButtonUI>();
            hint.gameManager = game;
            hint.button = hintButton;
            hint.caption = Kit.Label("Caption", hintButton.transform, "HINTS");
            hint.allowHint = true;
            game.cellPrefab = CellPrefab(prefabs);
            game.keyPrefab = KeyPrefab(prefabs);

            var orientation = Kit.Add<OrientationManager>("OrientationManager", canvas);
            orientation.gridBackground = gridBackground;
            orientation.keyboardPanelRectTransform = game.keyboardParent;
            orientation.TitlePanel = title;
            orientation.canvas = canvas.GetComponent<Canvas>();

            // Only the container starts hidden. Inside it the portrait copy is active and the
            // landscape copy inactive, so opening the container shows portrait until something
            // swaps them.
            ui.puzzleHintPanel = Kit.Obj("HintPanel", scene.Popups, false);
            ui.puzzleHintPanelPortrait = HintPanel("HintPortrait", ui.puzzleHintPanel.transform, true);
            ui.puzzleHintPanelLandscape = HintPanel("HintLandscape", ui.puzzleHintPanel.transform, false);

            ui.nextEpisodePanel = Kit.Obj("NextEpisodePanel", scene.Popups, false);
            // Both copies receive the same HintButtonUI that lives on the GameManager object.
            ui.nextEpisodePanelPortrait = NextEpisodePanel("NextEpisodePortrait", ui.nextEpisodePanel.transform, true, hint);
            ui.nextEpisodePanelLandscape = NextEpisodePanel("NextEpisodeLandscape", ui.nextEpisodePanel.transform, false, hint);

            // The panel is created inactive; UIManagerScript reaches it through
            // seasonCompletePanel.
            var complete = Kit.Add<SeasonCompletePanelScript>("SeasonCompletePanel", scene.Popups, false);
            ui.seasonCompletePanel = complete.gameObject;
            complete.seasonImage = Kit.Img("SeasonImage", complete.transform);
            complete.seasonText = Kit.Label("SeasonText", complete.transform);
            complete.seasonCompeteAnimation = Kit.Add<Animator>("SeasonCompleteAnimation", complete.transform);
            Kit.Btn("BragButton", complete.transform, complete.OnBragOnFacebookClick, "Brag on Facebook");
            Kit.Btn("PlayAnyPuzzleButton", complete.transform, complete.OnPlayAnyPuzzleButtonClick, "Play any puzzle");
            Kit.Btn("CloseButton", complete.transform, complete.OnCloseButtonClick, "Close");

            // The lists reuse the same PlayPrefabs holder for their item templates.
            PlaySectionLists.Build(scene, prefabs);
        }

        /// <summary>A cell: its image and button, number, letter, selection cursor; the solution text hidden.</summary>
        static GameObject CellPrefab(Transform prefabs)
        {
            var cell = Kit.Add<CellScript>("Cell", prefabs);
            // Cells and keys are both fixed at 60 by 60 units.
            cell.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 60);
            cell.cellImage = cell.gameObject.AddComponent<Image>();
            cell.gameObject.AddComponent<Button>();
            cell.UpperText = Kit.Label("Number", cell.transform);
            cell.SolutionText = Kit.Label("Solution", cell.transform);
            // The solution label is inactive, and ScreenPrinter skips inactive children, so the
            // answer letter is never printed.
            cell.SolutionText.gameObject.SetActive(false);
            cell.InputText = Kit.Label("Letter", cell.transform);
            cell.cellSelectedImage = Kit.Img("Cursor", cell.transform);
            return cell.gameObject;
        }

        static GameObject KeyPrefab(Transform prefabs)
        {
            // Kit.Btn gets a null handler and an empty caption here; InputKeyboardKey is added to
            // the same object as the Button.
            var key = Kit.Btn("Key", prefabs, null, "");
            key.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 60);
            key.gameObject.AddComponent<InputKeyboardKey>();
            return key.gameObject;
        }

        static GameObject HintPanel(string name, Transform parent, bool active)
        {
            // The active flag picks which orientation copy starts visible inside the hidden
            // container.
            var panel = Kit.Add<HintPanelScript>(name, parent, active);
            Transform t = panel.transform;
            Kit.Label("Header", t, "Hints");
            // The button is made with an empty caption, and its Text label is handed to the panel
            // field, so HintPanelScript holds that text.
            Kit.Set(panel, "oneTileHintText", LabelOf(Kit.Btn("OneTileButton", t, panel.OnOneHintButtonClick, "")));
            Kit.Set(panel, "threeTilesHintText", LabelOf(Kit.Btn("ThreeTilesButton", t, panel.OnThreeRandomHintButtonClick, "")));
            Kit.Btn("AskFriendButton", t, panel.AskFriendAskButtonClick, "Ask a friend");
            // The Subscribe button and the Subscribed label are both built, and the panel gets
            // each one as a GameObject reference.
            Kit.Set(panel, "subscribeButtonObject", Kit.Btn("SubscribeButton", t, panel.OnSubscribeButtonClicked, "Subscribe").gameObject);
            Kit.Set(panel, "subscribedIconObject", Kit.Label("SubscribedIcon", t, "Subscribed").gameObject);
            Kit.Btn("CloseButton", t, panel.OnCloseButtonClick, "Close");
            return panel.gameObject;
        }

        static GameObject NextEpisodePanel(string name, Transform parent, bool active, HintButtonUI hint)
        {
            var panel = Kit.Add<NextEpisodePanelScript>(name, parent, active);
            Transform t = panel.transform;
            Kit.Label("Header", t, "Episode complete!");
            panel.hintButtonUI = hint;
            panel.myEpisodeGrid = Kit.Add<GridLayoutGroup>("EpisodeGrid", t);
            Kit.Set(panel, "episodeImage", Kit.Img("EpisodeImage", t));
            panel.episodeCompleteAnimator = Kit.Add<Animator>("EpisodeCompleteAnimation", t);
            Kit.Btn("ExamineButton", t, panel.OnExzminePuzzleClick, "Examine puzzle");
            // The Next button's empty label is given to the panel as homeOrNextText.
            Kit.Set(panel, "homeOrNextText", LabelOf(Kit.Btn("NextButton", t, panel.OnNextEpisodeClick, "")));
            Kit.Btn("BragButton", t, panel.OnBragOnFacebookClick, "Brag on Facebook");
            Kit.Btn("CloseButton", t, panel.OnCloseButtonClick, "Close");
            return panel.gameObject;
        }

        /// <summary>The "Text" label Kit.Btn gives a button.</summary>
        public static Text LabelOf(Button button)
        {
            // Transform.Find returns null when no direct child is named Text, so a button built
            // any other way makes GetComponent throw here.
            return button.transform.Find("Text").GetComponent<Text>();
        }
    }
}

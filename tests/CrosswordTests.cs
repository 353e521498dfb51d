using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

#pragma warning disable CS0618 // PuzzleMetadata's [Obsolete] fields are the server's field names.

// The crossword (GameManagerScript, GridInteraction, InputKeyboardKey, hints) on the engine
// stand-in, with Data/small.xml:  C A T #  /  A # O #  /  R O P E  (1 CAT, 3 ROPE across; 1 CAR, 2 TOP down).
[Collection("Engine")]
public class CrosswordTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the constructor remakes these references and
    /// the scene every time.
    /// </summary>
    GameManagerScript game;
    GridInteraction grid;
    UIManagerScript ui;
    HintPanelScript hints;
    GameObject home;

    public CrosswordTests()
    {
        EngineHost.Reset();
        // A fresh temporary folder per test, so files written by one test are not seen by the
        // next.
        EngineHost.DataPath = Directory.CreateTempSubdirectory("crossword").FullName;
        string xmlUrl = "file://" + Path.Combine(Here(), "Data", "small.xml");
        var catalog = new PuzzleCatalogService.PuzzleCatalog();
        // One season of two episodes; the completion test relies on p2 being the other episode.
        catalog.seasons.Add(new PuzzleTitleSeason { SeasonID = "s1", SubCategoryID = "t1", Episode_count = 2 });
        foreach (string id in new[] { "p1", "p2" })
            catalog.puzzles.Add(new PuzzleMetadata { PuzzleID = id, SeasonID = "s1", SubCategoryID = "t1", Sequence = id.Substring(1), Name = "Episode " + id, filename = xmlUrl });
        // Reflection puts this catalog into the singleton's private field.
        typeof(PuzzleCatalogService).GetField("catalog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(PuzzleCatalogService.Instance, catalog);
        // These static caches outlive the test instance; left alone, progress from an earlier test
        // would show through.
        foreach (string cache in new[] { "cachedProgress", "cachedCompletion" })
            ((System.Collections.IDictionary)typeof(PuzzleStateService).GetField(cache, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        // A new PlayerContext drops the subscription the hints test sets.
        typeof(PlayerService).GetProperty("Player").SetValue(PlayerService.Instance, new PlayerContext());
        BuildScene();
        EngineHost.Frame();
    }

    static string Here([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

    /// <summary>
    /// The active flag is set before parenting; under the still-inactive root nothing is active in
    /// the hierarchy, and Runtime.Activate skips such behaviours until the root is switched on.
    /// </summary>
    static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    static Sprite MakeSprite(string name)
    {
        var sprite = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    void BuildScene()
    {
        Transform root = new GameObject("Scene").transform;
        // The root stays inactive while fields are wired and is switched on at the end, so
        // behaviours first run with every reference set.
        root.gameObject.SetActive(false);
        GameObject Panel(string name) => Add<RectTransform>(name, root, false).gameObject;

        var audio = Add<AudioManager>("Audio", root);
        audio.gameObject.AddComponent<AudioSource>();
        audio.gameObject.AddComponent<AudioSource>();
        audio.clips = new[] { "placetile", "removetile", "correctword", "hint_1placed", "hint_3removed", "buttonpress", "swoosh" }.Select(n => new AudioClip(n)).ToArray();
        Add<UnityAnalyticManagerScript>("Analytics", root);
        Add<UnityAdsManager>("Ads", root);
        Add<CSVParserScript>("Localization", root).csvFile = new TextAsset("");
        Add<XmlParser>("XmlParser", root);
        Add<OrientationManager>("Orientation", root).enabled = false;
        hints = Add<HintPanelScript>("HintPanelScript", root, false);

        ui = Add<UIManagerScript>("UI", root);
        home = ui.startUpPanel = Panel("Home");
        home.SetActive(true);
        ui.progressPanel = Panel("Progress");
        ui.backImage = Panel("BackImage");
        ui.puzzleHintPanel = Panel("HintPanel");
        ui.nextEpisodePanel = Panel("NextEpisode");
        ui.seasonCompletePanel = Panel("SeasonComplete");
        ui.adSupportPanel = Panel("AdSupport");
        ui.settingPanel = Panel("Settings");
        ui.subscriptionPanel = Add<SubscriptionPanelScript>("Subscription", root, false);
        ui.ratingDialog = Add<RatingDialog>("Rating", root, false);

        grid = Add<GridInteraction>("GridInteraction", root);
        grid.greenSprite = MakeSprite("green");
        grid.wordSelectedSprite = MakeSprite("selected");
        grid.wordCompleteSprite = MakeSprite("complete");
        grid.cellNormalSprite = MakeSprite("normal");
        grid.clueText = Add<Text>("Clue", root);

        game = Add<GameManagerScript>("Game", root);
        game.playArea = Panel("PlayArea");
        game.gridParent = Add<RectTransform>("Grid", game.playArea.transform);
        game.keyboardParent = Add<RectTransform>("Keyboard", game.playArea.transform);
        game.titleText = Add<Text>("Title", game.playArea.transform);
        // Cell and key prefabs stay inactive templates under the root, outside gridParent, so the
        // cell counts below leave them out.
        var cell = Add<CellScript>("CellPrefab", root, false);
        cell.cellImage = cell.gameObject.AddComponent<Image>();
        cell.gameObject.AddComponent<Button>();
        cell.UpperText = Add<Text>("Number", cell.transform);
        cell.SolutionText = Add<Text>("Solution", cell.transform);
        cell.InputText = Add<Text>("Letter", cell.transform);
        cell.cellSelectedImage = Add<Image>("Cursor", cell.transform);
        game.cellPrefab = cell.gameObject;
        var key = Add<InputKeyboardKey>("KeyPrefab", root, false);
        key.gameObject.AddComponent<Button>();
        Add<Text>("Text", key.transform);
        game.keyPrefab = key.gameObject;
        var hintButton = game.hintButtonUI = Add<HintButtonUI>("HintButton", root);
        hintButton.gameManager = game;
        hintButton.button = hintButton.gameObject.AddComponent<Button>();
        hintButton.caption = Add<Text>("Caption", hintButton.transform);
        hintButton.allowHint = true;
        root.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts or resumes the puzzle and pumps frames (limit 10) until the play area shows and the
    /// current puzzle state has changed. It then runs two more frames so that work started on
    /// arrival, such as Start on new cells and keys, can finish.
    /// </summary>
    void Play(string puzzleId, bool resume = false)
    {
        PuzzleState before = PuzzleStateService.CurrentPuzzleState;
        if (resume) game.ResumeGame(puzzleId, home);
        else game.GenerateGrid(puzzleId, home);
        Assert.True(EngineHost.RunUntil(() => game.playArea.activeSelf && PuzzleStateService.CurrentPuzzleState != before, 10));
        EngineHost.Frame();
        EngineHost.Frame();
    }

    static void Click(GameObject go) => go.GetComponent<Button>().OnPointerClick(new PointerEventData(null));

    /// <summary>
    /// Cells are named Cell_x_y, with x the column and y the row, both from 1; hidden black cells
    /// are included, and Single fails on a missing name.
    /// </summary>
    GameObject Cell(int x, int y) => game.gridParent.GetComponentsInChildren<CellScript>(true).Single(c => c.name == "Cell_" + x + "_" + y).gameObject;

    CellScript CellAt(int x, int y) => Cell(x, y).GetComponent<CellScript>();

    GridWord Word(string id) => game.GetWord(id);

    /// <summary>
    /// Only keys active in the hierarchy are searched, which are those of the selected word; First
    /// throws if no active key shows the letter.
    /// </summary>
    void Key(string letter) => Click(game.keyboardParent.GetComponentsInChildren<InputKeyboardKey>().First(k => k.keyValue == letter).gameObject);

    /// <summary>
    /// The word's keyboard letters: its own letters plus the random extras.
    /// </summary>
    static List<string> Letters(GridWord word) => word.keyBoardCells.Select(k => k.GetComponent<InputKeyboardKey>().keyValue).ToList();

    void Solve(GridWord word)
    {
        // Selects the word by its first cell, then types the solution into each empty cell.
        // Letters placed by a crossing word are skipped, so with CAT done, solving CAR types only
        // A and R.
        grid.OnSelectedQuation(word.word_id, word.wordCells[0]);
        foreach (CellScript cell in word.wordCells.Select(t => t.GetComponent<CellScript>()).Where(c => c.InputText.text == ""))
            Key(cell.SolutionText.text);
    }

    void SolveAll()
    {
        // ToList copies the list before solving; the two frames after let the completion handling
        // run.
        foreach (GridWord word in XmlParser.Instance.gridWords.ToList()) Solve(word);
        EngineHost.Frame();
        EngineHost.Frame();
    }

    [Fact]
    public void FreshGridIsBuiltFromTheXml()
    {
        Play("p1");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "p1.xml")));
        // The grid is 4 by 3, or 12 cells; the black squares (4,1), (2,2) and (4,2) are hidden,
        // leaving 9.
        Assert.Equal(12, game.gridParent.GetComponentsInChildren<CellScript>(true).Length);
        Assert.Equal(9, game.gridParent.GetComponentsInChildren<CellScript>().Length);
        Assert.False(Cell(2, 2).activeSelf);
        // Numbers sit on the first cells of CAT/CAR, TOP and ROPE; (2,1) starts no word.
        Assert.Equal(new[] { "1", "", "2", "3" }, new[] { CellAt(1, 1), CellAt(2, 1), CellAt(3, 1), CellAt(1, 3) }.Select(c => c.UpperText.text));
        Assert.Equal("E", CellAt(4, 3).SolutionText.text);
        // Word ids differ from clue numbers: id 1 is CAT, 2 ROPE, 3 CAR and 4 TOP.
        Assert.Equal(new[] { "CAT", "ROPE", "CAR", "TOP" }, XmlParser.Instance.gridWords.Select(w => w.wordString));
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            List<string> letters = Letters(word);
            // Striking each answer letter from the keyboard letters leaves only the extras, whose
            // count must match randomgeneratedKeyboardKey.
            Assert.All(word.wordString, c => Assert.True(letters.Remove(c.ToString())));
            Assert.Equal(letters.Count, word.randomgeneratedKeyboardKey.Count);
            Assert.True(letters.Count >= 3);
            Assert.Equal(word.keyBoardCells.Count, word.keyboardKeys.Length);
        }
        Assert.Equal(new[] { CellAt(1, 1).transform, CellAt(1, 2).transform, CellAt(1, 3).transform }, Word("3").wordCells);
        Assert.Equal("1", grid.currentSelectedWord.word_id);
        Assert.Equal("1. Purring pet", grid.clueText.text);
        Assert.Equal("GAMEPLAY_BACK", ui.backPanelName);
        Assert.False(home.activeSelf);
        Assert.True(OrientationManager.Instance.isPlayAreaOn);
        Assert.Equal("p1", PuzzleStateService.CurrentPuzzleState.puzzleId);
        Assert.Equal("Episode p1", game.titleText.text);
    }

    [Fact]
    public void TappingCellsSelectsAcrossAndDownWords()
    {
        Play("p1");
        // (1,1) starts both CAT and CAR; with CAT selected, tapping it selects CAR, shows CAR's
        // keys and hides CAT's.
        Click(Cell(1, 1));
        Assert.Equal("3", grid.currentSelectedWord.word_id);
        Assert.Equal("1. Vehicle on four wheels", grid.clueText.text);
        Assert.True(Word("3").keyBoardCells[0].activeInHierarchy);
        Assert.False(Word("1").keyBoardCells[0].activeInHierarchy);
        Assert.Same(grid.wordSelectedSprite, CellAt(1, 3).cellImage.sprite);
        Assert.Same(grid.cellNormalSprite, CellAt(2, 1).cellImage.sprite);
        Click(Cell(2, 3));
        Assert.Equal("2", grid.currentSelectedWord.word_id);
        Assert.Equal("3. Climbing cord", grid.clueText.text);
        // (3,2) is the O of TOP and lies in no across word, so the across lookup gives -1.
        Assert.Equal("-1", grid.GetWordIdFromCell(Cell(3, 2).transform, true));
        Assert.Equal("4", grid.GetWordIdFromCell(Cell(3, 2).transform, false));
        Assert.Null(game.GetWord("-1"));
    }

    [Fact]
    public void WrongWordStaysOpenRemovedTilesGiveKeysBackRightWordLocksGreen()
    {
        Play("p1");
        Click(Cell(2, 1));
        // Clears earlier records so the checks below see only this typing.
        EngineHost.TakeRecords();
        Key("T"); Key("A"); Key("C");
        Assert.Equal("TAC", string.Concat(Word("1").wordCells.Select(t => t.GetComponent<CellScript>().InputText.text)));
        Assert.True(Word("1").allLettersFilled);
        Assert.False(Word("1").correctAndLocked);
        // Only the A at (2,1) is right, 1 of 9 letter cells: 100/9 ≈ 11.1.
        Assert.Equal(100f / 9, PuzzleStateService.GetProgress("p1"), 3);
        Assert.Contains("play placetile", EngineHost.TakeRecords());
        GameObject keyT = Word("1").placedWordCells[Cell(1, 1).transform];
        Assert.False(keyT.activeSelf);

        // Tapping filled cells of the selected word takes their tiles back; the keys reappear
        // enabled and the cells empty.
        Click(Cell(1, 1));
        Click(Cell(3, 1));
        Assert.True(keyT.activeSelf);
        Assert.False(keyT.GetComponent<InputKeyboardKey>().isDisable);
        Assert.Equal("", CellAt(1, 1).InputText.text);
        Assert.Contains("play removetile", EngineHost.TakeRecords());

        // C and T fill the emptied (1,1) and (3,1), so CAT locks with 3 of 9 cells right: 300/9 ≈
        // 33.3.
        Key("C"); Key("T");
        Assert.True(Word("1").correctAndLocked);
        Assert.True(CellAt(1, 1).correctAndLocked);
        Assert.Contains("play correctword", EngineHost.TakeRecords());
        Assert.Equal(300f / 9, PuzzleStateService.GetProgress("p1"), 3);
        Click(Cell(2, 3));
        Assert.Same(grid.greenSprite, CellAt(2, 1).cellImage.sprite);
        InputKeyboardKey disabled = Word("2").keyBoardCells[0].GetComponent<InputKeyboardKey>();
        // A key flagged isDisable places nothing, so ROPE's first cell (1,3) stays empty.
        disabled.isDisable = true;
        Click(disabled.gameObject);
        Assert.Equal("", CellAt(1, 3).InputText.text);
    }

    [Fact]
    public void EscapeSavesAndLeavesAndResumeRestoresTheBoard()
    {
        Play("p1");
        Solve(Word("1"));
        Click(Cell(2, 3));
        // CAT plus this R makes 4 of 9 cells right, checked after resuming as 400/9.
        Key("R");
        // ROPE's key order, which resuming must restore.
        string[] keys = Word("2").keyboardKeys.ToArray();
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.False(game.playArea.activeSelf);
        Assert.True(home.activeSelf);
        Assert.False(OrientationManager.Instance.isPlayAreaOn);

        Play("p1", resume: true);
        Assert.Equal("CATR", CellAt(1, 1).InputText.text + CellAt(2, 1).InputText.text + CellAt(3, 1).InputText.text + CellAt(1, 3).InputText.text);
        Assert.True(Word("1").correctAndLocked);
        Assert.False(Word("2").correctAndLocked);
        Assert.Equal(keys, Word("2").keyboardKeys);
        // The placed R's key stays hidden; removing ROPE's four letters from the keyboard letters
        // leaves the count of extras kept.
        Assert.Equal(keys.Length - 1, Word("2").keyBoardCells.Count(k => k.activeSelf));
        Assert.Equal(Letters(Word("2")).Count - 4, Word("2").randomgeneratedKeyboardKey.Count);
        Assert.Equal(400f / 9, PuzzleStateService.GetProgress("p1"), 3);
    }

    [Fact]
    public void CompletionFlagsTheEpisodeAndOpensNextEpisodeOrSeasonComplete()
    {
        Play("p1");
        SolveAll();
        Assert.True(PlayerPrefsX.GetBool("EpisodeCompleted_p1", false));
        Assert.Equal(100f, PuzzleStateService.GetProgress("p1"));
        Assert.Equal(1, PuzzleStateService.CompletedPuzzleCount);
        // p2, the season's other episode, is unfinished, so the next-episode panel opens.
        Assert.True(ui.nextEpisodePanel.activeSelf);
        Assert.False(ui.seasonCompletePanel.activeSelf);

        // With p2 marked done too, solving p1 again finishes the season.
        PlayerPrefsX.SetBool("EpisodeCompleted_p2", true);
        PuzzleStateService.SetProgress("p2", 100f);
        ui.nextEpisodePanel.SetActive(false);
        Play("p1");
        SolveAll();
        Assert.True(ui.seasonCompletePanel.activeSelf);
        Assert.False(ui.nextEpisodePanel.activeSelf);
    }

    [Fact]
    public void HintsApplyAtOnceForSubscribersAndAfterAFinishedAdOtherwise()
    {
        // A subscriber's hints apply at once and no ad is shown.
        PlayerService.Instance.Player.subscription = "monthly";
        Play("p1");
        game.OnHintButtonClick();
        EngineHost.Frame();
        Assert.True(ui.puzzleHintPanel.activeSelf);
        Assert.Equal("HintPanel", ui.backPanelName);
        EngineHost.TakeRecords();

        // The one-letter hint puts C at (1,1) as a hint cell and hides its key.
        hints.OnOneHintButtonClick();
        Assert.Equal("C", CellAt(1, 1).InputText.text);
        Assert.True(CellAt(1, 1).isHintCell);
        Assert.False(Word("1").placedWordCells[Cell(1, 1).transform].activeSelf);
        Assert.Equal(1, PuzzleStateService.CurrentPuzzleState.hintOneLetterUseCount);
        hints.OnThreeRandomHintButtonClick();
        // The three-letter hint removes three extras, 9 down to 6.
        Assert.Equal(9 - 3, Word("1").randomgeneratedKeyboardKey.Count);
        Assert.Equal(1, Word("1").hintThreeLettersUseCount);
        Assert.Equal(1, PuzzleStateService.CurrentPuzzleState.hintThreeLettersUseCount);
        List<string> records = EngineHost.TakeRecords();
        Assert.Contains("play hint_1placed", records);
        Assert.Contains("play hint_3removed", records);
        Assert.Contains("analytics " + ANALYTIC_EVENT_NAMES.hints_1tile, records);
        Assert.Contains("analytics " + ANALYTIC_EVENT_NAMES.hints_3tile, records);
        Assert.DoesNotContain("ad shown", records);
        EngineHost.Frame();
        Assert.False(ui.puzzleHintPanel.activeSelf);
        Assert.Equal("GAMEPLAY_BACK", ui.backPanelName);

        PlayerService.Instance.Player.subscription = null;
        hints.OnOneHintButtonClick();
        hints.OnThreeRandomHintButtonClick();
        Assert.Equal("", CellAt(2, 1).InputText.text);
        Assert.Equal(6, Word("1").randomgeneratedKeyboardKey.Count);
        Assert.Equal(2, EngineHost.TakeRecords().Count(r => r == "ad shown"));
        EngineHost.Frame();
        Assert.True(CellAt(2, 1).isHintCell);
        Assert.Equal("A", CellAt(2, 1).InputText.text);
        // After the ads, A fills (2,1) and three more extras go, 6 down to 3.
        Assert.Equal(3, Word("1").randomgeneratedKeyboardKey.Count);
        Assert.Equal(2, PuzzleStateService.CurrentPuzzleState.hintOneLetterUseCount);

        game.OnBackButtonClick();
        Play("p1", resume: true);
        Assert.True(CellAt(1, 1).isHintCell && CellAt(2, 1).isHintCell);
        // CAT's three letters plus the three extras left after two three-letter hints.
        Assert.Equal(3 + 3, Word("1").keyBoardCells.Count);
        Assert.Equal(2, PuzzleStateService.CurrentPuzzleState.hintOneLetterUseCount);
    }
}

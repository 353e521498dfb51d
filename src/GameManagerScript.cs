/*
 * Loads a puzzle's XML into persistent storage, falling back to an earlier copy, then builds
 * letter cells and one keyboard per word and restores or creates the PuzzleState. GridInteraction
 * then handles selection and letter placement. SaveGridPuzzleState is the shared sink:
 * GridInteraction calls it after each key tap, and it stores cells and keyboards, computes
 * progress and opens the completion panel when progress reaches 100. The order of loading matters:
 * BuildCells sets each word's cells and wordString before the keyboards read them and before saved
 * letters are placed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the play area from a puzzle's XML, keeps its state in PuzzleStateService, opens the
/// completion panels over it, and leaves it on back or through the hint button's home branch.
/// </summary>
public class GameManagerScript : MonoBehaviour
{
    /// <summary>
    /// Stored in UIManagerScript.backPanelName while the play area is open; Update handles Escape
    /// only while that field still holds this value.
    /// </summary>
    private const string gameplayBack = "GAMEPLAY_BACK";
    /// <summary>
    /// A fresh keyboard holds at least 12 keys with at least 3 extras. A 5-letter word gets 5 +
    /// max(3, 7) = 12 keys, and a 10-letter word gets 10 + 3 = 13, laid out 6 per row.
    /// </summary>
    private const int keyboardKeyCount = 12;
    private const int keyboardColumns = 6;
    private const int minExtraKeys = 3;

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one Instance returns.
    /// </summary>
    private static GameManagerScript gameManagerInstance;

    public GameObject playArea;
    public RectTransform gridParent;
    public GameObject cellPrefab;
    public RectTransform keyboardParent;
    public GameObject keyPrefab;
    public Text titleText;
    public HintButtonUI hintButtonUI;

    /// <summary>
    /// Raised by every SaveGridPuzzleState that finds a current state, even when progress did not
    /// change.
    /// </summary>
    public event Action OnProgressChanged;

    /// <summary>
    /// The panel hidden when a puzzle opens and shown again by OnBackButtonClick; the hint button's
    /// next-episode branch reuses it.
    /// </summary>
    private GameObject fromPanel;
    /// <summary>
    /// Holds letter cells only. Block cells are created but hidden and left out, so FindCell and
    /// progress never see them.
    /// </summary>
    private List<CellScript> cells = new List<CellScript>();

    public static GameManagerScript Instance
    {
        get { return gameManagerInstance; }
    }

    void Awake()
    {
        gameManagerInstance = this;
    }

    void Update()
    {
        // Escape leads to OnBackButtonClick only when the play area is active, backPanelName is
        // still the gameplay marker and isOpenPopUp returns true.
        if (playArea.activeSelf && Input.GetKeyDown(KeyCode.Escape) && UIManagerScript.Instance.backPanelName == gameplayBack && UIManagerScript.Instance.isOpenPopUp())
        {
            OnBackButtonClick();
        }
    }

    public GridWord GetWord(string wordId)
    {
        // A linear search; it returns null for an unknown id, and OnSelectedQuation relies on
        // that.
        return XmlParser.Instance.gridWords.Find(word => word.word_id == wordId);
    }

    public void GenerateGrid(string puzzleId, GameObject fromPanel)
    {
        // A fresh start ignores any saved state and begins with empty cells.
        StartCoroutine(LoadPuzzleRoutine(puzzleId, fromPanel, false));
    }

    public void ResumeGame(string puzzleId, GameObject fromPanel)
    {
        StartCoroutine(LoadPuzzleRoutine(puzzleId, fromPanel, true));
    }

    /// <summary>
    /// Fetches the XML into persistentDataPath/&lt;puzzleId&gt;.xml (an earlier copy serves when
    /// offline), then builds the grid, fresh or from the saved state.
    /// </summary>
    IEnumerator LoadPuzzleRoutine(string puzzleId, GameObject fromPanel, bool resume)
    {
        // Each puzzle id has its own file, and a successful download overwrites it.
        string xmlPath = Application.persistentDataPath + "/" + puzzleId + ".xml";
        // When the catalog has no entry or no XML URL, nothing is downloaded and only an existing
        // file can be used.
        PuzzleMetadata puzzle = PuzzleCatalogService.Instance.GetEpisode(puzzleId);
        UIManagerScript.Instance.IsEnableProgressPanel = true;
        if (puzzle != null && !string.IsNullOrEmpty(puzzle.XMLUrl))
        {
            DownloadRequest request = new DownloadRequest(puzzle.XMLUrl);
            yield return request.Send();
            // A failed download leaves the earlier file untouched, so a puzzle opened once can
            // still load offline.
            if (request.Success)
            {
                File.WriteAllBytes(xmlPath, request.www.bytes);
            }
        }
        UIManagerScript.Instance.IsEnableProgressPanel = false;
        // With no file at all the routine stops before touching the play area, so the calling
        // panel stays visible.
        if (!File.Exists(xmlPath))
        {
            UIManagerScript.Instance.ShowAlert(Localize.GetWord("puzzle_load_error", "Something went wrong =("));
            yield break;
        }

        this.fromPanel = fromPanel;
        this.fromPanel.SetActive(false);
        playArea.SetActive(true);
        OrientationManager.Instance.isPlayAreaOn = true;
        AudioManager.Instance.StartInGameLoop(AudioManager.Instance.IsMusic);
        UIManagerScript.Instance.backPanelName = gameplayBack;
        titleText.text = PuzzleCategoryManager.Instance.GetEpisodeTitle(puzzleId);

        // The parser must load first, because BuildCells reads its gridCells and gridWords.
        XmlParser.Instance.LoadXmlData(xmlPath);
        BuildCells();
        PuzzleState state = resume ? PuzzleStateService.LoadPuzzle(puzzleId) : null;
        // A missing save, or one with no words, is replaced by an empty state that carries only
        // the puzzle id.
        if (state == null || state.words.Count == 0)
        {
            state = new PuzzleState();
            state.puzzleId = puzzleId;
        }
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            // Keyboards are built before the state becomes current; BuildKeyboard falls back to a
            // random layout when the saved word or its keys are missing.
            BuildKeyboard(word, state.GetWord(word.word_id));
        }
        PuzzleStateService.MakePuzzleAsCurrent(state);
        // Saved letters go through PlaceLetter with no key and no word. This binds and hides one
        // matching free key of every word through the cell, so restored keyboards match the grid.
        // Cells with no saved value or unknown coordinates are skipped.
        foreach (PuzzleCellState savedCell in state.cells)
        {
            CellScript cell = FindCell(savedCell.x, savedCell.y);
            if (cell != null && !string.IsNullOrEmpty(savedCell.value))
            {
                GridInteraction.Instance.PlaceLetter(cell, savedCell.value, null, null);
                cell.isHintCell = savedCell.isHinted;
            }
        }

        GridInteraction.Instance.currentSelectedWord = null;
        // The first word in XML order starts selected at its first cell.
        GridWord firstWord = XmlParser.Instance.gridWords[0];
        GridInteraction.Instance.OnSelectedQuation(firstWord.word_id, firstWord.wordCells[0]);
        // This save writes the loaded state back and raises OnProgressChanged, so listeners see
        // the loaded puzzle's progress.
        SaveGridPuzzleState();
    }

    /// <summary>
    /// One cell per XML cell, blocks hidden; each word gets its cells and its solution string.
    /// </summary>
    void BuildCells()
    {
        // A new puzzle reuses the same parents, so the previous puzzle's cells and keyboards are
        // removed first.
        ClearChildren(gridParent);
        ClearChildren(keyboardParent);
        cells.Clear();
        Vector2 size = cellPrefab.GetComponent<RectTransform>().sizeDelta;
        foreach (GridCell gridCell in XmlParser.Instance.gridCells)
        {
            GameObject cellObject = Instantiate(cellPrefab);
            cellObject.transform.SetParent(gridParent, false);
            cellObject.name = "Cell_" + gridCell.coordinates.col + "_" + gridCell.coordinates.row;
            cellObject.SetActive(gridCell.IsContainLetter);
            // Coordinates start at 1 and rows go downward. Col 1, row 1 sits at (0, 0), and col 3,
            // row 2 at (2 × width, −height).
            cellObject.GetComponent<RectTransform>().anchoredPosition = new Vector2((gridCell.coordinates.col - 1) * size.x, (1 - gridCell.coordinates.row) * size.y);
            CellScript cell = cellObject.GetComponent<CellScript>();
            cell.coordinates = gridCell.coordinates;
            cell.UpperText.text = gridCell.number;
            // The solution is kept in the cell; progress and word checks compare the input against
            // it.
            cell.SolutionText.text = gridCell.characterText;
            cell.InputText.text = string.Empty;
            cellObject.GetComponent<Button>().onClick.RemoveAllListeners();
            cellObject.GetComponent<Button>().onClick.AddListener(cell.OnselectedCell);
            if (gridCell.IsContainLetter)
            {
                cells.Add(cell);
            }
        }
        // Each word's cells and wordString are rebuilt in GetCellPositions order. Positions with
        // no letter cell are skipped, so wordString has exactly one letter per cell found.
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            word.wordCells = new List<Transform>();
            word.wordString = string.Empty;
            foreach (IntVectore2 position in word.GetCellPositions())
            {
                CellScript cell = FindCell(position.col, position.row);
                if (cell != null)
                {
                    word.wordCells.Add(cell.transform);
                    word.wordString += cell.SolutionText.text;
                }
            }
        }
    }

    CellScript FindCell(int col, int row)
    {
        return cells.Find(c => c.coordinates.col == col && c.coordinates.row == row);
    }

    /// <summary>
    /// The saved keyboard ("x/y&amp;letter" per key) when there is one, else the word's letters and
    /// random extra letters in shuffled slots; only the selected word's board is shown.
    /// </summary>
    void BuildKeyboard(GridWord word, PuzzleWordState savedWord)
    {
        // Each word gets its own inactive board. OnSelectedQuation later finds it as the parent of
        // the word's first key and shows it only for the selected word.
        GameObject board = new GameObject("Keys_" + word.word_id, typeof(RectTransform));
        board.transform.SetParent(keyboardParent, false);
        board.SetActive(false);
        // Collects the extra keys, the ones not needed to spell the word.
        word.randomgeneratedKeyboardKey = new List<GameObject>();
        if (savedWord != null && savedWord.keyboardKeys != null && savedWord.keyboardKeys.Length > 0)
        {
            foreach (string savedKey in savedWord.keyboardKeys)
            {
                // A saved key such as "120/-80&K" becomes key K at position (120, −80).
                string[] parts = savedKey.Split('&');
                string[] position = parts[0].Split('/');
                AddKey(word, board, parts[1], new Vector2(float.Parse(position[0]), float.Parse(position[1])));
            }
            // Extras are recovered by removing one key per solution letter. With keys C, A, T, X,
            // A for "CAT", C, the first A and T are removed, leaving X and the second A as extras.
            word.randomgeneratedKeyboardKey.AddRange(word.keyBoardCells);
            foreach (char letter in word.wordString)
            {
                word.randomgeneratedKeyboardKey.Remove(word.randomgeneratedKeyboardKey.Find(key => key.GetComponent<InputKeyboardKey>().keyValue == letter.ToString()));
            }
        }
        else
        {
            int count = word.wordString.Length + Mathf.Max(minExtraKeys, keyboardKeyCount - word.wordString.Length);
            // Inserting each index at a random position builds a random permutation of 0 to count
            // − 1.
            List<int> order = new List<int>();
            for (int i = 0; i < count; i++)
            {
                order.Insert(UnityEngine.Random.Range(0, order.Count + 1), i);
            }
            Vector2 size = keyPrefab.GetComponent<RectTransform>().sizeDelta;
            for (int slot = 0; slot < count; slot++)
            {
                // Indices below the word length map to that solution letter; higher ones become
                // random letters from A to Z, which may repeat.
                bool extra = order[slot] >= word.wordString.Length;
                string letter = extra ? ((char)('A' + UnityEngine.Random.Range(0, 26))).ToString() : word.wordString[order[slot]].ToString();
                // Slots fill rows of 6, so slot 7 lands in column 1 of row 1 at (width, −height).
                GameObject key = AddKey(word, board, letter, new Vector2(slot % keyboardColumns * size.x, -(slot / keyboardColumns) * size.y));
                if (extra)
                {
                    word.randomgeneratedKeyboardKey.Add(key);
                }
            }
        }
        word.storekeyboardkeys();
    }

    GameObject AddKey(GridWord word, GameObject board, string letter, Vector2 position)
    {
        GameObject keyObject = Instantiate(keyPrefab);
        keyObject.transform.SetParent(board.transform, false);
        keyObject.name = "Key_" + letter;
        keyObject.SetActive(true);
        keyObject.GetComponent<RectTransform>().anchoredPosition = position;
        keyObject.GetComponentInChildren<Text>(true).text = letter;
        InputKeyboardKey key = keyObject.GetComponent<InputKeyboardKey>();
        // keyValue holds the letter as a string; GridInteraction matches keys to cells by
        // comparing it with the placed letter.
        key.keyValue = letter;
        key.isDisable = false;
        keyObject.GetComponent<Button>().onClick.RemoveAllListeners();
        keyObject.GetComponent<Button>().onClick.AddListener(key.OnKeyClick);
        word.keyBoardCells.Add(keyObject);
        return keyObject;
    }

    static void ClearChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
        // Destroy takes effect at the end of the frame. Detaching now empties the parent
        // immediately, so the new cells and keys are not mixed with the doomed ones.
        parent.DetachChildren();
    }

    /// <summary>
    /// Stores cells and keyboards in the current state; progress is the share of letter cells
    /// holding their solution. Reaching 100 flags the episode and opens the completion panel.
    /// </summary>
    public void SaveGridPuzzleState()
    {
        PuzzleState state = PuzzleStateService.CurrentPuzzleState;
        if (state == null)
        {
            // With no current state nothing is saved and OnProgressChanged is not raised.
            return;
        }
        // Locked flags are refreshed silently before cells are stored.
        GridInteraction.Instance.CheckWords(false);
        // Read before SetProgress so that crossing 100 can be detected below.
        float progressBefore = state.Progress;
        int rightCells = 0;
        foreach (CellScript cell in cells)
        {
            // The input counts as correct when it matches the solution, ignoring case.
            if (string.Equals(cell.InputText.text, cell.SolutionText.text, StringComparison.OrdinalIgnoreCase))
            {
                rightCells++;
            }
            // The across word is stored when there is one, else the down word, else "-1".
            string wordId = GridInteraction.Instance.GetWordIdFromCell(cell.transform, true);
            if (wordId == "-1")
            {
                wordId = GridInteraction.Instance.GetWordIdFromCell(cell.transform, false);
            }
            state.CreateOrUpdateCell(cell.coordinates.col, cell.coordinates.row, wordId, cell.InputText.text, cell.isHintCell);
        }
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            word.storekeyboardkeys();
            state.CreateOrUpdateWord(word.word_id, word.wordString, word.keyboardKeys);
        }
        PuzzleStateService.SaveCurrentPuzzleState();

        // For example, 30 correct cells out of 40 give 75; a grid with no letter cells gives 0.
        float progress = cells.Count == 0 ? 0f : rightCells * 100f / cells.Count;
        PuzzleStateService.SetProgress(state.puzzleId, progress);
        if (progress >= 100f)
        {
            // The finished flag is kept in PlayerPrefsX under EpisodeCompleted_ followed by the
            // puzzle id.
            PlayerPrefsX.SetBool("EpisodeCompleted_" + state.puzzleId, true);
        }
        if (OnProgressChanged != null)
        {
            OnProgressChanged();
        }
        // The panel opens only when this save moves progress from below 100 to 100 or more, so
        // later saves of a finished puzzle do not reopen it.
        if (progress >= 100f && progressBefore < 100f)
        {
            ShowCompletePanel(state.puzzleId);
        }
    }

    /// <summary>
    /// The season-complete panel when every episode of the season is done, else the next-episode
    /// panel.
    /// </summary>
    void ShowCompletePanel(string puzzleId)
    {
        PuzzleMetadata puzzle = PuzzleCatalogService.Instance.GetEpisode(puzzleId);
        bool seasonCompleted = false;
        if (puzzle != null && !string.IsNullOrEmpty(puzzle.SeasonID))
        {
            List<PuzzleMetadata> episodes = PuzzleCatalogService.Instance.GetEpisodes(puzzle.SeasonID);
            PuzzleTitleSeason season = PuzzleCatalogService.Instance.GetSeason(puzzle.SeasonID);
            // The season counts as finished only when the catalog holds at least Episode_count
            // episodes and every one is completed. If a season lists 10 episodes but only 8 are
            // cached, the next-episode panel shows. A puzzle that is unknown or has no SeasonID
            // also gets the next-episode panel.
            seasonCompleted = season != null && episodes.Count >= season.Episode_count && episodes.TrueForAll(episode => PuzzleStateService.IsCompleted(episode.ID));
        }
        if (seasonCompleted)
        {
            // Setting backPanelName to the panel's name makes it the target of back navigation.
            UIManagerScript.Instance.backPanelName = UIManagerScript.Instance.seasonCompletePanel.name;
            UIManagerScript.Instance.IsEnableSeasonCompletePanel = true;
        }
        else
        {
            UIManagerScript.Instance.backPanelName = UIManagerScript.Instance.nextEpisodePanel.name;
            UIManagerScript.Instance.IsEnableNextEpisodePanel = true;
        }
    }

    /// <summary>
    /// The play area's back button and Escape: save, leave the play area, show the panel the game
    /// was opened from.
    /// </summary>
    public void OnBackButtonClick()
    {
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        // The state is saved before leaving, so the last input survives.
        SaveGridPuzzleState();
        LeavePlayArea();
        fromPanel.SetActive(true);
    }

    /// <summary>
    /// The play area's hint button: the hint panel while unfinished, else the next episode, else
    /// home.
    /// </summary>
    public void OnHintButtonClick()
    {
        // Taps are ignored while hintButtonUI reports that it is loading.
        if (hintButtonUI.IsLoading)
        {
            return;
        }
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_buttonPress, 1f);
        if (!hintButtonUI.IsCompleted && hintButtonUI.allowHint)
        {
            UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.puzzle_hints, null);
            UIManagerScript.Instance.backPanelName = UIManagerScript.Instance.puzzleHintPanel.name;
            UIManagerScript.Instance.IsEnablePuzzleHintPanel = true;
        }
        else if (hintButtonUI.NextPuzzle != null)
        {
            // The episode is switched first, then the next puzzle loads into the still-active play
            // area with the same return panel.
            PuzzleCategoryManager.Instance.Episode = hintButtonUI.NextPuzzle.ID;
            GenerateGrid(hintButtonUI.NextPuzzle.ID, fromPanel);
        }
        else
        {
            // The home branch shows the start-up panel instead of reactivating fromPanel.
            LeavePlayArea();
            UIManagerScript.Instance.IsEnableStartUpPanel = true;
        }
    }

    /// <summary>
    /// Neither saves nor restores fromPanel; OnBackButtonClick does both around this call.
    /// </summary>
    void LeavePlayArea()
    {
        playArea.SetActive(false);
        OrientationManager.Instance.isPlayAreaOn = false;
        AudioManager.Instance.StartMenuMusicLoop(AudioManager.Instance.IsMusic);
    }
}

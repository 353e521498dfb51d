/*
 * Keeps the selected word and cell, sends key taps and hint tiles to the first empty editable cell
 * of that word, and recomputes the solved flags and sprites. Letters are tied to keys through each
 * word's placedWordCells map from cell to key. A placed letter therefore hides one matching key in
 * every word that crosses the cell. It reads the words from XmlParser and depends on
 * GameManagerScript having built their cells, keyboards and wordString; after each key tap it
 * calls SaveGridPuzzleState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Word selection, key taps and word checking on the grid GameManagerScript builds.
/// </summary>
public class GridInteraction : MonoBehaviour
{
    private static GridInteraction gridInteractionInstance;

    public Sprite greenSprite;
    public Sprite wordSelectedSprite;
    public Sprite wordCompleteSprite;
    public Sprite cellNormalSprite;
    public Text clueText;

    /// <summary>
    /// Both are set by OnSelectedQuation. The cell decides which cellSelectedImage is shown, and
    /// the word decides where keys and hints go.
    /// </summary>
    public Transform currentSelectedCell;
    public GridWord currentSelectedWord;

    public static GridInteraction Instance
    {
        get { return gridInteractionInstance; }
    }

    void Awake()
    {
        gridInteractionInstance = this;
    }

    /// <summary>
    /// Across (true) or down word through the cell; "-1" when there is none.
    /// </summary>
    public string GetWordIdFromCell(Transform cell, bool horizontal)
    {
        // Returns the first word in XML order that contains the cell and has the requested
        // orientation.
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            if (word.wordCells != null && word.wordCells.Contains(cell) && IsHorizontal(word) == horizontal)
            {
                return word.word_id;
            }
        }
        return "-1";
    }

    /// <summary>
    /// Selects the word: its clue, its cells marked and only its keyboard shown.
    /// </summary>
    public void OnSelectedQuation(string wordId, Transform cell)
    {
        GridWord word = GameManagerScript.Instance.GetWord(wordId);
        // An unknown id leaves the current selection as it was.
        if (word == null)
        {
            return;
        }
        currentSelectedWord = word;
        currentSelectedCell = cell;

        QuationClass clue = XmlParser.Instance.gridquations.Find(q => q.word_id == wordId);
        // For example, "3. " followed by the clue text; empty when the word has no clue.
        clueText.text = clue == null ? string.Empty : clue.number + ". " + clue.quation;

        foreach (GridWord gridWord in XmlParser.Instance.gridWords)
        {
            // A word's board is reached through the parent of its first key, so a word with no
            // keys keeps its board as it was.
            if (gridWord.keyBoardCells.Count > 0)
            {
                gridWord.keyBoardCells[0].transform.parent.gameObject.SetActive(gridWord == word);
            }
        }
        UpdateVisuals();
    }

    /// <summary>
    /// A key of the selected word fills the word's first empty editable cell.
    /// </summary>
    public void OnKeyboardKeyClick(InputKeyboardKey key)
    {
        GridWord word = currentSelectedWord;
        // Taps are ignored with no selection, on a solved word, or from a key on another word's
        // board.
        if (word == null || word.correctAndLocked || !word.keyBoardCells.Contains(key.gameObject))
        {
            return;
        }
        CellScript cell = GetHintCell();
        // With no empty editable cell the tap does nothing and the key stays visible.
        if (cell == null)
        {
            return;
        }
        PlaceLetter(cell, key.keyValue, key.gameObject, word);
        AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_place_tile, 1f);
        UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.puzzle_tile_placement, null);
        // The word check here plays the solved sound; the save that follows runs CheckWords again
        // silently.
        CheckWords(true);
        GameManagerScript.Instance.SaveGridPuzzleState();
    }

    /// <summary>
    /// The selected word's first empty editable cell, which a key or a one-tile hint fills; null when
    /// there is none.
    /// </summary>
    public CellScript GetHintCell()
    {
        if (currentSelectedWord == null || currentSelectedWord.correctAndLocked)
        {
            return null;
        }
        // Cells are scanned in word order, so letters fill from the word's start.
        foreach (Transform wordCell in currentSelectedWord.wordCells)
        {
            CellScript cell = wordCell.GetComponent<CellScript>();
            if (cell.CanEdit && cell.InputText.text == string.Empty)
            {
                return cell;
            }
        }
        return null;
    }

    public void PlaceHintTile(CellScript cell)
    {
        // A hint places the cell's solution and binds a free key with that letter, if there is
        // one. The caller is expected to pass a cell from GetHintCell, because the key search uses
        // the selected word.
        string letter = cell.SolutionText.text;
        PlaceLetter(cell, letter, FindFreeKey(currentSelectedWord, letter), currentSelectedWord);
        cell.isHintCell = true;
        CheckWords(true);
    }

    /// <summary>
    /// The selected word's extra keys still on its keyboard.
    /// </summary>
    public List<GameObject> GetRemovableExtraKeys()
    {
        List<GameObject> keys = new List<GameObject>();
        if (currentSelectedWord != null && !currentSelectedWord.correctAndLocked)
        {
            foreach (GameObject key in currentSelectedWord.randomgeneratedKeyboardKey)
            {
                // Keeps extras that are not bound to a cell. The null check also drops destroyed
                // keys, since Unity treats destroyed objects as equal to null.
                if (key != null && !currentSelectedWord.placedWordCells.ContainsValue(key))
                {
                    keys.Add(key);
                }
            }
        }
        return keys;
    }

    public void RemoveExtraKeys(int count)
    {
        List<GameObject> keys = GetRemovableExtraKeys();
        // Removes at most count keys; asking for 3 with 2 removable removes 2. Each key leaves
        // both lists before Destroy so later lookups cannot return it.
        for (int i = 0; i < count && keys.Count > 0; i++)
        {
            GameObject key = keys[Random.Range(0, keys.Count)];
            keys.Remove(key);
            currentSelectedWord.randomgeneratedKeyboardKey.Remove(key);
            currentSelectedWord.keyBoardCells.Remove(key);
            Destroy(key);
        }
    }

    /// <summary>
    /// Puts the letter in the cell, hides the key used, and binds a matching free key of every
    /// crossing word to the cell too.
    /// </summary>
    public void PlaceLetter(CellScript cell, string letter, GameObject key, GridWord word)
    {
        cell.InputText.text = letter;
        cell.isFilled = true;
        UseKey(word, cell.transform, key);
        // For example, placing "A" in a cell shared with a down word hides and binds that word's
        // first unbound "A" key. When it has none, FindFreeKey returns null and UseKey does
        // nothing. Words that already have a key bound to the cell are skipped.
        foreach (GridWord gridWord in XmlParser.Instance.gridWords)
        {
            if (gridWord != word && gridWord.wordCells.Contains(cell.transform) && !gridWord.placedWordCells.ContainsKey(cell.transform))
            {
                UseKey(gridWord, cell.transform, FindFreeKey(gridWord, letter));
            }
        }
    }

    /// <summary>
    /// Recomputes each word's filled and solved flags and its cells' flags, then the sprites; a word
    /// once solved stays locked.
    /// </summary>
    public void CheckWords(bool playSound)
    {
        bool solvedNow = false;
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            string letters = string.Empty;
            // Letters are joined in cell order, and one empty cell clears allLettersFilled.
            word.allLettersFilled = true;
            foreach (Transform wordCell in word.wordCells)
            {
                string text = wordCell.GetComponent<CellScript>().InputText.text;
                word.allLettersFilled &= text != string.Empty;
                letters += text;
            }
            // A locked word is not checked again and is never unlocked here.
            if (!word.correctAndLocked && word.allLettersFilled && string.Equals(letters, word.wordString, System.StringComparison.OrdinalIgnoreCase))
            {
                word.correctAndLocked = true;
                solvedNow = true;
            }
        }
        // Every cell's filled flag is cleared first, so a cell shared by two words ends up filled
        // when either word is. Cell locks are only ever set, never cleared.
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            foreach (Transform wordCell in word.wordCells)
            {
                wordCell.GetComponent<CellScript>().allLettersFilled = false;
            }
        }
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            foreach (Transform wordCell in word.wordCells)
            {
                CellScript cell = wordCell.GetComponent<CellScript>();
                cell.allLettersFilled |= word.allLettersFilled;
                cell.correctAndLocked |= word.correctAndLocked;
            }
        }
        // The sound plays only when a word became solved in this call and the caller asked for
        // sound.
        if (solvedNow && playSound)
        {
            AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_correct_word, 1f);
        }
        UpdateVisuals();
    }

    void UpdateVisuals()
    {
        foreach (GridWord word in XmlParser.Instance.gridWords)
        {
            foreach (Transform wordCell in word.wordCells)
            {
                CellScript cell = wordCell.GetComponent<CellScript>();
                cell.UpdateVisual(true);
                if (cell.cellSelectedImage != null)
                {
                    // Only the current cell shows its selection marker.
                    cell.cellSelectedImage.enabled = wordCell == currentSelectedCell;
                }
            }
        }
        if (currentSelectedWord == null)
        {
            return;
        }
        // A selected solved word shows white; otherwise its cells show the selection, except locked
        // ones, which stay green.
        foreach (Transform wordCell in currentSelectedWord.wordCells)
        {
            CellScript cell = wordCell.GetComponent<CellScript>();
            if (currentSelectedWord.correctAndLocked)
            {
                cell.UpdateVisual(true, true);
            }
            else if (!cell.correctAndLocked)
            {
                cell.cellImage.sprite = wordSelectedSprite;
            }
        }
    }

    void UseKey(GridWord word, Transform cell, GameObject key)
    {
        if (key == null)
        {
            return;
        }
        key.SetActive(false);
        key.GetComponent<InputKeyboardKey>().isDisable = true;
        // The indexer replaces any key already bound to this cell in this word.
        word.placedWordCells[cell] = key;
    }

    GameObject FindFreeKey(GridWord word, string letter)
    {
        // Returns the first key in board order whose value equals the letter exactly and that is
        // not bound to any cell.
        return word.keyBoardCells.Find(key => !word.placedWordCells.ContainsValue(key) && key.GetComponent<InputKeyboardKey>().keyValue == letter);
    }

    /// <summary>
    /// An across word spans columns.
    /// </summary>
    static bool IsHorizontal(GridWord word)
    {
        // A word that keeps one column, including a single cell, counts as down.
        return word.start_coordinates.col != word.end_coordinates.col;
    }
}

/*
 * Handles one crossword grid cell: a tap either clears the letter the player placed in it or
 * selects the cell's word through GridInteraction, and UpdateVisual picks the cell's background
 * sprite from its flags. Clearing a letter also hands the keyboard key used for it back to the
 * keyboard by removing the cell from every XmlParser grid word's placedWordCells map, then saves
 * the puzzle state. Words are looked up by id from GridInteraction.GetWordIdFromCell, where true
 * asks for the horizontal word, false for the other one, and "-1" means none.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class CellScript : MonoBehaviour {

    public Text         SolutionText;
    public Text         UpperText;
    public Text         InputText;
    public IntVectore2  coordinates;
    public Image        cellImage;
    public Image        cellSelectedImage;

    public bool isFilled;
    public bool isHintCell;
    public bool correctAndLocked;
    public bool allLettersFilled;

    public bool dontUpdateVisual;

	public bool isWordCompletedSpriteAssigned;

    public bool CanEdit
    {
        get { return !this.isHintCell && !this.correctAndLocked; }
    }

    public void OnselectedCell()
    {
        CellScript currentSelectedCell = this.transform.GetComponent<CellScript>();
        string selectedCellWordHorizotalKey = GridInteraction.Instance.GetWordIdFromCell(this.transform, true);
        GridWord selectedCellWordHorizotal = GameManagerScript.Instance.GetWord(selectedCellWordHorizotalKey);
        bool isSelectedCellWordhorizotalFilled = selectedCellWordHorizotal != null && selectedCellWordHorizotal.correctAndLocked;

        if (currentSelectedCell == null)
        {
            return;
        }

        // Locked or hint cells react to taps only when their horizontal word is already correct
        // and locked; otherwise the tap is ignored entirely.
        if (currentSelectedCell.correctAndLocked || currentSelectedCell.isHintCell)
        {
            if (!isSelectedCellWordhorizotalFilled) {
                return;
            }
        }

        // Get Hrizotal Word from current selected cell
        if (selectedCellWordHorizotalKey == GridInteraction.Instance.currentSelectedWord.word_id && !isSelectedCellWordhorizotalFilled && InputText.text != string.Empty && !this.isHintCell)
        {
            // Reached only when the tapped cell belongs to the currently selected horizontal word,
            // that word isn't locked, the cell holds a letter and isn't a hint; a tap on another
            // word's cell only selects it.
            AudioManager.Instance.PlayAudioClip(AUDIO_CLIP_NAMES.audio_remove_tile, 1.00f);
            this.InputText.text = string.Empty;
            this.isFilled = false;
            this.DisableRelatedKeyBoardKeysFromAllWords(this.transform);
            UnityAnalyticManagerScript.Instance.SetAnalyticCustomEvent(ANALYTIC_EVENT_NAMES.puzzle_tile_remove, null);

            GameManagerScript.Instance.SaveGridPuzzleState();
        }

		// selecte cell:
        if (GridInteraction.Instance.currentSelectedCell == this.transform)
        {
            // Tapping the already selected cell again picks its non-horizontal word if it has one,
            // else reselects its horizontal word.
            if (GridInteraction.Instance.GetWordIdFromCell(this.transform, false) != "-1")
            {
                GridInteraction.Instance.currentSelectedCell = this.transform;
				GridInteraction.Instance.OnSelectedQuation (GridInteraction.Instance.GetWordIdFromCell (this.transform, false), this.transform);                            
            }
            else
            {
                GridInteraction.Instance.OnSelectedQuation(GridInteraction.Instance.GetWordIdFromCell(this.transform, true), this.transform);
            }
        }
        else if (GridInteraction.Instance.GetWordIdFromCell(this.transform, true) != "-1")
        {
            GridInteraction.Instance.currentSelectedCell = this.transform;
            GridInteraction.Instance.OnSelectedQuation(GridInteraction.Instance.GetWordIdFromCell(this.transform, true), this.transform);
        }


    }
		
    /// <summary>
    /// Updates the cell's white/gray/green background visual, based on its current state.
    /// </summary>
    /// <param name="forceUpdate">=true means visual is updated, even if dontUpdateVisual is true.</param>
    /// <param name="wordCorrectAndSelected">=true means cell is part of a word that has the correct answer, and that word is selected.</param>
    public void UpdateVisual(bool forceUpdate = false, bool wordCorrectAndSelected = false)
    {
        if (this.cellImage == null)
        {
            ConsoleLog.LogError("CellScript.UpdateVisual, Missing cellImage");
            return;
        }

        if (this.dontUpdateVisual && !forceUpdate) {
            return;
        }

        // Clearing the sprite lets SetWhite and SetGray replace a wordSelectedSprite they would
        // otherwise leave in place.
        if (forceUpdate)
        {
            this.cellImage.sprite = null;
        }

        // A locked cell goes green only when its word is not the selected one; with
        // wordCorrectAndSelected true it falls through to white like filled and hint cells.
        if (this.correctAndLocked && !wordCorrectAndSelected)
        {
            // this cell was completed, but its word is not selected:
            this.SetGreen();

        }
        else if (this.allLettersFilled || this.isHintCell || wordCorrectAndSelected)
        {
            // all is green, and I'm just a part of the word:
            this.SetWhite();
        }
        else
        {
            // I'm empty:
            this.SetGray();
        }

    }

    private void SetGreen()
    {
        this.cellImage.sprite = GridInteraction.Instance.greenSprite;

    }

    private void SetWhite()
    {
		if (this.cellImage.sprite != GridInteraction.Instance.wordSelectedSprite) {
			this.cellImage.sprite = GridInteraction.Instance.wordCompleteSprite;
		}

    }

    private void SetGray()
    {
		if (this.cellImage.sprite != GridInteraction.Instance.wordSelectedSprite) {
			this.cellImage.sprite = GridInteraction.Instance.cellNormalSprite;
		}

    }

    /// <summary>
    /// Pass in a cell and disable all the related keys for all words assocated with this cell
    /// </summary>
    private void DisableRelatedKeyBoardKeysFromAllWords(Transform cell)
    {
        for (int i = 0; i < XmlParser.Instance.gridWords.Count; i++)
        {
            // placedWordCells maps a filled cell to the keyboard key that supplied its letter, so
            // in each word sharing the cell the key is reactivated and re-enabled, then the
            // mapping dropped.
            if (XmlParser.Instance.gridWords[i].placedWordCells.ContainsKey(cell))
            {
                XmlParser.Instance.gridWords[i].placedWordCells[cell].SetActive(true);
                XmlParser.Instance.gridWords[i].placedWordCells[cell].GetComponent<InputKeyboardKey>().isDisable = false;
                XmlParser.Instance.gridWords[i].placedWordCells.Remove(cell);
            }
        }
    }
}

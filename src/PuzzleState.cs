/*
 * Holds a player's saved progress on one puzzle: the cell letters typed or hinted, per-word
 * keyboard data, hint use counts and a progress value. Cells are keyed by grid position and words
 * by ID, and the CreateOrUpdate methods keep one entry per key by updating in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
[Serializable]
public class PuzzleState {
	public string puzzleId;
	public int hintOneLetterUseCount = 0;
	public int hintThreeLettersUseCount = 0;
	public bool completionAnalyticSent = false;

	[SerializeField]
	float progress = 0f;

	public List<PuzzleCellState> cells = new List<PuzzleCellState>();
	public List<PuzzleWordState> words = new List<PuzzleWordState>();

	/// <summary>
	/// Reports 0 while no cells exist, even if a stored value is set. For example, stored progress
	/// 100 with an empty cell list reads as 0.
	/// </summary>
	public float Progress => (cells == null || words == null || cells.Count == 0) ? 0f : progress;
	public bool IsCompleted {
		get {
			string key = "EpisodeCompleted_" + puzzleId;
			// A puzzle counts as completed if progress reaches 100, or if a separate PlayerPrefs
			// flag for its ID is set, so completion can hold even when progress reads 0.
			return Progress >= 100f || PlayerPrefsX.GetBool(key, false);
		}
	}

	public void SetProgress(float progress) {
		this.progress = progress;
	}

	public PuzzleCellState GetCell(int x, int y) {
		return cells.Find(cell => cell.x == x && cell.y == y);
	}

	/// <summary>
	/// A cell is matched by (x, y) only, so writing a cell shared by two words overwrites its
	/// wordId with the latest caller's.
	/// </summary>
	public PuzzleCellState CreateOrUpdateCell(int x, int y, string wordId, string value, bool isHinted) {
		PuzzleCellState cell = GetCell(x, y);
		if (cell == null) {
			cell = new PuzzleCellState();
			cell.x = x;
			cell.y = y;
			cells.Add(cell);
		}
		cell.wordId = wordId;
		cell.value = value;
		cell.isHinted = isHinted;
		return cell;
	}

	public PuzzleWordState GetWord(string wordId) {
		return words.Find(wordItem => wordItem.wordId == wordId);
	}

	/// <summary>
	/// Replaces the word string and key array reference on each call, and never appends a second
	/// entry for the same word ID.
	/// </summary>
	public PuzzleWordState CreateOrUpdateWord(string wordId, string wordString, string[] keyboardKeys) {
		PuzzleWordState word = GetWord(wordId);
		if (word == null) {
			word = new PuzzleWordState();
			word.wordId = wordId;
			words.Add(word);
		}
		word.word = wordString;
		word.keyboardKeys = keyboardKeys;
		return word;
	}
}

[Serializable]
public class PuzzleCellState {
	public string wordId;
	public int x;
	public int y;
	public string value;
	public bool isHinted;
}

[Serializable]
public class PuzzleWordState {
	public string wordId;
	public string word;
	public string[] keyboardKeys;
}

/*
 * Checks that buttons are pressed in the order spelled by Solution. Each PuzzleButton reports its
 * letter through ButtonPushed, and the matching buttons are appended to pushedButtons. Solved
 * compares that list with Solution. On success the event fires and every button stays selected;
 * otherwise the list is cleared and every button is released.
 */
using UnityEngine;
using System.Collections.Generic;

public class Puzzle : MonoBehaviour {
	public EventPlay success;
	public EventPlay failure;
	public PuzzleButton[] puzzleButtons;
	public string Solution = "mot";
	List<PuzzleButton> pushedButtons = new List<PuzzleButton>();

	public void ButtonPushed(char letter) {
		foreach(PuzzleButton btn in puzzleButtons) {
			if (btn.Letter == letter) {
				// Every button carrying the letter is appended, so two buttons with the same
				// letter add two entries.
				pushedButtons.Add(btn);
			}
		}
		if(Solved()) {
			Unlock();
			return;
		}

		// Once as many entries as buttons exist without a solution, the puzzle resets.
		if(pushedButtons.Count >= puzzleButtons.Length) {
			ResetPuzzle();
		}
	}

	void ResetPuzzle() {
		foreach(PuzzleButton btn in puzzleButtons) {
			btn.Reset();
		}
		pushedButtons.Clear();
	}

	bool Solved() {
		if (pushedButtons.Count < Solution.Length) return false;
		char[] solutionArray = Solution.ToCharArray();
		bool solved = true;
		// Only the first Solution.Length entries are compared. With "mot", the presses m, o, t
		// solve the puzzle, while o, m, t do not.
		for(int i = 0; i < pushedButtons.Count; i++) {
			if(i < Solution.Length) {
				solved = (pushedButtons[i].Letter == solutionArray[i]) ? solved : false;
			}
		}
		return solved;
	}

	void Unlock() {
		success.TriggerEvent();
		foreach(PuzzleButton btn in puzzleButtons) {
			btn.Selected(true);
		}
	}
}

/*
 * Holds no state, and its Start and Update bodies are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {
	public static void Start() {
	}

	void Update () {
	}
}

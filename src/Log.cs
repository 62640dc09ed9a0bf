/*
 * Writes Unity log lines wrapped in green or white rich-text colour tags.
 */
using UnityEngine;

public class Log {
	public static void Green(string text) {
		Debug.Log ("<color=green>" + text + "</color>");
	}

	public static void White(string text) {
		Debug.Log ("<color=white>" + text + "</color>");
	}
}

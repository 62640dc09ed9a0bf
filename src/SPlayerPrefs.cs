/*
 * Keeps every value through SecurePlayerPrefs as text, so each typed getter converts on read and
 * passes its default through the same conversion when the key is missing; arrays round-trip only
 * with JSON written by the matching setters.
 */
using System.Collections.Generic;
using System.Text.Json;
using SecPlayerPrefs;

// Typed prefs over SecurePlayerPrefs: bools as "1"/"0", ints as text, arrays as JSON.
public class SPlayerPrefs {
	public static bool HasKey(string key) {
		return SecurePlayerPrefs.HasKey (key);
	}

	public static void DeleteKey(string key) {
		SecurePlayerPrefs.DeleteKey (key);
	}

	public static void DeleteAll() {
		SecurePlayerPrefs.DeleteAll ();
	}

	public static bool GetBool(string key, bool defaultValue) {
		// Any text other than "1" reads as false: a key set by SetInt(key, 2) reads false.
		return SecurePlayerPrefs.GetString (key, defaultValue ? "1" : "0") == "1";
	}

	public static void SetBool(string key, bool value) {
		SecurePlayerPrefs.SetString (key, value ? "1" : "0");
	}

	public static int GetInt(string key, int defaultValue = 0) {
		// int.Parse throws FormatException when the stored text is not an integer, such as "abc"
		// written by SetString.
		return int.Parse (SecurePlayerPrefs.GetString (key, defaultValue.ToString ()));
	}

	public static void SetInt(string key, int value) {
		SecurePlayerPrefs.SetString (key, value.ToString ());
	}

	public static string GetString(string key, string defaultValue) {
		return SecurePlayerPrefs.GetString (key, defaultValue);
	}

	public static void SetString(string key, string value) {
		SecurePlayerPrefs.SetString (key, value);
	}

	public static string[] GetStringArray(string key, string defaultValue) {
		// A missing key gives a one-element array holding defaultValue; GetStringArrayEasy gives
		// an empty array instead.
		if (!HasKey (key)) {
			return new string[]{ defaultValue };
		}
		return JsonSerializer.Deserialize<string[]> (SecurePlayerPrefs.GetString (key, null));
	}

	public static void SetStringArray(string key, string[] value) {
		SecurePlayerPrefs.SetString (key, JsonSerializer.Serialize (value));
	}

	public static string[] GetStringArrayEasy(string key) {
		return JsonSerializer.Deserialize<string[]> (SecurePlayerPrefs.GetString (key, "[]"));
	}

	public static void SetStringArrayEasy(string key, string[] value) {
		SetStringArray (key, value);
	}

	public static List<List<int>> GetListIntArray(string key, string defaultValue) {
		string s = SecurePlayerPrefs.GetString (key, defaultValue);
		// A missing key with a null or empty default gives an empty list instead of a parse error.
		return string.IsNullOrEmpty (s) ? new List<List<int>> () : JsonSerializer.Deserialize<List<List<int>>> (s);
	}

	public static void SetListIntArray(string key, List<List<int>> value) {
		SecurePlayerPrefs.SetString (key, JsonSerializer.Serialize (value));
	}
}

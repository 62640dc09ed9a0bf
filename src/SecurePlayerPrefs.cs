/*
 * Stores each value under PREFIX plus its key as Base64 of its UTF-8 bytes, and appends every
 * newly stored key to a newline-separated list under KEY_LIST.
 */
using System;
using System.Text;
using UnityEngine;

namespace SecPlayerPrefs {
	// Values kept in PlayerPrefs under a prefix, Base64-encoded; the list of keys is kept too, so DeleteAll wipes only these.
	public class SecurePlayerPrefs {
		private const string PREFIX = "sec_";
		private const string KEY_LIST = "sec__keys";

		public static bool HasKey(string key) {
			return PlayerPrefs.HasKey (PREFIX + key);
		}

		public static string GetString(string key, string defaultValue) {
			if (!HasKey (key)) {
				return defaultValue;
			}
			// A prefixed value not written here and not valid Base64 makes FromBase64String throw
			// FormatException.
			return Encoding.UTF8.GetString (Convert.FromBase64String (PlayerPrefs.GetString (PREFIX + key)));
		}

		public static void SetString(string key, string value) {
			// The list grows only on a key's first store, so repeated sets add no entries.
			if (!HasKey (key)) {
				PlayerPrefs.SetString (KEY_LIST, PlayerPrefs.GetString (KEY_LIST, "") + key + "\n");
			}
			PlayerPrefs.SetString (PREFIX + key, Convert.ToBase64String (Encoding.UTF8.GetBytes (value)));
		}

		public static void DeleteKey(string key) {
			PlayerPrefs.DeleteKey (PREFIX + key);
		}

		public static void DeleteAll() {
			foreach (string key in PlayerPrefs.GetString (KEY_LIST, "").Split ('\n')) {
				PlayerPrefs.DeleteKey (PREFIX + key);
			}
			PlayerPrefs.DeleteKey (KEY_LIST);
		}
	}
}

using System;
using System.Reflection;

// Remote settings with no server: each value is DefaultSettings' public static field of that name.
public class RSettings {
	private static object Value(string key) {
		return typeof(DefaultSettings).GetField (key, BindingFlags.Public | BindingFlags.Static).GetValue (null);
	}

	public static string GetString(string key) {
		return (string)Value (key);
	}

	public static long GetInt(string key) {
		return Convert.ToInt64 (Value (key));
	}

	public static int[] GetIntArray(string key) {
		return (int[])Value (key);
	}
}

/*
 * Keeps each timer in SPlayerPrefs under "tm_" plus the key, as a string of unix seconds.
 * ResetTimeStampForKey writes now plus an offset, and the read methods compare that stamp with the
 * current UTC second. UpdateNow only raises OnTimeManagerUpdated with this manager as the sender.
 */
using System;
using UnityEngine;

namespace ELBELIA.TimeManagerSingleton {
	// Timers kept in prefs as unix seconds (UTC): a key holds a time stamp.
	public class TimeManager : Singleton<TimeManager> {
		private const string PREFIX = "tm_";

		public event Action<MonoBehaviour> OnTimeManagerUpdated;

		private long Now() {
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		public void UpdateNow() {
			if (OnTimeManagerUpdated != null) {
				OnTimeManagerUpdated(this);
			}
		}

		private long Stamp(string key) {
			// A missing key reads as 0, so ElapsedTimeForKey then returns the whole current unix
			// time.
			return long.Parse(SPlayerPrefs.GetString(PREFIX + key, "0"));
		}

		public void ResetTimeStampForKey(string key, int seconds) {
			SPlayerPrefs.SetString(PREFIX + key, (Now() + seconds).ToString());
		}

		public int FireTimeWithTimeInterval(int interval, string key) {
			// Seconds left until stamp + interval, negative once passed; for example stamp 1000,
			// interval 60 and now 1030 give 30.
			return (int)(Stamp(key) + interval - Now());
		}

		public int ElapsedTimeForKey(string key) {
			return (int)(Now() - Stamp(key));
		}

		public bool HasKey(string key) {
			return SPlayerPrefs.HasKey(PREFIX + key);
		}

		public void RemoveKey(string key) {
			SPlayerPrefs.DeleteKey(PREFIX + key);
		}
	}
}

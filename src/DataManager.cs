/*
 * Keeps one persistent Unity object that holds the game's saved state and connects it to ads,
 * in-app purchases, a time manager, cloud storage, Game Center, local notifications and sharing.
 * Almost every property reads and writes SPlayerPrefs directly, so values survive restarts, and a
 * few setters raise static events for listeners. Init creates the object, subscribes to the other
 * managers' events and loads or seeds the saved data. The subscription check runs only after both
 * the time manager and the in-app store have reported ready. Timed features such as the free gift
 * and the four-slot special offer keep their timestamps in the time manager and are checked from
 * its ready callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;
using VoxelBusters.NativePlugins;

/// <summary>
/// The singleton is reached through the static instance property, and its data lives in
/// SPlayerPrefs rather than in fields. Because of that, several objects of this type would still
/// share the same saved values.
/// </summary>
public class DataManager : MonoBehaviour {
		private static object _lock = new object (); // Locking for multithreading
		private static DataManager _instance;
		
		/// <summary>
		/// Signature shared by the parameterless static events below. Each one is invoked only
		/// after a null check, so having no subscribers is allowed.
		/// </summary>
		public delegate void DataManagerAction();

		public static event DataManagerAction OnCoinsChanged;
		public static event DataManagerAction OnSoundMuteChanged;
		public static event DataManagerAction OnNotifyMuteChanged;
		public static event DataManagerAction OnBestScoreChanged;
		public static event DataManagerAction OnGameFocus;
		public static event DataManagerAction OnSubscriptionChecked;

		public static event System.Action<bool> OnMusicMute;

		/// <summary>
		/// Raised by CheckAndOpenMembershipNode when the run counter reaches a multiple of three;
		/// whoever subscribes is expected to show the membership screen.
		/// </summary>
		public static Action MembershipNodeRequest;

		/// <summary>
		/// Storage keys for SPlayerPrefs. Changing a value makes the game lose track of data
		/// already saved under the old key, and two properties that share a key overwrite each
		/// other.
		/// </summary>
		private const string KEY_TERMS_AND_PRIVACY_ACCEPTED = "ktapa";
		private const string KEY_GAME_FIRST_RUN = "kgfr";
		private const string KEY_GAME_CUR_COINS = "kgcc";
		private const string KEY_GAME_CUR_SCORE = "kgcs";
		private const string KEY_GAME_CUR_SKIN = "kgcsk";
		private const string KEY_GAME_CUR_GUN = "kgcgu";
		private const string KEY_GAME_BEST_SCORE = "kgbs";
		private const string KEY_GAME_LEVEL_STARS = "kgls";
		private const string KEY_GAME_LEVEL_COINS = "kglc";
		private const string KEY_GAME_MEMBER_COINS = "kgmc";
		private const string KEY_GAME_SHOW_TUTOR = "kgst";
		private const string KEY_GAME_TUTOR_COMPLETED = "kgtc";
		private const string KEY_NON_GAME_OFFER_INDEX = "kngoi";
		private const string KEY_NON_GAME_ALL_GUNS = "kngag";
		private const string KEY_NON_GAME_ALL_LVLS = "kngal";
		private const string KEY_NON_GAME_LOOTBOX_FREE = "knglf";
		private const string KEY_NON_GAME_FREE_GIFT_AMMOUNT = "kngfga";
		private const string KEY_NON_GAME_VIDEO_REWARD_AMMOUNT = "kngvra";
		private const string KEY_NON_GAME_COINS_AMMOUNT = "kngga";
		private const string KEY_NON_GAME_CONTINUE_COST = "kngcos";
		private const string KEY_NON_GAME_OFFER_ARRAY = "kngoa";
		private const string KEY_NON_GAME_USER_PAYING = "kngup";
		private const string KEY_NON_GAME_NOADS_BOUGHT = "kngnb";
		private const string KEY_NON_GAME_FBID_ID = "kngfi";
		private const string KEY_NON_GAME_GC_ID = "knggi";
		private const string KEY_NON_GAME_FIRST_LOOTBOX = "kngfl";
		private const string KEY_GAME_FIRST_LOOTBOX = "kgfl";
		private const string KEY_NON_GAME_LOOTBOX_TIME = "knglt";
		private const string KEY_NON_GAME_CUR_LEVEL = "kngcl";
		private const string KEY_RUN_COUNT = "krc";
		private const string KEY_NON_GAME_SUBSCRIPTION_ACTIVE = "kngsa";
		private const string KEY_NON_GAME_SUBSCRIPTION_WEEK_USED = "kngswu";
		private const string KEY_NON_GAME_SUBSCRIPTION_EXPIRATION_TIME = "kngset";
		private const string KEY_NON_GAME_CHEST_STARS = "kngcs";
		private const string KEY_NON_GAME_CHEST_STARS_COUNT = "kngcsc";
		private const string KEY_NON_GAME_CHEST_FREE_COUNT = "kngcfc";
		private const string KEY_NON_GAME_ALL_GUN_SKINS = "kngags";
		private const string KEY_NON_GAME_ALL_GUN_SKINS_NOTIF = "kngagsn";
		private const string KEY_NON_GAME_GUN_SKIN_1 = "knggs1";
		private const string KEY_NON_GAME_GUN_SKIN_2 = "knggs2";
		private const string KEY_NON_GAME_GUN_SKIN_3 = "knggs3";
		private const string KEY_NON_GAME_GUN_SKIN_4 = "knggs4";
		private const string KEY_NON_GAME_GUN_SKIN_5 = "knggs5";
		private const string KEY_NON_GAME_GUN_SKIN_6 = "knggs6";
		private const string KEY_NON_GAME_GUN_SKIN_7 = "knggs7";
		private const string KEY_NON_GAME_GUN_SKIN_8 = "knggs8";
		private const string KEY_NON_GAME_GUN_SKIN_9 = "knggs9";
		private const string KEY_NON_GAME_GUN_SKIN_10 = "knggs10";
		private const string KEY_NON_GAME_GUN_SKIN_11 = "knggs11";
		private const string KEY_NON_GAME_GUN_SKIN_12 = "knggs12";
		private const string KEY_NON_GAME_VIBRO_MUTE = "kngvm";
		private const string KEY_NON_GAME_SOUND_MUTE = "kngsm";
		private const string KEY_NON_GAME_MUSIC_MUTE = "kngmm";
		private const string KEY_NON_GAME_NOTIFY_MUTE = "kngnm";

		public enum ScreenState {
				Undefined,
				Menu,
				Window,
				WindowPopup
		}
		
		/// <summary>
		/// Checks for null outside the lock and returns whatever Init produces inside it. Init
		/// checks for null again, so a second caller that waited on the lock gets the existing
		/// object instead of a new one.
		/// </summary>
		public static DataManager instance {
				get {
						if (_instance == null) {
								lock (_lock) {
										return Init ();
								}
						}
						
						return _instance;
				}
		}
		/// <summary>
		/// Plain fields below hold state for the current session only and are not saved. Other
		/// scripts set and read them.
		/// </summary>
		public ScreenState screenState;
        public bool popupOpened;
		public bool reviveOpened;
		public bool firstRun = false;
		public bool gameWin = false;
		public bool firstSession = true;

		public int trySkinIndex = 0;
		/// <summary>
		/// Upper bound for the loops that grant or revoke skin 5 on each gun. Guns 0 to 15 are
		/// covered while it stays 16.
		/// </summary>
		public int gunsInGame = 16;

		public int tempGunOpen = -1;
		
		public float gameMusicSeconds;
		public int curSessionGame;
		public float timeToOfferEnd;
		public bool toHomeFromGame;
		public int curArenaIndex;
		public bool curShowShopNotif;
		public bool curArenaTheSame;
		public int sessionLevels;
		public int playsForAds;
		public bool showCrossAfterTutor;
		public bool firstTimeRun;
		/// <summary>
		/// Declared here but not read or written anywhere in this class.
		/// </summary>
		private bool subscriptionChecked;
		public bool membershipOnScreen;
		public bool canLoadStart;

		/// <summary>
		/// Null until UpdateEventSystem is called, and TouchesEnabled depends on it.
		/// </summary>
		private EventSystem curEventSystem;

        /// <summary>
        /// Looks first for a DataManager already in the scene. Only when none exists does it create
        /// a new GameObject, mark it to survive scene loads, subscribe to events through Initialize
        /// and load data through UpdateData. An instance found in the scene is returned without
        /// those steps.
        /// </summary>
        public static DataManager Init() {
				if (_instance == null) {
						_instance = (DataManager)FindObjectOfType (typeof(DataManager));
						if (_instance == null) {
								GameObject obj = new GameObject ();
								_instance = obj.AddComponent<DataManager> ();
								obj.name = typeof(DataManager).ToString ();
								DontDestroyOnLoad (obj);
								_instance.Initialize ();
								_instance.UpdateData ();
						}
				}
				return _instance;
		}

		

	/// <summary>
	/// Wires every outside event this class reacts to. Because it runs once, from Init, for a newly
	/// created instance, each handler is subscribed a single time. OnTimeManagerReady and
	/// OnIAPPReady may arrive in either order, and each sets its own ready flag before calling
	/// CheckSubscription.
	/// </summary>
	public void Initialize() {
			ELBELIA.HMSingleton<ELBELIA.AdsManager>.Instance.Initialize ();

			Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.OnTimeManagerUpdated += OnTimeManagerReady;

			ELBELIA.AdsManager.OnFullscreenStarted += OnFullscreenStarted;
			ELBELIA.AdsManager.OnFullscreenFinished += OnFullscreenFinished;

			InAppManager.OnNeedToHideScreen += HideBanner;
			InAppManager.OnNeedToUnHideScreen += ShowBanner;

			InAppManager.OnBoughtAds += HideBanner;
			InAppManager.OnBoughtSubscr += OnBoughtSubscr;

			NPBinding.CloudServices.Initialise();
			CloudServices.KeyValueStoreDidInitialiseEvent += OnKeyValueStoreInitialised;
			CloudServices.KeyValueStoreDidSynchroniseEvent += OnKeyValueStoreDidSynchronise;

			InAppManager.OnInAppReady += OnIAPPReady;
	}

	/// <summary>
	/// Only logs the result of the cloud key-value store starting up; no state changes.
	/// </summary>
	private void OnKeyValueStoreInitialised(bool _success) {
			if (_success) {
					Debug.Log("Successfully Initialised in-memory keys and values.");
			} else {
					Debug.Log("Failed to Initialised in-memory keys and values.");
			}
	}

	/// <summary>
	/// Only logs the result of a cloud synchronisation.
	/// </summary>
	private void OnKeyValueStoreDidSynchronise(bool _success) {
			if (_success) {
					Debug.Log("Successfully synchronised in-memory keys and values.");
			} else {
					Debug.Log("Failed to synchronise in-memory keys and values.");
			}
	}

	/// <summary>
	/// Runs on a new subscription purchase. It hides ads, marks the user as paying, adds one daily
	/// bonus to the coins at once and sets skin 5 on every gun to 1. It then resets the
	/// subscription-check timestamp with the seconds left until local midnight, so
	/// CheckSubscription measures later bonus days from that reset.
	/// </summary>
	private void OnBoughtSubscr() {
			HideBanner ();
			userPaying = true;
			curCoins += DefaultSettings.SubscriptionDailyBonus;
			for (int i = 0; i < gunsInGame; i++) {
					SetGunSkin (i, 5, 1);
			}
			Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_CHECK_SUBSCRIPTION_LAST_TIME, SecondsToMidnight ());
	}
		
	/// <summary>
	/// The order matters: saved variables are loaded or seeded first, the time manager is refreshed
	/// next, and Game Center sign-in starts last. gameWin is then set to true.
	/// </summary>
	public void UpdateData() {
			UpdateDMVars();
			
			Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.UpdateNow ();

			RunGameCenter ();
			gameWin = true;
	}
	
	/// <summary>
	/// Seeds defaults when the first-run flag is missing. It also does so when the flag is set but
	/// the coin key is gone, for example after the prefs were partly wiped, so coins and the
	/// starting skin are never left undefined.
	/// </summary>
	void UpdateDMVars() {
			firstRun = SPlayerPrefs.GetBool (KEY_GAME_FIRST_RUN, false);
			if (!firstRun) {
					FirstRun ();
			} else if (!DMHasKey (KEY_GAME_CUR_COINS)) {
					FirstRun ();
			}
	}
		
	/// <summary>
	/// On a fresh install curGun and curSkin both read their default 0, so SetGunSkin writes 1
	/// under the key for gun 0, skin 0. vibroMute starts true on devices where TapticManager
	/// reports no support.
	/// </summary>
	void FirstRun() {
			firstTimeRun = true;
			curCoins = 0;
			showTutor = true;
			firstLootbox = true;
			SetGunSkin (curGun, curSkin, 1);
			SPlayerPrefs.SetBool (KEY_GAME_FIRST_RUN, true);
			vibroMute = !TapticManager.IsSupport ();
	}

	/// <summary>
	/// Reads false until it has been saved once.
	/// </summary>
	public bool TermsAndPrivacyAccepted {
			get {
					return SPlayerPrefs.GetBool (KEY_TERMS_AND_PRIVACY_ACCEPTED, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_TERMS_AND_PRIVACY_ACCEPTED, value);
			}
	}

	/// <summary>
	/// Calls DataManagerClean, which erases every saved value in both pref stores.
	/// </summary>
	void TestMethodForDebug() {
			DataManagerClean();
	}
		
		/// <summary>
		/// Runs when the time manager reports ready. The flag must be set before CheckSubscription,
		/// because that method returns early unless both TMReady and IAPPReady are true.
		/// </summary>
		private void OnTimeManagerReady(MonoBehaviour timeManager) {
				Log.Green ("OnTimeManagerReady");
				TMReady = true;

				CheckGiftFree ();
				CheckSpecialOffer ();
				CheckSubscription ();
		}

		/// <summary>
		/// Counterpart of OnTimeManagerReady for the in-app store. Whichever of the two callbacks
		/// comes second is the one that actually runs the subscription check.
		/// </summary>
		private void OnIAPPReady() {
				IAPPReady = true;
				CheckSubscription ();
		}

		private bool TMReady = false;
		private bool IAPPReady = false;

		/// <summary>
		/// Does nothing when no free-gift timestamp is stored. Once the computed fire time reaches
		/// zero or less, it removes the key so the check cannot fire again and stores giftFree = 1.
		/// </summary>
		private void CheckGiftFree() {
				if (Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.HasKey (DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME)) {
						int timeFire = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.giftFreeTime, DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME);
						if (timeFire <= 0) {
							Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.RemoveKey (DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME);
							giftFree = 1;
						}
				}
		}
		
		/// <summary>
		/// Unity calls this when the app gains or loses focus. Losing focus schedules local
		/// notifications. Gaining it cancels them and may raise the membership request.
		/// </summary>
		void OnApplicationFocus(bool hasFocus) {
			if (!hasFocus) {
				SetLocalNotifications ();
			} else {
					RemoveLocalNotifications ();

					CheckAndOpenMembershipNode ();
			}
		}

		/// <summary>
		/// Every check ends the method early, including an active subscription, a paying user and a
		/// pending tutorial, and in those cases runCount does not change. runCount starts at 1, so
		/// the first three increments give 2, 3 and 4, and the request fires at 3. After that it
		/// fires at 6, 9 and so on.
		/// </summary>
		public void CheckAndOpenMembershipNode() {
				if (membershipOnScreen) {
						return;
				}

				if (reviveOpened) {
						return;
				}

				if (subscriptionActive || userPaying) {
						return;
				}

				bool isTutorShown = showTutor;
				if (isTutorShown) {
						return;
				}
			
				runCount++;
				if (runCount > 1 && runCount % 3 == 0) {
					if (MembershipNodeRequest != null) {
							MembershipNodeRequest ();
					}
				}
		}
		
		/// <summary>
		/// Needs both ready flags. CheckSubscriptionValidity is called before subscriptionActive is
		/// read. While the subscription is active, it grants skin 5 on every gun. Otherwise it sets
		/// those entries to 0 and clears userPaying.
		/// </summary>
		public void CheckSubscription () {
				if (!TMReady || !IAPPReady) {
						return;
				}
				InAppManager.instance.CheckSubscriptionValidity (false);
				if (subscriptionActive) {
						HideBanner ();
						// A missing timestamp is created first, with the seconds left until
						// midnight, so the elapsed-time read below always has a key.
						if (!Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.HasKey (DefaultSettings.KEY_NONGAME_CHECK_SUBSCRIPTION_LAST_TIME)) {
								Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_CHECK_SUBSCRIPTION_LAST_TIME, SecondsToMidnight ());
						}
						int timePassed = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ElapsedTimeForKey (DefaultSettings.KEY_NONGAME_CHECK_SUBSCRIPTION_LAST_TIME);
						if (timePassed > 0) {
								// Partial days count as whole days. For example, 90000 elapsed
								// seconds / 86400 = 1.04, which rounds up to 2, so memberCoins
								// becomes twice the daily bonus. Note that memberCoins is assigned
								// this value, not added to.
								int daysPassed = Mathf.CeilToInt(timePassed / 86400f);
								if (daysPassed > 0) {
										memberCoins = DefaultSettings.SubscriptionDailyBonus * daysPassed;
										// The timestamp is reset right after the bonus is
										// computed, so the same elapsed days are not counted again
										// on the next check.
										Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_CHECK_SUBSCRIPTION_LAST_TIME, SecondsToMidnight ());
									if (OnSubscriptionChecked != null) {
											OnSubscriptionChecked ();
									}
								}
						}
						for(int i = 0; i < gunsInGame; i++){
								SetGunSkin (i, 5, 1);
						}
				} else {
						for (int i = 0; i < gunsInGame; i++) {
								SetGunSkin (i, 5, 0);
						}
						userPaying = false;
				}
		}

	/// <summary>
	/// Seconds from now until the next local midnight. At 22:00:00 that is 24:00 − 22:00, which
	/// gives 7200. The fraction is cut off by the int cast.
	/// </summary>
	private int SecondsToMidnight() {
			DateTime now = System.DateTime.Now;
			DateTime tomorrow = now.AddDays(1).Date;
			TimeSpan diff = tomorrow - now;
			return (int)diff.TotalSeconds;
	}
		
	/// <summary>
	/// Filled on first access from SpecialOffers.readOffers and cached after that; the setter can
	/// replace the cache.
	/// </summary>
	private List<Hashtable> specialOffer;

	public List<Hashtable> SpecialOffer {
			get {
					if (specialOffer == null) {
							specialOffer = SpecialOffers.readOffers ();
					}
					return specialOffer;
			}
			set {
					specialOffer = value;
			}
	}
		
	/// <summary>
	/// Stored as a string array whose default is "0". CheckSpecialOffer treats an array of length 1
	/// as meaning no season has been created yet, and CheckOffer resets it to {"0"} to force that
	/// state.
	/// </summary>
	public string[] OfferArray {
		get {
			return SPlayerPrefs.GetStringArray (KEY_NON_GAME_OFFER_ARRAY, "0");
		}
		set {
			SPlayerPrefs.SetStringArray (KEY_NON_GAME_OFFER_ARRAY, value);
		}
	}
	/// <summary>
	/// Defaults to true, so the tutorial counts as pending until something stores false.
	/// CheckAndOpenMembershipNode does nothing while it is true.
	/// </summary>
	public bool showTutor {
			get {
					return SPlayerPrefs.GetBool (KEY_GAME_SHOW_TUTOR, true);
			}
			set {
					SPlayerPrefs.SetBool (KEY_GAME_SHOW_TUTOR, value);
			}
	}
	public bool firstTutorCompleted {
			get {
					return SPlayerPrefs.GetBool (KEY_GAME_TUTOR_COMPLETED, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_GAME_TUTOR_COMPLETED, value);
			}
	}
	public bool firstLootbox {
			get {
					return SPlayerPrefs.GetBool (KEY_NON_GAME_FIRST_LOOTBOX, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_FIRST_LOOTBOX, value);
			}
	}
	public bool firstGameLootbox {
			get {
					return SPlayerPrefs.GetBool (KEY_GAME_FIRST_LOOTBOX, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_GAME_FIRST_LOOTBOX, value);
			}
	}
		
	public bool subscriptionActive {
			get {
					return SPlayerPrefs.GetBool (KEY_NON_GAME_SUBSCRIPTION_ACTIVE, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_SUBSCRIPTION_ACTIVE, value);
			}
	}
		
	public bool weekSubscriptionUsed {
			get {
					return SPlayerPrefs.GetBool (KEY_NON_GAME_SUBSCRIPTION_WEEK_USED, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_SUBSCRIPTION_WEEK_USED, value);
			}
	}
		
	/// <summary>
	/// Saved as the DateTime's default string form and read back with DateTime.Parse. When nothing
	/// is saved, it returns DateTime.MinValue through the same string round trip.
	/// </summary>
	public DateTime SubscriptionExpirationUTCTime{
			get {
					string s;
					s = SPlayerPrefs.GetString(KEY_NON_GAME_SUBSCRIPTION_EXPIRATION_TIME, System.DateTime.MinValue.ToString());
					return System.DateTime.Parse(s);
			}
			set {
					SPlayerPrefs.SetString (KEY_NON_GAME_SUBSCRIPTION_EXPIRATION_TIME, value.ToString());
			}
	}
		
	/// <summary>
	/// Each write saves the value and then raises OnCoinsChanged. A compound update such as +=
	/// reads the stored value once, writes once and raises one event.
	/// </summary>
	public int curCoins {
			get {
					return SPlayerPrefs.GetInt (KEY_GAME_CUR_COINS, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_GAME_CUR_COINS, value);
					if (OnCoinsChanged != null) {
						OnCoinsChanged();
					}
			}
	}	
	public int curLevel {
			get {
					return SPlayerPrefs.GetInt (KEY_NON_GAME_CUR_LEVEL, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_NON_GAME_CUR_LEVEL, value);
			}
	}
	/// <summary>
	/// Defaults to 1 so the first increment gives 2. The membership prompt depends on this count.
	/// </summary>
	public int runCount {
			get {
					return SPlayerPrefs.GetInt (KEY_RUN_COUNT, 1);
			}
			set {
					SPlayerPrefs.SetInt (KEY_RUN_COUNT, value);
			}
	}
	public int curChestStars {
			get {
					return SPlayerPrefs.GetInt (KEY_NON_GAME_CHEST_STARS, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_NON_GAME_CHEST_STARS, value);
			}
	}
	public int curSkin {
			get {
					return SPlayerPrefs.GetInt (KEY_GAME_CUR_SKIN, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_GAME_CUR_SKIN, value);
			}
	}
	public int curGun {
			get {
					return SPlayerPrefs.GetInt (KEY_GAME_CUR_GUN, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_GAME_CUR_GUN, value);
			}
	}
	/// <summary>
	/// Defaults to 1, so a fresh install has a free gift available. CheckGiftFree sets it back to 1
	/// when the gift timer runs out.
	/// </summary>
	public int giftFree {
			get {
					return SPlayerPrefs.GetInt (KEY_NON_GAME_LOOTBOX_FREE, 1);
			}
			set {
					SPlayerPrefs.SetInt (KEY_NON_GAME_LOOTBOX_FREE, value);
			}
	}	
	/// <summary>
	/// 0 means no special offer is running, and 1 to 4 select an offer slot. GetOfferTime and
	/// RemoveOffer both switch on this value.
	/// </summary>
	public int curOfferIndex {
			get {
					return SPlayerPrefs.GetInt (KEY_NON_GAME_OFFER_INDEX, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_NON_GAME_OFFER_INDEX, value);
			}
	}
	public int starChestCount {
			get {
					return SPlayerPrefs.GetInt (KEY_NON_GAME_CHEST_STARS_COUNT, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_NON_GAME_CHEST_STARS_COUNT, value);
			}
	}
	public int freeChestCount {
			get {
					return SPlayerPrefs.GetInt (KEY_NON_GAME_CHEST_FREE_COUNT, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_NON_GAME_CHEST_FREE_COUNT, value);
			}
	}
	public bool vibroMute {
			get {
					return SPlayerPrefs.GetBool (KEY_NON_GAME_VIBRO_MUTE, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_VIBRO_MUTE, value);
			}
	}
	public bool soundMute {
			get {
					return SPlayerPrefs.GetBool (KEY_NON_GAME_SOUND_MUTE, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_SOUND_MUTE, value);
					if (OnSoundMuteChanged != null) {
							OnSoundMuteChanged ();
					}
			}
	}
	/// <summary>
	/// Raises OnMusicMute with the new value. OnFullscreenFinished also reads this value to restore
	/// music after an ad.
	/// </summary>
	public bool musicMute {
			get {
					return SPlayerPrefs.GetBool (KEY_NON_GAME_MUSIC_MUTE, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_MUSIC_MUTE, value);
					if (OnMusicMute != null) {
							OnMusicMute (value);
					}
			}
	}
	/// <summary>
	/// Defaults to true, so notifications stay off until the user turns them on. The setter saves
	/// first, then NotifyMutePressed reacts to the new value, and only then is OnNotifyMuteChanged
	/// raised.
	/// </summary>
	public bool notifyMute {
			get {
					return SPlayerPrefs.GetBool (KEY_NON_GAME_NOTIFY_MUTE, true);
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_NOTIFY_MUTE, value);
					NotifyMutePressed ();
					if (OnNotifyMuteChanged != null) {
							OnNotifyMuteChanged ();
					}
			}
	}
	public bool userPaying {
			get {
					return SPlayerPrefs.GetBool (KEY_NON_GAME_USER_PAYING, false);
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_USER_PAYING, value);
			}
	}
	public bool noAdsBought {
			get {
					return true;
			}
			set {
					SPlayerPrefs.SetBool (KEY_NON_GAME_NOADS_BOUGHT, value);
			}
	}
	/// <summary>
	/// Returns an empty string when nothing has been saved.
	/// </summary>
	public string gcID {
			get {
					return SPlayerPrefs.GetString (KEY_NON_GAME_GC_ID, string.Empty);
			}
			set {
					SPlayerPrefs.SetString (KEY_NON_GAME_GC_ID, value);
			}
	}

	/// <summary>
	/// These two flags use literal key strings rather than the constants above.
	/// </summary>
	public bool reviewLevel1Showed {
		get {
			return SPlayerPrefs.GetBool ("reviewLevel1Showed", false);
		}
		set {
			SPlayerPrefs.SetBool ("reviewLevel1Showed", value);
		}
	}

	public bool reviewLevel2Showed {
		get {
			return SPlayerPrefs.GetBool ("reviewLevel2Showed", false);
		}
		set {
			SPlayerPrefs.SetBool ("reviewLevel2Showed", value);
		}
	}
		
	public int levelStars {
			get {
					return SPlayerPrefs.GetInt (KEY_GAME_LEVEL_STARS, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_GAME_LEVEL_STARS, value);
			}
	}
	public int levelCoins {
			get {
					return SPlayerPrefs.GetInt (KEY_GAME_LEVEL_COINS, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_GAME_LEVEL_COINS, value);
			}
	}
	/// <summary>
	/// Written by CheckSubscription as the daily bonus times the number of days elapsed.
	/// </summary>
	public int memberCoins {
			get {
					return SPlayerPrefs.GetInt (KEY_GAME_MEMBER_COINS, 0);
			}
			set {
					SPlayerPrefs.SetInt (KEY_GAME_MEMBER_COINS, value);
			}
	}
	/// <summary>
	/// Nested list of ints, stored through SPlayerPrefs' list helper under its own literal key.
	/// </summary>
	public List<List<int>> lvlsCoins {
			get {
					return SPlayerPrefs.GetListIntArray ("knglscs", string.Empty);
			}
			set {
					SPlayerPrefs.SetListIntArray ("knglscs", value);
			}
	}
	public string[] gunsSkinsNotifs {
			get {
					return SPlayerPrefs.GetStringArrayEasy (KEY_NON_GAME_ALL_GUN_SKINS_NOTIF);
			}
			set {
					SPlayerPrefs.SetStringArrayEasy (KEY_NON_GAME_ALL_GUN_SKINS_NOTIF, value);
			}
	}
		
	/// <summary>
	/// The key is built from both indices; gun 3 and skin 5 give "kngag_3_5". The single-argument
	/// GetInt overload is used, so the default for an unsaved pair comes from SPlayerPrefs.
	/// </summary>
	public int GetGunSkin(int gun, int skin) {
			return SPlayerPrefs.GetInt ("kngag_" + gun + "_" + skin);
	}
		
	public void SetGunSkin(int gun, int skin, int value) {
			SPlayerPrefs.SetInt ("kngag_" + gun + "_" + skin, value);
	}
		
		
	/// <summary>
	/// Erases both pref stores. After this, the next UpdateDMVars finds no first-run flag and seeds
	/// the defaults again.
	/// </summary>
	public void DataManagerClean() {

			SPlayerPrefs.DeleteAll ();

			SecPlayerPrefs.SecurePlayerPrefs.DeleteAll ();
	}
		
	public bool DMHasKey(string str) {
			if (SPlayerPrefs.HasKey (str)) {
					return true;
			}
			return false;
	}
		
	/// <summary>
	/// Sends curLevel to the "HIGH_LEVEL" board. Nothing is sent unless the local player is signed
	/// in.
	/// </summary>
	public void UpdateScores() {
		ReportScoreToGC("HIGH_LEVEL", curLevel);
	}

	public void UpdateBestScore(int cs) {
	}

	/// <summary>
	/// True while a fullscreen ad plays. ShowBanner checks it so a banner does not appear over the
	/// ad.
	/// </summary>
	private bool _isVideoShowing = false;
	public bool IsVideoShowing
	{
		get { return _isVideoShowing; }
		set { _isVideoShowing = value; }
	}
		
	/// <summary>
	/// Music is muted directly through the event, without changing the saved musicMute, so the
	/// user's setting is kept.
	/// </summary>
	private void OnFullscreenStarted(){
			HideBanner ();
			if (OnMusicMute != null) {
					OnMusicMute (true);
			}
			IsVideoShowing = true;
	}

	/// <summary>
	/// Sends the saved preference instead of false, so music stays muted after the ad if the user
	/// had muted it.
	/// </summary>
	private void OnFullscreenFinished(){
			IsVideoShowing = false;
			ShowBanner ();
			if (OnMusicMute != null) {
					OnMusicMute (musicMute);
			}
	}
		
	/// <summary>
	/// Cancels the banner and all other pending ads.
	/// </summary>
	public void HideBanner() {
			ELBELIA.HMSingleton<ELBELIA.AdsManager>.Instance.CancelBanner ();
			ELBELIA.HMSingleton<ELBELIA.AdsManager>.Instance.CancelAllAds ();
	}
		
	/// <summary>
	/// The membership screen, a playing video, no connection, a paying user and bought no-ads each
	/// prevent the banner. It is requested only when none of them applies.
	/// </summary>
	public void ShowBanner() {
			if (membershipOnScreen) {
					return;
			}

			if (IsVideoShowing)
				return;

			if (!IsInternetAvailable ()) {
				return;
			}

			if (!userPaying && !noAdsBought) {
					ELBELIA.HMSingleton<ELBELIA.AdsManager>.Instance.ShowBanner ();
			}
	}
		
		public bool IsInternetAvailable() {
				return true;
		}

		public void MakeReview() {
				Application.OpenURL (RSettings.GetString ("RateUsUrlA"));
		}

		public bool MakeNativeReview() {
				return false;
		}

		public void LogEvent(string eventStr) {
		}

		public void LogEventWithParams(string eventStr, string paramName) {
		}
		
	/// <summary>
	/// Requires UpdateEventSystem to have run; otherwise curEventSystem is null and both accessors
	/// throw. The getter reports IsActive, which needs the object active as well as the component
	/// enabled, while the setter changes only enabled.
	/// </summary>
	public bool TouchesEnabled {
			get {
					return curEventSystem.IsActive();
			}
			set {
					curEventSystem.enabled = value;
			}
	}
		
	/// <summary>
	/// Stores the EventSystem that is current when it is called. If a scene load creates a new one,
	/// it has to be called again.
	/// </summary>
	public void UpdateEventSystem() {
			curEventSystem = EventSystem.current;
	}		
		
	/// <summary>
	/// Starts sign-in only when game services report available; the result is only logged by
	/// HandleAuthFinished.
	/// </summary>
	private void RunGameCenter() {
			Debug.Log ("GC: Trying GC");
			bool isInit = NPBinding.GameServices.IsAvailable();
			if (!isInit) {
					Debug.Log ("GC: Not available or canceled");
					return;
			}
			NPBinding.GameServices.LocalUser.Authenticate (HandleAuthFinished);
	}

		private static void HandleAuthFinished(bool _success, string _error) {
				Debug.Log ("GC: _success=" + _success + " _error=" + _error);
		}
		
	/// <summary>
	/// Returns without reporting when the local user is not signed in. The callback logs whatever
	/// error string comes back.
	/// </summary>
	private void ReportScoreToGC(string id, int score) {
			if (!NPBinding.GameServices.LocalUser.IsAuthenticated) {
					return;
			}

			NPBinding.GameServices.ReportScoreWithGlobalID(id, score, (bool _success, string _error) => {
					Debug.Log ("GC: report error:" + _error);
			});
	}
		
	/// <summary>
	/// Opens the leaderboard for all time and logs any error string it returns.
	/// </summary>
	public void ShowLeaderboard(string id) {
			NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(id, eLeaderboardTimeScope.ALL_TIME, (string _error) => {
					Debug.Log (_error);
			});
	}
		
	/// <summary>
	/// Removes two keys from the cloud key-value store.
	/// </summary>
	void CloudClear() {
		NPBinding.CloudServices.RemoveKey("UserGameLevel");
		NPBinding.CloudServices.RemoveKey("UserGameGuns");
	}

		/// <summary>
		/// Only the Alert bit is checked, so badge or sound permission alone counts as disabled.
		/// </summary>
		public bool NotificationsEnabledInSystem() {
			NotificationType types = NPBinding.NotificationService.EnabledNotificationTypes();
			if ((types & NotificationType.Alert) == NotificationType.Alert) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clearing and cancelling happen before the permission and mute checks, so going to the
		/// background always removes earlier notifications, even when nothing new gets scheduled.
		/// </summary>
		private void SetLocalNotifications() {
			NPBinding.NotificationService.ClearNotifications();
			RemoveLocalNotifications();
			if (NotificationsEnabledInSystem() == false || notifyMute == true) {
				return;
			}

			int timeFire = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.giftFreeTime, DefaultSettings.KEY_NONGAME_LOOTBOX_FREE_TIME);
			// Free-gift reminders are scheduled only while the gift timer is still running: one
			// when it fires, one a day later and one a week later, each with a random text.
			if (timeFire > 0) {
					ScheduleLocalNotification (timeFire, DefaultSettings.FreeGiftNotifText[UnityEngine.Random.Range (0, DefaultSettings.FreeGiftNotifText.Length)]);
					ScheduleLocalNotification (DefaultSettings.InSecondsDay, DefaultSettings.FreeGiftNotifText[UnityEngine.Random.Range (0, DefaultSettings.FreeGiftNotifText.Length)]);
					ScheduleLocalNotification (DefaultSettings.InSecondsWeek, DefaultSettings.FreeGiftNotifText[UnityEngine.Random.Range (0, DefaultSettings.FreeGiftNotifText.Length)]);
			}

			// Return reminders are scheduled whether or not a gift is pending. If InSecondsDay
			// were 86400 and InSecondsWeek 604800, they would fire after 172800, 777600 and
			// 1382400 seconds.
			ScheduleLocalNotification (DefaultSettings.InSecondsDay * 2, DefaultSettings.ReturnNotifText[UnityEngine.Random.Range (0, DefaultSettings.ReturnNotifText.Length)]);
			ScheduleLocalNotification (DefaultSettings.InSecondsDay * 2 + DefaultSettings.InSecondsWeek, DefaultSettings.ReturnNotifText[UnityEngine.Random.Range (0, DefaultSettings.ReturnNotifText.Length)]);
			ScheduleLocalNotification (DefaultSettings.InSecondsDay * 2 + DefaultSettings.InSecondsWeek * 2, DefaultSettings.ReturnNotifText[UnityEngine.Random.Range (0, DefaultSettings.ReturnNotifText.Length)]);
		}
		
		private void RemoveLocalNotifications() {
			NPBinding.NotificationService.CancelAllLocalNotification();
		}

		/// <summary>
		/// Builds a single notification that fires _fireAfterSec seconds after the local time now
		/// and does not repeat. The text is used as both the alert body and the Android title.
		/// </summary>
		private void ScheduleLocalNotification(long _fireAfterSec, string str) {

				IDictionary userInfo = new Dictionary<string, string> ();

				CrossPlatformNotification.iOSSpecificProperties iOSProps = new CrossPlatformNotification.iOSSpecificProperties();

				iOSProps.HasAction = false;

				CrossPlatformNotification.AndroidSpecificProperties androidProps = new CrossPlatformNotification.AndroidSpecificProperties();
				androidProps.ContentTitle = str;
				androidProps.TickerText = "ticker ticks over here";
				androidProps.LargeIcon = "48.png";

				CrossPlatformNotification localNotif = new CrossPlatformNotification();
				localNotif.AlertBody = str;
				localNotif.FireDate = System.DateTime.Now.AddSeconds(_fireAfterSec);
				localNotif.RepeatInterval = eNotificationRepeatInterval.NONE;
				localNotif.UserInfo = userInfo;
				localNotif.iOSProperties = iOSProps;
				localNotif.AndroidProperties = androidProps;

				NPBinding.NotificationService.ScheduleLocalNotification(localNotif);
		}

		/// <summary>
		/// Asks the system for badge, sound and alert permission.
		/// </summary>
		public void AskUser() {
				NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Sound | NotificationType.Alert);
		}

		/// <summary>
		/// Runs from the notifyMute setter after the new value has been saved, so notifyMute here
		/// already holds the new value. Turning notifications on asks for system permission only
		/// when alerts are not yet allowed.
		/// </summary>
		private void NotifyMutePressed() {
				if (notifyMute) {
						LogEvent (LogKeys.NotificationsOffPressed);
				} else {
						LogEvent (LogKeys.NotificationsOnPressed);
						if (!NotificationsEnabledInSystem()) {
								AskUser ();
						}
				}

				SetupNotifications ();
		}
		
		/// <summary>
		/// Only handles muting by cancelling scheduled notifications. New ones are scheduled by
		/// SetLocalNotifications the next time the app loses focus.
		/// </summary>
		private void SetupNotifications() {
				if (notifyMute) {
						RemoveLocalNotifications ();
				}
		}
		
		/// <summary>
		/// Uses a random sharing text and a URL from remote settings. The banner is hidden while
		/// the share view is open, and FinishedSharing shows it again.
		/// </summary>
		public void ShareWithImage(Texture2D tex) {
				ShareSheet shareSheet = new ShareSheet();

				shareSheet.Text = DefaultSettings.SharingGunText[UnityEngine.Random.Range (0, DefaultSettings.SharingGunText.Length)];
				shareSheet.URL = RSettings.GetString ("ShareScoreUrlA");
				shareSheet.AttachImage(tex);
				// Display iPad popover at the last touch position
				NPBinding.UI.SetPopoverPointAtLastTouchPosition();
				
				NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
				HideBanner ();
		}

		/// <summary>
		/// Same flow as ShareWithImage, but attaches a screenshot and uses fixed text.
		/// </summary>
		public void ShareWithScreen() {
				ShareSheet shareSheet = new ShareSheet();
				
				shareSheet.Text = "Yo! Can you imagine, these are my medals in #gunblast! Come and play with me! #ralnolor";
				shareSheet.URL = RSettings.GetString ("ShareScoreUrlA");
				
				shareSheet.AttachScreenShot();
				
				// Display iPad popover at the last touch position
				NPBinding.UI.SetPopoverPointAtLastTouchPosition();
				
				NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
				HideBanner ();
		}
		
		/// <summary>
		/// Runs whatever the share result was; it logs the result and brings the banner back.
		/// </summary>
		void FinishedSharing(eShareResult _result) {
			LogEventWithParams(LogKeys.SharingComplete, _result.ToString ());

			ShowBanner ();
		}

		/// <summary>
		/// A one-element OfferArray means no season exists yet. The four slot start times are then
		/// built one after another. For example, with cooldown 100, duration 50 and interval 20,
		/// the slots start at 100, 170, 240 and 310, and each start is stored as a time-manager
		/// timestamp.
		/// </summary>
		private void CheckSpecialOffer() {
				if (OfferArray.Length == 1) {
						//! first creation
					int first = DefaultSettings.OfferFirstCoolDown;
					int second = first + DefaultSettings.OfferDuration + DefaultSettings.OfferInterval;
					int third = second + DefaultSettings.OfferDuration + DefaultSettings.OfferInterval;
					int fourth = third + DefaultSettings.OfferDuration + DefaultSettings.OfferInterval;

					OfferArray = new string[]{ "1-"+first, "2-"+second, "3-"+third, "4-"+fourth };

					Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_1_TIME, first);
					Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_2_TIME, second);
					Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_3_TIME, third);
					Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_4_TIME, fourth);
				} else {
						int time1 = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_1_TIME);
						int time2 = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_2_TIME);
						int time3 = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_3_TIME);
						int time4 = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_4_TIME);

						// A fire time above 0 and below OfferDuration counts as that slot running.
						// These are separate ifs, so a later slot that also qualifies replaces an
						// earlier one. If none qualifies, curOfferIndex keeps its saved value.
						if (time1 < DefaultSettings.OfferDuration && time1 > 0) {
								curOfferIndex = 1;
						}
						if (time2 < DefaultSettings.OfferDuration && time2 > 0) {
								curOfferIndex = 2;
						}
						if (time3 < DefaultSettings.OfferDuration && time3 > 0) {
								curOfferIndex = 3;
						}
						if (time4 < DefaultSettings.OfferDuration && time4 > 0) {
								curOfferIndex = 4;
						}

						// Once slot 4's time has run out, the index is cleared and a new season is
						// scheduled at once through SetNewSeasonOffers.
						if (time4 <= 0) {
								curOfferIndex = 0;
							//create new season after absoletly sales
								SetNewSeasonOffers ();
						}

						if (curOfferIndex > 0) {
								curShowShopNotif = true;
						}
				}
		}

	/// <summary>
	/// Same layout as the first season, except that it starts after OfferInterval instead of
	/// OfferFirstCoolDown. With duration 50 and interval 20, the slots start at 20, 90, 160 and
	/// 230.
	/// </summary>
	private void SetNewSeasonOffers() {
		int first = DefaultSettings.OfferInterval;
		int second = first + DefaultSettings.OfferDuration + DefaultSettings.OfferInterval;
		int third = second + DefaultSettings.OfferDuration + DefaultSettings.OfferInterval;
		int fourth = third + DefaultSettings.OfferDuration + DefaultSettings.OfferInterval;

		OfferArray = new string[]{ "1-" + first, "2-" + second, "3-" + third, "4-" + fourth };

		Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_1_TIME, first);
		Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_2_TIME, second);
		Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_3_TIME, third);
		Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.ResetTimeStampForKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_4_TIME, fourth);
	}

		/// <summary>
		/// Removes only the timestamp of the slot that is current, so that slot stops counting as
		/// running. An index of 0 removes nothing.
		/// </summary>
		public void RemoveOffer() {
				if (curOfferIndex == 1) {
						Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.RemoveKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_1_TIME);
				} else if (curOfferIndex == 2) {
						Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.RemoveKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_2_TIME);
				} else if (curOfferIndex == 3) {
						Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.RemoveKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_3_TIME);
				} else if (curOfferIndex == 4) {
						Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.RemoveKey (DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_4_TIME);
				}
		}

		/// <summary>
		/// Unlike CheckSpecialOffer, the chain uses else-if, so the lowest running slot wins and
		/// the index falls to 0 when no slot is running. When slot 4 has run out, OfferArray goes
		/// back to {"0"}, and the next CheckSpecialOffer builds a fresh first season.
		/// </summary>
		public void CheckOffer() {
				int time1 = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_1_TIME);
				int time2 = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_2_TIME);
				int time3 = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_3_TIME);
				int time4 = Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval (DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_4_TIME);
				Log.White ("1:" + time1 + " 2:" + time2 + " 3:" + time3 + " 4:" + time4);

				if (time1 < DefaultSettings.OfferDuration && time1 > 0) {
						curOfferIndex = 1;
				} else if (time2 < DefaultSettings.OfferDuration && time2 > 0) {
						curOfferIndex = 2;
				} else if (time3 < DefaultSettings.OfferDuration && time3 > 0) {
						curOfferIndex = 3;
				} else if (time4 < DefaultSettings.OfferDuration && time4 > 0) {
						curOfferIndex = 4;
				} else {
						curOfferIndex = 0;
				}
		
		if (time4 <= 0) {
				curOfferIndex = 0;
				OfferArray = new string[]{ "0" };
		}
	}

	/// <summary>
	/// Returns the fire time for the current slot, or -1000 when curOfferIndex is not between 1 and
	/// 4, so callers can tell that no offer is running.
	/// </summary>
	public int GetOfferTime() {
			if (curOfferIndex == 1) {
					return Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval(DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_1_TIME);
			} else if (curOfferIndex == 2) {
					return Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval(DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_2_TIME);
			} else if (curOfferIndex == 3) {
					return Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval(DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_3_TIME);
			} else if (curOfferIndex == 4) {
					return Singleton<ELBELIA.TimeManagerSingleton.TimeManager>.Instance.FireTimeWithTimeInterval(DefaultSettings.OfferDuration, DefaultSettings.KEY_NONGAME_SPECIAL_OFFER_4_TIME);
			}

			return -1000;
	}
}

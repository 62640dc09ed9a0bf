/*
 * Holds the game's default tuning values as public static fields: short key strings, time spans,
 * reward and price amounts, notification and sharing texts, per-gun parameter strings, per-gun
 * skin lists and external links. The class has no methods, so other code reads every value
 * directly. No field is const or readonly, so any of them can be reassigned while the game runs.
 * Several values are packed into comma-separated strings that callers must split themselves.
 */
using System;

class DefaultSettings {
    
    /// <summary>
    /// The six key strings are all different from each other. The four offer keys differ only by
    /// their digit, so a new offer needs its own distinct string.
    /// </summary>
    public static String KEY_NONGAME_CHECK_SUBSCRIPTION_LAST_TIME = "kngclt";
    public static String KEY_NONGAME_LOOTBOX_FREE_TIME = "knglft";
    public static String KEY_NONGAME_SPECIAL_OFFER_1_TIME= "kngso1t";
    public static String KEY_NONGAME_SPECIAL_OFFER_2_TIME = "kngso2t";
    public static String KEY_NONGAME_SPECIAL_OFFER_3_TIME = "kngso3t";
    public static String KEY_NONGAME_SPECIAL_OFFER_4_TIME= "kngso4t";
    
    /// <summary>
    /// 86400 is 24 * 3600, and 604800 is 7 * 86400. The week value stays consistent only if both
    /// are changed together.
    /// </summary>
    public static int InSecondsDay = 86400;
    public static int InSecondsWeek = 604800;
    public static int BannerTryCountAdd = 3;
    public static int BannerNotifCountAdd = 5;

    /// <summary>
    /// 14400 is 4 * 3600, which is four hours when counted in seconds as InSecondsDay is.
    /// </summary>
    public static int giftFreeTime = 14400;
    
    public static int OfferFirstCoolDown = 1200;
    /// <summary>
    /// 345600 is 4 * 86400, and OfferDuration equals InSecondsDay. Both are written as literals
    /// rather than derived from InSecondsDay, so changing that field leaves them unchanged.
    /// </summary>
    public static int OfferInterval = 345600;
    public static int OfferDuration = 86400;
    
    /// <summary>
    /// Each array lists interchangeable wording variants. ReturnNotifText and FreeGiftNotifText
    /// have three entries each, and SharingGunText has two.
    /// </summary>
    public static String[] ReturnNotifText = new string[]{"Have some shooting fun! Play now!","It’s tee time with Tap Guns! Ready for a quick game?", "It’s tee time for Tap Guns! Ready for a challenge?" };
    public static String[] FreeGiftNotifText = new string[]{"Free Box is ready! Check what’s inside!", "Come back and get your free gift!", "Free Box is available! Tap to open!" };
    public static String[] SharingGunText =  new string[]{ "Look what a cool gun I've got in Tap Guns! #tapguns", "I’ve just unlocked the baddest gun ever! #tapguns"};

    public static int PlaysToGold = 3;
    public static int PlaysToAds = 0;

    public static int NotifLevel1 = 10;
    public static int NotifLevel2 = 20;

    /// <summary>
    /// Seven free-gift amounts rise from 50 to 100. StarGiftAmmount and CoinsShopAmmount have three
    /// entries each.
    /// </summary>
    public static int[] FreeGiftAmmount = new int[]{50, 50, 50, 50, 75, 75, 100};
    public static int[] StarGiftAmmount = new int[]{50,75,100};

    public static int[] CoinsShopAmmount = new int[]{500,1500,3500};

    public static int ReviveCost = 50;
    public static int SubscriptionDailyBonus = 350;

    /// <summary>
    /// Each gun string packs three comma-separated numbers. The first two are whole in every entry,
    /// but the third can be fractional, as in 0.075, so a parser must read it as a floating-point
    /// value.
    /// </summary>
    public static String Glock_GUN = "22,9,1";
    public static String Revolver_GUN = "28,8,1";
    public static String Uzi_GUN = "20,20,0.1";
    public static String Shotgun_GUN = "30,8,1";
    public static String Fnp_GUN = "20,20,0.15";
    public static String Mp5_GUN = "20,20,0.1";
    public static String Aka_GUN = "20,20,0.1";
    public static String Desert_GUN = "28,12,1";
    public static String Ump_GUN = "20,23,0.15";
    public static String Muskete_GUN = "30,10,1";
    public static String Stricker_GUN = "32,12,1";
    public static String Blaster_GUN = "25,12,1";
    public static String M16a1_GUN = "20,20,0.1";
    public static String MaxVolcano_GUN = "15,30,0.075";
    public static String TommyGun_GUN = "18,20,0.1";
    public static String RPG_GUN = "35,5,1";


    /// <summary>
    /// Each skin list has six comma-separated entries. An entry is either a bare word, such as
    /// opened or chest, or a word and a number joined by an underscore, such as coins_500 or
    /// video_6. Parsing therefore splits on commas first and then on the underscore. Only the Glock
    /// list starts with opened, and every list ends with chest.
    /// </summary>
    public static String Glock_SKINS = "opened,coins_500,coins_500,video_6,video_6,chest";
    public static String Revolver_SKINS = "coins_300,coins_500,coins_500,video_8,video_8,chest";

    public static String Uzi_SKINS = "coins_300,coins_500,coins_500,video_8,video_8,chest";
    public static String Shotgun_SKINS = "coins_300,coins_500,coins_500,video_10,video_10,chest";

    public static String Fnp_SKINS = "coins_300,coins_500,coins_500,video_6,video_8,chest";
    public static String Mp5_SKINS = "coins_300,coins_500,coins_1000,video_6,video_8,chest";

    public static String Aka_SKINS = "coins_300,coins_1000,coins_1000,video_10,video_8,chest";
    public static String Desert_SKINS = "coins_300,coins_500,coins_500,video_8,video_8,chest";

    public static String Ump_SKINS = "coins_300,coins_500,coins_500,video_8,video_6,chest";
    public static String Muskete_SKINS = "coins_300,coins_500,coins_500,video_8,video_8,chest";

    public static String Stricker_SKINS = "coins_300,coins_500,coins_500,video_6,video_8,chest";
    public static String Blaster_SKINS = "coins_300,coins_500,coins_500,video_6,video_8,chest";

    public static String M16a1_SKINS = "coins_300,coins_500,coins_500,video_6,video_8,chest";
    public static String MaxVolcano_SKINS = "coins_300,coins_500,coins_500,video_10,video_10,chest";
    public static String TommyGun_SKINS = "coins_300,coins_500,coins_500,video_8,video_8,chest";

    public static String RPG_SKINS = "coins_300,coins_500,coins_1000,video_10,video_10,chest";

    /// <summary>
    /// Star_CHEST holds three counts and Free_CHEST holds six, so code that indexes them must stay
    /// within those lengths.
    /// </summary>
    public static int[] Star_CHEST = new int[]{2, 1, 1};
    public static int[] Free_CHEST = new int[]{2, 1, 1, 1, 1, 1};

    public static String RateUsUrlI = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID?mt=8&ct=r&action=write-review";
    public static String RateUsUrlA = "https://play.google.com/store/apps/details?id=com.example.tapgun";

    public static String ShareScoreUrlI = "https://itunes.apple.com/app/idYOUR_APP_ID";
    public static String ShareScoreUrlA = "https://play.google.com/store/apps/details?id=com.example.tapgun";

    public static String SubscriptionUrl = "http://studio.example/tmp/tapguns/subscription.html";
    public static String SubscriptionUrlAndroid = "http://studio.example/tmp/tapguns/subscription_android.html";
    
    public static String TermsUrl = "https://studio.example/tmp/privacy_and_terms/terms.html";
    public static String PrivacyUrl = "https://studio.example/tmp/privacy_and_terms/privacy.html";
}  

/*
 * Static configuration and stored settings shared across the game. The platform is fixed to
 * PlayStore, so the store switches below pick the Play Store entries. The ad network keys feed
 * AdMob and AdsManager. The Premium, AdsCount and BonusCount properties read and write through
 * UserDataManager under private keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppData
{
    public enum ePlatform
    {
        PlayStore,
        TStore,
        AppStore,
        Standalone,
    }

    /// <summary>
    /// Hard-coded; every platform-dependent switch in this class follows it.
    /// </summary>
    public static ePlatform Platform
    {
        get
        {
            return ePlatform.PlayStore;
        }
    }

    public static Dictionary<string, object> notification = null;

    /// <summary>
    /// Atlas key
    /// </summary>
    public const string ATLAS_FLAG = "Atlas/flags";

    #region URI
    /// <summary>
    /// 게임 버전
    /// </summary>
    public const string VERSION = "0.0.1";

    /// <summary>
    /// 서버 URL
    /// </summary>
    public const string SERVER_URL = "http://game-server.example/";
    /// <summary>
    /// Plain concatenation with no separator added, e.g. a post of "login" yields SERVER_URL
    /// followed by "login"; SERVER_URL already ends in a slash, so a post starting with one would
    /// give a double slash.
    /// </summary>
    public static string ServerURL(string post) { return string.Format("{0}{1}", SERVER_URL, post); }
    /// <summary>
    /// Same concatenation, with a caller-supplied base instead of SERVER_URL.
    /// </summary>
    public static string ServerURL(string server, string post) { return string.Format("{0}{1}", server, post); }
    public const string BILLING_SERVER_URL = "http://billing-server.example/";

    public static string MarketURL
    {
        get
        {
            // Stays empty for TStore and Standalone, which have no case here.
            string retMarketURL = string.Empty;

            switch (Platform)
            {
                case ePlatform.PlayStore:
                    retMarketURL = "https://play.google.com/store/apps/details?id=com.example.tycoon";
                    break;
                case ePlatform.AppStore:
                    retMarketURL = "https://itunes.apple.com/kr/app/example-app/id0000000000";
                    break;
            }

            return retMarketURL;
        }
    }

    public static string MarketURI
    {
        get
        {
            // Only Standalone falls through and returns an empty string.
            string retMarketURI = string.Empty;

            switch (Platform)
            {
                case ePlatform.PlayStore:
                    retMarketURI = "market://details?id=com.example.tycoon";
                    break;
                case ePlatform.TStore:
                    retMarketURI = "http://onesto.re/0000000000";
                    break;
                case ePlatform.AppStore:
                    retMarketURI = "itms-apps://itunes.apple.com/app/id0000000000";
                    break;
            }

            return retMarketURI;
        }
    }
    #endregion

    #region Ads Key
    public const string ANALYTICS_ID = "YOUR_ANALYTICS_ID";
    public const string ADMOB_INTERSTITIONAL_ID = "YOUR_ADMOB_INTERSTITIAL_ID";
    public const string ADMOB_BOTTOM_ID = "YOUR_ADMOB_BOTTOM_ID";
    public const string ADMOB_POPUP_ID = "YOUR_ADMOB_POPUP_ID";

    public const string UNITY_ADS_KEY = "YOUR_UNITY_ADS_KEY";
    public const string ADCOLONY_KEY = "YOUR_ADCOLONY_APP_ID";
    public const string ADCOLONY_ZONE = "YOUR_ADCOLONY_ZONE_ID";
    public const string VUNGLE_APP_ID_ANDROID = "YOUR_VUNGLE_ANDROID_APP_ID";
    public const string VUNGLE_APP_ID_IOS = "YOUR_VUNGLE_IOS_APP_ID";
    public const string ONESIGNAL_KEY = "YOUR_ONESIGNAL_APP_ID";
    public const string GCM_ID = "YOUR_GCM_SENDER_ID";

    public static string[] ACHIVEMENT_ROOM = new string[]
    {
        "YOUR_ACHIEVEMENT_ID_1",
        "YOUR_ACHIEVEMENT_ID_2",
        "YOUR_ACHIEVEMENT_ID_3",
        "YOUR_ACHIEVEMENT_ID_4",
        "YOUR_ACHIEVEMENT_ID_5"
    };

    public const string LEADERBOARD_RICH = "YOUR_LEADERBOARD_ID";
    #endregion

    #region Docs
    public const string DOCS_LOCALIZATION = "Localization";
    #endregion

    #region Settings Key
    const string KEY_PREMIUM = "key_premium";
    const string KEY_ADS_COUNT = "key_ads_count";
    const string KEY_BONUS_COUNT = "key_bonus_count";

    #endregion

    #region Format Key
    public const string FORMAT_LEVEL = "Lv {0}";
    /// <summary>
    /// N0 adds group separators and rounds away decimals, e.g. 1234567.8 formats as $1,234,568
    /// under a culture that groups with commas.
    /// </summary>
    public const string FORMAT_MONEY = "${0:N0}";
    public const string FORMAT_MONEY_PLUS = "+${0:N0}";
    public const string FORMAT_MONEY_MINUS = "-${0:N0}";
    /// <summary>
    /// Same money format with a per-minute suffix, e.g. 500 gives $500/mins.
    /// </summary>
    public const string FORMAT_INCOME = "${0:N0}/mins";
    #endregion

    /// <summary>
    /// 업적 체크
    /// </summary>
    public static void CheckAchivements()
    {
    }

    #region Settings

    public static bool Premium
    {
        get
        {
            // Defaults to false when nothing has been stored under the key.
            return UserDataManager.GetBool(KEY_PREMIUM, false);
        }
        set
        {
            UserDataManager.SetBool(KEY_PREMIUM, value);
        }
    }

    public static int AdsCount
    {
        get
        {
            // Starts at 0; AdsManager.Show increments it once per video ad it starts.
            return UserDataManager.GetInt(KEY_ADS_COUNT, 0);
        }
        set
        {
            UserDataManager.SetInt(KEY_ADS_COUNT, value);
        }
    }

    public static int BonusCount
    {
        get
        {
            // Defaults to 0 when unset; each assignment writes straight through to
            // UserDataManager.
            return UserDataManager.GetInt(KEY_BONUS_COUNT, 0);
        }
        set
        {
            UserDataManager.SetInt(KEY_BONUS_COUNT, value);
        }
    }

    #endregion
}

/*
 * Holds the player's profile, currency and progress as properties that read and write through
 * UserDataManager under fixed string keys, reached through the lazily created Current singleton.
 * Indexed values such as upgrade levels, building slots, missions and tutorial flags go through
 * UserDataManager._Int, _Long and _Bool wrappers built from key templates. Serialize packs the raw
 * stored values of the registered keys into a JSON object, and Deserialize writes such an object
 * back, which SetData uses after resetting storage and copying the pUser fields. Login starts a
 * Google or Facebook sign-in whose callbacks fill the profile and call CheckExist. Logout and
 * GoToLoading drop the singleton and cached state, then load the loading scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using ANMiniJSON;

using Facebook.Unity;

public class UserData
{
	/// <summary>
	/// Used as the default for both Rolls and RollsMax when no value is stored, so a fresh profile
	/// starts with a full 50 of 50.
	/// </summary>
	public const int RollMaxBase = 50;
	
	private const string KEY_INITIALIZED = "key_user_initialized";
    private const string KEY_ID = "key_user_id";
    private const string KEY_SESSION = "key_user_session";
    private const string KEY_NAME = "key_user_name";
    /// <summary>
    /// The key stores the LoginType value, one of the LOGIN_ constants below.
    /// </summary>
    private const string KEY_LOGIN_TYPE = "key_guest";
    public const int LOGIN_NONE = 0;
    public const int LOGIN_GUEST = 1;
    public const int LOGIN_FACEBOOK = 2;
    public const int LOGIN_GOOGLE = 3;
    /// <summary>
    /// Static and held only in memory: CheckExist sets it to the provider being checked and Logout
    /// resets it. Clear does not touch it, because it lives outside the instance.
    /// </summary>
    public static int LastLogin { get; private set; }
    private const string KEY_FACEBOOK_ID = "key_user_facebook_id";
    private const string KEY_GOOGLE_ID = "key_user_google_id";
    private const string KEY_GAMECENTER_ID = "key_user_gamecenter_id";
    private const string KEY_LOCALE = "key_user_locale";
    public const string KEY_MONEY = "key_user_money";
    public const string KEY_HIGH_SCORE = "key_user_high_score";
    public const string KEY_GEM = "key_user_gem";
    public const string KEY_ROLLS = "key_user_rolls";
    public const string KEY_ROLLS_MAX = "key_user_rolls_max";
    public const string KEY_ROLLS_TIME = "key_user_rolls_time";
    public const string KEY_ROLLS_INTERVAL = "key_user_rolls_interval";
    private const string KEY_DAILY_TIME = "key_daily_time";
    public const string KEY_RANKING = "key_user_ranking";
    public const string KEY_PVP_TOTAL = "key_user_pvp_total";
    public const string KEY_PVP_WIN = "key_user_pvp";
    public const string KEY_PVP_RATE = "key_user_pvp_rate";
    public const string KEY_LEAGUE = "key_user_league";
    public const int UPGRADE_PLAYER = 0;
    public const int UPGRADE_DICE = 1;
    public const int UPGRADE_COUNT = 2;
    /// <summary>
    /// The {0:00} format item renders an index with at least two digits, so index 1 gives
    /// "key_user_upgrade_level_01" under string.Format. UPGRADE_PLAYER and UPGRADE_DICE are the
    /// indexes used with this template.
    /// </summary>
    public const string KEY_UPGRADE_LEVEL = "key_user_upgrade_level_{0:00}";
    private const string KEY_TUTORIAL = "key_user_tutorial";
    /// <summary>
    /// Tutorial ids are indexes into Tutorials, not listed in numeric order; TUTORIAL_COUNT of 9
    /// covers ids 0 through 8.
    /// </summary>
    public const int TUTORIAL_DICE = 0;
    public const int TUTORIAL_DICE_BUTTON = 6;
    public const int TUTORIAL_DICE_UPGRADE_BUTTON = 5;
    public const int TUTORIAL_CAR = 1;
    public const int TUTORIAL_CAR_BUTTON = 2;
    public const int TUTORIAL_CAR_PROFILE = 3;
    public const int TUTORIAL_CAR_UPGRADE_BUTTON = 4;
    public const int TUTORIAL_FIRST_DAILY = 7;
    public const int TUTORIAL_BUILDING_INCOME = 8;
    public const int TUTORIAL_COUNT = 9;
    private const string KEY_TUTORIALS = "key_user_tutorials_{0:00}";
    public const string KEY_BUILDING_COUNT = "key_user_building_count";
    public const string KEY_BUILDING_FLOOR = "key_user_building_floor{0:00}";
    public const string KEY_BUILDING_LEVEL = "key_user_building_level{0:00}";
    public const string KEY_BUILDING_INCOME = "key_user_building_income{0:00}";
    public const string KEY_MISSION = "key_user_mission_{0:00}";
    public const string KEY_MISSION_COMPLETE = "key_user_mission_complete_{0:00}";
    private const string KEY_PUSH_ID_ROLLS = "key_user_push_rolls";
    private const string KEY_PUSH_ID_DAILY = "key_user_push_daily";
    private const string KEY_FREE_ROLLS_BONUS_TIME = "key_user_free_rolls_time";
    private const string KEY_FREE_ROLLS_COUNT = "key_user_free_rolls_count";
    public const string KEY_SPINS = "key_user_spins";
    private const string KEY_BOUGHT_TICKET_30DAYS = "key_user_bought_ticket_30days";
    private const string KEY_BOUGHT_TICKET_30DAYS_EXPIRE = "key_user_bought_ticket_30days_expire";
    private const string KEY_TICKET_30DAYS_LOGIN = "key_user_ticket_30days_login";
    public const string KEY_SHARE = "key_share";
    public const string KEY_REVIEW = "key_review";
    private const string KEY_MUSIC = "key_music";
    private const string KEY_PUSH_MESSAGE = "key_push_message";
    private const string KEY_MISSION_DAILY_5MIN_DATE = "key_mission_daily_5min_date";
    private const string KEY_MISSION_DAILY_5MIN = "key_mission_daily_5min";

    /// <summary>
    /// Serialize packs only keys registered here. ID, session, name, login type, locale, money,
    /// gem, ranking and the daily push id are left out; SetData fills several of those from
    /// pUser fields instead.
    /// </summary>
    private List<string> keys = new List<string>();

    /// <summary>
    /// Backing field for Current; Clear sets it to null so the next access builds a new instance
    /// with a new keys list.
    /// </summary>
    private static UserData current;
    public static UserData Current
    {
        // Created on first access. If KEY_INITIALIZED is not yet stored as true, the getter writes
        // it, so the flag is present in storage (and in Serialize) from the first use.
        get
        {
            if (current == null)
            {
                current = new UserData();
                if (!current.Initialized) current.Initialized = true;
            }
            return current;
        }
    }

    /// <summary>
    /// Fills keys for Serialize. Field initializers run before this body, so the UpgradeLevel,
    /// BuildingFloor and other wrappers already exist when their GetKey is called here.
    /// </summary>
    public UserData()
    {
        keys.Add(KEY_INITIALIZED);
        keys.Add(KEY_HIGH_SCORE);
        keys.Add(KEY_ROLLS);
        keys.Add(KEY_ROLLS_MAX);
        keys.Add(KEY_ROLLS_TIME);
        keys.Add(KEY_ROLLS_INTERVAL);
        keys.Add(KEY_DAILY_TIME);
        keys.Add(KEY_PVP_TOTAL);
        keys.Add(KEY_PVP_WIN);
        keys.Add(KEY_PVP_RATE);
        keys.Add(KEY_LEAGUE);
        for (int i = 0; i < UPGRADE_COUNT; i++) keys.Add(UpgradeLevel.GetKey(i));
        keys.Add(KEY_TUTORIAL);
        keys.Add(KEY_BUILDING_COUNT);
        // Inclusive bound: indexes 0 to 30 give 31 building slots, three keys each, 93 keys in
        // all.
        for (int i = 0; i <= 30; i++)
        {
            keys.Add(BuildingFloor.GetKey(i));
            keys.Add(BuildingLevel.GetKey(i));
            keys.Add(BuildingIncome.GetKey(i));
        }
        // Exclusive bound: missions 0 to 29, two keys each, 60 keys.
        for (int i = 0; i < 30; i++)
        {
            keys.Add(Mission.GetKey(i));
            keys.Add(MissionComplete.GetKey(i));
        }
        keys.Add(KEY_PUSH_ID_ROLLS);
        keys.Add(KEY_FREE_ROLLS_BONUS_TIME);
        keys.Add(KEY_FREE_ROLLS_COUNT);
        keys.Add(KEY_SPINS);
        keys.Add(KEY_BOUGHT_TICKET_30DAYS);
        keys.Add(KEY_BOUGHT_TICKET_30DAYS_EXPIRE);
        keys.Add(KEY_TICKET_30DAYS_LOGIN);
        keys.Add(KEY_SHARE);
        keys.Add(KEY_REVIEW);
        keys.Add(KEY_PUSH_MESSAGE);
        keys.Add(KEY_MUSIC);
        for (int i = 0; i < TUTORIAL_COUNT; i++) keys.Add(Tutorials.GetKey(i));
        keys.Add(KEY_MISSION_DAILY_5MIN_DATE);
        keys.Add(KEY_MISSION_DAILY_5MIN);
    }

    public bool Initialized
    {
        get { return UserDataManager.GetBool(KEY_INITIALIZED, false); }
        set { UserDataManager.SetBool(KEY_INITIALIZED, value); }
    }
    public string ID
    {
        get { return UserDataManager.GetString(KEY_ID, string.Empty); }
        set { UserDataManager.SetString(KEY_ID, value); }
    }
    public long Session
    {
        get { return UserDataManager.GetLong(KEY_SESSION, 0L); }
        set { UserDataManager.SetLong(KEY_SESSION, value); }
    }
    public string Name
    {
        // Reads "Guest" when no name has been stored.
        get { return UserDataManager.GetString(KEY_NAME, "Guest"); }
        set { UserDataManager.SetString(KEY_NAME, value); }
    }
    public int LoginType
    {
        get { return UserDataManager.GetInt(KEY_LOGIN_TYPE, LOGIN_NONE); }
        set { UserDataManager.SetInt(KEY_LOGIN_TYPE, value); }
    }
    public string FacebookID
    {
        get { return UserDataManager.GetString(KEY_FACEBOOK_ID, string.Empty); }
        set { UserDataManager.SetString(KEY_FACEBOOK_ID, value); }
    }
    public string GoogleID
    {
        get { return UserDataManager.GetString(KEY_GOOGLE_ID, string.Empty); }
        set { UserDataManager.SetString(KEY_GOOGLE_ID, value); }
    }
    public string GameCenterID
    {
        get { return UserDataManager.GetString(KEY_GAMECENTER_ID, string.Empty); }
        set { UserDataManager.SetString(KEY_GAMECENTER_ID, value); }
    }
    public string Locale
    {
        get { return UserDataManager.GetString(KEY_LOCALE, string.Empty); }
        set { UserDataManager.SetString(KEY_LOCALE, value); }
    }
    public long Money
    {
        get { return UserDataManager.GetLong(KEY_MONEY, 0L); }
        // HighScore follows the largest Money ever assigned. With HighScore 500, setting Money to
        // 800 raises HighScore to 800; setting Money to 300 afterwards leaves it at 800.
        set
        {
            if (HighScore < value) HighScore = value;
            UserDataManager.SetLong(KEY_MONEY, value);
        }
    }
    public long HighScore
    {
        get { return UserDataManager.GetLong(KEY_HIGH_SCORE, 0L); }
        set { UserDataManager.SetLong(KEY_HIGH_SCORE, value); }
    }
    public int Gem
    {
        get { return UserDataManager.GetInt(KEY_GEM, 0); }
        set { UserDataManager.SetInt(KEY_GEM, value); }
    }
    public int Rolls
    {
		// Unset reads RollMaxBase, 50.
		get { return UserDataManager.GetInt(KEY_ROLLS, RollMaxBase); }
        set
        {
            // Negative values are stored as 0, so Rolls = -3 leaves 0 rolls.
            if (value < 0)
                UserDataManager.SetInt(KEY_ROLLS, 0);
            else
                UserDataManager.SetInt(KEY_ROLLS, value);
        }
    }
    public int RollsMax
    {
		get { return UserDataManager.GetInt(KEY_ROLLS_MAX, RollMaxBase); }
        set { UserDataManager.SetInt(KEY_ROLLS_MAX, value); }
    }
    public long RollsTime
    {
        get { return UserDataManager.GetLong(KEY_ROLLS_TIME, 0L); }
        set { UserDataManager.SetLong(KEY_ROLLS_TIME, value); }
    }
    public int RollsInterval
    {
        // Defaults to 1 * 60 * 60 = 3600 when nothing is stored.
        get { return UserDataManager.GetInt(KEY_ROLLS_INTERVAL, 1 * 60 * 60); }
        set { UserDataManager.SetInt(KEY_ROLLS_INTERVAL, value); }
    }
    public long DailyTime
    {
        get { return UserDataManager.GetLong(KEY_DAILY_TIME, 0L); }
        set { UserDataManager.SetLong(KEY_DAILY_TIME, value); }
    }
    public int Ranking
    {
        get { return UserDataManager.GetInt(KEY_RANKING, 0); }
        set { UserDataManager.SetInt(KEY_RANKING, value); }
    }
    public int PVPTotal
    {
        get { return UserDataManager.GetInt(KEY_PVP_TOTAL, 0); }
        set { UserDataManager.SetInt(KEY_PVP_TOTAL, value); }
    }
    public int PVPWin
    {
        get { return UserDataManager.GetInt(KEY_PVP_WIN, 0); }
        set { UserDataManager.SetInt(KEY_PVP_WIN, value); }
    }
    public float PVPRate
    {
        // Defaults to 0.5 when no PVP rate has been stored.
        get { return UserDataManager.GetFloat(KEY_PVP_RATE, .5f); }
        set { UserDataManager.SetFloat(KEY_PVP_RATE, value); }
    }
    public int League
    {
        get { return UserDataManager.GetInt(KEY_LEAGUE, 0); }
        set { UserDataManager.SetInt(KEY_LEAGUE, value); }
    }
    public UserDataManager._Int UpgradeLevel = new UserDataManager._Int(KEY_UPGRADE_LEVEL, 0);
    public int Tutorial
    {
        // -1 when unset, so "no tutorial step yet" stays distinct from step 0 (TUTORIAL_DICE).
        get { return UserDataManager.GetInt(KEY_TUTORIAL, -1); }
        set { UserDataManager.SetInt(KEY_TUTORIAL, value); }
    }
    public UserDataManager._Bool Tutorials = new UserDataManager._Bool(KEY_TUTORIALS, false);
    public int BuildingCount
    {
        get { return UserDataManager.GetInt(KEY_BUILDING_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_BUILDING_COUNT, value); }
    }
    public UserDataManager._Int BuildingFloor = new UserDataManager._Int(KEY_BUILDING_FLOOR, 0);
    public UserDataManager._Int BuildingLevel = new UserDataManager._Int(KEY_BUILDING_LEVEL, 0);
    public UserDataManager._Long BuildingIncome = new UserDataManager._Long(KEY_BUILDING_INCOME, 0L);
    public UserDataManager._Int Mission = new UserDataManager._Int(KEY_MISSION, 0);
    public UserDataManager._Int MissionComplete = new UserDataManager._Int(KEY_MISSION_COMPLETE, 0);
	// 일일미션
    public int MissionDaily5MinDate
    {
        get { return UserDataManager.GetInt(KEY_MISSION_DAILY_5MIN_DATE, 0); }
        set { UserDataManager.SetInt(KEY_MISSION_DAILY_5MIN_DATE, value); }
    }
    public int MissionDaily5Min
    {
        get { return UserDataManager.GetInt(KEY_MISSION_DAILY_5MIN, 0); }
        set { UserDataManager.SetInt(KEY_MISSION_DAILY_5MIN, value); }
    }
    public int PushIdRolls
    {
        // -1 marks that no push id has been stored; the same holds for PushIdDaily.
        get { return UserDataManager.GetInt(KEY_PUSH_ID_ROLLS, -1); }
        set { UserDataManager.SetInt(KEY_PUSH_ID_ROLLS, value); }
    }
    public int PushIdDaily
    {
        get { return UserDataManager.GetInt(KEY_PUSH_ID_DAILY, -1); }
        set { UserDataManager.SetInt(KEY_PUSH_ID_DAILY, value); }
    }
    public long FreeRollsBonusTime
    {
        get { return UserDataManager.GetLong(KEY_FREE_ROLLS_BONUS_TIME, 0L); }
        set { UserDataManager.SetLong(KEY_FREE_ROLLS_BONUS_TIME, value); }
    }
    public int FreeRollsBonusCount
    {
        get { return UserDataManager.GetInt(KEY_FREE_ROLLS_COUNT, 0); }
        set { UserDataManager.SetInt(KEY_FREE_ROLLS_COUNT, value); }
    }
    public int Spins
    {
        get { return UserDataManager.GetInt(KEY_SPINS, 0); }
        set { UserDataManager.SetInt(KEY_SPINS, value); }
    }
    public int BoughtTicket30Days
    {
        get { return UserDataManager.GetInt(KEY_BOUGHT_TICKET_30DAYS, 0); }
        set { UserDataManager.SetInt(KEY_BOUGHT_TICKET_30DAYS, value); }
    }
    public int BoughtTicket30DaysExpire
    {
        get { return UserDataManager.GetInt(KEY_BOUGHT_TICKET_30DAYS_EXPIRE, 0); }
        set { UserDataManager.SetInt(KEY_BOUGHT_TICKET_30DAYS_EXPIRE, value); }
    }
    public int Ticket30DaysLogin
    {
        get { return UserDataManager.GetInt(KEY_TICKET_30DAYS_LOGIN, 0); }
        set { UserDataManager.SetInt(KEY_TICKET_30DAYS_LOGIN, value); }
    }
    public int Share
    {
        get { return UserDataManager.GetInt(KEY_SHARE, 0); }
        set { UserDataManager.SetInt(KEY_SHARE, value); }
    }
    public int Review
    {
        get { return UserDataManager.GetInt(KEY_REVIEW, 0); }
        set { UserDataManager.SetInt(KEY_REVIEW, value); }
    }
    public bool Music
    {
        // Music and PushMessage both read true when no value is stored.
        get { return UserDataManager.GetBool(KEY_MUSIC, true); }
        set { UserDataManager.SetBool(KEY_MUSIC, value); }
    }
    public bool PushMessage
    {
        get { return UserDataManager.GetBool(KEY_PUSH_MESSAGE, true); }
        set { UserDataManager.SetBool(KEY_PUSH_MESSAGE, value); }
    }


    /// <summary>
    /// Keyed by Facebook id; GetFacebookInfo rebuilds it from the friends request.
    /// </summary>
    public Dictionary<string, pFriend> Friends = new Dictionary<string, pFriend>();
    public delegate void OnIntValueChanged(int value);
    public OnIntValueChanged onLevelChanged;

    public Texture2D Image;

    /// <summary>
    /// Reset runs first, so values from a previous user do not mix with the new ones. The pUser
    /// fields are written next, and Money also raises HighScore here. Deserialize runs last, so a
    /// stored high score in user.Data overwrites the one the Money setter just wrote. An empty Data
    /// string skips Deserialize, leaving the registered keys at their defaults.
    /// </summary>
    public void SetData(pUser user)
    {
        UserDataManager.Reset();
        Name = user.Name;
        ID = user.UserID;
        Locale = user.Locale;
        Session = user.Session;
        FacebookID = user.FacebookID;
        GoogleID = user.GoogleID;
        Money = user.Money;
        Gem = user.Gem;
        if (user.Data.Length > 0) Deserialize(user.Data);
    }

    /// <summary>
    /// Only drops the singleton reference; values already in storage are not touched.
    /// </summary>
    public static void Clear()
    {
        current = null;
    }

    public string Serialize()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        for (int i = 0, cnt = keys.Count; i < cnt; i++)
        {
            string key = keys[i];
            // Copies the raw stored string as it is, without converting it back to a typed value,
            // so Deserialize can write it back unchanged.
            string value = SecurityPlayerPrefs.GetRawValue(key);
            // Keys with no stored value are left out, so a missing key in the JSON means the
            // property later reads its default.
            if (value.Length > 0)
                dict.Add(key, value);
        }
        return Json.Serialize(dict);
    }

    public void Deserialize(string text)
    {
        // The cast expects a JSON object whose values are all strings; a number or nested object
        // as a value makes the (string) cast throw. Keys are not checked against keys, so every
        // key in the text is written.
        Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(text);
        var e = dict.GetEnumerator();
        while (e.MoveNext())
        {
            SecurityPlayerPrefs.SetRawValue(e.Current.Key, (string)e.Current.Value);
            // Invalidated right after its raw value changes, so the UserDataManager entry for that
            // key is refreshed in step with the write.
            UserDataManager.Invalidate(e.Current.Key);
        }
    }

    /// <summary>
    /// Signs out only from the provider matching LoginType, and only if that provider is still
    /// connected. The chained assignment stores LOGIN_NONE in LoginType and then copies it to
    /// LastLogin before GoToLoading resets state.
    /// </summary>
    public void Logout()
    {
        if (LoginType == LOGIN_FACEBOOK && FB.IsLoggedIn)
        {
            FB.LogOut();
        }
        else if (LoginType == LOGIN_GOOGLE && GooglePlayConnection.Instance.IsConnected)
        {
            GooglePlayConnection.Instance.Disconnect();
        }

        LastLogin = LoginType = LOGIN_NONE;
        GoToLoading();
    }

    /// <summary>
    /// Order matters: the singleton and UserDataManager are cleared before the scene load, so the
    /// loading scene starts from empty user state and a new Current.
    /// </summary>
    void GoToLoading()
    {
        Clear();
        UserDataManager.Reset();
        TimeManager.Instance.Clear();
        UserController.Clear();
        SceneManager.LoadScene((int)SceneID.LOADING);
    }

    public void Login(int index)
    {
        // 0 starts a Google sign-in and 1 a Facebook sign-in; any other index does nothing.
        switch (index)
        {
            case 0: // google
                // Subscribed before Connect so the result cannot be missed;
                // OnGoogleConnectionResult removes itself when it runs.
                GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
                GooglePlayConnection.Instance.Connect();
                break;
            case 1: // facebook
                List<string> perms = new List<string>();
                perms.Add("public_profile");
                perms.Add("user_photos");
                perms.Add("user_location");
                perms.Add("user_friends");
                FB.LogInWithReadPermissions(perms, result =>
                {
                    // On any non-cancelled result the login type and the "user_id" value are
                    // stored, profile data is fetched, the option popup closes if shown, and a
                    // Google connection is dropped so only Facebook stays signed in.
                    if (result.Cancelled == false)
                    {
                        LoginType = LOGIN_FACEBOOK;
                        FacebookID = result.ResultDictionary["user_id"].ToString();
                        GetFacebookInfo();
                        if (OptionPopup.Instance.Visible)
                            OptionPopup.Instance.OnBtnCancel();
                        if (GooglePlayConnection.Instance.IsConnected)
                            GooglePlayConnection.Instance.Disconnect();
                    }
                });
                break;
        }
    }

    void GetFacebookInfo()
    {
        // The three Graph requests are independent, so their callbacks can finish in any order.
        // CheckExist here uses the FacebookID set in the login callback; it is then overwritten
        // with the "id" field of this response.
        FB.API("me?fields=name,locale", Facebook.Unity.HttpMethod.GET, result_name =>
        {
            Name = result_name.ResultDictionary["name"].ToString();
            CheckExist(LOGIN_FACEBOOK, FacebookID);
            SimpleChatListener.Instance.ChangeName();
            RankingPanel.Instance.Refresh();
            string locale = result_name.ResultDictionary["locale"].ToString().Replace("_", "-");
            // A value like "en_US" becomes "en-US", length 5, and Substring(3, 2) gives "US",
            // stored as "us". Any other length leaves Locale unchanged.
            if (locale.Length == 5)
                Locale = locale.Substring(3, 2).ToLower();
            FacebookID = result_name.ResultDictionary["id"].ToString();
        });
        FB.API("me/friends", Facebook.Unity.HttpMethod.GET, result_friends =>
        {
            List<object> friends;
            if (result_friends.ResultDictionary.TryGetValue("data", out friends))
            {
                Current.Friends.Clear();
                // The player's own entry goes in first with their user ID; friends get an empty
                // user ID, keyed by their Facebook id.
                Current.Friends.Add(Current.FacebookID, new pFriend(Current.ID, Current.FacebookID));
                for (int i = 0; i < friends.Count; i++)
                {
                    Dictionary<string, object> dict = friends[i] as Dictionary<string, object>;
                    string facebookID;
                    // Entries without an "id" field are skipped.
                    if (dict.TryGetValue("id", out facebookID))
                    {
                        Current.Friends.Add(facebookID, new pFriend(string.Empty, facebookID));
                    }
                }
            }
        });
        FB.API("me/picture?type=small", Facebook.Unity.HttpMethod.GET, result_picture =>
        {
            // Sets the profile image and Image together, and writes LoginType once more when the
            // picture arrives.
            GamePanel.Instance.imgProfile.texture = Image = result_picture.Texture;
            LoginType = LOGIN_FACEBOOK;
        });
    }

    void OnGoogleConnectionResult(GooglePlayConnectionResult result)
    {
        // Unsubscribed first, so the handler runs once per Login call whether the connection
        // succeeded or not; a failed result does nothing else.
        GooglePlayConnection.ActionConnectionResultReceived -= OnGoogleConnectionResult;
        if (result.IsSuccess)
        {
            GoogleID = GooglePlayManager.Instance.player.playerId;
            Name = GooglePlayManager.Instance.player.name;
            // LoginType, CheckExist and the chat name change only happen once the small photo has
            // loaded, not on the connection result itself.
            GooglePlayManager.Instance.player.SmallPhotoLoaded += (Texture2D obj) =>
            {
                GamePanel.Instance.imgProfile.texture = Image = obj;
                LoginType = LOGIN_GOOGLE;
                CheckExist(LOGIN_GOOGLE, GooglePlayManager.Instance.player.playerId);
                SimpleChatListener.Instance.ChangeName();
            };
            if (OptionPopup.Instance.Visible)
                OptionPopup.Instance.OnBtnCancel();
        }
    }

    void CheckExist(int loginType, string userID)
    {
        pCheckExist req = new pCheckExist();
        // The same login type is stored in LastLogin and sent in the request.
        LastLogin = req.LoginType = loginType;
        req.UserID = userID;
        UserController.CheckExist(req, response =>
        {
            pCheckExist info = response as pCheckExist;
            // A new account gets an empty pBase update with no callback; an existing one goes
            // through GoToLoading, which clears the singleton, storage caches and controllers and
            // reloads the loading scene.
            if (info.IsNew)
                UserController.Update(new pBase(), null);
            else
                GoToLoading();
        });
    }
}

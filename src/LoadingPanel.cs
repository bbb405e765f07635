/*
 * Signs the player in through a Facebook session, a saved guest login, Google Play, or the buttons
 * shown when none of these apply, then loads the Main scene. OnFBInit picks the path, and each
 * path gathers an identity and profile image before calling Login. Login sends the request, stores
 * the returned user data and clears the ID of the provider not used. AnimLoading then loads Main
 * and shows progress on the bar, and an isLoading flag ensures the scene is requested only once
 * even if Login completes more than once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class LoadingPanel : MonoBehaviour
{
    public Slider barLoading;
    public GameObject buttons;
    public GameObject btnGoogle;

    private bool isLoading;
    private int loginType;

    void Awake()
    {
        barLoading.value = 0;
        buttons.SetActive(false);
    }

    void Start()
    {
        // The login decision waits for the Facebook SDK to initialize, because OnFBInit checks
        // FB.IsLoggedIn first.
        if (FB.IsInitialized) {
            OnFBInit();
        } else {
            FB.Init(OnFBInit);
        }

        AndroidGoogleAnalytics.Instance.StartTracking();
    }

    void OnFBInit()
    {
        FB.ActivateApp();
        if (FB.IsLoggedIn)
        {
            GetFacebookInfo();
        }
        else if (UserData.Current.LoginType == UserData.LOGIN_GUEST)
        {
            loginType = UserData.LOGIN_GUEST;
            Login();
        }
		else if (UserData.Current.LoginType == UserData.LOGIN_GOOGLE|| UserData.LastLogin == UserData.LOGIN_GOOGLE)
        {
            if (SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
            {
                UserData.Current.GoogleID = SA_Singleton<GooglePlayManager>.Instance.player.playerId;
                UserData.Current.Name = SA_Singleton<GooglePlayManager>.Instance.player.name;
                loginType = UserData.LOGIN_GOOGLE;
                Login();
            }
            else
            {
                GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
                SA_Singleton<GooglePlayConnection>.Instance.Connect();
            }
        }
        else
        {
            buttons.SetActive(true);
        }
    }

    void Login()
    {
        buttons.SetActive(false);
        UserData.Current.LoginType = loginType;

        // When the network is unreachable, the popup's callback calls Login again, so it retries
        // until a connection exists.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            UserController.Login(new pBase(), (BaseProtocol response) =>
            {
                var login = response as pBase;

                UserData.Current.SetData(login.User);
                // Reassigned after SetData so the chosen login type is the final value.
                UserData.Current.LoginType = loginType;

                switch (loginType)
                {
                    case UserData.LOGIN_FACEBOOK:
                        UserData.Current.GoogleID = string.Empty;
                        break;
                    case UserData.LOGIN_GOOGLE:
                        UserData.Current.FacebookID = string.Empty;
                        break;
                }

                StartCoroutine(AnimLoading());
            });
        }
        else
        {
            MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"), () => 
            {
                Login();
            });
        }
    }

    public void OnBtnClicked(int index)
    {
        // Both provider IDs are cleared before the chosen provider fills in its own. Index 0 is
        // Google, 1 is Facebook and 2 is guest.
        UserData.Current.FacebookID = string.Empty;
        UserData.Current.GoogleID = string.Empty;

        switch (index)
        {
            case 0:
                {
                    UserData.Current.ID = string.Empty;

                    if (SA_Singleton<GooglePlayConnection>.Instance.IsConnected)
                    {
                        UserData.Current.GoogleID = SA_Singleton<GooglePlayManager>.Instance.player.playerId;
                        UserData.Current.Name = SA_Singleton<GooglePlayManager>.Instance.player.name;
                        loginType = UserData.LOGIN_GOOGLE;
                        Login();
                    }
                    else
                    {
                        GooglePlayConnection.ActionConnectionResultReceived += OnGoogleConnectionResult;
                        SA_Singleton<GooglePlayConnection>.Instance.Connect();
                    }
                }
                break;
            case 1:
                {
					UserData.Current.ID = string.Empty;

                    System.Collections.Generic.List<string> permissions = new System.Collections.Generic.List<string>();
                    permissions.Add("public_profile");
				    permissions.Add("user_photos");
				    permissions.Add("user_location");
				    permissions.Add("user_friends");

                    FB.LogInWithReadPermissions(permissions, (ILoginResult result) =>
                    {
                        UserData.Current.FacebookID = result.ResultDictionary["user_id"].ToString();
                        GetFacebookInfo();
                    });
                }
                break;
            case 2:
                {
                    UserData.Current.Name = "Guest";
                    loginType = UserData.LOGIN_GUEST;
                    Login();
                }
                break;
        }
    }

    void OnGoogleConnectionResult(GooglePlayConnectionResult result)
    {
        // Unsubscribes first so each Connect call handles only one result.
        GooglePlayConnection.ActionConnectionResultReceived -= OnGoogleConnectionResult;

        if (result.IsSuccess)
        {
            UserData.Current.GoogleID = SA_Singleton<GooglePlayManager>.Instance.player.playerId;
            UserData.Current.Name = SA_Singleton<GooglePlayManager>.Instance.player.name;

            // On success, Login waits until the small profile photo has loaded, so the image is
            // set before the server call.
            SA_Singleton<GooglePlayManager>.Instance.player.SmallPhotoLoaded += (obj) => 
            {
                UserData.Current.Image = obj;

                loginType = UserData.LOGIN_GOOGLE;
                Login();
            };
        }
    }

    void GetFacebookInfo()
    {
        FB.API("me?fields=name,locale", HttpMethod.GET, (IGraphResult result_name) => 
        {
            UserData.Current.Name = result_name.ResultDictionary["name"].ToString();

            // A locale such as "en_US" becomes "en-US", and only a five-character form is used,
            // storing "us". Other lengths leave Locale unchanged.
            var locale = result_name.ResultDictionary["locale"].ToString().Replace("_", "-");
            if(locale.Length == 5)
            {
                UserData.Current.Locale = locale.Substring(3, 2).ToLower();
            }
            
            UserData.Current.FacebookID = result_name.ResultDictionary["id"].ToString();
        });

        FB.API("me/friends", HttpMethod.GET, (IGraphResult result_friends) => 
        {
            List<object> dataFriends;

            if (Facebook.Unity.Utilities.TryGetValue(result_friends.ResultDictionary, "data", out dataFriends))
            {
                // The list is rebuilt each time, with the player's own entry keyed by FacebookID
                // first, then one entry per friend with an empty ID.
                UserData.Current.Friends.Clear();
                UserData.Current.Friends.Add(UserData.Current.FacebookID, new pFriend(UserData.Current.ID, UserData.Current.FacebookID));

                for (var i = 0; i < dataFriends.Count; i++)
                {
                    var dic = dataFriends[i] as Dictionary<string, object>;

                    string id;
                    if(Facebook.Unity.Utilities.TryGetValue(dic, "id", out id))
                    {
                        UserData.Current.Friends.Add(id, new pFriend(string.Empty, id));
                    }
                }
            }
        });

        // Only the picture request calls Login. The name and friends requests write their data
        // separately when they return.
        FB.API("me/picture?type=small", HttpMethod.GET, (IGraphResult result_picture) =>
        {
            UserData.Current.Image = result_picture.Texture;

            loginType = UserData.LOGIN_FACEBOOK;
            Login();
        });
    }

    IEnumerator AnimLoading()
    {
        if (isLoading == true)
        {
            yield break;
        }
        isLoading = true;

        var loading = SceneManager.LoadSceneAsync("Main");
        // The loop updates the bar while progress stays below 0.9, the point where the async scene
        // load reports it is loaded but not yet activated. The bar is then set to full.
        while (loading.progress < 0.9f)
        {
            yield return new WaitForEndOfFrame();
            barLoading.value = loading.progress;
        }
        barLoading.value = 1;
    }
}

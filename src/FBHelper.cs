/*
 * Signs the player in through Facebook and then the GameSparks backend, and afterwards fills the
 * shared UltimateController singleton with profile, resume and catalogue data. FacebookLogin
 * initialises the SDK if needed and hands off to ConnectFacebookToGameSparks, which asks for read
 * permissions and, once logged in, calls FBLoginGameSparks to exchange the access token with the
 * backend. That reply decides the caller's callback, an optional guest-progress merge, an offline
 * single-player resume within 20 seconds, and sending the push token held by GSHelper. Other
 * members use the Graph API for the profile picture, friends and likes, and offer sharing, invites
 * and logout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;
using Facebook.Unity;
using GameSparks.Api;
using GameSparks.Core;
using GameSparks.Platforms;
using GameSparks.RT;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using Firebase.Messaging;
using GameSparks.Api.Responses;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FBHelper : MonoSingleton<FBHelper>
{
    /// <summary>
    /// Assigned from outside; FBLoginGameSparks logs a "Login Error" event through it when the
    /// backend reply has no script data.
    /// </summary>
    public GoogleAnalyticsV4 googleAnalytics;
    public delegate void FacebookLoginCallBack(bool success);
    public delegate void FacebookLogOutCallBack();
    /// <summary>
    /// Initialises the SDK and records an app activation, either in the init callback or at once
    /// when the SDK is already initialised; the null second argument passes no hide-Unity handler.
    /// </summary>
    public override void Init()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(delegate ()
            {
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
                else
                {
                    Debug.LogWarning("FB Init problem");
                }
            },
                null);
        }
        else
        {
            FB.ActivateApp();
        }
    }
        
    /// <summary>
    /// Entry point for login: the callback receives true after the backend accepts the token, and
    /// false when Facebook login fails or the backend reply has errors. A cancelled login that
    /// leaves the SDK logged in reloads scene 1 instead of calling it.
    /// </summary>
    public void FacebookLogin(FacebookLoginCallBack onFacebookLogin)
    {
        Debug.Log("Connecting Facebook With GameSparks...");
        if (!FB.IsInitialized)
        {
            Debug.Log("Initializing Facebook...");
            // Init runs asynchronously, so the login continues in its callback; the lambda
            // discards the null that ConnectFacebookToGameSparks returns.
            FB.Init(() => ConnectFacebookToGameSparks(onFacebookLogin));
        }
        else
        {
            FB.ActivateApp();
            ConnectFacebookToGameSparks(onFacebookLogin);
        }
    }

    /// <summary>
    /// Runs once the SDK is ready (FB.Init's callback, or at once when it already was): logs in
    /// to Facebook, then to the backend. Always returns null. Should the SDK not be initialised,
    /// it calls FacebookLogin again.
    /// </summary>
    private InitDelegate ConnectFacebookToGameSparks(FacebookLoginCallBack onFacebookLogin)
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            Debug.Log("Logging Into Facebook...");
            // All three read permissions are requested in one prompt, and the resulting token is
            // what the backend later receives.
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, delegate (ILoginResult result)
            {
                // FB.IsLoggedIn is checked before Cancelled, so a cancel while an earlier session
                // is still active takes the reload path rather than reporting failure.
                if (FB.IsLoggedIn)
                {
                    if (result.Cancelled)
                    {
                        Debug.Log("error while fb login");
                        MonoSingleton<UltimateController>.Instance.isFacebookLogBefore = false;
                        // Reloads build scene 1 after clearing isFacebookLogBefore;
                        // onFacebookLogin is not called on this path.
                        SceneManager.LoadScene(1);
                    }
                    else
                    {
                        Debug.Log("Logged In, Connecting GS via FB..  ");
                        FBLoginGameSparks(onFacebookLogin);
                    }
                }
                else
                {
                    onFacebookLogin(false);
                    Debug.LogWarning("Facebook Login Failed:" + result.Error);
                }
            });
        }
        else
        {
            FacebookLogin(onFacebookLogin);

        }
        return null;
    }
        
    /// <summary>
    /// Exchanges the current Facebook access token for a backend session and then sets up the
    /// player's state from the reply, before reporting the outcome through onFacebookLogin.
    /// </summary>
    public void FBLoginGameSparks(FacebookLoginCallBack onFacebookLogin)
    {
        GSRequestData attr = new GSRequestData();
        // The app version travels as script data, so the backend script can read it together with
        // the login.
        attr.AddString("clientVersion", Application.version);
        // The request switches to the backend player already tied to this Facebook account where
        // possible, and does not link the account to the player currently signed in.
        new FacebookConnectRequest().SetScriptData(attr).
            SetAccessToken(AccessToken.CurrentAccessToken.TokenString).
            SetDoNotLinkToCurrentPlayer(true).
            SetSwitchIfPossible(true).
            Send(fbauth_response =>
            {
                if (fbauth_response != null && fbauth_response.ScriptData != null)
                {
                    // The script data is parsed as LoginResponse; only extra.appRateBonus is kept,
                    // as UltimateController.rateBonus.
                    LoginResponse logResult = FSerializer.FromJson<LoginResponse>(fbauth_response.ScriptData.JSON);
                    MonoSingleton<UltimateController>.Instance.rateBonus = logResult.extra.appRateBonus;
                }
                else
                {
                    googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("Login Error"));
                }
                MonoSingleton<UltimateController>.Instance.displayName = fbauth_response.DisplayName;
                MonoSingleton<UltimateController>.Instance.userId = fbauth_response.UserId;
                // A guest's progress is merged only for a player the backend has just created, and
                // only when a guest id is stored; GetValueOrDefault treats a missing NewPlayer
                // flag as false.
                if (fbauth_response.NewPlayer.GetValueOrDefault() && MonoSingleton<UltimateController>.Instance.guestPlayerId != string.Empty)
                {
                    FBLoginSync();
                }
                if (!fbauth_response.HasErrors)
                { 
                    Debug.Log("singlePlayerResumeGame: " + MonoSingleton<UltimateController>.Instance.singlePlayerResumeGame);
                    if (MonoSingleton<UltimateController>.Instance.singlePlayerResumeGame)
                    {
                        MonoSingleton<UltimateController>.Instance.checkTime = MonoSingleton<UltimateController>.Instance.dataTime;
                        // resumeGameTimeLeft holds the whole seconds elapsed since the saved
                        // dataTime, truncated by the int cast: a save made 12.7 s ago gives 12.
                        MonoSingleton<UltimateController>.Instance.resumeGameTimeLeft = (int)(System.DateTime.Now - MonoSingleton<UltimateController>.Instance.checkTime).TotalSeconds;
                        MonoSingleton<UltimateController>.Instance.bet = FSerializer.FromJson<NoServerSaveData>(MonoSingleton<UltimateController>.Instance.dataNoServerDataString).bet;


                        // The saved offline game is resumed only within 20 seconds of the save: 15
                        // s elapsed resumes it, while 25 s sets noServerCountinue to false
                        // instead.
                        if ((System.DateTime.Now - MonoSingleton<UltimateController>.Instance.checkTime).TotalSeconds <= 20)
                        {
                            MonoSingleton<UltimateController>.Instance.noServerGame = true;
                            MonoSingleton<UltimateController>.Instance.checkTimeSec = (int)(System.DateTime.Now - MonoSingleton<UltimateController>.Instance.checkTime).TotalSeconds;
                            MonoSingleton<UltimateController>.Instance.noServerDataLoad = new NoServerSaveData();
                            // The fresh instance is replaced at once by the parsed save, and
                            // resumeTimePassed then records the elapsed seconds on it.
                            MonoSingleton<UltimateController>.Instance.noServerDataLoad = FSerializer.FromJson<NoServerSaveData>(MonoSingleton<UltimateController>.Instance.dataNoServerDataString);
                            MonoSingleton<UltimateController>.Instance.noServerDataLoad.resumeTimePassed = (int)(System.DateTime.Now - MonoSingleton<UltimateController>.Instance.checkTime).TotalSeconds;
                            MonoSingleton<UltimateController>.Instance.noServerCountinue = true;
                            Debug.Log("single player back");
                            List<EventAttribute> eventAttributeList = new List<EventAttribute>();
                            EventAttribute attr;
                            attr = new EventAttribute();
                            attr.key = "infoKeys";
                            attr.value = "profile";
                            eventAttributeList.Add(attr);
                            RequestClass.GSRequest("GET_PLAYER_INFO", eventAttributeList, response =>
                            {
                                if (!response.HasErrors)
                                {
                                    string scriptJson = response.ScriptData.JSON;
                                    PlayerProfileHelper tempScript = FSerializer.FromJson<PlayerProfileHelper>(scriptJson);
                                    MonoSingleton<UltimateController>.Instance.playerProfileClass = tempScript.profile;
                                    // peerId is set to 1 on the fetched profile, whatever the
                                    // server sent.
                                    MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId = 1;
                                }
                            });
                            // Catalogue loading starts alongside the profile request; neither
                            // waits for the other.
                            GetMetaData();
                        }
                        else
                        {
                            MonoSingleton<UltimateController>.Instance.noServerCountinue = false;
                        }

                        // The resume flag is cleared whether or not the save was recent enough, so
                        // a later login does not try it again.
                        MonoSingleton<UltimateController>.Instance.singlePlayerResumeGame = false;
                    }
                    else
                    {
                        MonoSingleton<UltimateController>.Instance.noServerGame = false;
                    }

                    // The success callback runs before the push token is sent. With no token yet,
                    // one attempt is repeated 3 seconds later through InvokePushNot, which Invoke
                    // calls by name, so renaming it breaks the retry.
                    onFacebookLogin(true);
                    if (MonoSingleton<GSHelper>.Instance.token == string.Empty)
                    {
                        Invoke("InvokePushNot", 3f);
                    }
                    else
                    {
                        MonoSingleton<GSHelper>.Instance.PushNot(MonoSingleton<GSHelper>.Instance.token);
                    }
                }
                else
                {
                    onFacebookLogin(false);
                    Debug.LogWarning(fbauth_response.Errors.JSON);
                }
            }
        );
    }
    /// <summary>
    /// Sends whatever token GSHelper holds 3 seconds after login, without checking again whether it
    /// is empty.
    /// </summary>
    void InvokePushNot()
    {
        MonoSingleton<GSHelper>.Instance.PushNot(MonoSingleton<GSHelper>.Instance.token);
    }

    /// <summary>
    /// Sends guestPlayerId to the backend as linkedPlayerId to merge the guest player's progress
    /// into the new Facebook player. A good reply is parsed as FriendsInfo and replaces
    /// friendsClass, and an error reply changes nothing.
    /// </summary>
    private void FBLoginSync()
    {
        List<EventAttribute> eventAttributeList = new List<EventAttribute>();
        EventAttribute attr;

        attr = new EventAttribute();
        attr.key = "linkedPlayerId";
        attr.value = MonoSingleton<UltimateController>.Instance.guestPlayerId;
        eventAttributeList.Add(attr);

        RequestClass.GSRequest("UPDATE_USER_PROGRESS", eventAttributeList, response =>
        {
            if (!response.HasErrors)
            {
                string scriptJson = response.ScriptData.JSON;
                Debug.Log(scriptJson);
                FriendsInfo tempScript = FSerializer.FromJson<FriendsInfo>(scriptJson);
                MonoSingleton<UltimateController>.Instance.friendsClass = tempScript;
            }
        });
    }

    /// <summary>
    /// The Graph picture query serves only as a check: when it returns a texture without error, the
    /// picture is downloaded again at 300 by 300 from the stored profile fbid. It is saved as
    /// facebookProfilePicture when that download finishes.
    /// </summary>
    public void GetFacebookPic()
    {
        string query = "me/picture?type=square&height=200&width=200";
        FB.API(query, HttpMethod.GET, result =>
        {
            if (result.Error == null)
            {
                if (result.Texture != null)
                {
                    DownloadImageWith(this, FacebookProfilePicture(MonoSingleton<UltimateController>.Instance.playerProfileClass.fbid), (pp) =>
                    {

                        MonoSingleton<UltimateController>.Instance.facebookProfilePicture = pp;
                    });
                }

            }
        });

    }

    /// <summary>
    /// Runs the download as a coroutine on monoObj, so it stops if that object's GameObject is
    /// destroyed or deactivated, and wraps the whole texture in a sprite pivoted at its centre.
    /// </summary>
    public static void DownloadImageWith(MonoBehaviour monoObj, string url, Action<Sprite> onCompleted)
    {
        monoObj.StartCoroutine(DownloadImageCoroutine(url, (texture) =>
        {
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            onCompleted(sprite);
        }));
    }
    public static IEnumerator DownloadImageCoroutine(string url, Action<Texture2D> onCompleted)
    {
        // The 1 by 1 texture is resized by LoadImageIntoTexture to the downloaded image's size.
        var texture = new Texture2D(1, 1);

        var www = new WWW(url);
        yield return www;

        // A failed download calls nothing back, so the placeholder is not passed on as a picture.
        if (www.error == null)
        {
            www.LoadImageIntoTexture(texture);
            onCompleted(texture);
        }
    }

    /// <summary>
    /// Builds the Graph API picture address for a Facebook id at 300 by 300; the id is inserted as
    /// given, without escaping.
    /// </summary>
    public static string FacebookProfilePicture(string fbid)
    {
        return "https://graph.facebook.com/" + fbid + "/picture?width=300&height=300";
    }

    /// <summary>
    /// Clears the logged-in flag, resets the GameSparks connection and logs out of Facebook, then
    /// calls onFbLogout at once without waiting on either.
    /// </summary>
    public void FacebookLogout(FacebookLogOutCallBack onFbLogout)
    {
        MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn = false;
        GameSparks.Core.GS.Reset();
        FB.LogOut();
        onFbLogout();
    }

    /// <summary>
    /// Shares fixed title and description text with no link or photo; OnShare only logs the
    /// outcome.
    /// </summary>
    public void Share()
    {
        FB.ShareLink(contentURL: null, contentTitle: ("I got 400 coins in GIN RUMMY"), contentDescription: ("You should play"), photoURL: null, callback: OnShare);
    }
    private void OnShare(IShareResult result)
    {
        // A cancel or any error counts as failure; otherwise a post id is logged when the platform
        // returns one.
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.LogWarning("Share Link: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
            Debug.Log("Share Link postid: " + result.PostId);
        }
        else
        {
            Debug.Log("Share Link Succesful");
        }
    }

    public void InviteFriends()
    {
        // Opens the request dialog with a fixed message and title and no recipients, filters, data
        // or limit; the raw reply is only logged.
        FB.AppRequest("Hey! Come and play this awesome game!",
            null, null, null, null, "", "GIN RUMMY ONLINE",
            result =>
            {
                Debug.Log(result.RawResult);
            }
        );
    }

    public void GetFriendsList()
    {
        string query = "me/friends";
        FB.API(query, HttpMethod.GET, result =>
        {
            // An error reply has no "data" list, so it lists nothing.
            if (result.Error != null) return;
            // MiniJSON yields nested dictionaries and lists; each entry under "data" is read for
            // its "name", which is only logged.
            var dictionary = (Dictionary<string, object>)Json.Deserialize(result.RawResult);
            var friendsList = (List<object>)dictionary["data"];
            foreach (var dict in friendsList)
            {
                Debug.Log("friends: " + ((Dictionary<string, object>)dict)["name"]);
            }
        });
    }

    public void PageLikes()
    {
        string query = "me/likes/";
        FB.API(query, HttpMethod.GET, result =>
        {
            if (result.Error != null) return;
            // Parses the reply the same way as GetFriendsList and logs each liked page's name.
            var dictionary = (Dictionary<string, object>)Json.Deserialize(result.RawResult);
            var friendsList = (List<object>)dictionary["data"];
            foreach (var dict in friendsList)
            {
                Debug.Log("liked pages:" + ((Dictionary<string, object>)dict)["name"]);
            }
        });
    }

    /// <summary>
    /// Retries 3 seconds after every error.
    /// </summary>
    private void GetMetaData()
    {
        List<EventAttribute> eventAttributeList = new List<EventAttribute>();
        RequestClass.GSRequest("GET_META_DATA", eventAttributeList, response =>
        {
            if (response.HasErrors)
            {
                // Invoke finds the method by its name string, so that string must match the
                // method; retries have no limit while errors continue.
                Invoke("GetMetaData", 3f);
            }
            else
            {
                string scriptJson = response.ScriptData.JSON;
                MetaDataInfo tempScript = FSerializer.FromJson<MetaDataInfo>(scriptJson);
                MonoSingleton<UltimateController>.Instance.roomClass = tempScript.rooms;
                MonoSingleton<UltimateController>.Instance.dialogs = tempScript.dialogs;
                // Items are sorted by itemId first, so each category list below keeps ascending id
                // order.
                tempScript.items.Sort((p1, p2) => p1.itemId.CompareTo(p2.itemId));
                // All six lists are replaced on every successful load, so a repeated load never
                // adds duplicates.
                MonoSingleton<UltimateController>.Instance.allFrames = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allCharms = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allEmoticons = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allCardFronts = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allCardBacks = new List<Item>();
                MonoSingleton<UltimateController>.Instance.allBgs = new List<Item>();
                // Type codes map as 1 frames, 2 charms, 3 card fronts, 4 card backs, 5 emoticons
                // and 6 backgrounds; any other type goes into no list.
                for (int i = 0; i < tempScript.items.Count; i++)
                {
                    if (tempScript.items[i].type == 1)
                    {
                        MonoSingleton<UltimateController>.Instance.allFrames.Add(tempScript.items[i]);
                    }
                    else if (tempScript.items[i].type == 2)
                    {
                        MonoSingleton<UltimateController>.Instance.allCharms.Add(tempScript.items[i]);
                    }
                    else if (tempScript.items[i].type == 3)
                    {
                        MonoSingleton<UltimateController>.Instance.allCardFronts.Add(tempScript.items[i]);
                    }
                    else if (tempScript.items[i].type == 4)
                    {
                        MonoSingleton<UltimateController>.Instance.allCardBacks.Add(tempScript.items[i]);
                    }
                    else if (tempScript.items[i].type == 5)
                    {
                        MonoSingleton<UltimateController>.Instance.allEmoticons.Add(tempScript.items[i]);
                    }
                    else if (tempScript.items[i].type == 6)
                    {
                        MonoSingleton<UltimateController>.Instance.allBgs.Add(tempScript.items[i]);
                    }

                }
            }
        });
    }
}

/*
 * Runs the splash scene. It shows a random hint and waits for GameSparks to become available, or
 * shows a connection popup when the device is offline. A returning Facebook user is logged in
 * again and, one second later, goes to scene 2, passing through the privacy popup if it was never
 * shown. Other starts and failed logins load scene 1. Update popups open on the Listener's minor
 * or major update events, and all three subscriptions are removed in OnDisable.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;

public class SplashManager : MonoBehaviour
{
    // Event Analytics
    public GoogleAnalyticsV4 googleAnalytics;
    // update popUps
    public GameObject minorUpdatePopUp;
    public GameObject majorUpdatePopUp;
    public GameObject connectionPopUp;
    public GameObject privacyPopUp;
    public Text hintText;
    /// <summary>
    /// One of these is shown at random on each start.
    /// </summary>
    private List<string> _hints = new List<string>()
    {
        "Hint: Login with Facebook & play with your Friends",
        "Hint: Level up to play in different tables",
        "Hint: You can send GOLD to your friends",
        "Hint: Play more & get more XP",
        "Hint: You can get XP even if you lost the game",
        "Hint: Send challenge to your friends",
        "Hint: Login with Facebook & enter Leaderboards",
        "Hint: Win more bets & be the number one in leaderboards",
        "Hint: Buy different items using profile button",
        "Hint: Tap your profile to see statistics",
        "Hint: Tap opponent's profile to send friend request",
        "Hint: Customize theme in profile menu",
        "Hint: Send your feedback in help menu",
        "Hint: You can open battery save mode in options menu"
    };


    private void Start()
    {
        // An offline start waits on the connection popup instead of subscribing;
        // ConnectNowButtonPressed subscribes later.
        if (Application.internetReachability != NetworkReachability.NotReachable)
            GS.GameSparksAvailable += OnGameSparksConnected;
        else
        {
            Debug.Log("no internet");
            connectionPopUp.SetActive(true);
            connectionPopUp.GetComponent<Animator>().Play("PopUpCome");
        }

        // generate random hint
        hintText.text = _hints[Random.Range(0, _hints.Count)];

        // Subscribed in Start and removed in OnDisable.
        Listener.minorUpdate += OnMinorUpdate;
        Listener.majorUpdate += OnMajorUpdate;
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        GS.GameSparksAvailable -= OnGameSparksConnected;
        Listener.minorUpdate -= OnMinorUpdate;
        Listener.majorUpdate -= OnMajorUpdate;
    }

    // if there is an minor update for the game, show the popup
    public void OnMinorUpdate()
    {
        Debug.Log("minor update");
        minorUpdatePopUp.SetActive(true);
        minorUpdatePopUp.GetComponent<Animator>().Play("PopUpCome");
    }

    // if there is an major update for the game, show the popup
    public void OnMajorUpdate()
    {
        Debug.Log("major update");
        majorUpdatePopUp.SetActive(true);
        majorUpdatePopUp.GetComponent<Animator>().Play("PopUpCome");
    }

    private void OnGameSparksConnected(bool _isConnected)
    {
        // A failed connection still moves on to scene 1.
        if (_isConnected)
        {
            // a player who logged in with Facebook before logs in with Facebook again
            if (MonoSingleton<UltimateController>.Instance.isFacebookLogBefore)
            {
                // Without a live Facebook session the full Facebook login runs. Otherwise the
                // existing session is used to log in to GameSparks. Both report to
                // OnFacebookLogin.
                if (!FB.IsLoggedIn)
                {
                    MonoSingleton<FBHelper>.Instance.FacebookLogin(OnFacebookLogin);
                }
                else
                {
                    MonoSingleton<FBHelper>.Instance.FBLoginGameSparks(OnFacebookLogin);
                }
            }
            else
            {
                SceneManager.LoadScene(1);
            }
        }
        else
        {
            Debug.Log("GameSparks Not Connected...");
            SceneManager.LoadScene(1);
        }
    }

    private void OnDeviceLogin()
    {
        // Records a device login in both flags, logs the event and loads scene 2.
        MonoSingleton<UltimateController>.Instance.isDeviceLoggedIn = true;
        MonoSingleton<UltimateController>.Instance.isDeviceLogBefore = true;
        googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Login").SetEventAction("Device"));
        SceneManager.LoadScene(2);
    }

    private void OnFacebookLogin(bool success)
    {
        if (success)
        {
            MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn = true;
            MonoSingleton<UltimateController>.Instance.isFacebookLogBefore = true;

            // While waitForScene is set, a successful login stops here. MinorUpdateContinue later
            // clears the flag and loads scene 2 itself.
            if (!MonoSingleton<UltimateController>.Instance.waitForScene)
            {
                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Login").SetEventAction("Facebook"));
                Debug.Log("one sec login");
                MonoSingleton<Listener>.Instance.OneSecPassed();
                // Load is called by name one second after OneSecPassed.
                Invoke("Load", 1);
            }
        }
        else
        {
            // A refused or cancelled Facebook login goes on to the login scene, as the other
            // failures at startup do.
            SceneManager.LoadScene(1);
        }
    }

    private void Load()
    {
        // If LoginSafe is false nothing happens and the splash stays up.
        if (MonoSingleton<UltimateController>.Instance.LoginSafe)
        {
            // The first time, the privacy popup appears instead, and Load2 records that it was
            // shown and loads scene 2.
            if (!MonoSingleton<UltimateController>.Instance.isPrivacyShowed)
            {
                privacyPopUp.SetActive(true);
                privacyPopUp.GetComponent<Animator>().Play("PopUpCome");
            }
            else
            {
                SceneManager.LoadScene(2);
            }
        }
    }

    public void Load2()
    {
        MonoSingleton<UltimateController>.Instance.isPrivacyShowed = true;
        SceneManager.LoadScene(2);
    }

    public void OpenPrivacyLink()
    {
        Application.OpenURL("https://www.studio.example/privacy");
    }

    public void ConnectNowButtonPressed()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // The availability event then routes the player as in Start. If GameSparks is already
            // available, scene 1 loads at once.
            GS.GameSparksAvailable += OnGameSparksConnected;
            connectionPopUp.GetComponent<Animator>().Play("PopUpGo");
            if (GS.Available)
            {
                SceneManager.LoadScene(1);
            }
        }
        else
        {
            Debug.Log("still no internet");
        }
    }

    public void UpdateButtonPressed()
    {
        Application.OpenURL("market://details?id=com.quarevan.gin.rummy");
        // currentVersion is set to the server's gameVersion once the store page is opened.
        MonoSingleton<UltimateController>.Instance.currentVersion = MonoSingleton<UltimateController>.Instance.clientUpdateClass.gameVersion;
    }

    public void MinorUpdateContinue()
    {
        // Clearing waitForScene lets later successful logins go on to Load. This path loads scene
        // 2 directly.
        MonoSingleton<UltimateController>.Instance.waitForScene = false;
        MonoSingleton<Listener>.Instance.OneSecPassed();
        SceneManager.LoadScene(2);
    }
}

/*
 * Drives the login screen. At start it checks device reachability and GameSparks availability, and
 * it preloads scene 2 with activation held back. That scene is released only after a device or
 * Facebook login callback, or continuing past a minor update, and after privacy consent. Each
 * login path sets flags on the UltimateController singleton, calls Listener's OneSecPassed, then
 * runs LoadScene, which either shows the privacy pop-up or allows activation. Update events from
 * Listener show update pop-ups. The retry button races a web request against a seven-second timer,
 * and the first to finish sets shared flags that a third coroutine waits on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FullLoginScript : MonoBehaviour {

    public GoogleAnalyticsV4 googleAnalytics;
    public GameObject fadeObj, loading;

    [Header("Pop Ups")]
    public GameObject minorUpdatePopUp;
    public GameObject majorUpdatePopUp;
    public GameObject banPopUp;
    public GameObject connectionPopUp;
    public GameObject privacyPopUp;

    [Header("Gereksizler")]
    public Image profilePic;
    public Text userNameField;
    public Text connectionInfoField;
    public InputField userNameInput;
    public InputField passwordInput;
    public InputField dummyLoginToken;
    public GameObject dummyLoginButton;

    private AsyncOperation async;
    /// <summary>
    /// _internetResponse turns true once either the connection check or the timeout finishes, and
    /// _isConnected then holds the result that ConnectNowButtonPressedCor reads.
    /// </summary>
    private bool _internetResponse, _isConnected;

    private void Start() {
        // Both reachability and GS.Available must hold before the availability handler is
        // subscribed; otherwise only the connection pop-up is shown.
        if (Application.internetReachability != NetworkReachability.NotReachable && GameSparks.Core.GS.Available) {
            GameSparks.Core.GS.GameSparksAvailable += OnGameSparksConnected;
        } else {
            connectionPopUp.SetActive(true);
            connectionPopUp.GetComponent<Animator>().Play("PopUpCome");
        }

        // Scene index 2 loads in the background from the start, but allowSceneActivation stays
        // false so it cannot open until login and privacy consent reach LoadScene or LoadSceneAfterPrivacy.
        async = SceneManager.LoadSceneAsync(2);
        async.allowSceneActivation = false;
    }

    IEnumerator LoadScene(int sceneNum) {
        // Until privacy has been shown, a login only opens the privacy pop-up and the scene stays
        // held; LoadAfterPrivacy is what then releases it.
        if (!MonoSingleton<UltimateController>.Instance.isPrivacyShowed) {
            privacyPopUp.SetActive(true);
            privacyPopUp.GetComponent<Animator>().Play("PopUpCome");
        } else {
            while (!async.isDone) {
                // Unity pauses an async load at 0.9 progress while activation is disallowed, so
                // reaching 0.9 is the point to allow it; the loop keeps running each frame until
                // isDone.
                if (async.progress >= 0.9f)
                    async.allowSceneActivation = true;

                yield return null;
            }
        }
    }

    /// <summary>
    /// The flag is set first so any later LoadScene call skips the pop-up, then the same release
    /// loop runs.
    /// </summary>
    public void LoadAfterPrivacy() {
        MonoSingleton<UltimateController>.Instance.isPrivacyShowed = true;
        StartCoroutine(LoadSceneAfterPrivacy(2));
    }

    IEnumerator LoadSceneAfterPrivacy(int sceneNum) {
        while (!async.isDone) {
            if (async.progress >= 0.9f)
                async.allowSceneActivation = true;

            yield return null;
        }
    }

    public void OpenPrivacyLink() {
        Application.OpenURL("https://www.cardgames.example/privacy");
    }

    /// <summary>
    /// The parameter shadows the _isConnected field, so this handler only logs and leaves the field
    /// untouched.
    /// </summary>
    void OnGameSparksConnected(bool _isConnected) {
        if (_isConnected)
            Debug.Log("GameSparks Connected...");
        else
            Debug.Log("GameSparks Not Connected...");
    }

    void OnEnable() {
        Listener.minorUpdate += OnMinorUpdate;
        Listener.majorUpdate += OnMajorUpdate;
    }

    void OnDisable() {
        GameSparks.Core.GS.GameSparksAvailable -= OnGameSparksConnected;
        Listener.minorUpdate -= OnMinorUpdate;
        Listener.majorUpdate -= OnMajorUpdate;
        // This also ends any running scene-release loop or connection check along with the
        // subscriptions.
        StopAllCoroutines();
    }

    public void UpdateButtonPressed() {
        Application.OpenURL("market://details?id=com.example.gin.rummy");
        // Records the server-reported gameVersion as the current version when the store page is
        // opened.
        MonoSingleton<UltimateController>.Instance.currentVersion = MonoSingleton<UltimateController>.Instance.clientUpdateClass.gameVersion;
    }

    public void DeviceLogin() {
        // With a saved game pending and noServerGame set, the game is loaded before the server
        // login; LoadGame is cleared so this branch does not repeat, and noServerCountinue is set.
        if (MonoSingleton<UltimateController>.Instance.LoadGame && MonoSingleton<UltimateController>.Instance.noServerGame) {
            Debug.Log("fullLogin LoadGame is true -- device login");
            MonoSingleton<UltimateController>.Instance.Load();
            MonoSingleton<UltimateController>.Instance.LoadGame = false;
            MonoSingleton<UltimateController>.Instance.noServerCountinue = true;
        }

        // The result arrives through OnDeviceLogin; the loading indicator stays up until the scene
        // opens or an update pop-up hides it.
        MonoSingleton<GSHelper>.Instance.DeviceLogin(OnDeviceLogin);
        loading.SetActive(true);
    }


    public void FacebookLogin() {
        if (MonoSingleton<UltimateController>.Instance.LoadGame && MonoSingleton<UltimateController>.Instance.noServerGame) {
            Debug.Log("fullLogin LoadGame is true -- device login");
            MonoSingleton<UltimateController>.Instance.Load();
            MonoSingleton<UltimateController>.Instance.LoadGame = false;
            MonoSingleton<UltimateController>.Instance.noServerCountinue = true;
        }

        MonoSingleton<FBHelper>.Instance.FacebookLogin(OnFacebookLogin);
        loading.SetActive(true);
    }

    public void HelpButtonPressed() {
    }

    /// <summary>
    /// Continuing past a minor update clears waitForScene, then follows the same steps as a
    /// successful login callback.
    /// </summary>
    public void MinorUpdateContinue() {
        MonoSingleton<UltimateController>.Instance.waitForScene = false;
        MonoSingleton<Listener>.Instance.OneSecPassed();
        StartCoroutine(LoadScene(2));

        loading.SetActive(true);
    }

    public void ConnectNowButtonPressed() {
        _internetResponse = false;

        Coroutine countdownCor = null;

        // The check yields at least one frame before calling back, so countdownCor is already
        // assigned when this lambda stops it.
        var connectionCor = StartCoroutine(CheckInternetConnectionCoroutine(isConnected => {
            StopCoroutine(countdownCor);

            _internetResponse = true;
            _isConnected = isConnected;
        }));

        // After seven seconds without a response this logs the No Internet analytics event, stops
        // the request and treats the device as offline.
        countdownCor = StartCoroutine(CountdownCoroutine(() => {
            Debug.Log("full login internet check TIMEOUT");
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("No Internet"));
            StopCoroutine(connectionCor);

            _internetResponse = true;
            _isConnected = false;
        }));

        // Waits for whichever of the two coroutines above reports first.
        StartCoroutine(ConnectNowButtonPressedCor());
    }

    void OnDeviceLogin() {
        MonoSingleton<UltimateController>.Instance.isDeviceLoggedIn = true;
        MonoSingleton<UltimateController>.Instance.isDeviceLogBefore = true;

        // When waitForScene is set, only the login flags are recorded and the scene stays held,
        // for example until MinorUpdateContinue clears the flag and loads it.
        if (!MonoSingleton<UltimateController>.Instance.waitForScene) {
            Debug.Log("one sec login");
            MonoSingleton<Listener>.Instance.OneSecPassed();
            StartCoroutine(LoadScene(2));

            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Login").SetEventAction("Device"));
        }
    }

    void OnFacebookLogin(bool success) {
        if (success) {
            MonoSingleton<UltimateController>.Instance.isFacebookLoggedIn = true;
            MonoSingleton<UltimateController>.Instance.isFacebookLogBefore = true;

            if (!MonoSingleton<UltimateController>.Instance.waitForScene) {
                Debug.Log("one sec login");
                MonoSingleton<Listener>.Instance.OneSecPassed();
                StartCoroutine(LoadScene(2));

                googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Login").SetEventAction("Facebook"));
            }
        } else {
            // A failed Facebook login only hides the loading indicator; no flags change and the
            // scene stays held.
            loading.SetActive(false);
        }
    }

    public void OnMinorUpdate() {
        Debug.Log("minor update");
        minorUpdatePopUp.SetActive(true);
        minorUpdatePopUp.GetComponent<Animator>().Play("PopUpCome");
        loading.SetActive(false);
    }

    public void OnMajorUpdate() {
        Debug.Log("major update");
        majorUpdatePopUp.SetActive(true);
        majorUpdatePopUp.GetComponent<Animator>().Play("PopUpCome");
        loading.SetActive(false);
    }

    IEnumerator ConnectNowButtonPressedCor() {
        // On success the pop-up plays its exit animation; on failure it stays open for another
        // retry.
        yield return new WaitUntil(() => _internetResponse == true);

        if (_isConnected) {
            connectionPopUp.GetComponent<Animator>().Play("PopUpGo");
        } else {
            Debug.Log("still no internet");
        }
    }

    IEnumerator CheckInternetConnectionCoroutine(System.Action<bool> action) {
        yield return new WaitForEndOfFrame();

        // pinging google server for connection checking..
        WWW www = new WWW("http://google.com");
        // Any non-null error counts as offline, whatever its cause.
        yield return www;

        // pinging error -> not connected
        if (www.error != null)
            action(false);
        else
            action(true);
    }

    /// <summary>
    /// The action runs once after the wait unless the coroutine is stopped first, as the connection
    /// callback does.
    /// </summary>
    static IEnumerator CountdownCoroutine(System.Action action) {
        yield return new WaitForSeconds(7);
        action();
    }
}

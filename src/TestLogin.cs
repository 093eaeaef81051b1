/*
 * Once GameSparks reports it is available, runs a device login through the GSHelper singleton and
 * then a FindPlayers request. If it reports no connection, loads scene index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestLogin : MonoBehaviour {
    
	// Use this for initialization
	void Start () {
		// This only checks for a network, not that the service answers; with no network nothing is
		// subscribed and the component stays idle.
		if(Application.internetReachability!=NetworkReachability.NotReachable) {
           
            GameSparks.Core.GS.GameSparksAvailable += OnGameSparksConnected;
		}else {
			Debug.Log("no internet");
		}
	}

	void OnDisable() {
		GameSparks.Core.GS.GameSparksAvailable -= OnGameSparksConnected;
	}

	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGameSparksConnected(bool _isConnected) {
		if(_isConnected) {
			Debug.Log("GameSparks is ready");
			DeviceLogin();
		}else {
			Debug.Log("GameSparks Not Connected...");
            SceneManager.LoadScene(1);
		}
	}

    public void DeviceLogin() {
        Debug.Log("Device login is started...");
        MonoSingleton<GSHelper>.Instance.DeviceLogin(OnDeviceLogin);
    }

    void OnDeviceLogin() {
        Debug.Log("Device login successful");
        MonoSingleton<GSHelper>.Instance.FindPlayers(0, 50, 50, 0, true);
    }
}

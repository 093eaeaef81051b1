/*
 * Counts down while waiting in a game and, when the count runs out, marks a connection error,
 * leaves the game and loads scene 2. With a realtime session it sends packet 206 and disconnects;
 * otherwise it sends a LeaveGame request to the backend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Responses;
using UnityEngine.SceneManagement;
public class InGameCountdown : MonoBehaviour
{

    public GoogleAnalyticsV4 googleAnalytics;
    public int waitSec;
    public bool is101;

    /// <summary>
    /// Disabling the object stops the countdown, so no timeout fires after that.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines();
    }
    void Start()
    {
        // The loop below waits once for each of 7, 6, ..., 0, which is eight one-second waits
        // before the timeout.
        waitSec = 7;
        if (!MonoSingleton<UltimateController>.Instance.noServerGame){
        StartCoroutine(CountDown());
        }

    }

	IEnumerator CountDown()
	{
        while (waitSec >= 0)
         {
             waitSec -= 1;
             // Realtime waits ignore Time.timeScale, so slowing or pausing game time does not
             // pause the countdown.
             yield return new WaitForSecondsRealtime(1);
         }
        MonoSingleton<UltimateController>.Instance.connectionError = true;
        if (!MonoSingleton<UltimateController>.Instance.noServerGame)
        {
            using (GameSparks.RT.RTData data = GameSparks.RT.RTData.Get())
            {
                MonoSingleton<GSHelper>.Instance.GameSparksRt.SendData(206, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, data, MonoSingleton<UltimateController>.Instance.playerProfileClass.peerId);
            }
            MonoSingleton<GSHelper>.Instance.GameSparksRt.Disconnect();
            Debug.Log("6 sent");
        }
        else{
            List<EventAttribute> eventAttributeList = new List<EventAttribute>();

            EventAttribute attr;

            attr = new EventAttribute();
            attr.key = "requestAction";
            attr.value = "LeaveGame";
            eventAttributeList.Add(attr);

            attr = new EventAttribute();
            attr.key = "requestData";
            attr.value = "";
            eventAttributeList.Add(attr);

            RequestClass.GSRequest("SINGLE_PLAYER_REQUEST_2", eventAttributeList, response => { });
        }
        Debug.Log("in game countdown ends");
        googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Error").SetEventAction("CountDownEnds"));
        // The counter and game-end flag are reset before the scene change.
        MonoSingleton<UltimateController>.Instance.inGameCountDownCount = 0;
        MonoSingleton<UltimateController>.Instance.isGameEnd = false;
        SceneManager.LoadScene(2);
    }
}

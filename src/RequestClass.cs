/*
 * Sends GameSparks log-event requests, but only after checking that the internet can be reached.
 * GSRequest starts two racing coroutines in the shared StaticCoroutine runner: a fetch of a fixed
 * web address and a 7 second countdown. Whichever finishes first stops the other and records the
 * result in a per-request slot. GSRequestCoroutine waits on that slot, then either sends the event
 * or, with no connection, returns to scene 1. Throttled and not-authorized errors trigger a
 * re-login and a new GSRequest, bounded by a send counter that all requests share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RequestClass
{
    public delegate void OnResponseReturns(LogEventResponse resp);
    
    public delegate void OnNoInternet();
    
    /// <summary>
    /// The two arrays form 12 slots that are reused in turn, so the 13th call takes slot 0 again.
    /// </summary>
    private static bool[] _isConnected = new bool[12];
    private static bool[] _internetResponse = new bool[12];
    private static int _currentIndex = 0;
    /// <summary>
    /// Shared by all requests and reset to 0 by any successful response. Retries are allowed while
    /// the count is at most 3.
    /// </summary>
    private static int _eventSendCount = 0;
    private static int _eventSendLimit = 3;
    public static void GSRequest(string eventKey, List<EventAttribute> eventAttributes,
        OnResponseReturns callBack)
    {
        int currentIndex = _currentIndex++ % 12;

        _internetResponse[currentIndex] = false;

        Coroutine countdownCor = null;

        // The connection check waits one frame before doing anything, so countdownCor is already
        // assigned when this callback reads it.
        Coroutine connectionCor = StaticCoroutine.StartStaticCoroutine(CheckInternetConnectionCoroutine((isConnected =>
        {
          StaticCoroutine.StopStaticCoroutine(countdownCor);
            _isConnected[currentIndex] = isConnected;
            _internetResponse[currentIndex] = true; 
        })));

        // If 7 seconds pass first, the slot is marked as answered but not connected, and the check
        // is stopped.
        countdownCor = StaticCoroutine.StartStaticCoroutine(CountdownCoroutine(connectionCor, eventKey, (() =>
        {
            Debug.Log("GSRequest " + eventKey + " TIMEOUT");

            if (UltimateController.Instance != null)
            {
                UltimateController.Instance.SendEvent("Error", "No Internet", string.Empty);
            }

            StaticCoroutine.StopStaticCoroutine(connectionCor);
            _isConnected[currentIndex] = false;
            _internetResponse[currentIndex] = true;
        })));

        StaticCoroutine.StartStaticCoroutine(GSRequestCoroutine(eventKey, eventAttributes, currentIndex, connectionCor, countdownCor, callBack));
    }

    private static IEnumerator GSRequestCoroutine(string eventKey, List<EventAttribute> eventAttributes, int currentIndex, Coroutine connectionCor, Coroutine countdownCor, OnResponseReturns callBack)
    {
        // Waits until either the check or the countdown has filled this request's slot.
        yield return new WaitUntil((() => _internetResponse[currentIndex] == true));

        if (_isConnected[currentIndex])
        {
            LogEventRequest logEventRequest = new LogEventRequest();

            logEventRequest.SetEventKey(eventKey);

            for (int i = 0; i < eventAttributes.Count; i++)
            {
                // An attribute with a null string value is sent as its long value instead.
                if (eventAttributes[i].value != null)
                {
                    logEventRequest.SetEventAttribute(eventAttributes[i].key, eventAttributes[i].value);
                }
                else
                {
                    logEventRequest.SetEventAttribute(eventAttributes[i].key, eventAttributes[i].valueLong);
                }
            }            

            logEventRequest.Send((response) =>
            {
                _eventSendCount++;

                if (response.HasErrors)
                {
                    Debug.Log(eventKey + "  " + response.Errors.JSON);
                    
                    if (response.Errors.JSON.Contains("Throttled"))
                    {                        
                        if (UltimateController.Instance != null)
                        {
                            UltimateController.Instance.SendEvent("Error", "RequestLimit", string.Empty);
                        }

                        // Throttling counts toward the shared send limit. Beyond the limit, the
                        // error falls through to the callback.
                        if (_eventSendCount <= _eventSendLimit)
                        {
                            // The retry is a new call with the same callback, which answers the
                            // caller once, so this error response is not passed on.
                            GSRequest(eventKey, eventAttributes, callBack);
                            return;
                        }
                    }
                    else if (response.Errors.JSON.Contains("timeout"))
                    {                        
                        if (UltimateController.Instance != null)
                        {
                            UltimateController.Instance.SendEvent("Error", "Timeout", eventKey);                                                      
                        }
                    }
                    else if (response.Errors.JSON.Contains("NOTAUTH") && UltimateController.Instance != null)
                    {
                        if (UltimateController.Instance != null)
                        {
                            UltimateController.Instance.SendEvent("Error", "Authentication", eventKey);
                        }

                        // After a Facebook or device login succeeds, the same request is sent
                        // again if the shared count allows.
                        if (UltimateController.Instance.isFacebookLoggedIn)
                        {
                            FBHelper.Instance.FacebookLogin((success =>
                            {
                                UltimateController.Instance.isFacebookLoggedIn = true;
                                UltimateController.Instance.isFacebookLogBefore = true;

                                if (_eventSendCount <= _eventSendLimit)
                                {
                                    GSRequest(eventKey, eventAttributes, callBack);
                                }
                            }));
                        }
                        else
                        {
                            GSHelper.Instance.DeviceLogin((() =>
                            {
                                UltimateController.Instance.isDeviceLoggedIn = true;
                                UltimateController.Instance.isDeviceLogBefore = true;

                                if (_eventSendCount <= _eventSendLimit)
                                {
                                    GSRequest(eventKey, eventAttributes, callBack);
                                }
                            }));
                        }
                    }
                }
                else
                {
                    // One success resets the shared count for every request.
                    _eventSendCount = 0;
                }
              
                callBack(response);
            });

        }
        else
        {
            Debug.Log("no internet RequestClass: " + eventKey);

            // Only scenes other than 0 and 1 switch to scene 1 when the connection fails. In that
            // case the callback is never called.
            if (SceneManager.GetActiveScene().buildIndex != 0 && SceneManager.GetActiveScene().buildIndex != 1)
            {
                SceneManager.LoadScene(1);
                if (UltimateController.Instance != null)
                {
                    UltimateController.Instance.SendEvent("Error", "No Internet", string.Empty);
                }
            }
        }

        // Both helper coroutines are stopped once the request has been handled, whichever of them
        // finished.
        StaticCoroutine.StopStaticCoroutine(connectionCor);
        StaticCoroutine.StopStaticCoroutine(countdownCor);
    }

    private static IEnumerator CheckInternetConnectionCoroutine(Action<bool> action) {
        yield return new WaitForEndOfFrame();

        // Any error from this fetch counts as no connection.
        WWW www = new WWW("http://google.com");

        yield return www;

        if (www.error != null) {

            action(false);

        } else {

            action(true);

        }
    }

    private static IEnumerator CountdownCoroutine(Coroutine connectionCor, string eventKey, Action action)
    {
        // The check is given a fixed 7 seconds before it counts as timed out.
        yield return new WaitForSeconds(7);
        action();
    }
}

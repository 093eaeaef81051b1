/*
 * Wires Firebase Cloud Messaging into the game: when the component is enabled it subscribes to
 * token and message events and asks Firebase to check its dependencies, logging any failure. A
 * received registration token is stored on GSHelper's singleton. Each received message's data
 * pairs are copied by key into a new PushNotification, which then replaces UltimateController's
 * pushNotification. As a MonoSingleton, only the first copy of this component survives across
 * scenes.
 */
using System.Collections.Generic;
using System.Globalization;
using Firebase.Messaging;
using UnityEngine;
using Firebase;
using System;

public class NotificationManager : MonoSingleton<NotificationManager>
{
    public NotificationManager()
    {

    }
    public void OnEnable()
    {
        // Lets Firebase request a registration token by itself at startup, so OnTokenReceived can
        // fire without an explicit request.
        FirebaseMessaging.TokenRegistrationOnInitEnabled = true;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        // The continuation only logs: "safe" if the status is Available, otherwise an error with
        // the status; nothing here waits for it before the handlers above are used.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            DependencyStatus dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                Debug.Log("safe");
            }
            else
            {
                Debug.LogError(String.Format(
                  "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });

    }
    // Start is called before the first frame update
    void Start()
    {
        
        Debug.Log("notif start");
        // The same check as in OnEnable; on Available the branch does nothing, so only a failing
        // status leaves a trace in the log.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            DependencyStatus dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
            }
            else
            {
                Debug.LogError(String.Format(
                  "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
    }

    //Set Google's token
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Debug.Log("Received Registration Token: " + token.Token);
        // Each new token overwrites the previous one, so GSHelper always holds the most recently
        // delivered token.
        GSHelper.Instance.token = token.Token;
    }
    //Get a newly received notification
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.Log("OnMessageReceived");
        string rawdata = e.Message.RawData;
        Debug.Log("rawdata: " + rawdata);
        // Built fresh for every message, so fields whose keys are absent keep their defaults
        // rather than values from an earlier message.
        PushNotification newNotif = new PushNotification();
        string log = String.Empty;
        var notification = e.Message.Notification;
        log += "Received a new message" + "\n";
        if (notification != null)
        {
            log += "NotificationTitle: " + notification.Title +
                " NotificationBody: " + notification.Body + "\n";
        }
        if (e.Message.From.Length > 0)
            log += "from: " + e.Message.From + "\n";
        if (e.Message.Link != null)
            log += "link: " + e.Message.Link + "\n";
        if (e.Message.Data.Count > 0)
        {
            log += "data: " + "\n";
            foreach (KeyValuePair<string, string> iter in e.Message.Data)
            {
                log += "  " + iter.Key + ": " + iter.Value + "\n";
                Debug.Log("log: " + log);
                // Any value containing '$' is skipped before key matching, so that field keeps its
                // default.
                if (iter.Value.Contains("$"))
                {
                    continue;
                }
                // Keys are matched exactly and case-sensitively; a key not in this chain is only
                // written to the log.
                if (string.Equals(iter.Key, "about"))
                {
                    newNotif.about = iter.Value;
                }
                else if (string.Equals(iter.Key, "action"))
                {
                    newNotif.action = iter.Value;
                }
                else if (string.Equals(iter.Key, "promoId"))
                {
                    newNotif.promoId = iter.Value;
                }
                else if (string.Equals(iter.Key, "productId"))
                {
                    newNotif.productId = iter.Value;
                }
                else if (string.Equals(iter.Key, "boostId"))
                {
                    newNotif.boostId = iter.Value;
                }
                else if (string.Equals(iter.Key, "goldProductAmount"))
                {
                    // Only the text before the first '.' is parsed, so "250.0" gives 250; text
                    // that is not a whole number throws, and pushNotification is then left
                    // unchanged.
                    newNotif.goldProductAmount = long.Parse(iter.Value.Split('.')[0]);
                }
                else if (string.Equals(iter.Key, "bonusAmount"))
                {
                    newNotif.bonusAmount = long.Parse(iter.Value.Split('.')[0]);
                }
                else if (string.Equals(iter.Key, "goldPromoPercent"))
                {
                    // The invariant culture makes "12.5" parse as 12.5 even on devices whose
                    // locale uses a comma as the decimal separator.
                    newNotif.goldPromoPercent = float.Parse(iter.Value, CultureInfo.InvariantCulture);
                }
                else if (string.Equals(iter.Key, "xpBoostPercent"))
                {
                    newNotif.xpBoostPercent = float.Parse(iter.Value, CultureInfo.InvariantCulture);
                }
                else if (string.Equals(iter.Key, "jackpotBoostPercent"))
                {
                    newNotif.jackpotBoostPercent = float.Parse(iter.Value, CultureInfo.InvariantCulture);
                }
                else if (string.Equals(iter.Key, "xpBoostUsage"))
                {
                    // Same truncation as the long fields: "3.0" becomes 3.
                    newNotif.xpBoostUsage = int.Parse(iter.Value.Split('.')[0]);
                }
                else if (string.Equals(iter.Key, "jackpotBoostUsage"))
                {
                    newNotif.jackpotBoostUsage = int.Parse(iter.Value.Split('.')[0]);
                }
                else if (string.Equals(iter.Key, "title"))
                {
                    newNotif.title = iter.Value;
                }
                else if (string.Equals(iter.Key, "body"))
                {
                    newNotif.body = iter.Value;
                }
                else if (string.Equals(iter.Key, "redirectLink"))
                {
                    newNotif.redirectLink = iter.Value;
                }
                else if (string.Equals(iter.Key, "gameVersion"))
                {
                    newNotif.gameVersion = iter.Value;
                }

            }
        }
        Debug.Log("Finallog: " + log);
        // Assigned even when the message carried no data, replacing any earlier notification with
        // one holding only default values.
        MonoSingleton<UltimateController>.Instance.pushNotification = newNotif;
        Debug.Log("newNotif: " + FSerializer.ToJson<PushNotification>(newNotif));
    }
}

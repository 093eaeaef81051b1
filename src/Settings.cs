/*
 * Holds nine serializable on/off preferences, ranging from sounds and battery saver to vibration.
 */
using System;

[Serializable]
public class Settings
{
    public bool sounds;
    public bool batterySaver;
    public bool animations;
    public bool friendRequest;
    public bool emoticons;
    public bool notifications;
    public bool friendNotifications;
    public bool challengeRequests;
    public bool vibration;
}

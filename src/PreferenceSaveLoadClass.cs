/*
 * Serializable holder that pairs a player profile with settings; the constructor leaves both null
 * until they are assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class PreferenceSaveLoadClass
{
    public PlayerProfile    profile;
    public Settings         settings;

    public PreferenceSaveLoadClass( )
    {
        profile     = null;
        settings    = null;
    }
}

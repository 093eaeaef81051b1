/*
 * Holds, as plain serializable data, an update-required flag and a version string.
 */
using System;

[Serializable]
public class ClientUpdate
{
    public bool updateRequired;
    public string gameVersion;
}

using System;

/// <summary>
/// The player's status from the profile request; the scripts only store it.
/// </summary>
[Serializable]
public class Status
{
}

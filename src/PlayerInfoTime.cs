using System;

/// <summary>
/// The time info from the backend; the scripts only store it.
/// </summary>
[Serializable]
public class PlayerInfoTime
{
}

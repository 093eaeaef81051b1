using System;

/// <summary>
/// One attribute of a backend event request. A null value sends valueLong instead.
/// </summary>
[Serializable]
public class EventAttribute
{
    public string key;
    public string value;
    public long valueLong;
}

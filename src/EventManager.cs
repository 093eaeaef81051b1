using System;

/// <summary>
/// A script message from the backend: action names it, content is its payload.
/// </summary>
[Serializable]
public class EventManager<T>
{
    public string action;
    public T content;
}

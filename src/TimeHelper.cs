/*
 * Wraps a single PlayerInfoTime object, named time, in a serializable class.
 */
using System;

[Serializable]
public class TimeHelper
{
    public PlayerInfoTime time;
}

/*
 * Wraps a single Status object in a serializable class with one field.
 */
using System;

[Serializable]
public class StatusHelper
{
    public Status status;
}

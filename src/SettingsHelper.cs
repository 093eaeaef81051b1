/*
 * Wraps a single Settings object in a serializable class with one field.
 */
using System;

[Serializable]
public class SettingsHelper
{
    public Settings settings;
}

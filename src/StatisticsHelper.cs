/*
 * Wraps a single Statistics object in a serializable class with one field.
 */
using System;

[Serializable]
public class StatisticsHelper
{
    public Statistics statistics;
}

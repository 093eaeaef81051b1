/*
 * Holds, as serializable data, an int dialog type with a list of strings.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Dialog
{
    public int dialogType;
    public List<string> dialogList;
}

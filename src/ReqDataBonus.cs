/*
 * Holds, as serializable data, a single bonusType string.
 */
using System;

[Serializable]
public class ReqDataBonus
{
    public string bonusType;
}

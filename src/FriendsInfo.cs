/*
 * Holds two serializable lists of Friends, one named ingames and one socials.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FriendsInfo
{
    public List<Friends> ingames;
    public List<Friends> socials;
}

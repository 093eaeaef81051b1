/*
 * Holds, as serializable data, a round's winner, score and gameEnds end result.
 */
using System;

[Serializable]
public class Rounds
{
    public int winner;
    public int score;
    public gameEnds endResult;
}

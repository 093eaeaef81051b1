/// <summary>
/// How a round ended.
/// </summary>
public enum gameEnds
{
    Knock,
    Gin,
    Undercut,
    Tie
}

using System.Collections.Generic;
using GameSparks.Api.Messages;

/// <summary>
/// Where a match's realtime session runs and who plays in it, taken from the match-found message;
/// each player is an RTPlayerInfo.
/// </summary>
public class RTSessionInfo
{
    public string host;
    public int port;
    public string accessToken;
    public string matchId;
    public List<RTPlayerInfo> players = new List<RTPlayerInfo>();

    public RTSessionInfo(MatchFoundMessage message)
    {
        host = message.Host;
        port = (int)message.Port.Value;
        accessToken = message.AccessToken;
        matchId = message.MatchId;
        foreach (MatchFoundMessage._Participant participant in message.Participants)
        {
            players.Add(new RTPlayerInfo(participant.DisplayName, participant.PlayerId, (int)participant.PeerId.Value));
        }
    }
}

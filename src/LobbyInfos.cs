using System;
using System.Collections.Generic;

/// <summary>
/// A lobby or match from the backend: where its realtime session runs and who takes part.
/// </summary>
[Serializable]
public class LobbyInfos
{
    public string matchId;
    public string ownerId;
    public string host;
    public int port;
    public MatchData matchData;
    public List<ParticipantRealtime> participants;

    [Serializable]
    public class MatchData
    {
        public int score;
    }
}

using System;

/// <summary>
/// One player of a match: a lobby participant, or one filled from a match-found message.
/// </summary>
[Serializable]
public class ParticipantRealtime
{
    public string playerId;
    public string displayName;
    public int peerId;
    public string accessToken;
    public PlayerProfile profile;
    public ParticipantData participantData;

    [Serializable]
    public class ParticipantData
    {
        public int bet;
    }
}

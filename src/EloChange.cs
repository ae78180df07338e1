using System;

/// <summary>
/// One player's rating before and after a ranked game, sent by the master to every client.
/// </summary>
[Serializable]
public class EloChange
{
    public string profileId;
    public int oldElo;
    public int newElo;
}

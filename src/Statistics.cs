/*
 * Per-player counters of multiplayer games played and finished and lobby visits, plus an Elo
 * rating that starts at 1000.
 */
using BitStrap;

public class Statistics
{
    public int multiplayerPartnershipGamesFinished;
    public int multiplayerPartnershipGamesPlayed;
    public int multiplayerSoloGamesFinished;
    public int multiplayerSoloGamesPlayed;
    public int timesInLobby;

    public int elo = 1000;
}

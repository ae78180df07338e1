/// <summary>
/// What other players read about a profile (friend lists, leaderboards, profile cards); written by
/// PlayerProfile.UpdateSummaryData.
/// </summary>
public class PlayerSummaryData
{
    /// <summary>
    /// The profile's country code; empty when it has none.
    /// </summary>
    public string country;
}

/*
 * Waits until brainCloud reports an authenticated session, then fetches two global properties one
 * after the other to override the default K-factor and maximum rating difference.
 * CalculateEloChange reads each player's "elo" custom property and compares it with the table
 * average: winners gain points and others lose points, scaled by how far each player stands from
 * that average. ModifyElo sends the old and new rating to a server script and applies the change
 * to the active profile only when the script call succeeds.
 */
using BrainCloud;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.BraincloudAPI;
using BitStrap;
using UnityEngine;


public class EloController : Singleton<EloController>
{
    public const string kFactorKey = "kFactor";
    public const string eloMaxDiferenceKey = "eloMaxDifference";

    /// <summary>
    /// Defaults, kept whenever the matching global property comes back null.
    /// </summary>
    public int kFactor = 16;
    public int maxDifference = 400;

    private IEnumerator Start()
    {
        while (!BrainCloudClient.Instance.IsAuthenticated())
            yield return null;
        // The second request is sent only from inside the first reply, so maxDifference is fetched
        // after kFactor has been answered.
        BcGlobalProperties.Get(kFactorKey, p =>
        {
            if (p != null)
                kFactor = p.IntValue;
            BcGlobalProperties.Get(eloMaxDiferenceKey, p2=>
            {
                if (p2 != null)
                    maxDifference = p2.IntValue;
            });
        });
    }

    public Dictionary<PhotonPlayer, int> CalculateEloChange(List<PhotonPlayer> players, List<PhotonPlayer> winners)
    {
        //https://en.wikipedia.org/wiki/Elo_rating_system#K-factor

        float averageElo = 0;
        List<int> elos = new List<int>();

        foreach (PhotonPlayer p in players)
        {
            // Every player must carry an int "elo" custom property, or the cast throws.
            averageElo += (int)p.customProperties["elo"];
            elos.Add((int)p.customProperties["elo"]);
        }

        averageElo /= players.Count;

        Dictionary<PhotonPlayer, int> result = new Dictionary<PhotonPlayer, int>();
        for (int i = 0; i < players.Count; i++)
        {
            PhotonPlayer p = players[i];
            int change = 0;
            if (winners.Contains(p))
            {
                // The gap is mapped from [-maxDifference/2, maxDifference/2] (integer division)
                // onto [0,1]. For example, with defaults, an average of 1100 and an own rating of
                // 1000 give (100+200)/400 = 0.75, and CeilToInt(0.75*16) = +12, so lower-rated
                // winners gain more.
                float difference = Mathf.InverseLerp(-maxDifference / 2, maxDifference / 2, averageElo - elos[i]);
                difference = Mathf.Clamp01(difference);
                change = Mathf.CeilToInt(difference * kFactor);
            }
            else
            {
                // The sign is reversed for losers, so higher-rated losers lose more. For example,
                // own 1100 against an average of 1000 gives 0.75, and FloorToInt(-12) = -12; equal
                // ratings give -8.
                float difference = Mathf.InverseLerp(-maxDifference / 2, maxDifference / 2, elos[i] - averageElo);
                difference = Mathf.Clamp01(difference);
                change = Mathf.FloorToInt(difference * -kFactor);
            }

            // Keyed by player instance, so a player listed twice keeps the last computed value.
            result[p] = change;
        }

        return result;
    }

    public void ModifyElo(int change)
    {
        Dictionary<string, int> data = new Dictionary<string, int>
        {
            {"from", PlayerProfile.ActiveProfile.statistics.elo},
            {"to",   PlayerProfile.ActiveProfile.statistics.elo + change}
        };

        BrainCloudClient.Instance.ScriptService.RunScript("UpdatePlayerElo", JsonFx.Json.JsonWriter.Serialize(data),
            (json, o) =>
            {
                // Adds change to the rating held at reply time rather than reusing the "to" value.
                // No error callback is given, so a failed call leaves the local rating untouched.
                PlayerProfile.ActiveProfile.statistics.elo = PlayerProfile.ActiveProfile.statistics.elo + change;
                PlayerProfile.ActiveProfile.UpdateSummaryData();
                if (PhotonNetwork.connected)
                    PlayerProfile.ActiveProfile.SetPhotonProperties();
            }
        );
    }
}

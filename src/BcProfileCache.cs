/*
 * Fetches player summary profiles from brainCloud by profile id and keeps successful results in
 * memory for 30 minutes. A fresh cache hit answers the callback at once. Otherwise the server is
 * queried, and the callback gets the profile or null.
 */
using System;
using System.Collections.Generic;
using BrainCloud;
using JsonFx.Json;

public class BcProfileCache<T>
{
    #region Data

    public class CacheEntry
    {
        public BcPlayer<T> profile;
        public DateTime timeAdded;
    }

    #endregion

    #region Variables

    /// <summary>
    /// Static, so every caller using the same T shares it; entries are never removed, only
    /// overwritten by a later successful fetch.
    /// </summary>
    private static readonly Dictionary<string, CacheEntry> Cache = new Dictionary<string, CacheEntry>();

    #endregion

    #region Public methods
    public static void FindProfile(string profileId, Action<BcPlayer<T>> callback)
    {
        if (Cache.ContainsKey(profileId))
        {
            // An entry added 31 minutes ago counts as stale and triggers a new request.
            if ((DateTime.Now - Cache[profileId].timeAdded).TotalMinutes < 30)
            {
                BitStrap.Callback.Trigger(callback, Cache[profileId].profile);
                return; // Only return the cache if it's new enough
            }
        }

        BrainCloudClient.Instance.FriendService.GetSummaryDataForProfileId(profileId,
            (j, o) =>
            {
                BcResponse<BcPlayer<T>> s = JsonReader.Deserialize<BcResponse<BcPlayer<T>>>(j);
                if (s.data == null)
                {
                    BitStrap.Callback.Trigger(callback, null);
                }
                else
                {
                    Cache[profileId] = new CacheEntry() { profile = s.data, timeAdded = DateTime.Now };
                    BitStrap.Callback.Trigger(callback, s.data);
                }
            },
            (status, code, error, cbObject) =>
            {
                // Failures are reported to Crashlytics with the error code before the callback
                // receives null.
                Fabric.Crashlytics.Crashlytics.RecordCustomException(
                    "GetSummaryDataForProfileId",
                    code.ToString(),
                    new System.Diagnostics.StackTrace());
                BitStrap.Callback.Trigger(callback, null);
            });
    }
    #endregion

    #region Private methods

    #endregion

}

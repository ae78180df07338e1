/*
 * Fetches a brainCloud social leaderboard and reads each entry's summary data as type T. It passes
 * the result to the callback, or null on failure. Entry positions are assigned locally after the
 * response is read, from the order of the list.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using BrainCloud;
using BitStrap;

public class BcSocialLeaderboard<T> where T : new()
{
    #region Data
    public string leaderboardId;

    public List<LeaderboardData> social_leaderboard;

    public class LeaderboardData
    {
        public string playerId;
        public string playerName;
        public string pictureUrl;
        public int score;
        public int position;
        public T summaryFriendData;

        [JsonIgnore] protected CustomString displayName;

        /// <summary>
        /// Wraps playerName lazily; the setter keeps both in step, but writes made directly to
        /// playerName after the first read do not show here.
        /// </summary>
        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                if(this.displayName == null)
                {
                    displayName = new CustomString { data = playerName };
                }

                return displayName.String;
            }
            
            set
            {
                if (this.displayName == null)
                {
                    displayName = new CustomString();
                }

                playerName = value;
                displayName.data = playerName;
            }
        }
    }

    #endregion

    #region Variables

    #endregion

    #region Public methods
    public static void GetLeaderboard(string leaderboardName, Action<BcSocialLeaderboard<T>> callback)
    {
        BrainCloudSocialLeaderboard sl = BrainCloudClient.Instance.SocialLeaderboardService;
        sl.GetSocialLeaderboard(leaderboardName, true, 
        (j, o) =>
        {
            BcSocialLeaderboard<T> l = JsonReader.Deserialize<BcResponse<BcSocialLeaderboard<T>>>(j).data;

            // Overwrites any position read from the response with the 1-based list order, so the
            // third entry gets 3 and tied scores still get distinct positions.
            for(int i = 0; i < l.social_leaderboard.Count; i++)
            {
                l.social_leaderboard[i].position = i + 1;
            }
            Callback.Trigger(callback, l);
        },
        (s, c, e, cb) =>
        {
            // The error arguments are dropped, so callers only see null.
            Callback.Trigger(callback, null);
        });      
    }
    #endregion

    #region Private methods

    #endregion

}

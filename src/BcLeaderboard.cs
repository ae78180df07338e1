/*
 * Holds one page of a brainCloud global leaderboard sorted high to low, with helpers that request
 * the pages around it. GetLeaderboard fetches a view centred on the current player. The instance
 * it yields then drives SkipToStart, SkipToEnd, NextPage and PreviousPage, which work out a new
 * index range from this page's entry indices and leaderboardSize. Each request unwraps a
 * BcResponse envelope and gives the callback a new instance, or null on failure. The instance that
 * made the request is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrainCloud;
using JsonFx.Json;
using BitStrap;

public partial class BcLeaderboard<T> where T : new()
{
    #region Data
    public string leaderboardId;

    /// <summary>
    /// Total number of entries on the board; ranges near the end are clamped to leaderboardSize -
    /// 1.
    /// </summary>
    public int leaderboardSize;

    /// <summary>
    /// Set by the server; NextPage and PreviousPage return without a request when the matching flag
    /// is false.
    /// </summary>
    public bool moreAfter;

    public bool moreBefore;

    public List<LeaderboardData> leaderboard;

    public class LeaderboardData
    {
        public string playerId;
        public string name;
        public int score;
        public int index;
        public int rank;
        public T summaryFriendData;

        [JsonIgnore] protected CustomString displayName;

        /// <summary>
        /// Created from name on first read and then cached; only the setter keeps name and the
        /// wrapper in step, so a later direct write to name does not show here.
        /// </summary>
        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                if (this.displayName == null)
                {
                    displayName = new CustomString { data = name };
                }

                return displayName.String;
            }

            set
            {
                if (this.displayName == null)
                {
                    displayName = new CustomString();
                }

                name = value;
                displayName.data = name;
            }
        }
    }

    #endregion
}

public partial class BcLeaderboard<T> where T : new()
{
    #region Variables

    public int MinIndex
    {
        get
        {
            // Min and Max throw InvalidOperationException on an empty leaderboard list, so every
            // paging helper needs at least one entry.
            return leaderboard.Min(x => x.index);
        }
    }

    public int MaxIndex
    {
        get
        {
            return leaderboard.Max(x => x.index);
        }
    }

    public int PageSize
    {
        get
        {
            // Span between the first and last index, which is one less than the entry count when
            // indices are contiguous: indices 10..19 give 9.
            return MaxIndex - MinIndex;
        }
    }

    #endregion

    #region Public methods
    public void SkipToStart(Action<BcLeaderboard<T>> callback)
    {
        GetLeaderboardPage(0, PageSize, callback);
    }

    public void SkipToEnd(Action<BcLeaderboard<T>> callback)
    {
        // Size 100 and PageSize 9 give 90..99.
        GetLeaderboardPage(leaderboardSize - 1 - PageSize, leaderboardSize - 1,  callback);
    }

    public void NextPage(Action<BcLeaderboard<T>> callback)
    {
        if(moreAfter == false)
        {
            return;
        }

        // E.g. MaxIndex 19, PageSize 9 and size 100 give 20..29; with size 25 the end clamps to 24
        // and the start becomes 15.
        int newEnd = UnityEngine.Mathf.Clamp(MaxIndex + 1 + PageSize, 0, leaderboardSize - 1);
        int newStart = newEnd - PageSize;

        GetLeaderboardPage(newStart, newEnd, callback);
    }

    public void PreviousPage(Action<BcLeaderboard<T>> callback)
    {
        if (this.moreBefore == false)
        {
            return;
        }

        // MinIndex 20 and PageSize 9 give 10..19; MinIndex 5 clamps the start to 0 and gives 0..9.
        int newStart = UnityEngine.Mathf.Clamp(MinIndex - 1 - PageSize, 0, int.MaxValue);
        int newEnd = newStart + PageSize;

        GetLeaderboardPage(newStart, newEnd, callback);
    }
    #endregion

    #region Private methods
    private void GetLeaderboardPage(int start, int end, Action<BcLeaderboard<T>> callback)
    {
        BrainCloudSocialLeaderboard sl = BrainCloudClient.Instance.SocialLeaderboardService;
        sl.GetGlobalLeaderboardPage(leaderboardId, BrainCloudSocialLeaderboard.SortOrder.HIGH_TO_LOW, start, end,
            true, (j, o) =>
        {
            BcLeaderboard<T> l = JsonReader.Deserialize<BcResponse<BcLeaderboard<T>>>(j).data;            
            Callback.Trigger(callback, l);
        },
        (s, c, e, cb) =>
        {
            Callback.Trigger(callback, null);
        });
    }

    public static void GetLeaderboard(string leaderboardName, int pageSize, Action<BcLeaderboard<T>> callback)
    {
        BrainCloudSocialLeaderboard sl = BrainCloudClient.Instance.SocialLeaderboardService;
        // Splits pageSize around the player: 10 gives 4 above and 5 below, and 9 gives 4 and 4, so
        // with the player's own row the view holds pageSize entries.
        int neg = pageSize % 2 == 0 ? (pageSize / 2) - 1 : (pageSize / 2);
        int pos = pageSize / 2;
        sl.GetGlobalLeaderboardView(leaderboardName, BrainCloudSocialLeaderboard.SortOrder.HIGH_TO_LOW, neg, pos, true,
        (j, o) =>
        {
            BcLeaderboard<T> l = JsonReader.Deserialize<BcResponse<BcLeaderboard<T>>>(j).data;
            Callback.Trigger(callback, l);
        },
        (s, c, e, cb) =>
        {
            Callback.Trigger(callback, null);
        });
    }


    #endregion

}

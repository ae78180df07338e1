// Stand-in for the backend service's client: the session and its services. Every call does its work
// on the in-memory store at once and answers on a later frame, as the network would: the success
// callback gets {"status":200,"data":...}, the failure callback (status, reasonCode, jsonError).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BrainCloud
{
    public delegate void SuccessCallback(string jsonResponse, object cbObject);

    public delegate void FailureCallback(int status, int reasonCode, string jsonError, object cbObject);

    /// <summary>
    /// Reason codes this backend answers with (40212 is the one the game's code tests for).
    /// </summary>
    internal static class ReasonCodes
    {
        public const int NoSession = 40300;
        public const int MismatchedProfileId = 40206;
        public const int MissingProfile = 40208;
        public const int DuplicateIdentity = 40212;
        public const int ProfileNotFound = 40220;
        public const int EntityNotFound = 40330;
        public const int EntityVersionMismatch = 40344;
        public const int UnknownScript = 40400;
        public const int InvalidArguments = 40401;
        public const int PurchaseNotPaid = 40500;
        public const int UnknownProduct = 40501;
    }

    internal class BrainCloudException : Exception
    {
        public int status;
        public int reasonCode;

        public BrainCloudException(int status, int reasonCode, string message) : base(message)
        {
            this.status = status;
            this.reasonCode = reasonCode;
        }

        public string Json
        {
            get
            {
                return new JObject { { "status", status }, { "reason_code", reasonCode }, { "status_message", Message } }.ToString(Formatting.None);
            }
        }
    }

    public class BrainCloudClient
    {
        static BrainCloudClient instance;

        /// <summary>
        /// The session: the profile the last successful login answered (null = not authenticated).
        /// </summary>
        internal string profileId;

        public static BrainCloudClient Instance
        {
            get { return instance ?? (instance = new BrainCloudClient()); }
        }

        public static BrainCloudClient Get()
        {
            return Instance;
        }

        public BrainCloudPlayerState PlayerStateService { get; private set; }
        public BrainCloudPlayerStatistics PlayerStatisticsService { get; private set; }
        public BrainCloudIdentity IdentityService { get; private set; }
        public BrainCloudGlobalApp GlobalAppService { get; private set; }
        public BrainCloudEntity EntityService { get; private set; }
        public BrainCloudFriend FriendService { get; private set; }
        public BrainCloudSocialLeaderboard SocialLeaderboardService { get; private set; }
        public BrainCloudScript ScriptService { get; private set; }
        public BrainCloudProduct ProductService { get; private set; }

        BrainCloudClient()
        {
            PlayerStateService = new BrainCloudPlayerState { client = this };
            PlayerStatisticsService = new BrainCloudPlayerStatistics { client = this };
            IdentityService = new BrainCloudIdentity { client = this };
            GlobalAppService = new BrainCloudGlobalApp { client = this };
            EntityService = new BrainCloudEntity { client = this };
            FriendService = new BrainCloudFriend { client = this };
            SocialLeaderboardService = new BrainCloudSocialLeaderboard { client = this };
            ScriptService = new BrainCloudScript { client = this };
            ProductService = new BrainCloudProduct { client = this };
        }

        public bool IsAuthenticated()
        {
            return BrainCloudStore.Find(profileId) != null;
        }

        /// <summary>
        /// Runs one request: work gets the session's profile (null when needsSession is false) and
        /// returns the answer's data, or throws BrainCloudException. A work returning no token at all
        /// answers the document "null" (no document). The store is saved and the answer queued.
        /// </summary>
        internal void Call(SuccessCallback success, FailureCallback failure, object cbObject,
            Func<BrainCloudStore.Profile, JToken> work, bool needsSession = true)
        {
            string answer = null;
            BrainCloudException error = null;
            try
            {
                BrainCloudStore.Profile p = BrainCloudStore.Find(profileId);
                if (needsSession && p == null)
                {
                    throw new BrainCloudException(403, ReasonCodes.NoSession, "No session");
                }
                JToken result = work(p);
                answer = result == null ? "null"
                    : new JObject { { "status", 200 }, { "data", result } }.ToString(Formatting.None);
                BrainCloudStore.Save();
            }
            catch (BrainCloudException e)
            {
                error = e;
            }
            catch (JsonException e)
            {
                error = new BrainCloudException(400, ReasonCodes.InvalidArguments, e.Message);
            }

            BrainCloudPump.Post(() =>
            {
                if (error == null)
                {
                    if (success != null)
                    {
                        success(answer, cbObject);
                    }
                }
                else if (failure != null)
                {
                    failure(error.status, error.reasonCode, error.Json, cbObject);
                }
            });
        }

        /// <summary>
        /// The login answer: the profile fields the game's profile class reads.
        /// </summary>
        internal static JObject ProfileJson(BrainCloudStore.Profile p)
        {
            return new JObject
            {
                { "profileId", p.profileId },
                { "playerName", p.playerName },
                { "pictureUrl", p.pictureUrl },
                { "countryCode", p.countryCode },
                { "statistics", p.statistics },
                { "currency", JObject.FromObject(p.currency) }
            };
        }
    }

    /// <summary>
    /// Delivers queued answers, in order, on the next frame; lives across scene loads.
    /// </summary>
    internal class BrainCloudPump : MonoBehaviour
    {
        static BrainCloudPump pump;
        static readonly List<Action> queue = new List<Action>();

        internal static void Post(Action answer)
        {
            queue.Add(answer);
            if (pump == null)
            {
                GameObject go = new GameObject("BrainCloudPump");
                DontDestroyOnLoad(go);
                pump = go.AddComponent<BrainCloudPump>();
            }
        }

        internal static void Clear()
        {
            queue.Clear();
        }

        void Update()
        {
            // One at a time, so a throwing callback leaves the rest for the next frame.
            for (int n = queue.Count; n > 0 && queue.Count > 0; n--)
            {
                Action answer = queue[0];
                queue.RemoveAt(0);
                answer();
            }
        }
    }
}

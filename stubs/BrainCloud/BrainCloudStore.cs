// Stand-in for the game's backend service: the in-memory store behind every call (profiles and
// their identities, statistics, currencies, friends, user entities; leaderboards; global properties;
// the product catalogue). Kept in a JSON file when BrainCloudWrapper.StorePath is set. The public
// helpers let the host and tests act as other players.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrainCloud
{
    public static class BrainCloudStore
    {
        internal class Currency
        {
            public int balance;
            public int purchased;
            public int consumed;
            public int awarded;
        }

        internal class Entity
        {
            public string entityId;
            public string entityType;
            public int version;
            public JToken data;
        }

        internal class Profile
        {
            public string profileId;
            public string playerName = "";
            public string pictureUrl = "";
            public string countryCode;
            public string anonymousId;
            public string facebookId;
            public JObject statistics = new JObject();
            public JToken summaryFriendData;
            public Dictionary<string, Currency> currency = new Dictionary<string, Currency>();
            public List<string> friends = new List<string>();
            public List<Entity> entities = new List<Entity>();
        }

        internal class Data
        {
            public Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
            public Dictionary<string, string> properties = new Dictionary<string, string> { { "kFactor", "16" }, { "eloMaxDifference", "400" } };
            // leaderboard id -> profile id -> score
            public Dictionary<string, Dictionary<string, int>> leaderboards = new Dictionary<string, Dictionary<string, int>>();
            // store product id -> currencies one purchase credits
            public Dictionary<string, string[]> products = new Dictionary<string, string[]>();
        }

        /// <summary>
        /// The country the device reports; profiles created by a login get it (null = none).
        /// </summary>
        public static string CountryCode;

        static Data data;
        static string loadedPath;

        internal static Data Store
        {
            get
            {
                if (data == null || loadedPath != BrainCloudWrapper.StorePath)
                {
                    loadedPath = BrainCloudWrapper.StorePath;
                    data = loadedPath != null && File.Exists(loadedPath)
                        ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(loadedPath))
                        : new Data();
                }
                return data;
            }
        }

        internal static void Save()
        {
            if (data != null && loadedPath != null)
            {
                File.WriteAllText(loadedPath, JsonConvert.SerializeObject(data, Formatting.Indented));
            }
        }

        /// <summary>
        /// Tests: empties the store (in memory), drops the session and undelivered answers, and
        /// clears CountryCode and BrainCloudWrapper.TestPurchasesPay.
        /// </summary>
        public static void Reset()
        {
            data = new Data();
            loadedPath = BrainCloudWrapper.StorePath;
            CountryCode = null;
            BrainCloudWrapper.TestPurchasesPay = false;
            BrainCloudClient.Instance.profileId = null;
            BrainCloudPump.Clear();
        }

        /// <summary>
        /// Another player: a profile with that name, elo and country (null = none), its summary data,
        /// and its elo on "elo_leaderboard" and the country's board. Returns the profile id.
        /// </summary>
        public static string AddPlayer(string name, int elo, string country)
        {
            Profile p = Create();
            p.playerName = name;
            p.countryCode = country;
            p.statistics["elo"] = elo;
            p.summaryFriendData = new JObject { { "country", country } };
            PostElo(p, elo);
            Save();
            return p.profileId;
        }

        /// <summary>
        /// Puts friendId in the friend list of profileId (what that player's AddFriends call does).
        /// </summary>
        public static void AddFriend(string profileId, string friendId)
        {
            Profile p = Find(profileId);
            if (p != null && Find(friendId) != null && !p.friends.Contains(friendId))
            {
                p.friends.Add(friendId);
                Save();
            }
        }

        /// <summary>
        /// The backend's product catalogue: a confirmed purchase of productId (the store's SKU)
        /// credits one unit of each currency.
        /// </summary>
        public static void SetProduct(string productId, params string[] currencies)
        {
            Store.products[productId] = currencies;
            Save();
        }

        internal static Profile Find(string profileId)
        {
            Profile p;
            return profileId != null && Store.profiles.TryGetValue(profileId, out p) ? p : null;
        }

        internal static Profile Create()
        {
            Profile p = new Profile { profileId = Guid.NewGuid().ToString() };
            Store.profiles[p.profileId] = p;
            return p;
        }

        internal static void PostElo(Profile p, int elo)
        {
            PostScore("elo_leaderboard", p.profileId, elo);
            if (!string.IsNullOrEmpty(p.countryCode))
            {
                PostScore("elo_leaderboard_" + p.countryCode, p.profileId, elo);
            }
        }

        internal static void PostScore(string leaderboardId, string profileId, int score)
        {
            Dictionary<string, int> board;
            if (!Store.leaderboards.TryGetValue(leaderboardId, out board))
            {
                board = Store.leaderboards[leaderboardId] = new Dictionary<string, int>();
            }
            board[profileId] = score;
        }

        /// <summary>
        /// The board's entries, high score first (ties by profile id); empty for an unknown board.
        /// </summary>
        internal static List<KeyValuePair<string, int>> Ranked(string leaderboardId)
        {
            Dictionary<string, int> board;
            if (leaderboardId == null || !Store.leaderboards.TryGetValue(leaderboardId, out board))
            {
                return new List<KeyValuePair<string, int>>();
            }
            return board.Where(e => Find(e.Key) != null).OrderByDescending(e => e.Value).ThenBy(e => e.Key, StringComparer.Ordinal).ToList();
        }
    }
}

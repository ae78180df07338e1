// Stand-in for the backend service's client services: player name, summary data and statistics,
// identities, global properties, user entities, friends, leaderboards, cloud scripts and purchase
// confirmation, each answered from the in-memory store (BrainCloudStore).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BrainCloud
{
    /// <summary>
    /// Each service reaches the store only through its client field's Call, so a service built
    /// without a client throws on its first request; several arguments that the real client sends
    /// to the server are not read here, as noted where they occur.
    /// </summary>
    public abstract class BrainCloudService
    {
        internal BrainCloudClient client;
    }

    public class BrainCloudPlayerState : BrainCloudService
    {
        public void UpdatePlayerName(string playerName, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                p.playerName = playerName ?? "";
                return new JObject { { "playerName", p.playerName } };
            });
        }

        /// <summary>
        /// Replaces the data other players read with the profile (summary, leaderboards).
        /// </summary>
        public void UpdateSummaryFriendData(string jsonSummaryData, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                p.summaryFriendData = JToken.Parse(jsonSummaryData);
                return new JObject { { "summaryFriendData", p.summaryFriendData } };
            });
        }
    }

    public class BrainCloudPlayerStatistics : BrainCloudService
    {
        /// <summary>
        /// Sets the given statistics (a JSON object of name: value), keeping the others.
        /// </summary>
        public void UpdateStatistics(string jsonStatistics, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                p.statistics.Merge(JObject.Parse(jsonStatistics));
                return new JObject { { "statistics", p.statistics } };
            });
        }
    }

    public class BrainCloudIdentity : BrainCloudService
    {
        /// <summary>
        /// Fails with 40212 when another profile already owns that Facebook id.
        /// </summary>
        public void AttachFacebookIdentity(string facebookId, string authenticationToken, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            // authenticationToken is never checked, so any token attaches the id, while the real
            // service has the token verified with Facebook first.
            client.Call(success, failure, cbObject, p =>
            {
                if (BrainCloudStore.Store.profiles.Values.Any(o => o.facebookId == facebookId && o != p))
                {
                    throw new BrainCloudException(202, ReasonCodes.DuplicateIdentity, "Identity belongs to another profile");
                }
                p.facebookId = facebookId;
                return new JObject();
            });
        }
    }

    public class BrainCloudGlobalApp : BrainCloudService
    {
        public void ReadProperties(SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p => new JObject(BrainCloudStore.Store.properties.Select(e =>
                new JProperty(e.Key, new JObject { { "name", e.Key }, { "value", e.Value } }))));
        }
    }

    public class BrainCloudEntity : BrainCloudService
    {
        /// <summary>
        /// The profile's entity of that type; when it has none, the answer is no document ("null").
        /// </summary>
        public void GetSingleton(string entityType, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                BrainCloudStore.Entity e = p.entities.FirstOrDefault(x => x.entityType == entityType);
                return e == null ? null : Json(e);
            });
        }

        /// <summary>
        /// Creates or replaces the profile's entity of that type; version -1 skips the version check.
        /// </summary>
        public void UpdateSingleton(string entityType, string jsonEntityData, string jsonEntityAcl, int version, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            // jsonEntityAcl is never read, here or in UpdateEntity, so no ACL is kept with the
            // entity, while the real service stores the ACL it is given.
            client.Call(success, failure, cbObject, p =>
            {
                BrainCloudStore.Entity e = p.entities.FirstOrDefault(x => x.entityType == entityType);
                if (e == null)
                {
                    e = new BrainCloudStore.Entity { entityId = System.Guid.NewGuid().ToString(), entityType = entityType };
                    p.entities.Add(e);
                }
                return Write(e, jsonEntityData, version);
            });
        }

        public void UpdateEntity(string entityId, string entityType, string jsonEntityData, string jsonEntityAcl, int version, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                BrainCloudStore.Entity e = p.entities.FirstOrDefault(x => x.entityId == entityId && x.entityType == entityType);
                if (e == null)
                {
                    throw new BrainCloudException(404, ReasonCodes.EntityNotFound, "Entity not found");
                }
                return Write(e, jsonEntityData, version);
            });
        }

        static JObject Write(BrainCloudStore.Entity e, string json, int version)
        {
            if (version != -1 && version != e.version)
            {
                throw new BrainCloudException(400, ReasonCodes.EntityVersionMismatch, "Entity version mismatch");
            }
            e.data = JToken.Parse(json);
            e.version++;
            return Json(e);
        }

        static JObject Json(BrainCloudStore.Entity e)
        {
            return new JObject { { "entityId", e.entityId }, { "entityType", e.entityType }, { "version", e.version }, { "data", e.data } };
        }
    }

    public class BrainCloudFriend : BrainCloudService
    {
        public void GetSummaryDataForProfileId(string profileId, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                BrainCloudStore.Profile o = Existing(profileId);
                return new JObject { { "profileId", o.profileId }, { "profileName", o.playerName }, { "pictureUrl", o.pictureUrl }, { "summaryFriendData", o.summaryFriendData } };
            });
        }

        /// <summary>
        /// The profiles the player added, each with its name, picture and summary data.
        /// </summary>
        public void ListFriends(SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p => new JObject
            {
                { "friends", new JArray(p.friends.Select(BrainCloudStore.Find).Where(o => o != null).Select(o => new JObject
                    { { "playerId", o.profileId }, { "name", o.playerName }, { "pictureUrl", o.pictureUrl }, { "summaryFriendData", o.summaryFriendData } })) }
            });
        }

        public void AddFriends(string[] profileIds, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                foreach (string id in profileIds)
                {
                    if (Existing(id) == p)
                    {
                        throw new BrainCloudException(400, ReasonCodes.InvalidArguments, "Cannot befriend oneself");
                    }
                }
                p.friends.AddRange(profileIds.Where(id => !p.friends.Contains(id)).Distinct());
                return new JObject();
            });
        }

        public void RemoveFriends(string[] profileIds, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                p.friends.RemoveAll(profileIds.Contains);
                return new JObject();
            });
        }

        static BrainCloudStore.Profile Existing(string profileId)
        {
            BrainCloudStore.Profile o = BrainCloudStore.Find(profileId);
            if (o == null)
            {
                throw new BrainCloudException(400, ReasonCodes.ProfileNotFound, "Profile not found");
            }
            return o;
        }
    }

    public class BrainCloudSocialLeaderboard : BrainCloudService
    {
        /// <summary>
        /// Only HIGH_TO_LOW exists in this stub; the library's SortOrder also has LOW_TO_HIGH.
        /// </summary>
        public enum SortOrder
        {
            HIGH_TO_LOW
        }

        /// <summary>
        /// Entries startIndex..endIndex (0-based, inclusive) of the board, high score first.
        /// </summary>
        public void GetGlobalLeaderboardPage(string leaderboardId, SortOrder sort, int startIndex, int endIndex, bool includeLeaderboardSize, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            // sort and includeLeaderboardSize are not read: the page always comes high score first
            // and always carries leaderboardSize, while the real service honours both.
            client.Call(success, failure, cbObject, p => Page(leaderboardId, startIndex, endIndex));
        }

        /// <summary>
        /// The player's entry with beforeCount entries above and afterCount below; a player without an
        /// entry gets the top of the board.
        /// </summary>
        public void GetGlobalLeaderboardView(string leaderboardId, SortOrder sort, int beforeCount, int afterCount, bool includeLeaderboardSize, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                int own = BrainCloudStore.Ranked(leaderboardId).FindIndex(e => e.Key == p.profileId);
                int start = own < 0 ? 0 : System.Math.Max(0, own - beforeCount);
                return Page(leaderboardId, start, own < 0 ? beforeCount + afterCount : own + afterCount);
            });
        }

        /// <summary>
        /// The player and its friends that have an entry on the board, high score first.
        /// </summary>
        public void GetSocialLeaderboard(string leaderboardId, bool replaceName, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            // replaceName is not read here, while the real client passes it on to the server.
            client.Call(success, failure, cbObject, p => new JObject
            {
                { "leaderboardId", leaderboardId },
                { "social_leaderboard", new JArray(BrainCloudStore.Ranked(leaderboardId)
                    .Where(e => e.Key == p.profileId || p.friends.Contains(e.Key))
                    .Select(e => { BrainCloudStore.Profile o = BrainCloudStore.Find(e.Key); return new JObject
                        { { "playerId", o.profileId }, { "playerName", o.playerName }, { "pictureUrl", o.pictureUrl }, { "score", e.Value }, { "summaryFriendData", o.summaryFriendData } }; })) }
            });
        }

        static JObject Page(string leaderboardId, int start, int end)
        {
            List<KeyValuePair<string, int>> ranked = BrainCloudStore.Ranked(leaderboardId);
            start = System.Math.Max(0, start);
            end = System.Math.Min(ranked.Count - 1, end);
            JArray entries = new JArray();
            for (int i = start; i <= end; i++)
            {
                BrainCloudStore.Profile o = BrainCloudStore.Find(ranked[i].Key);
                int score = ranked[i].Value;
                entries.Add(new JObject
                {
                    { "playerId", o.profileId }, { "name", o.playerName }, { "pictureUrl", o.pictureUrl },
                    { "score", score }, { "index", i }, { "rank", 1 + ranked.Count(e => e.Value > score) },
                    { "summaryFriendData", o.summaryFriendData }
                });
            }
            return new JObject
            {
                { "leaderboardId", leaderboardId }, { "leaderboardSize", ranked.Count },
                { "moreBefore", start > 0 && ranked.Count > 0 }, { "moreAfter", end < ranked.Count - 1 },
                { "leaderboard", entries }
            };
        }
    }

    public class BrainCloudScript : BrainCloudService
    {
        /// <summary>
        /// Cloud scripts: "UpdatePlayerElo" {"from", "to"} stores "to" as the elo statistic and posts it
        /// to "elo_leaderboard" and, when the profile has a country, "elo_leaderboard_{country}".
        /// </summary>
        public void RunScript(string scriptName, string jsonScriptData, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                // Only this one script name is known to the stub; the real service runs whatever
                // cloud scripts are defined on the backend.
                if (scriptName != "UpdatePlayerElo")
                {
                    throw new BrainCloudException(400, ReasonCodes.UnknownScript, "Unknown script " + scriptName);
                }
                JToken to = JObject.Parse(jsonScriptData)["to"];
                if (to == null || to.Type != JTokenType.Integer)
                {
                    throw new BrainCloudException(400, ReasonCodes.InvalidArguments, "UpdatePlayerElo needs an integer \"to\"");
                }
                int elo = (int)to;
                p.statistics["elo"] = elo;
                BrainCloudStore.PostElo(p, elo);
                return new JObject { { "response", new JObject { { "elo", elo } } } };
            });
        }
    }

    public class BrainCloudProduct : BrainCloudService
    {
        /// <summary>
        /// Refuses every purchase unless a test has set BrainCloudWrapper.TestPurchasesPay; then
        /// credits the product's currencies (BrainCloudStore.SetProduct) and answers playerCurrency.
        /// </summary>
        public void ConfirmGooglePlayPurchase(string orderId, string productId, string token, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            client.Call(success, failure, cbObject, p =>
            {
                if (!BrainCloudWrapper.TestPurchasesPay)
                {
                    throw new BrainCloudException(400, ReasonCodes.PurchaseNotPaid, "The store did not confirm the purchase");
                }
                string[] currencies;
                if (productId == null || !BrainCloudStore.Store.products.TryGetValue(productId, out currencies))
                {
                    throw new BrainCloudException(400, ReasonCodes.UnknownProduct, "Unknown product " + productId);
                }
                foreach (string name in currencies)
                {
                    BrainCloudStore.Currency c;
                    if (!p.currency.TryGetValue(name, out c))
                    {
                        c = p.currency[name] = new BrainCloudStore.Currency();
                    }
                    c.balance++;
                    c.purchased++;
                }
                return new JObject { { "playerCurrency", new JObject { { "playerId", p.profileId }, { "currencyMap", JObject.FromObject(p.currency) } } } };
            });
        }
    }
}

// Stand-in for the Facebook sign-in SDK: nobody is signed in until the host or a test sets a user
// (FB.SetTestUser); a login then succeeds with that user's token, and the graph calls answer
// "/me" with that user's fields.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }

    public interface ILoginResult
    {
    }

    public interface IGraphResult
    {
        string RawResult { get; }
        Texture2D Texture { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }

        internal AccessToken(string userId, string tokenString)
        {
            UserId = userId;
            TokenString = tokenString;
        }
    }

    public static class FB
    {
        private class TestUser
        {
            public string id;
            public string firstName;
            public string token;
        }

        private class Result : ILoginResult, IGraphResult
        {
            public string RawResult { get; set; }
            public Texture2D Texture { get; set; }
        }

        private static TestUser user;

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// Sets the account the next login signs in with; a null id removes it and logs out.
        /// </summary>
        public static void SetTestUser(string id, string firstName, string token)
        {
            user = id == null ? null : new TestUser { id = id, firstName = firstName, token = token };
            if (user == null || (IsLoggedIn && AccessToken.CurrentAccessToken.UserId != id))
            {
                LogOut();
            }
        }

        public static void Init(Action onInitComplete)
        {
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Permissions are ignored, unlike the real SDK, which asks the user for them. The result
        /// object carries no token, error or cancel flag, and with no test user set the callback
        /// still runs while IsLoggedIn stays false.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            if (user != null)
            {
                AccessToken.CurrentAccessToken = new AccessToken(user.id, user.token);
            }
            if (callback != null)
            {
                callback(new Result());
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Only a GET of "/me" gets an answer. Every other path, including picture requests, gets
        /// an error body and a null Texture, where the real Graph API serves them.
        /// </summary>
        public static void API(string query, HttpMethod method, Action<IGraphResult> callback)
        {
            Result result = new Result();
            string[] parts = query.Split(new[] { '?' }, 2);
            string[] path = parts[0].Trim('/').Split('/');
            Dictionary<string, string> args = new Dictionary<string, string>();
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    args[kv[0]] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
                }
            }

            if (method == HttpMethod.GET && path.Length == 1 && path[0] == "me" && IsLoggedIn && user != null)
            {
                // "name" gives the first name alone, where the real Graph API returns the full
                // name.
                Dictionary<string, string> known = new Dictionary<string, string> { { "id", user.id }, { "first_name", user.firstName }, { "name", user.firstName } };
                Dictionary<string, string> answer = new Dictionary<string, string>();
                string fields = args.ContainsKey("fields") ? args["fields"] : "id,name";
                foreach (string field in fields.Split(','))
                {
                    if (known.ContainsKey(field))
                    {
                        answer[field] = known[field];
                    }
                }
                result.RawResult = JsonConvert.SerializeObject(answer);
            }
            else
            {
                result.RawResult = JsonConvert.SerializeObject(new { error = new { message = "Unsupported request: " + query } });
            }

            if (callback != null)
            {
                callback(result);
            }
        }
    }
}

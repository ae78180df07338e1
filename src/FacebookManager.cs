/*
 * Starts Facebook SDK initialization on Awake, and Login only proceeds once that has finished.
 * After a login, it requests the user's id, first name and location, keeps the parsed reply and
 * fires onLoginSuccess. Most accessors return an empty string until initialization and login are
 * both done. Logout clears the cached name and reply and fires onLogout.
 */
using System.Collections.Generic;
using BitStrap;
using Facebook.Unity;
using JsonFx.Json;
using UnityEngine;

public class FacebookManager : BitStrap.Singleton<FacebookManager>
{
    public bool initialized = false;
    /// <summary>
    /// Persisted under "FB_HasLogin"; set true on login and not reset by Logout.
    /// </summary>
    public PlayerPrefBool hasLoggedInBefore = new PlayerPrefBool("FB_HasLogin");
    public SafeAction onLoginSuccess = new SafeAction();
    public SafeAction onLogout = new SafeAction();

    private string username;
    private FacebookMeResponse response;

    public bool HasLoggedIn { get { return initialized && FB.IsLoggedIn; } }

    public string UserID
    {
        get
        {
            if (!initialized || !FB.IsLoggedIn)
            {
                return string.Empty;
            }

            return Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
        }
    }

    public string AccessToken
    {
        get
        {
            if (!initialized || !FB.IsLoggedIn)
            {
                return string.Empty;
            }

            return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
        }
    }

    public string FirstName
    {
        get
        {
            if (!initialized || !FB.IsLoggedIn || response == null)
            {
                return string.Empty;
            }

            return response.first_name;
        }
    }

    /// <summary>
    /// Null before the profile reply arrives and after logout, unlike the accessors above, which
    /// return empty strings.
    /// </summary>
    public string Name { get { return username; } }

    public string Country
    {
        get
        {
            // Depends only on the parsed reply being present with its nested parts, not on the
            // login state.
            if (response != null && response.location != null && response.location.location != null)
            {
                return response.location.location.country;
            }

            return string.Empty;
        }
    }

    private void Awake()
    {
        FB.Init(OnInitComplete);
    }

    public void Login()
    {
        // A call made before initialization completes is dropped without a callback; the caller
        // must try again.
        if (!initialized)
        {
            return;
        }

        var perms = new List<string>() { "public_profile", "email", "user_friends", "user_location" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    public void Logout()
    {
        FB.LogOut();
        username = null;
        response = null;
        onLogout.Call();
    }

    private void OnInitComplete()
    {
        initialized = true;
    }

    private void AuthCallback(ILoginResult result)
    {
        // Checks FB.IsLoggedIn rather than the result, so a cancelled or failed login ends here
        // with no event fired.
        if (FB.IsLoggedIn)
        {
            FB.API("/me?fields=id,first_name,location{location}", HttpMethod.GET, OnReceivedPlayerInformation);
            hasLoggedInBefore.Value = true;
        }
    }

    private void OnReceivedPlayerInformation(IGraphResult result)
    {
        Debug.Log(result.RawResult);
        // Fields are filled by matching the JSON keys of the /me request above.
        response = JsonReader.Deserialize<FacebookMeResponse>(result.RawResult);
        username = response.first_name;
        onLoginSuccess.Call();
    }
}

/// <summary>
/// Field names mirror the JSON keys of the /me reply, including the doubly nested location object
/// that holds city, country and state.
/// </summary>
public class FacebookMeResponse
{
    public string id;
    public string first_name;
    public LocationResponse location;

    public class LocationResponse
    {
        public LocationSubResponse location;
        public string id;

        public class LocationSubResponse
        {
            public string city;
            public string country;
            public string state;
        }
    }
}

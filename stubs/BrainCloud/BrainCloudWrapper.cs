// Stand-in for the backend service's wrapper: logins (anonymous, Facebook) that remember the
// anonymous id and the last profile id in PlayerPrefs, as the service's client does on a device.
using System;
using System.Linq;
using BrainCloud;
using UnityEngine;

public class BrainCloudWrapper
{
    const string AnonymousIdKey = "bc_anonymousId";
    const string ProfileIdKey = "bc_profileId";

    /// <summary>
    /// Host: the JSON file the backend's store is loaded from and saved to (null = memory only).
    /// </summary>
    public static string StorePath;

    /// <summary>
    /// Tests only: purchase confirmations succeed while set (cleared by BrainCloudStore.Reset).
    /// </summary>
    public static bool TestPurchasesPay;

    static BrainCloudWrapper instance;

    public static BrainCloudWrapper Instance
    {
        get { return GetInstance(); }
    }

    public static BrainCloudWrapper GetInstance()
    {
        return instance ?? (instance = new BrainCloudWrapper());
    }

    public static BrainCloudClient GetBC()
    {
        return BrainCloudClient.Instance;
    }

    public static void Initialize()
    {
        GetInstance();
    }

    /// <summary>
    /// Logs in the profile of the stored anonymous id (a new id and a new profile the first time).
    /// Fails when the stored profile id names another profile.
    /// </summary>
    public void AuthenticateAnonymous(SuccessCallback success, FailureCallback failure = null, object cbObject = null)
    {
        string anonymousId = PlayerPrefs.HasKey(AnonymousIdKey) ? PlayerPrefs.GetString(AnonymousIdKey) : null;
        if (string.IsNullOrEmpty(anonymousId))
        {
            anonymousId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(AnonymousIdKey, anonymousId);
        }
        string storedProfileId = PlayerPrefs.HasKey(ProfileIdKey) ? PlayerPrefs.GetString(ProfileIdKey) : null;

        Login(success, failure, cbObject, () =>
        {
            BrainCloudStore.Profile p = BrainCloudStore.Store.profiles.Values.FirstOrDefault(x => x.anonymousId == anonymousId);
            if (p != null && !string.IsNullOrEmpty(storedProfileId) && storedProfileId != p.profileId)
            {
                throw new BrainCloudException(403, ReasonCodes.MismatchedProfileId, "Stored profile id does not match the anonymous id");
            }
            if (p == null)
            {
                p = NewProfile();
                p.anonymousId = anonymousId;
            }
            return p;
        });
    }

    /// <summary>
    /// Logs in the profile that owns the Facebook id; an unknown id gets a new profile only when
    /// forceCreate is set, else the login fails.
    /// </summary>
    public void AuthenticateFacebook(string fbUserId, string fbAuthToken, bool forceCreate, SuccessCallback success, FailureCallback failure = null, object cbObject = null)
    {
        Login(success, failure, cbObject, () =>
        {
            BrainCloudStore.Profile p = BrainCloudStore.Store.profiles.Values.FirstOrDefault(x => x.facebookId == fbUserId);
            if (p == null && (!forceCreate || string.IsNullOrEmpty(fbUserId)))
            {
                throw new BrainCloudException(202, ReasonCodes.MissingProfile, "No profile has this identity");
            }
            if (p == null)
            {
                p = NewProfile();
                p.facebookId = fbUserId;
            }
            return p;
        });
    }

    public void ResetStoredProfileId()
    {
        PlayerPrefs.DeleteKey(ProfileIdKey);
    }

    public void ResetStoredAnonymousId()
    {
        PlayerPrefs.DeleteKey(AnonymousIdKey);
    }

    static BrainCloudStore.Profile NewProfile()
    {
        BrainCloudStore.Profile p = BrainCloudStore.Create();
        p.countryCode = BrainCloudStore.CountryCode;
        return p;
    }

    void Login(SuccessCallback success, FailureCallback failure, object cbObject, Func<BrainCloudStore.Profile> find)
    {
        BrainCloudClient client = BrainCloudClient.Instance;
        client.Call(success, failure, cbObject, current =>
        {
            BrainCloudStore.Profile p = find();
            client.profileId = p.profileId;
            PlayerPrefs.SetString(ProfileIdKey, p.profileId);
            return BrainCloudClient.ProfileJson(p);
        }, false);
    }
}

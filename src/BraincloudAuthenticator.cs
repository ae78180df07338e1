/*
 * Logs the player into brainCloud, through Facebook when a user id and access token were stored
 * earlier and anonymously otherwise. It then loads the profile, friends, summary data and settings
 * before raising onLoginComplete. A later Facebook login attaches that identity to the current
 * profile. On one attach failure code it switches to the Facebook profile and raises
 * onProfileSwitch instead. A Facebook logout leads back to an anonymous login, and
 * autoFacebookLogin links a failed stored-token login to the Facebook login it starts.
 */
using BitStrap;
using System.Collections;
using UJSON;
using UnityEngine;

public class BraincloudAuthenticator : Singleton<BraincloudAuthenticator>
{
    /// <summary>
    /// The credentials persist under these keys and decide at start whether the Facebook path is
    /// tried.
    /// </summary>
    public PlayerPrefString fbUserId = new PlayerPrefString("BC_FbId");
    public PlayerPrefString fbAccessToken = new PlayerPrefString("BC_FbToken");
    public SafeAction onLoginComplete = new SafeAction();
    public SafeAction onProfileSwitch = new SafeAction();
    bool autoFacebookLogin = false;
    public void StartAuthentication(){
        if (string.IsNullOrEmpty(fbUserId.Value) || string.IsNullOrEmpty(fbAccessToken.Value))
        {
            AuthenticateAnonymous();
        }
        else
        {
            AuthenticateWithFacebook();
        }
        // Registered after the first login attempt has started.
        FacebookManager.Instance.onLoginSuccess.Register(OnFacebookLogin);
        FacebookManager.Instance.onLogout.Register(AuthenticateAnonymous);
    }
    void AuthenticateAnonymous()
    {
        BrainCloudWrapper.GetInstance().AuthenticateAnonymous(OnLoginSuccess, OnAnonymousLoginFailure);
    }
    void AuthenticateWithFacebook()
    {
        BrainCloudWrapper.GetInstance().ResetStoredProfileId();
        BrainCloudWrapper.GetInstance().AuthenticateFacebook(fbUserId.Value, fbAccessToken.Value, false, OnLoginSuccess, OnFacebookAutoLoginFailure);
    }
    void OnLoginSuccess(string jsonresponse, object cbobject)
    {
        PlayerProfile.ActiveProfile = JsonFx.Json.JsonReader.Deserialize<BcResponse<PlayerProfile>>(jsonresponse).data;
        StartCoroutine(PostLogin(onLoginComplete));
    }
    void OnSwitchSuccess(string jsonresponse, object cbobject)
    {
        PlayerProfile.ActiveProfile = JsonFx.Json.JsonReader.Deserialize<BcResponse<PlayerProfile>>(jsonresponse).data;
        StartCoroutine(PostLogin(onProfileSwitch));
    }
    IEnumerator PostLogin(SafeAction callback)
    {
        // One load is pending, the settings entity, and the loop below waits frames until its
        // callback runs. The friend list and summary updates are not waited for.
        int entititesToLoad = 1;
        PlayerProfile.ActiveProfile.UpdateFriendList();
        PlayerProfile.ActiveProfile.UpdateSummaryData();
        BcUserEntity<Assets.Scripts.Profile.ProfileSettings>.FindEntityOfType( 
            delegate(BcUserEntity<Assets.Scripts.Profile.ProfileSettings> e){
            PlayerProfile.ActiveProfile.settings = e;
            entititesToLoad--;
        });

        while(entititesToLoad > 0){
            yield return null;
        }
        callback.Call();
    }
    void OnFacebookAutoLoginFailure(int status, int reasoncode, string jsonerror, object cbobject)
    {
        switch (reasoncode)
        {
            // For these two reason codes, a new Facebook login is started and its success runs
            // Facebook authentication again. Any other code falls back to an anonymous login.
            case 500010:
            case 500012: 
                autoFacebookLogin = true;
                FacebookManager.Instance.Login();
                break;
            default:
                AuthenticateAnonymous();
                break;
        }
    }
    void OnAnonymousLoginFailure(int status, int reasoncode, string jsonerror, object cbobject)
    {
        // Clears the stored ids and tries again, and does so after every failure.
        BrainCloudWrapper.GetInstance().ResetStoredAnonymousId();
        BrainCloudWrapper.GetInstance().ResetStoredProfileId();
        BrainCloudWrapper.GetInstance().AuthenticateAnonymous(OnLoginSuccess, OnAnonymousLoginFailure);
    }

    public void OnFacebookLogin()
    {
        Debug.Log("On facebook Login!");
        fbUserId.Value = FacebookManager.Instance.UserID;
        fbAccessToken.Value = FacebookManager.Instance.AccessToken;
        // The flag marks a login started by a failed stored-token login, so this path
        // authenticates again instead of attaching to the current profile.
        if (autoFacebookLogin)
        {
            autoFacebookLogin = false;
            AuthenticateWithFacebook();
        }
        else
        {
            BrainCloudWrapper.GetBC().IdentityService.AttachFacebookIdentity(fbUserId.Value, fbAccessToken.Value, OnFacebookAttachSuccess, OnFacebookAttachFailure);
        }
    }
    void OnFacebookAttachSuccess(string jsonresponse, object cbobject)
    {
    }

    void OnFacebookAttachFailure(int status, int reasoncode, string jsonerror, object cbobject)
    {
        switch (reasoncode)
        {
            // On this code the current session is replaced by a Facebook login, and on success
            // PostLogin runs with onProfileSwitch.
            case 40212:
                BrainCloudWrapper.Instance.ResetStoredProfileId();
                BrainCloudWrapper.Instance.AuthenticateFacebook(fbUserId.Value, fbAccessToken.Value, false, OnSwitchSuccess, OnFacebookLoginFailure);
                break;
            default:
                break;
        }
    }
    void OnFacebookLoginFailure(int status, int reasoncode, string jsonerror, object cbobject)
    {
    }
}

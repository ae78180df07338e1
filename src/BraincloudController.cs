/*
 * Initializes the brainCloud wrapper, waits half a second, then starts authentication. It can also
 * rename the player. On success it copies the name the server returns into the active profile and
 * sends the summary data again.
 */
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using UJSON;
using BitStrap;
public class BraincloudController : Singleton<BraincloudController> {
    // Use this for initialization
    IEnumerator Start () {
        BrainCloudWrapper.Initialize();
        yield return new WaitForSeconds(0.5f);
        BraincloudAuthenticator.Instance.StartAuthentication();
    }
    public void SetPlayerName(string text){
        BrainCloud.BrainCloudClient.Instance.PlayerStateService.UpdatePlayerName(text, OnPlayerNameUpdateSuccess, OnPlayerNameUdpateFailure);
    }
    void OnPlayerNameUpdateSuccess(string jsonresponse, object cbobject)
    {
        var response = JsonFx.Json.JsonReader.Deserialize<BcResponse<Dictionary<string, string>>>(jsonresponse).data;
        // Uses the name from the response, not the text that was requested.
        PlayerProfile.ActiveProfile.DisplayName = response["playerName"]; 
        PlayerProfile.ActiveProfile.UpdateSummaryData();
    }

    void OnPlayerNameUdpateFailure(int status, int reasoncode, string jsonerror, object cbobject)
    {
    }
}

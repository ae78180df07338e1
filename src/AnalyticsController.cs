/*
 * Sends named gameplay, purchase and connection events to Flurry, each with optional string
 * parameters. At start it listens for completed store purchases and reports each successful one by
 * its IAP id. The static methods are called from game code, and all of them pass through
 * SendEvent, which builds the parameter map.
 */
using System.Collections.Generic;
using BitStrap;

public class AnalyticsController : Singleton<AnalyticsController>
{
    // Use this for initialization
    void Start () {
        StoreWindow.onPurchaseComplete.Register(OnPurchase);	
    }
    void OnPurchase(IAPDatabase.Entry iap, bool status){
        if(status == false) {return;}
        OnBuyIap(iap.id);
    }
    public static void OnQuickplay(){
        SendEvent("QuickplayClick");
    }
    public static void OnCreatedRoom(string type, string speed){
        SendEvent("CreatedRoom", 
                  "game_type", type,
                  "game_speed", speed);
    }
    public static void OnBuyIap(string type){
        SendEvent("IAPPurchase", "type", type);
    }
    public static void OnSinglePlayerClick(){
        SendEvent("SinglePlayerClick");
    }
    public static void OnSinglePlayerBegin(TrixGame game){
        SendEvent("SinglePlayerBegin",
                  "game_mode", game.scoreType.ToString());
    }
    /// <summary>
    /// Reports the scores of players 1 to 3 under ai_ labels, with the score type as the game mode.
    /// </summary>
    public static void OnSinglePlayerFinish(TrixGame game){
        SendEvent("SinglePlayerFinish",
                  "game_mode", game.scoreType.ToString(),
                 "ai_1_score", game.GetPlayerScore(1).ToString(),
                 "ai_2_score", game.GetPlayerScore(2).ToString(),
                 "ai_3_score", game.GetPlayerScore(3).ToString());
    }
    public static void OnMultiplayerClick(){
        SendEvent("MultiplayerClick");
    }
    public static void OnMultiplayerGameStarts(){
        SendEvent("MultiplayerStarts");
    }
    public static void OnMultiplayerGameEnds(int numberOfPlayers){
        SendEvent("MultiplayerEnds", 
                  "number_of_players", numberOfPlayers.ToString());
    }
    public static void OnGameLeave(string mode, int currentKingdom){
        SendEvent("LeftGame",
                  "game_mode", mode,
                  "current_kingdom", currentKingdom.ToString());
    }
    public static void OnConnectionFailed(DisconnectCause cause){
        SendEvent("ConnectionFailed", "cause", cause.ToString());
    }
    /// <summary>
    /// Reads the arguments as key/value pairs, so ("CreatedRoom", "game_type", "A", "game_speed",
    /// "B") gives {game_type: A, game_speed: B}. With an odd count, the last key reads past the end
    /// of the array and throws, and a repeated key keeps its last value.
    /// </summary>
    static void SendEvent(string eventId, params string[] events){
        Dictionary<string, string> eventDictionary = new Dictionary<string, string>();
        for(int i = 0; i < events.Length; i+=2){
            string eventKey = events[i];
            string eventValue = events[i+1];
            eventDictionary[eventKey] = eventValue;
        }
        KHD.FlurryAnalytics.Instance.LogEventWithParameters(eventId, eventDictionary);
    }
}

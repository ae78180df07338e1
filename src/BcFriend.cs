/// <summary>
/// Friend record whose summary data has type T. DisplayName wraps name in a lazily created
/// CustomString, its setter updates both, and JsonIgnore keeps both out of JSON.
/// </summary>
public class BcFriend<T> {
    public string playerId;
    public string name;
    public T summaryFriendData;
    public string pictureUrl;

    [JsonFx.Json.JsonIgnore]
    CustomString displayName;

    [JsonFx.Json.JsonIgnore]
    public string DisplayName {
        get{
            if(displayName == null){
                displayName = new CustomString { data = name};
            }
            return displayName.String;
        }
        set{
            if(displayName == null){
                displayName = new CustomString();
            }
            name = value;
            displayName.data = name;
        }
    }
}

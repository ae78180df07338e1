/*
 * Wraps one server-side user entity, with its data and version, whose type is the name of T, such
 * as "ProfileSettings". FindEntityOfType loads the player's single entity of that type. When none
 * exists it creates one from a fresh T, and on errors it passes null to the callback. Update
 * writes changes back, but skips the call when the serialized data matches the JSON cached at the
 * last sync.
 */
using BitStrap;
using BrainCloud;
using JsonFx.Json;
using System;
public class BcUserEntity<T> where T:new(){
    public string entityId;
    public int version;
    public T data;
    string dataJson;
    public BcUserEntity()
    {
        // Value types keep their default and reference types get a new instance, so data starts
        // out non-null.
        data = (default(T) != null) ? default(T) : Activator.CreateInstance<T>();
    }
    public void Update(){
        string json = JsonWriter.Serialize(data);
        // dataJson is refreshed only after a successful sync, so while a write is pending, another
        // Update sends the same data again.
        if(json == dataJson){
            return;
        }
        BrainCloudClient.Get().EntityService.UpdateEntity(
            entityId,
            typeof(T).Name,            // entity Type
            JsonWriter.Serialize(data),            // Json Data
            null,                          // Acl
            version,                       // version
            delegate(string responseData, object cbObject) {
                BcUserEntity<T> entityData = JsonReader.Deserialize<BcResponse<BcUserEntity<T>>>(responseData).data;
                // The returned version is kept so the next update sends the current one.
                version = entityData.version;
                UpdateCachedJson();
            },
            null,
            null);

    }
    void UpdateCachedJson(){
        dataJson = JsonWriter.Serialize(data);
    }
    public static void FindEntityOfType(Action<BcUserEntity<T>> callback){
        BrainCloudClient.Get().EntityService.GetSingleton(
            typeof(T).Name,                  
            delegate(string jsonData, object cbObject) {
                var response = JsonReader.Deserialize<BcResponse<BcUserEntity<T>>>(jsonData);
                if(response != null && response.data != null){
                    response.data.UpdateCachedJson();
                    Callback.Trigger(callback, response.data);
                } else {
                    //Create new empty entity
                    T defaultInstance = (default(T) != null) ? default(T) : Activator.CreateInstance<T>();
                    // Writes a fresh T as the singleton and passes the stored record, with its
                    // JSON cached, to the callback.
                    BrainCloudClient.Get().EntityService.UpdateSingleton(
                        typeof(T).Name,
                        JsonWriter.Serialize(defaultInstance),
                        null,
                        -1,
                        delegate(string jsonData2, object cbObject2) {
                            var createdEntity =  JsonReader.Deserialize<BcResponse<BcUserEntity<T>>>(jsonData2).data;
                            createdEntity.UpdateCachedJson();
                            Callback.Trigger(callback, createdEntity);
                        }, 
                        delegate(int statusCode, int reasonCode, string jsonError, object cbObject2) {
                            Callback.Trigger(callback, null);
                        },
                        null);
                }
            }, 
            delegate(int statusCode, int reasonCode, string jsonError, object cbObject) {
                Callback.Trigger(callback, null);
            },
            null);
    }
}

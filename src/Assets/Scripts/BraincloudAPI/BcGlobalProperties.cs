/*
 * Reads named global properties from brainCloud. The whole set is fetched once, and later lookups
 * come from a static cache. The callback receives the property, or null when the name is absent.
 */
using BitStrap;
using BrainCloud;
using JsonFx.Json;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.BraincloudAPI
{
    public class BcGlobalProperties
    {
        public class BcProperty
        {
            public string name;
            public string value;
            public int IntValue
            {
                get
                {
                    // Throws when the value is not a valid integer.
                    return int.Parse(value);
                }
            }
        }
        public static Dictionary<string, BcProperty> globalProperties = null;

        public static void Get(string propertyName, Action<BcProperty> callback)
        {
            // Each call made before the first response arrives starts its own read, and each
            // response replaces the cache.
            if (globalProperties == null)
            {
                BrainCloud.BrainCloudGlobalApp gloabalAppService = BrainCloudClient.Instance.GlobalAppService;
                gloabalAppService.ReadProperties
                    (
                        delegate(string jsonData, object cbObject)
                        {
                            globalProperties = JsonReader.Deserialize<BcResponse<Dictionary<string, BcProperty>>>(jsonData).data;
                            Callback.Trigger(callback, globalProperties.ContainsKey(propertyName)? globalProperties[propertyName] : null);
                        },
                        null,
                        null);
            }
            else { Callback.Trigger(callback, globalProperties.ContainsKey(propertyName) ? globalProperties[propertyName] : null); }
        }
    }
}

// Stand-in for the JsonFx JSON library: JsonReader/JsonWriter handed on to Newtonsoft.Json with the
// member rules the game relies on (public fields and public read-write properties only; [JsonIgnore],
// private and getter-only members skipped; unknown keys ignored; pre-filled collections replaced;
// enums written as names and read as names or numbers), plus the IDeserializable hook.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// OnDeserialize runs on every object of the graph once it is filled (inner objects first).
    /// </summary>
    public interface IDeserializable
    {
        void OnDeserialize();
    }

    public static class JsonReader
    {
        // An exception thrown inside an OnDeserialize callback is caught and logged (once per
        // Deserialize call) and the rest of the graph is still read. ComplexSubGame.Trick.OnDeserialize
        // reads TrixGameView.Instance.game, which is null during the first TrixGame.RebuildGame;
        // SetMainGame relinks every trick right after, so a restored game is whole.
        [ThreadStatic] static bool callbackFailed;

        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default(T);
            }
            callbackFailed = false;
            return JsonConvert.DeserializeObject<T>(value, Json.Read);
        }

        internal static void Callback(object o)
        {
            try
            {
                ((IDeserializable)o).OnDeserialize();
            }
            catch (Exception e)
            {
                if (!callbackFailed)
                {
                    UnityEngine.Debug.LogWarning("JsonReader: " + o.GetType().Name + ".OnDeserialize failed and was skipped: " + e.Message);
                }
                callbackFailed = true;
            }
        }
    }

    public static class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, Json.Write);
        }
    }

    static class Json
    {
        // Writing keeps nulls; reading skips them, so a JSON null leaves a member at its default
        // (a null read into an int or bool does not fail).
        internal static readonly JsonSerializerSettings Write = Make(NullValueHandling.Include);
        internal static readonly JsonSerializerSettings Read = Make(NullValueHandling.Ignore);

        static JsonSerializerSettings Make(NullValueHandling nulls)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new Resolver(),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = nulls,
                DateParseHandling = DateParseHandling.None,
                Converters = new List<JsonConverter> { new StringEnumConverter() },
            };
        }

        class Resolver : DefaultContractResolver
        {
            public Resolver()
            {
                IgnoreSerializableAttribute = true;
                IgnoreSerializableInterface = true;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                var prop = member as PropertyInfo;
                var field = member as FieldInfo;
                bool readWrite = prop == null || (prop.GetGetMethod() != null && prop.GetSetMethod() != null);
                if (!readWrite || (field != null && !field.IsPublic) || Attribute.IsDefined(member, typeof(JsonIgnoreAttribute), true))
                {
                    p.Ignored = true;
                }
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (typeof(IDeserializable).IsAssignableFrom(objectType))
                {
                    c.OnDeserializedCallbacks.Add((o, ctx) => JsonReader.Callback(o));
                }
                return c;
            }
        }
    }
}

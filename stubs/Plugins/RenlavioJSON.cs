// Stand-in for the RenlavioJSON library (RenlavioJSON.Json), handing on to Newtonsoft.Json.
using Newtonsoft.Json;
using UnityEngine;

namespace RenlavioJSON
{
    public static class Json
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static string Serialize(object obj) { return JsonConvert.SerializeObject(obj, settings); }

        /// <summary>The object the text describes, or the default of T when the text is not valid JSON for it.</summary>
        public static T Deserialize<T>(string json)
        {
            try { return JsonConvert.DeserializeObject<T>(json, settings); }
            catch (JsonException e)
            {
                Debug.LogWarning("RenlavioJSON: " + e.Message);
                return default(T);
            }
        }
    }
}

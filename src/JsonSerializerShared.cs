using Newtonsoft.Json;

namespace LansaLix
{
    /// <summary>
    /// The JSON settings the client and the server share for backend records and saves.
    /// </summary>
    public static class JsonSerializerShared
    {
        public static string Serialize(object value, bool indented)
        {
            return JsonConvert.SerializeObject(value, indented ? Formatting.Indented : Formatting.None);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

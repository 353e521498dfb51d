// Stands in for the plug-in's ANMiniJSON.Json: JSON text to Dictionary<string, object>, List<object>,
// long, double, bool, string or null (null for invalid JSON). Parsing is handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ANMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                return ToPlain(JToken.ReadFrom(reader));
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        private static object ToPlain(JToken token)
        {
            if (token is JObject)
            {
                return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
            }
            if (token is JArray)
            {
                return token.Select(ToPlain).ToList();
            }
            return ((JValue)token).Value;
        }
    }
}

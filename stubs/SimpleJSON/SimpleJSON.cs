// Stand-in for the SimpleJSON script (a JSON reader from the asset store), handing on to Newtonsoft's JToken.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
            return new JSONNode(JToken.Load(reader));
        }
    }

    /// <summary>A node of parsed JSON: a missing key gives an empty node, as SimpleJSON's lazy creator does.</summary>
    public class JSONNode
    {
        readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string aKey] => token is JObject obj ? new JSONNode(obj[aKey]) : null;

        public string Value => token is JValue value ? value.Type switch
        {
            JTokenType.Null => "null",
            JTokenType.Boolean => (bool)value ? "true" : "false",
            _ => Convert.ToString(value.Value, CultureInfo.InvariantCulture)
        } : "";
    }
}

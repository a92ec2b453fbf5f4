// Replacement for the SimpleJSON parser: JSON.Parse and an enumerable JSONNode, handing on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
                return new JSONNode(JToken.ReadFrom(reader));
        }
    }

    /// <summary>
    /// SimpleJSON's JSONNode also has key and index indexers, Count and getters such as AsInt; this
    /// one has none of them.
    /// </summary>
    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        readonly JToken _token;

        internal JSONNode(JToken token) { _token = token; }

        // A string's text, a number's or literal's JSON text, empty for objects and arrays.
        public string Value
        {
            get { return _token.Type == JTokenType.String ? (string)_token : _token is JValue ? _token.ToString(Formatting.None) : string.Empty; }
        }

        public override string ToString() { return _token.ToString(Formatting.None); }

        public static implicit operator string(JSONNode node) { return node?.Value; }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            if (_token is JObject o)
                foreach (var p in o.Properties()) yield return new KeyValuePair<string, JSONNode>(p.Name, new JSONNode(p.Value));
            else if (_token is JArray a)
                foreach (var t in a) yield return new KeyValuePair<string, JSONNode>(string.Empty, new JSONNode(t));
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

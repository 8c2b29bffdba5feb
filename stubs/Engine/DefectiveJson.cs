// Stand-in for the JSON reader of namespace Defective.JSON, handing on to System.Text.Json; only
// the members the project calls.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Defective.JSON
{
    public class JSONObject
    {
        readonly JsonNode node;

        public JSONObject(string json) : this(JsonNode.Parse(json)) { }

        JSONObject(JsonNode node) { this.node = node; }

        /// <summary>Null when the field is missing.</summary>
        public JSONObject GetField(string name)
            => node is JsonObject o && o.TryGetPropertyValue(name, out var v) && v != null ? new JSONObject(v) : null;

        /// <summary>The elements of an array, or the values of an object.</summary>
        public List<JSONObject> list => node switch
        {
            JsonArray a => a.Select(e => new JSONObject(e)).ToList(),
            JsonObject o => o.Select(p => new JSONObject(p.Value)).ToList(),
            _ => new List<JSONObject>(),
        };

        public override string ToString() => node?.ToJsonString() ?? "null";
    }
}

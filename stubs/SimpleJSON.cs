// Stand-in for SimpleJSON: JSON.Parse and the JSONNode members the project calls, handing on to System.Text.Json.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => new JSONNode(JsonDocument.Parse(aJSON).RootElement);
    }

    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) => this.element = element;

        /// <summary>
        /// A missing key gives null here, where SimpleJSON returns a placeholder node instead of
        /// null.
        /// </summary>
        public JSONNode this[string aKey] => element.ValueKind == JsonValueKind.Object && element.TryGetProperty(aKey, out JsonElement value) ? new JSONNode(value) : null;
        public string Value => element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
        public double AsDouble => double.Parse(Value, CultureInfo.InvariantCulture);
        public int AsInt => int.Parse(Value, CultureInfo.InvariantCulture);
        public override string ToString() => element.GetRawText();

        public static implicit operator string(JSONNode d) => d?.Value;
        public static bool operator ==(JSONNode a, object b) => (string)a == (b as string);
        public static bool operator !=(JSONNode a, object b) => !(a == b);
    }
}

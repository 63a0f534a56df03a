// Stand-in for the embedded CLR SDK's EclrHelper.json.JSONObject: a JSON object parsed from text
// and printed as compact text, through System.Text.Json.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace EclrHelper.json
{
    /// <summary>
    /// A JSON object
    /// </summary>
    public class JSONObject
    {
        /// <summary>
        /// Prints non-ASCII characters as they are instead of escaping them
        /// </summary>
        private static readonly JsonSerializerOptions printOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Parses the text; throws JSONException when it is no valid JSON object
        /// </summary>
        public JSONObject(string source)
        {
            JsonNode node;
            try
            {
                node = JsonNode.Parse(source);
            }
            catch (JsonException e)
            {
                throw new JSONException(e.Message, e);
            }
            Node = node as JsonObject;
            if (Node == null)
            {
                throw new JSONException("A JSON object text must begin with '{'", null);
            }
        }

        internal JSONObject(JsonObject node)
        {
            Node = node;
        }

        internal JsonObject Node { get; private set; }

        /// <summary>
        /// The object as compact JSON text
        /// </summary>
        public override string ToString()
        {
            return Node.ToJsonString(printOptions);
        }
    }
}

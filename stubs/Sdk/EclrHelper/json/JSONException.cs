// Stand-in for the embedded CLR SDK's EclrHelper.json.JSONException: the syntax error of a JSON
// text given to JSONObject.
using System;

namespace EclrHelper.json
{
    /// <summary>
    /// The text is no valid JSON object
    /// </summary>
    public class JSONException : Exception
    {
        public JSONException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

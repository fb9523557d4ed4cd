// Stand-in for the Android host (Mono.Android): Org.Json.JSONObject and JSONException, a JSON object read from its text.
using System.Text.Json;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        private readonly JsonElement _objeto;

        public JSONObject(string json)
        {
            try
            {
                _objeto = JsonDocument.Parse(json).RootElement;
            }
            catch (JsonException e)
            {
                throw new JSONException(e.Message);
            }
            if (_objeto.ValueKind != JsonValueKind.Object)
                throw new JSONException("Value " + json + " cannot be converted to JSONObject");
        }

        // The value of the name as text (numbers and booleans too); a missing name is an error, as in Java.
        public string GetString(string name)
        {
            JsonElement valor;
            if (!_objeto.TryGetProperty(name, out valor) || valor.ValueKind == JsonValueKind.Null)
                throw new JSONException("No value for " + name);
            return valor.ValueKind == JsonValueKind.String ? valor.GetString() : valor.GetRawText();
        }

        public override string ToString() { return _objeto.GetRawText(); }
    }

    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }
}

// Stand-in for the Android host (Mono.Android): Android.OS.Bundle, a map of named values.
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _valores = new Dictionary<string, object>();

        public bool ContainsKey(string key) { return _valores.ContainsKey(key); }

        public void PutString(string key, string value) { _valores[key] = value; }

        public void PutInt(string key, int value) { _valores[key] = value; }

        public int GetInt(string key, int defaultValue)
        {
            object valor;
            return _valores.TryGetValue(key, out valor) && valor is int ? (int)valor : defaultValue;
        }

        public string GetString(string key)
        {
            object valor;
            return _valores.TryGetValue(key, out valor) ? valor as string : null;
        }
    }
}

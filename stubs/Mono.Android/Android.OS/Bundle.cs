// Stand-in for the Android host (Mono.Android): Android.OS.Bundle, a map of named values.
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _valores = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(Bundle b) { PutAll(b); }

        public bool ContainsKey(string key) { return _valores.ContainsKey(key); }

        public void PutAll(Bundle bundle)
        {
            foreach (KeyValuePair<string, object> par in bundle._valores)
                _valores[par.Key] = par.Value;
        }

        internal void Poe(string key, object value) { _valores[key] = value; }

        // The value of the key when it has that type, else the default.
        internal T Le<T>(string key, T defaultValue)
        {
            object valor;
            return _valores.TryGetValue(key, out valor) && valor is T ? (T)valor : defaultValue;
        }

        public void PutString(string key, string value) { Poe(key, value); }

        public void PutInt(string key, int value) { Poe(key, value); }

        public void PutBoolean(string key, bool value) { Poe(key, value); }

        public void PutStringArray(string key, string[] value) { Poe(key, value); }

        public void PutBundle(string key, Bundle value) { Poe(key, value); }

        public void PutParcelable(string key, IParcelable value) { Poe(key, value); }

        public int GetInt(string key) { return GetInt(key, 0); }

        public int GetInt(string key, int defaultValue) { return Le(key, defaultValue); }

        public bool GetBoolean(string key, bool defaultValue) { return Le(key, defaultValue); }

        public string GetString(string key) { return Le<string>(key, null); }

        public string[] GetStringArray(string key) { return Le<string[]>(key, null); }

        public Bundle GetBundle(string key) { return Le<Bundle>(key, null); }

        public IParcelable GetParcelable(string key) { return Le<IParcelable>(key, null); }

        // Plain values come back boxed in their Java type.
        public Java.Lang.Object Get(string key)
        {
            object valor;
            if (!_valores.TryGetValue(key, out valor) || valor == null)
                return null;
            if (valor is string)
                return (string)valor;
            if (valor is int)
                return (int)valor;
            // Booleans and string arrays come back null here, unlike Android, which returns them
            // as Java objects.
            return valor as Java.Lang.Object;
        }
    }
}

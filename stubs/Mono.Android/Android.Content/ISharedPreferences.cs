// Stand-in for the Android host (Mono.Android): Android.Content.ISharedPreferences and its editor, kept as on Android
// in an XML file (shared_prefs/<name>.xml under the data folder).
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Android.Content
{
    /// <summary>
    /// Preferences are held in memory, loaded once from the XML file when first asked for, and the
    /// whole file is rewritten on each Commit. Unlike Android, only booleans and strings are kept,
    /// and a failed write throws instead of making Commit return false.
    /// </summary>
    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        private readonly string _arquivo;
        private readonly Dictionary<string, object> _valores = new Dictionary<string, object>();

        internal SharedPreferences(string nome)
        {
            _arquivo = Path.Combine(Android.OS.Environment.DataDirectory.AbsolutePath, "shared_prefs", nome + ".xml");
            if (!File.Exists(_arquivo))
                return;
            foreach (XElement e in XDocument.Load(_arquivo).Root.Elements())
            {
                if (e.Name.LocalName == "boolean")
                    _valores[(string)e.Attribute("name")] = (bool)e.Attribute("value");
                else
                    _valores[(string)e.Attribute("name")] = e.Value;
            }
        }

        public bool GetBoolean(string key, bool defValue)
        {
            lock (_valores)
            {
                object valor;
                return _valores.TryGetValue(key, out valor) ? (bool)valor : defValue;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (_valores)
            {
                object valor;
                return _valores.TryGetValue(key, out valor) ? (string)valor : defValue;
            }
        }

        public ISharedPreferencesEditor Edit() { return new Editor(this); }

        private bool Grava(Dictionary<string, object> alteracoes, List<string> removidos)
        {
            lock (_valores)
            {
                foreach (string chave in removidos)
                    _valores.Remove(chave);
                foreach (KeyValuePair<string, object> par in alteracoes)
                    _valores[par.Key] = par.Value;
                var mapa = new XElement("map");
                foreach (KeyValuePair<string, object> par in _valores)
                {
                    if (par.Value is bool)
                        mapa.Add(new XElement("boolean", new XAttribute("name", par.Key), new XAttribute("value", (bool)par.Value ? "true" : "false")));
                    else if (par.Value != null)
                        mapa.Add(new XElement("string", new XAttribute("name", par.Key), par.Value));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(_arquivo));
                new XDocument(mapa).Save(_arquivo);
                return true;
            }
        }

        private class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferences _preferencias;
            private readonly Dictionary<string, object> _alteracoes = new Dictionary<string, object>();
            private readonly List<string> _removidos = new List<string>();

            internal Editor(SharedPreferences preferencias) { _preferencias = preferencias; }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) { _alteracoes[key] = value; return this; }

            // A null string removes the key, as on Android.
            public ISharedPreferencesEditor PutString(string key, string value)
            {
                if (value == null)
                    return Remove(key);
                _alteracoes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Remove(string key) { _removidos.Add(key); _alteracoes.Remove(key); return this; }

            /// <summary>
            /// The editor keeps its changes after Commit, so committing it again applies them
            /// again, where Android clears them.
            /// </summary>
            public bool Commit() { return _preferencias.Grava(_alteracoes, _removidos); }
        }
    }
}

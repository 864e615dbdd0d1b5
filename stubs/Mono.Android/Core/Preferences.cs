// Stand-in for Android.Content.ISharedPreferences (Mono.Android): one XML file per name in <data>/shared_prefs, as Android keeps them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
        void Apply();
    }
}

namespace Phone
{
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> _all = new Dictionary<string, SharedPreferences>();
        readonly string _file;
        readonly Dictionary<string, string> _map;

        SharedPreferences(string file)
        {
            _file = file;
            _map = File.Exists(file)
                ? XDocument.Load(file).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                : new Dictionary<string, string>();
        }

        internal static SharedPreferences Get(string name)
        {
            var file = Path.Combine(Device.DataDir, "shared_prefs", name + ".xml");
            lock (_all)
            {
                if (!_all.TryGetValue(file, out var prefs)) _all[file] = prefs = new SharedPreferences(file);
                return prefs;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (_map) return _map.TryGetValue(key, out var v) ? v : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            public Editor(SharedPreferences prefs) { _prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }

            /// <summary>
            /// Writes synchronously through Commit, where Android's Apply returns at once and
            /// writes the file in the background.
            /// </summary>
            public void Apply() => Commit();

            public bool Commit()
            {
                lock (_prefs._map)
                {
                    foreach (var c in _changes)
                        if (c.Value == null) _prefs._map.Remove(c.Key); else _prefs._map[c.Key] = c.Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(_prefs._file));
                    new XDocument(new XElement("map", _prefs._map.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value))))
                        .Save(_prefs._file);
                }
                // Always reports success. A failed write throws here, where Android's Commit
                // returns false.
                return true;
            }
        }
    }
}

// Stand-in for the phone's resource table (aapt's resources.arsc): the app's Resource class by name, values/*.xml, layout and menu files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Runtime;

namespace Phone
{
    public static class ResourceTable
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        internal static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";

        static readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        static readonly Dictionary<string, string> _strings = new Dictionary<string, string>(), _colors = new Dictionary<string, string>
        {
            ["cardview_light_background"] = "#FFFFFFFF",
            ["accent_material_light"] = "#FF009688",
        };
        static readonly Dictionary<string, XDocument> _files = new Dictionary<string, XDocument>();
        static bool _loaded;

        public static string Dir => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static void Load(Assembly app)
        {
            lock (_ids)
            {
                var name = app.GetCustomAttribute<ResourceDesignerAttribute>()?.FullName;
                var type = name == null ? null : app.GetType(name) ?? throw new InvalidOperationException("no resource class " + name);
                foreach (var kind in type?.GetNestedTypes() ?? Type.EmptyTypes)
                {
                    var map = _ids[kind.Name] = new Dictionary<string, int>();
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        _names[map[f.Name] = (int)f.GetValue(null)] = f.Name;
                }
                var values = Path.Combine(Dir, "values");
                if (Directory.Exists(values))
                    foreach (var file in Directory.GetFiles(values, "*.xml"))
                        foreach (var e in XDocument.Load(file).Root.Elements())
                        {
                            var key = (string)e.Attribute("name");
                            if (e.Name == "string") _strings[key] = Unescape(e.Value);
                            else if (e.Name == "color") _colors[key] = e.Value.Trim();
                        }
                _loaded = true;
            }
        }

        static void Ensure()
        {
            if (!_loaded && Device.App != null) Load(Device.App);
        }

        public static int Id(string kind, string name)
        {
            Ensure();
            var cls = kind switch { "anim" => "Animation", "attr" => "Attribute", "dimen" => "Dimension", "bool" => "Boolean",
                _ => char.ToUpperInvariant(kind[0]) + kind.Substring(1) };
            lock (_ids) return _ids.TryGetValue(cls, out var map) && map.TryGetValue(name.Replace('.', '_'), out var id) ? id : 0;
        }

        // "@+id/x", "@string/x", "@android:id/home": the number, or an error when the app's Resource class lacks it.
        internal static int IdOf(string reference)
        {
            if (string.IsNullOrEmpty(reference)) return 0;
            var slash = reference.IndexOf('/');
            var kind = reference.Substring(0, slash).TrimStart('@', '+');
            var name = reference.Substring(slash + 1);
            if (kind.StartsWith("android:"))
                return name == "home" ? Android.Resource.Id.Home : throw new InvalidOperationException("unknown Android resource " + reference);
            var id = Id(kind, name);
            return id != 0 ? id : throw new InvalidOperationException($"{kind} '{name}' is not in the app's Resource class");
        }

        public static string Name(int id)
        {
            Ensure();
            lock (_ids) return _names.TryGetValue(id, out var n) ? n : null;
        }

        public static string GetString(int id)
        {
            var name = Name(id);
            lock (_ids)
                return name != null && _strings.TryGetValue(name, out var s) ? s : throw new InvalidOperationException("no string resource " + (name ?? "#" + id));
        }

        public static string Text(string attr) => attr != null && attr.StartsWith("@string/") ? GetString(IdOf(attr)) : attr;

        public static Color GetColor(int id)
        {
            var name = Name(id);
            string value = null;
            for (var i = 0; name != null && i < 10 && (i == 0 || value.StartsWith("@color/")); i++, name = value.Substring(7))
                lock (_ids) if (!_colors.TryGetValue(name, out value)) break;
            // The color must end as a "#" value after at most ten @color/ hops, and anything else
            // throws InvalidOperationException, where Android's Resources throws
            // Resources.NotFoundException for a missing color.
            return value != null && value.StartsWith("#") ? Color.ParseColor(value) : throw new InvalidOperationException("no color resource " + (Name(id) ?? "#" + id));
        }

        // Resources/<kind>/<name>.xml for a layout or menu id (file names matched without regard to case).
        internal static XDocument Xml(string kind, int id)
        {
            var name = Name(id) ?? throw new InvalidOperationException($"no {kind} resource #{id}");
            lock (_files)
            {
                if (_files.TryGetValue(kind + "/" + name, out var doc)) return doc;
                var dir = Path.Combine(Dir, kind);
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
                return _files[kind + "/" + name] = XDocument.Load(file ?? throw new InvalidOperationException($"no file Resources/{kind}/{name}.xml"));
            }
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length > 1 && s[0] == '"' && s[^1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }
    }
}

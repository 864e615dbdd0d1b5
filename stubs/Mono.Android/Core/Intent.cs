// Stand-in for Android.Content.Intent, ActivityFlags, ClipboardManager/ClipData and Android.OS.Bundle (Mono.Android).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// Unlike Android, the Context argument is ignored. The activity is kept as a C# type in
    /// Component, not as a package and class name.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        ClearTask = 32768,
        ClearTop = 67108864,
        NewTask = 268435456,
        SingleTop = 536870912,
        NoHistory = 1073741824
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle _extras;

        public Intent() { }
        public Intent(Context packageContext, System.Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        internal System.Type Component { get; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        Intent Put(string name, object value) { (_extras ??= new Bundle()).Put(name, value); return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        internal Intent PutExtra(string name, Intent value) => Put(name, value);

        public string GetStringExtra(string name) => _extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => _extras?.Get(name) is int i ? i : defaultValue;

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        /// <summary>
        /// Gives the action (or else the component's class name), data, type and extras joined by
        /// spaces. This is unlike Android's "Intent { act=... dat=... }" text.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string> { Action ?? Component?.Name };
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add(Type);
            if (_extras != null && _extras.Size() > 0)
                parts.Add("{" + string.Join("; ", _extras.KeySet().Select(k => k + "=" + Show(_extras.Get(k)))) + "}");
            return string.Join(" ", parts.Where(p => p != null));
        }

        static string Show(object value) => value switch
        {
            string[] a => string.Join(",", a),
            Intent i => "(" + i + ")",
            _ => Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)
        };
    }

    public class ClipData : Java.Lang.Object
    {
        ClipData(string label, string text) { Label = label; Text = text; }
        internal string Label { get; }
        internal string Text { get; }
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
    }

    public class ClipboardManager : Java.Lang.Object
    {
        internal static readonly ClipboardManager Instance = new ClipboardManager();
        ClipData _clip;

        public ClipData PrimaryClip
        {
            get => _clip;
            // Setting the clip also prints its text through Phone.Device.Print, which Android's
            // clipboard does not do.
            set { _clip = value; Phone.Device.Print("clipboard: " + value?.Text); }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _map;

        public Bundle() { _map = new Dictionary<string, object>(); }
        public Bundle(Bundle b) { _map = new Dictionary<string, object>(b._map); }

        internal void Put(string key, object value) => _map[key] = value;
        internal object Get(string key) => _map.TryGetValue(key, out var v) ? v : null;
        public string GetString(string key) => Get(key) as string;
        public ICollection<string> KeySet() => _map.Keys.ToList();
        internal int Size() => _map.Count;
    }
}

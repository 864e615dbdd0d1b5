// Stand-in for Android.Content.Context / ContextWrapper (Mono.Android): services, resources, preferences, starting activities.
using System;
using Android.App;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string ClipboardService = "clipboard";

        internal const string DevicePackageName = "com.ralronia.gtd";

        public virtual Resources Resources => Resources.Instance;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Context ApplicationContext => Application.Context;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return LayoutInflater.From(this);
                case InputMethodService: return new InputMethodManager();
                case NotificationService: return NotificationManager.Instance;
                case ClipboardService: return ClipboardManager.Instance;
                default: return null;
            }
        }

        /// <summary>
        /// The mode is ignored in this stub, so preferences are looked up by name only.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => Phone.SharedPreferences.Get(name);

        public string GetString(int resId) => Resources.GetString(resId);

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public virtual void StartActivity(Intent intent) => Phone.Device.StartActivity(this, intent, -1);

        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { _base = baseContext; }
        readonly Context _base;
        /// <summary>
        /// This ContextWrapper forwards no calls to its base, unlike Android's, which delegates
        /// every Context method to its base context.
        /// </summary>
        public Context BaseContext => _base ?? Application.Context;
    }

    public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 32768 }

    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
    }
}

// Stand-in for Android.Views.InputMethods.InputMethodManager (Mono.Android): the soft keyboard, which shows nothing here.
using System;
using Android.Views;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always true here, unlike Android, where it depends on the active input method.
        /// </summary>
        public bool IsActive => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => view != null;
        public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags) => windowToken != null;
        public void HideSoftInputFromInputMethod(Java.Lang.Object token, HideSoftInputFlags flags) { }
    }
}

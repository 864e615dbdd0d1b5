/*
 * Hides the soft keyboard, or checks whether an input method is active, using the activity's
 * focused view or a given view.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using System;

namespace RalmeFen.Helpers
{
    public static class KeyboardHelper
    {
        public static void HideKeyboard(Android.App.Activity activity)
        {
            try
            {
                var view = activity.CurrentFocus;
                // With no focused view there is no window token, so nothing is hidden; any
                // exception is swallowed.
                if (view != null)
                {

                    InputMethodManager inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                    // NotAlways hides the keyboard unless it was shown forced. Each request is
                    // sent twice, through both the window and the input-method variants, all with
                    // the focused view's token.
                    inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
                    inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
                    inputMethodManager.HideSoftInputFromInputMethod(view.WindowToken, HideSoftInputFlags.NotAlways);
                    inputMethodManager.HideSoftInputFromInputMethod(view.WindowToken, HideSoftInputFlags.NotAlways);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the given view's token with the None flag and catches nothing, so view must not be
        /// null.
        /// </summary>
        public static void HideKeyboard(View view, Android.App.Activity activity)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        public static bool CheckKeyboard(Android.App.Activity activity)
        {
            try
            {
                var view = activity.CurrentFocus;
                if (view != null)
                {
                    InputMethodManager inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                    // IsActive tells whether a view is active in the input method, not exactly
                    // whether the keyboard is visible; no focus or an exception gives false.
                    return inputMethodManager.IsActive;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

    }
}

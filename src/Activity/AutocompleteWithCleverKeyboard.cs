/*
 * Android autocomplete text field that, on each focus change, shows or hides the soft keyboard and
 * swaps its background between blue and red drawables. Each constructor registers the view as its
 * own focus listener, so OnFocusChange drives both effects. Two flags set by the caller switch
 * each effect off separately.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace RalmeFen.Activity
{
    public sealed class AutocompleteWithCleverKeyboard : AutoCompleteTextView, View.IOnFocusChangeListener
    {
        /// <summary>
        /// When true, the background is swapped on every focus change; when false, the existing
        /// background is left alone.
        /// </summary>
        public bool IsBackground { get;set; } = true;
        /// <summary>
        /// When true, focus changes never show or hide the keyboard; only the background logic
        /// runs.
        /// </summary>
        public bool FocusWithoutKeyboard { get; set; }

        public AutocompleteWithCleverKeyboard(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // Every constructor sets the listener, because focus handling depends on it whichever
            // way the view is inflated or created.
            OnFocusChangeListener = this;
        }

        public AutocompleteWithCleverKeyboard(Context context) : base(context)
        {
            OnFocusChangeListener = this;
        }

        public AutocompleteWithCleverKeyboard(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            OnFocusChangeListener = this;
        }

        public AutocompleteWithCleverKeyboard(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            OnFocusChangeListener = this;
        }

        public AutocompleteWithCleverKeyboard(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            OnFocusChangeListener = this;
        }

        public AutocompleteWithCleverKeyboard(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes, Resources.Theme popupTheme) : base(context, attrs, defStyleAttr, defStyleRes, popupTheme)
        {
            OnFocusChangeListener = this;
        }

        /// <summary>
        /// The decision reads the view's own HasFocus, not the hasFocus argument. FindFocus
        /// searches only the hierarchy rooted at this view, so the two type checks match only when
        /// this view itself is focused. Losing focus hides the keyboard and turns the view red;
        /// gaining it shows the keyboard and turns it blue.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            if (!HasFocus && !(FindFocus() is AutocompleteWithCleverKeyboard) && !(FindFocus() is InputWithCleverKeyboard))
            {
                if (!FocusWithoutKeyboard)
                {
                    HideKeyboard(v);
                }
                if (IsBackground)
                {
                    SetBackgroundResource(Resource.Drawable.inputRed);
                }
            }
            else 
            {
                if (!FocusWithoutKeyboard)
                {
                    ShowKeyboard(v);
                }
                if (IsBackground)
                {
                    SetBackgroundResource(Resource.Drawable.inputBlue);
                } 
            }
        }

        private void ShowKeyboard(View view)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            // Flags 0 asks the input method manager to show the keyboard for this view with no
            // extra options.
            inputMethodManager.ShowSoftInput(view, 0);
        }

        private void HideKeyboard(View view)
        {
            InputMethodManager inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
            // Hiding works through the window token of the view, so the view must be attached to a
            // window.
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }
    }
}

/*
 * Edit text that, on every focus change, shows or hides the soft keyboard, optionally sets a blue
 * or red background, and records whether it holds focus. Each constructor makes the view its own
 * focus listener. SetError sets a yellow background that lasts until the next focus change.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace RalmeFen.Activity
{
    public sealed class InputWithCleverKeyboard : EditText, View.IOnFocusChangeListener
    {
        /// <summary>
        /// Updated only in OnFocusChange, so it stays false until the first focus event arrives.
        /// </summary>
        public bool IsFocus { get; private set; }
        public bool IsBackground { get;set; } = true;

        public InputWithCleverKeyboard(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // Each constructor sets the listener, so the view handles its own focus whichever
            // constructor Android uses.
            OnFocusChangeListener = this;
        }

        public InputWithCleverKeyboard(Context context) : base(context)
        {
            OnFocusChangeListener = this;
        }

        public InputWithCleverKeyboard(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            OnFocusChangeListener = this;
        }

        public InputWithCleverKeyboard(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            OnFocusChangeListener = this;
        }

        public InputWithCleverKeyboard(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            OnFocusChangeListener = this;
        }
        /// <summary>
        /// Unlike the autocomplete field, this always shows or hides the keyboard. The view's own
        /// HasFocus decides the branch; FindFocus finds this view only when it is the focused one.
        /// </summary>
        public void OnFocusChange(View v, bool hasFocus)
        {
            if (!HasFocus && !(FindFocus() is AutocompleteWithCleverKeyboard) && !(FindFocus() is InputWithCleverKeyboard))
            {
                HideKeyboard(v);
                if (IsBackground)
                {
                    SetBackgroundResource(Resource.Drawable.inputRed);
                }
                IsFocus = false;
            }
            else
            {
                ShowKeyboard(v);
                if (IsBackground)
                {
                    SetBackgroundResource(Resource.Drawable.inputBlue);
                }
                IsFocus = true;
            }
        }

        /// <summary>
        /// Public, so callers can show the keyboard for any view through this field's context.
        /// </summary>
        public void ShowKeyboard(View view)
		{
			InputMethodManager inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
			inputMethodManager.ShowSoftInput(view, 0);
        }

		public void HideKeyboard(View view)
		{
			InputMethodManager inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
			inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// A later focus change replaces yellow with red or blue only when IsBackground is true.
        /// </summary>
        public void SetError()
        {
            SetBackgroundResource(Resource.Drawable.inputYellow);
        }
    }
}

/*
 * Dialog fragment that shows a date picker opened on today's date and passes the chosen day, as a
 * DateTime at midnight, to the callback given to NewInstance.
 */
using System;
using Android.App;
using Android.OS;
using Android.Text.Format;
using Android.Util;
using Java.Util;
using Log = Android.Util.Log;

namespace RalmeFen.Activity.Fragments
{
    public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// The log tag is "X:" followed by the class name in upper case.
        /// </summary>
        public static readonly string TAG = $"X:{typeof(DatePickerFragment).Name.ToUpper()}";

        /// <summary>
        /// A no-op by default, so OnDateSet can call it without a null check.
        /// </summary>
        private Action<DateTime> _dateSelectedHandler = delegate { };

        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected)
        {
            DatePickerFragment fragment = new DatePickerFragment();
            fragment._dateSelectedHandler = onDateSelected;

            return fragment;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DateTime currently = DateTime.Now;
            // Android date picker months start at zero, so March, month 3, is passed as 2.
            return new DatePickerDialog(Activity, this, currently.Year, currently.Month - 1, currently.Day);
        }

        /// <summary>
        /// monthOfYear arrives zero-based and is shifted back by one, so index 2 from the picker
        /// becomes March.
        /// </summary>
        public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Форматируем дату
            DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
            Log.Debug(TAG, selectedDate.ToLongDateString());
            
           // передаем вспомогательной функции в интерфейс
            _dateSelectedHandler(selectedDate);
        }
    }
}

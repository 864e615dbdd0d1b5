/*
 * Opens a date picker that cannot be cancelled, preset to a given date, and sends the chosen date
 * to a callback through a listener fragment.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.App;
using System;
using RalmeFen.Activity.Fragments;

namespace RalmeFen.Extensions
{
    public static class ActivityExtensions
    {
        public static DatePickerDialog ShowDatePicker(this AppCompatActivity activity, Action<DateTime> onDateSelected, DateTime activeDate)
        {
            var datePickerFragment = DatePickerFragment.NewInstance(onDateSelected);

            // Android months are zero-based, so March (Month 3) is passed as 2; the fragment acts
            // as the date-set listener.
            var dialog = new DatePickerDialog(activity, datePickerFragment, activeDate.Year, activeDate.Month - 1, activeDate.Day);
            dialog.SetCancelable(false);
            dialog.Show();

            return dialog;
        }
    }
}

/*
 * Places phone calls after a confirmation dialog, first letting the user pick from a list when
 * there are several numbers. The caller's start delegate launches the final intent.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalmeFen.Helpers
{
    public class CallHelper
    {
        public static void CallList(List<string> numbers, Context context, Action<Intent> start)
        {
            // An empty list does nothing, and a single number skips the picker.
            if (!numbers.Any()) return;

            if (numbers.Count == 1)
            {
                Call(numbers.First(), context, start);
                return;
            }

            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetItems(numbers.ToArray(), (sender, args) => Call(numbers[args.Which], context, start));
            builder.SetTitle("Выберите номер телефона");
            builder.SetNegativeButton("Отмена", (senderAlert, args) => { });
            builder.Show();
        }

        public static void Call(string number, Context context, Action<Intent> start)
        {
            // Up to API 22 the intent places the call directly (ACTION_CALL, which needs the
            // CALL_PHONE permission); newer versions only open the dialer with the number filled
            // in, so no runtime permission is involved.
            string intentType = Build.VERSION.SdkInt <= BuildVersionCodes.LollipopMr1 ? Intent.ActionCall : Intent.ActionDial;

            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetMessage("Позвонить по номеру " + number + "?");
            builder.SetNeutralButton("Позвонить", (sender, args) =>
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + number);
                Intent intent = new Intent(intentType, uri);
                start(intent);

            });
            builder.SetNegativeButton("Отмена", (sender, args) => { });
            builder.Show();
        }
    }
}

/*
 * Turns order status codes into display data. GetQuery builds a bracketed list of quoted codes
 * from the filter's status flags, and GetIcon picks a drawable for a code. StatusQueries maps each
 * code to its label.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content.Res;
using Shared.Models.Order;
using System.Collections.Generic;

namespace RalmeFen.Helpers
{
    public static class StatusHelper
    {
        /// <summary>
        /// The keys are the same status codes GetQuery and GetIcon use; the values are their
        /// display labels.
        /// </summary>
        static Dictionary<string, string> StatusQueries = new Dictionary<string, string>() {
                {"00", "Новый заказ"},
                {"01", "Принят"},
                {"02", "Отправлен"},
                {"03", "Прибыл"},
                {"04", "Выдан"},
                {"ZZ", "Отменен"},
                {"F1", "Расчетная дата прибытия"},
                {"F2", "Плановая дата прибытия"},
            };


        /// <summary>
        /// Flags are appended in a fixed order, each as a quoted code followed by a comma that is
        /// trimmed at the end. Example: IsStatusArrived plus IsStatusCanceled gives ['03','ZZ'].
        /// </summary>
        public static string GetQuery(FilterModel filter)
        {
            string query = "[";

            // IsStatusReady maps to code '00'.
            if (filter.IsStatusReady)
                query += "'00',";

            if (filter.IsStatusArrived)
                query += "'03',";

            if (filter.IsStatusIssued)
                query += "'04',";

            if (filter.IsStatusAccepted)
                query += "'01',";

            if (filter.IsStatusCanceled)
                query += "'ZZ',";

            query = query.TrimEnd(',');
            query += "]";

            // If no flag is set, the result is null rather than an empty list.
            if (query == "[]")
                query = null;

            return query;
        }

        public static Drawable GetIcon(Context context, string code)
        {
            // From Lollipop on, Context.GetDrawable is used; older versions go through
            // ResourcesCompat. Both load the same drawable for each code.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                switch (code)
                {
                    case "00": return context.GetDrawable(Resource.Drawable.status_new);
                    case "01": return context.GetDrawable(Resource.Drawable.accepted);
                    case "02": return context.GetDrawable(Resource.Drawable.sended);
                    case "03": return context.GetDrawable(Resource.Drawable.arrived);
                    case "04": return context.GetDrawable(Resource.Drawable.status_issued);
                    case "ZZ": return context.GetDrawable(Resource.Drawable.status_canceled);
                    // F1 and F2 share the sent icon with code 02.
                    case "F1": return context.GetDrawable(Resource.Drawable.sended);
                    case "F2": return context.GetDrawable(Resource.Drawable.sended);
                }
            else
                switch (code)
                {
                    case "00": return ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.status_new, null);
                    case "01": return ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.accepted, null);
                    case "02": return ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.sended, null);
                    case "03": return ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.arrived, null);
                    case "04": return ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.status_issued, null);
                    case "ZZ": return ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.status_canceled, null);
                    case "F1": return ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.sended, null);
                    case "F2": return ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.sended, null);
                }

            // Unknown codes, including null, end up here and return null.
            return null;
        }
    }
}

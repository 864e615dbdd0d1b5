/*
 * Opens a map app with a geo: URI that searches for the coordinates, labelled with the escaped
 * address, at the given zoom.
 */
using Android.Content;
using Android.Net;
using System;

namespace RalmeFen.Helpers
{
    public static class MapHelper
    {
        public static void Open(Context context, double latitude, double longitude, string address, int zoom = 14)
        {
            // ToString follows the current culture, so a value written as 55,75 is turned into
            // 55.75 for the URI.
            var location = string.Format("geo:0,0?q={0},{1}({2})&z={3}", latitude.ToString().Replace(",", "."),
                longitude.ToString().Replace(",", "."), System.Uri.EscapeDataString(address), zoom);
            Intent intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(location));
            context.StartActivity(intent);
        }
    }
}

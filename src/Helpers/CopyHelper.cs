/*
 * Puts text on the clipboard as a plain-text clip with an empty label, then shows a long toast
 * with the text followed by a confirmation message.
 */
using Android.Content;
using Android.Widget;

namespace RalmeFen.Helpers
{
    public static class CopyHelper
    {
        public static void Copy(string text, Context context)
        {
            ClipboardManager clipboard = (ClipboardManager)context.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText("", text);

            Toast.MakeText(context, string.Concat(text, " скопировано в буфер обмена"), ToastLength.Long).Show();
        }
    }
}

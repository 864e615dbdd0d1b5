// Stand-in for Android.Webkit.WebView (Mono.Android): loading a page prints its address ("webview: <url>").
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
    /// <summary>
    /// LoadUrl records the address and prints it instead of rendering a page, the settings are
    /// plain flags, and a set client is ignored.
    /// </summary>
    public class WebView : AbsoluteLayout
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Url { get; private set; }
        public WebSettings Settings { get; } = new WebSettings();

        public void LoadUrl(string url)
        {
            Url = url;
            Phone.Device.Print("webview: " + url);
        }

        public void SetWebViewClient(WebViewClient client) { }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object { }
}

namespace Android.Widget
{
    public class AbsoluteLayout : Android.Views.ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

/*
 * Shows a quiz page inside a WebView: it enables JavaScript, sets a plain WebViewClient so
 * navigation stays in the view, and loads the address returned by WSRequestServices.GetQuizUrl.
 */
using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Shared.WSSettings;
using DalleVia.WebService;
using RalmeFen.Activity.Supers;

namespace RalmeFen.Activity
{
    [Activity(Theme = "@style/MyCustomTheme",
        Label = "RalmeFen",
        Icon = "@drawable/icon",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class QuizActivity : BurgerActivity
    {
        private WebView _webView;

        protected override int ResourceId => Resource.Layout.quiz;
        protected override string TitleBar => WSString.QuizTitle;

        protected override void LoadSyncElements()
        {
            base.LoadSyncElements();
            _webView = FindViewById<WebView>(Resource.Id.quizWebView);
            _webView.Settings.JavaScriptEnabled = true;
            _webView.SetWebViewClient(new WebViewClient());
            _webView.LoadUrl(WSRequestServices.GetQuizUrl());
        }
    }
}

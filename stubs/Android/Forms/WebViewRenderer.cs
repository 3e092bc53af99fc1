// Stands in for Xamarin.Forms.Platform.Android's WebViewRenderer with Android's WebView and the FormsWebViewClient:
// the view's address is loaded over the device's network, server redirects are followed, and Navigating/Navigated
// are raised as the platform does. The stand-in device's network reaches only the loopback (where the stand-in
// servers are); any other address fails to load, as with no connection.
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.Content;
using AView = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(Xamarin.Forms.Platform.Android.WebViewRenderer))]
namespace Xamarin.Forms.Platform.Android
{
    public class WebViewRenderer : ViewRenderer<WebView, AView>, IWebViewDelegate
    {
        static readonly HttpClient network = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

        /// <summary>
        /// The number of the load in progress: a new load (or letting go of the view) stops the one before, as
        /// Android's LoadUrl does.
        /// </summary>
        int loading;
        bool ignoreSourceChanges;

        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
                e.NewElement.Source?.Load(this);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName && !ignoreSourceChanges)
                Element.Source?.Load(this);
        }

        /// <summary>
        /// Navigating before the first request and for each redirect (ShouldOverrideUrlLoading); a handler that
        /// cancels stops the load. Navigated once the page ends, with the address it ended on: Failure when the
        /// address cannot be reached, Cancel when a handler cancelled.
        /// </summary>
        public async void LoadUrl(string url)
        {
            var load = ++loading;
            if (Navigating(url))
                return;
            var result = WebNavigationResult.Success;
            try
            {
                while (true)
                {
                    var uri = new Uri(url);
                    if (!uri.IsLoopback)
                    {
                        result = WebNavigationResult.Failure;
                        break;
                    }
                    using (var response = await network.GetAsync(uri))
                    {
                        if (load != loading)
                            return;
                        var status = (int)response.StatusCode;
                        if (status < 300 || status >= 400 || response.Headers.Location == null)
                            break;
                        url = new Uri(uri, response.Headers.Location).ToString();
                    }
                    if (Navigating(url))
                    {
                        result = WebNavigationResult.Cancel;
                        break;
                    }
                }
            }
            catch (HttpRequestException)
            {
                result = WebNavigationResult.Failure;
            }
            if (load != loading || Element == null)
                return;
            var source = new UrlWebViewSource { Url = url };
            ignoreSourceChanges = true;
            ((IElementController)Element).SetValueFromRenderer(WebView.SourceProperty, source);
            ignoreSourceChanges = false;
            ((IWebViewController)Element).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, url, result));
        }

        /// <summary>
        /// The text of the HTML page loaded last (its head, styles and scripts left out), as the screen shows it.
        /// </summary>
        public string PageText { get; private set; }

        public void LoadHtml(string html, string baseUrl)
        {
            var body = Regex.Replace(html ?? "", "<(head|style|script)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            PageText = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]*>", " ")), "\\s+", " ").Trim();
        }

        bool Navigating(string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)Element).SendNavigating(args);
            return args.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                loading++;
            base.Dispose(disposing);
        }
    }
}

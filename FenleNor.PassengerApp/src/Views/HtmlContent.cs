using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views
{
    /// <summary>
    /// Wraps a fragment of HTML from the server in a page styled by the app's BaseHTMLStyle.
    /// </summary>
    internal static class HtmlContent
    {
        internal static HtmlWebViewSource Source(string body)
        {
            var style = Application.Current?.Resources != null && Application.Current.Resources.TryGetValue("BaseHTMLStyle", out var value) ? value as string : null;

            return new HtmlWebViewSource
            {
                Html = "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><style>" + style + "</style></head><body>" + body + "</body></html>"
            };
        }
    }
}

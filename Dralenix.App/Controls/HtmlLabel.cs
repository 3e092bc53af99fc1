using Xamarin.Forms;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// A Label whose Text is HTML (social posts).
    /// </summary>
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}

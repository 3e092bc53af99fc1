using Xamarin.Forms;

namespace Dralenix.App.Effects
{
    /// <summary>
    /// Hides the cancel (clear) button of a SearchBar. The platform effect is resolved as "Xamarin.SearchBarRemoveCancelEffect".
    /// </summary>
    public class SearchBarRemoveCancelEffect : RoutingEffect
    {
        public SearchBarRemoveCancelEffect() : base("Xamarin.SearchBarRemoveCancelEffect")
        {
        }
    }
}

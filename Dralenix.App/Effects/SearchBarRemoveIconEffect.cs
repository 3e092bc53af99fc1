using Xamarin.Forms;

namespace Dralenix.App.Effects
{
    /// <summary>
    /// Hides the magnifier icon of a SearchBar. The platform effect is resolved as "Xamarin.SearchBarRemoveIconEffect".
    /// </summary>
    public class SearchBarRemoveIconEffect : RoutingEffect
    {
        public SearchBarRemoveIconEffect() : base("Xamarin.SearchBarRemoveIconEffect")
        {
        }
    }
}

using Xamarin.Forms;

namespace Dralenix.App.Effects
{
    /// <summary>
    /// Gives a SearchBar a plain white bar. The platform effect is resolved as "Xamarin.SearchBarWhiteBarEffect".
    /// </summary>
    public class SearchBarWhiteBarEffect : RoutingEffect
    {
        public SearchBarWhiteBarEffect() : base("Xamarin.SearchBarWhiteBarEffect")
        {
        }
    }
}

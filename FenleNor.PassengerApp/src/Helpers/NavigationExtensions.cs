using System.Linq;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Helpers
{
    /// <summary>
    /// Replaces every page above the root with one page, leaving the root in place; a root alone
    /// is itself replaced, as the tab bar's pages take each other's place.
    /// </summary>
    public static class NavigationExtensions
    {
        public static void PopToRootThenNavigate(this INavigation navigation, TabbedPage navigate)
        {
            if (navigation.NavigationStack != null && navigation.NavigationStack.Any())
            {
                // Index 1 is the first page above the root. With only the root present, the new
                // page is inserted below it at index 0, and the root is then removed.
                var firstPage = navigation.NavigationStack.Count() > 1 ? 1 : 0;
                navigation.InsertPageBefore(navigate, navigation.NavigationStack[firstPage]);
                // The snapshot is taken after the insert, so the inserted page sits at firstPage
                // and removal starts just above it. For example, [Root, A, B] becomes [Root, New,
                // A, B], and A and B are removed.
                var pagesToRemove = navigation.NavigationStack.ToList();
                for (int i = firstPage + 1; i < pagesToRemove.Count; i++)
                {
                    navigation.RemovePage(pagesToRemove[i]);
                }
            }
        }

        public static void PopToRootThenNavigate(this INavigation navigation, Page navigate)
        {
            if (navigation.NavigationStack != null && navigation.NavigationStack.Any())
            {
                var firstPage = navigation.NavigationStack.Count() > 1 ? 1 : 0;
                navigation.InsertPageBefore(navigate, navigation.NavigationStack[firstPage]);
                var pagesToRemove = navigation.NavigationStack.ToList();
                for (int i = firstPage + 1; i < pagesToRemove.Count; i++)
                {
                    navigation.RemovePage(pagesToRemove[i]);
                }
            }
        }
    }
}

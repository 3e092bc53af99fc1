/*
 * Rail departures page whose constructors each build the XAML first, then bind a RailViewModel: a
 * blank one, a titled one flagged as loading, or a caller-supplied one that gets the given title.
 */
using Dralenix.App.ViewModels.Rail;
using Humanizer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RailDeparturesPage : ContentPage
    {
        public RailDeparturesPage()
        {
            InitializeComponent();
            BindingContext = new RailViewModel();
        }

        public RailDeparturesPage(string title)
        {
            InitializeComponent();

            BindingContext = new RailViewModel
            {
                Title = title,
                IsLoading = true
            };
        }

        public RailDeparturesPage(RailViewModel depatureItems, string title)
        {
            InitializeComponent();

            // The passed model is shared, not copied, so its Title is overwritten; a null model
            // throws on the next line.
            BindingContext = depatureItems;
            ((RailViewModel)BindingContext).Title = title;
        }

        async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;
            // Clearing the selection lets the same row be tapped again.
            listView.SelectedItem = null;
        }
    }
}

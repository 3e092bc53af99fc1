/*
 * Builds the tickets page in code: toolbar, search, filter bar, ticket list, empty state, bus-pass
 * flyout and terms modal. These are bound to binding-context properties and styled from page or
 * application resources.
 */
using Dralenix.App.Effects;
using Dralenix.App.Resources;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;


namespace FenleNor.PassengerApp.Views.Tickets
{
    public partial class TicketsPage : ContentPage
    {
        TicketsPage CurrentPage;
        SearchBar Searchbar;
        Components.EnsureProfileComponent EnsureProfileComponent;
        StackLayout Modal;

        private void InitializeComponent()
        {
            var root = new Grid();
            var content = new StackLayout();
            var searchBar = new SearchBar();
            var bottomFlyout = new Components.BottomFlyoutComponent();
            var ensureProfile = new Components.EnsureProfileComponent();
            var loading = new Templates.LoadingTemplate();
            var modal = new StackLayout();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("CurrentPage", this);
            if (StyleId == null)
                StyleId = "CurrentPage";
            nameScope.RegisterName("Searchbar", searchBar);
            if (searchBar.StyleId == null)
                searchBar.StyleId = "Searchbar";
            nameScope.RegisterName("EnsureProfileComponent", ensureProfile);
            if (ensureProfile.StyleId == null)
                ensureProfile.StyleId = "EnsureProfileComponent";
            nameScope.RegisterName("Modal", modal);
            if (modal.StyleId == null)
                modal.StyleId = "Modal";

            CurrentPage = this;
            Searchbar = searchBar;
            EnsureProfileComponent = ensureProfile;
            Modal = modal;

           Title = AppResources.BuyTickets;
            Resources = new ResourceDictionary ();

            var ticketTemplateLoader = new jv();
            var dataTemplate = new DataTemplate (ticketTemplateLoader.LoadDataTemplate);
            ticketTemplateLoader.parentValues = new object[] { dataTemplate, Resources, this };

            Resources.Add ("TicketTemplate", dataTemplate);

            var frequameNoTrigger = new DataTrigger(typeof(ContentPage))
            {
                Binding = new Binding(".", source: FindResource("HasOnlyFrequameNo")),
                Value = "True"
            };
            frequameNoTrigger.Setters.Add(new Setter
            {
                Property = Page.TitleProperty,
                Value = new Binding(".", source: AppResources.ClaimTickets)
            });
            Triggers.Add(frequameNoTrigger);

            var cartItem = new ToolbarItem { Name = AppResources.CartTitle, Text = "Cart" };
            cartItem.SetBinding(MenuItem.IconImageSourceProperty, IconBinding("fas, shopping-basket"));
            cartItem.Activated += ToCart_Clicked;
            ToolbarItems.Add(cartItem);

            var filterItem = new ToolbarItem { Name = AppResources.Filter, Text = "Filter" };
            filterItem.SetBinding(MenuItem.IconImageSourceProperty, IconBinding("fas, filter"));
            filterItem.Clicked += Filter_Clicked;
            ToolbarItems.Add(filterItem);

            var searchItem = new ToolbarItem { Name = AppResources.Search, Text = "Search" };
            searchItem.SetBinding(MenuItem.IconImageSourceProperty, IconBinding("fas, search"));
            searchItem.Clicked += ShowHideSearchClicked;
            ToolbarItems.Add(searchItem);

            content.Spacing = 0;

            var splitFaresPanel = new StackLayout
            {
                BackgroundColor = (Color)FindResource("ColorDefault"),
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(10)
            };
            splitFaresPanel.SetBinding(IsVisibleProperty, "CanSplitFares");
            var splitFaresRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center
            };
            splitFaresRow.Children.Add(new Label
            {
                Text = "Show all fares",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                StyleClass = new List<string> { "Bold" }
            });
            var splitFaresSwitch = new Switch();
            splitFaresSwitch.SetBinding(Switch.IsToggledProperty, "HasSplitFares");
            splitFaresRow.Children.Add(splitFaresSwitch);
            splitFaresPanel.Children.Add(splitFaresRow);
            content.Children.Add(splitFaresPanel);

            var searchPanel = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = (Color)FindResource("ColorDefault")
            };
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");
            searchBar.SetBinding(SearchBar.SearchCommandParameterProperty, "SearchString");
            searchBar.SetBinding(SearchBar.TextProperty, "SearchString", BindingMode.TwoWay);
            searchBar.Placeholder = AppResources.SearchForTicketName;
            searchBar.HeightRequest = 60;
            searchBar.Effects.Add(new SearchBarRemoveCancelEffect());
            searchBar.Effects.Add(new SearchBarWhiteBarEffect());
            searchBar.Effects.Add(new SearchBarRemoveIconEffect());
            searchPanel.Children.Add(searchBar);
            content.Children.Add(searchPanel);

            var filterBar = new Grid
            {
                Padding = new Thickness(15),
                BackgroundColor = (Color)FindResource("ColorHighlight")
            };
            var allFilterTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("FilterText"),
                Value = "All"
            };
            allFilterTrigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
            filterBar.Triggers.Add(allFilterTrigger);
            filterBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var filterLabel = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            filterLabel.SetBinding(Label.TextProperty, "FilterText");
            Grid.SetColumn(filterLabel, 0);
            var filterTap = new TapGestureRecognizer();
            filterTap.Tapped += Filter_Clicked;
            filterLabel.GestureRecognizers.Add(filterTap);
            filterBar.Children.Add(filterLabel);

            var clearTagImage = new Image();
            clearTagImage.SetBinding(Image.SourceProperty, IconBinding("fas, times"));
            Grid.SetColumn(clearTagImage, 1);
            var clearTagTap = new TapGestureRecognizer();
            clearTagTap.Tapped += ClearTag_Tapped;
            clearTagImage.GestureRecognizers.Add(clearTagTap);
            filterBar.Children.Add(clearTagImage);
            content.Children.Add(filterBar);

            var ticketList = new ListView
            {
                Margin = new Thickness(0, 15, 0, 0),
                IsVisible = false,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = (DataTemplate)FindResource("TicketTemplate"),
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                RefreshControlColor = (Color)FindResource("ColorPrimary")
            };
            ticketList.SetBinding(ListView.ItemsSourceProperty, "FilteredItems");
            ticketList.ItemSelected += Ticket_Selected;
            ticketList.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            ticketList.SetBinding(ListView.RefreshCommandProperty, "GetTickets_Command");
            var hasItemsTrigger = new DataTrigger(typeof(ListView))
            {
                Binding = new Binding("FilteredItems", converter: (IValueConverter)FindResource("NotEmptyListToBoolConverter")),
                Value = "True"
            };
            hasItemsTrigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = true });
            ticketList.Triggers.Add(hasItemsTrigger);
            var loadingTrigger = new DataTrigger(typeof(ListView))
            {
                Binding = new Binding("IsLoading"),
                Value = "True"
            };
            loadingTrigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
            ticketList.Triggers.Add(loadingTrigger);
            content.Children.Add(ticketList);

            var emptyState = new Grid();
            emptyState.SetBinding(IsVisibleProperty, new Binding("FilteredItems", converter: (IValueConverter)FindResource("EmptyListToBoolConverter")));
            var emptyStatePanel = new StackLayout
            {
                Spacing = 20,
                Margin = new Thickness(30),
                VerticalOptions = LayoutOptions.Center
            };
            emptyStatePanel.Children.Add(new Image
            {
                Source = ImageSource.FromFile("emptystate_ticket"),
                WidthRequest = 72,
                HeightRequest = 72
            });
            var noTicketsLabel = new Label
            {
                Text = AppResources.NoTicketsFound,
                StyleClass = new List<string> { "NoItems" }
            };
            var searchActiveTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("SearchString", converter: (IValueConverter)FindResource("NullToBoolConverter")),
                Value = "True"
            };
            searchActiveTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding("SearchString", stringFormat: "No match found for \"{0}\"")
            });
            noTicketsLabel.Triggers.Add(searchActiveTrigger);
            emptyStatePanel.Children.Add(noTicketsLabel);
            var clearSearchButton = new Button
            {
                Text = AppResources.ClearSearch,
                CommandParameter = ""
            };
            clearSearchButton.SetBinding(Button.CommandProperty, "SearchCommand");
            clearSearchButton.SetBinding(IsVisibleProperty, new Binding("SearchString", converter: (IValueConverter)FindResource("NullToBoolConverter")));
            emptyStatePanel.Children.Add(clearSearchButton);
            emptyState.Children.Add(emptyStatePanel);
            content.Children.Add(emptyState);
            root.Children.Add(content);

            bottomFlyout.SetValue(Components.BottomFlyoutComponent.MessageProperty, "Go online to configure your bus pass");
            bottomFlyout.SetValue(Components.BottomFlyoutComponent.BtnTextProperty, "BUY A BUS PASS ONLINE");
            bottomFlyout.BackgroundColor = (Color)FindResource("ColorPrimary");
            bottomFlyout.SetBinding(Components.BottomFlyoutComponent.ShowProperty, "HasBuspass");
            bottomFlyout.SetBinding(Components.BottomFlyoutComponent.CommandProperty, new Binding("GoToBusPassCommand", source: this));
            root.Children.Add(bottomFlyout);
            root.Children.Add(ensureProfile);
            root.Children.Add(loading);

            modal.BackgroundColor = new Color(0, 0, 0, 0.8);
            modal.IsVisible = false;
            var showTermsTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("ShowTerms"),
                Value = "True"
            };
            showTermsTrigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = true });
            modal.Triggers.Add(showTermsTrigger);

            var termsScroll = new ScrollView();
            var termsFrame = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(40)
            };
            var termsPanel = new StackLayout { Spacing = 15 };
            termsPanel.Children.Add(new Label
            {
                Text = AppResources.TermsAndConditions,
                StyleClass = new List<string> { "ModalHeading" }
            });
            var termsLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                StyleClass = new List<string> { "TicketTerms" }
            };
            termsLabel.SetBinding(Label.TextProperty, "Terms");
            termsPanel.Children.Add(termsLabel);
            var okButton = new Button();
            okButton.SetBinding(Button.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("stringToUpperCaseStringConverter"), source: AppResources.OK));
            okButton.SetBinding(Button.CommandProperty, "HideTermsCommand");
            termsPanel.Children.Add(okButton);
            termsFrame.Content = termsPanel;
            termsScroll.Content = termsFrame;
            modal.Children.Add(termsScroll);
            root.Children.Add(modal);

            Content = root;
        }

        private Binding IconBinding(string icon)
        {
            return new Binding(".", converter: (IValueConverter)FindResource("FontAwesomeConverter"), converterParameter: "White", source: icon);
        }

        /// <summary>
        /// Checks the page's dictionary first, then the application's. Returns null when neither
        /// holds the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}

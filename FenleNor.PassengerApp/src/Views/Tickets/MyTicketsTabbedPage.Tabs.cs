/*
 * Builds the two tabs of the tickets page in code. It first puts the ticket-row templates, the
 * group header template and a template selector into the page resources. It then creates a
 * purchased tab and an expired tab, each filled by the same grid builder. That grid shows an
 * empty-state panel, a grouped pull-to-refresh list and a buy button, each bound to view-model
 * paths the caller names, with a menu, a loading template and a modal layered on top. Triggers
 * keyed on the "HasOnlyFrequameNo" resource switch buy wording to claim wording, and visible
 * titles go through an upper-case converter binding.
 */
using System;
using System.Collections.Generic;
using Dralenix.App.Controls;
using Dralenix.App.Resources;
using FenleNor.PassengerApp.TemplateSelectors;
using FenleNor.PassengerApp.Views.Components;
using FenleNor.PassengerApp.Views.Templates;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Tickets
{
    public partial class MyTicketsTabbedPage : CustomTabbedPage
    {
        /// <summary>
        /// Menu and Modal go into the purchased tab's grid and Menu2 and Modal2 into the expired
        /// tab's grid, so each tab gets its own instances.
        /// </summary>
        private MenuComponent Menu;
        private ModalComponent Modal;
        private MenuComponent Menu2;
        private ModalComponent Modal2;

        /// <summary>
        /// Builds both tabs after InitializeComponent. Order matters here: the templates and the
        /// selector must be in the page resources before CreatquameNoContent runs, because it looks
        /// up "ticketDataTemplateSelector" and "ListHeaderTemplate" through FindStaticResource.
        /// The paused card is the XAML's TicketDataTemplate.
        /// </summary>
        private void BuildTabs()
        {
            var resources = Resources;

            // parentValues is filled only after the DataTemplate exists, because the array holds
            // that template itself along with the resources and the page.
            var activeLoader = new hx { root = this };
            var ticketTemplateActive = new DataTemplate(activeLoader.LoadDataTemplate);
            activeLoader.parentValues = new object[] { ticketTemplateActive, resources, this };
            // ResourceDictionary.Add rejects a key that is already present, so BuildTabs can run
            // only once per page instance.
            resources.Add("TicketTemplateActive", ticketTemplateActive);

            var ticketTemplatePurchased = new DataTemplate(CreateTicketCell);
            resources.Add("TicketTemplatePurchased", ticketTemplatePurchased);

            var ticketTemplatePending = new DataTemplate(LoadTicketDataTemplate);
            resources.Add("TicketTemplatePending", ticketTemplatePending);

            // The paused card is not built here; it must already exist in the XAML resources under
            // "TicketDataTemplate" and is registered again under a second key.
            var ticketTemplatePaused = (DataTemplate)resources["TicketDataTemplate"];
            resources.Add("TicketTemplatePaused", ticketTemplatePaused);

            var ticketTemplateExpired = new DataTemplate(CreateExpiredTicketCell);
            resources.Add("TicketTemplateExpired", ticketTemplateExpired);

            var ticketTemplateUnknown = new DataTemplate(CreateUnknownTicketTypeCell);
            resources.Add("TicketTemplateUnknown", ticketTemplateUnknown);

            var listHeaderTemplate = new DataTemplate(CreateTicketHeaderCell);
            resources.Add("ListHeaderTemplate", listHeaderTemplate);

            // InactiveTemplate is given the purchased-ticket template, so the selector shows
            // inactive tickets with the same cell as purchased ones.
            resources.Add("ticketDataTemplateSelector", new TicketDataTemplateSelector
            {
                ActiveTemplate = ticketTemplateActive,
                InactiveTemplate = ticketTemplatePurchased,
                PendingTemplate = ticketTemplatePending,
                PausedTemplate = ticketTemplatePaused,
                ExpiredTemplate = ticketTemplateExpired,
                UnknownTemplate = ticketTemplateUnknown
            });

            EmulateAndroid = true;
            IsTop = true;
            // The cast assumes "ColorPrimary" resolves to a Color; any other value type makes the
            // cast throw.
            SelectedTabColor = (Color)FindStaticResource("ColorPrimary");
            BarBackgroundColor = Color.White;
            Title = AppResources.MyTicketsTitle;

            var purchasedPage = new ContentPage();
            // The title comes from a binding on a constant string source, so the converter runs on
            // the text, and the trigger below can replace the binding with a claim-title binding.
            purchasedPage.SetBinding(Page.TitleProperty, CreateUpperCaseBinding(AppResources.Purchased));
            var claimedTitleTrigger = CreateFrequameNoTrigger(typeof(ContentPage));
            claimedTitleTrigger.Setters.Add(new Setter { Property = Page.TitleProperty, Value = CreateUpperCaseBinding(AppResources.Claimed) });
            purchasedPage.Triggers.Add(claimedTitleTrigger);
            // Tab icons are set only on iOS, so other platforms show these tabs with text titles
            // only.
            if (Device.RuntimePlatform == Device.iOS)
                purchasedPage.IconImageSource = "ic_ticket_24_primary";

            var purchasedEmptyLabel = new Label
            {
                Text = AppResources.NoPurchasedTicketsRefresh,
                StyleClass = new List<string> { "NoItems" }
            };
            // Only the purchased tab's empty label gets the claim trigger; the expired label keeps
            // its text in every case.
            var noClaimedTrigger = CreateFrequameNoTrigger(typeof(Label));
            noClaimedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.NoClaimedTicketsRefresh });
            purchasedEmptyLabel.Triggers.Add(noClaimedTrigger);

            Menu = new MenuComponent();
            Modal = new ModalComponent();
            // The path strings resolve against the BindingContext the page inherits, so that
            // context must expose these item and empty-state properties.
            purchasedPage.Content = CreatquameNoContent("ItemsActiveAndPurchasedEmpty", purchasedEmptyLabel, "ItemsActiveAndPurchased", Menu, Modal);
            Children.Add(purchasedPage);

            var expiredPage = new ContentPage();
            expiredPage.SetBinding(Page.TitleProperty, CreateUpperCaseBinding(AppResources.Expired));
            if (Device.RuntimePlatform == Device.iOS)
                expiredPage.IconImageSource = "ic_warning_24_primary";

            var expiredEmptyLabel = new Label
            {
                Text = AppResources.NoExpiredTickets,
                StyleClass = new List<string> { "NoItems" }
            };

            Menu2 = new MenuComponent();
            Modal2 = new ModalComponent();
            expiredPage.Content = CreatquameNoContent("ItemsExpiredEmpty", expiredEmptyLabel, "ItemsExpired", Menu2, Modal2);
            Children.Add(expiredPage);
        }

        /// <summary>
        /// The purchased and expired tabs both call this builder, and only the binding paths, empty
        /// label, menu and modal differ between them. Row 0 holds the cache template, row 1 the
        /// empty panel and list, and row 2 the buy button.
        /// </summary>
        private Grid CreatquameNoContent(string emptyPath, Label emptyLabel, string itemsPath, MenuComponent menu, ModalComponent modal)
        {
            var ticketsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var cacheTemplate = new IsCacheTemplate();
            Grid.SetRow(cacheTemplate, 0);
            ticketsGrid.Children.Add(cacheTemplate);

            var emptyGrid = new Grid();
            Grid.SetRow(emptyGrid, 1);
            // The emptyPath value drives IsVisible, so the bound property should be a bool; when
            // it is false the panel is hidden and only the list shows in row 1.
            emptyGrid.SetBinding(VisualElement.IsVisibleProperty, emptyPath);
            var emptyLayout = new StackLayout
            {
                Spacing = 20,
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.Center
            };
            emptyLayout.Children.Add(new Image { Source = "emptystate_ticket", WidthRequest = 72, HeightRequest = 72 });
            emptyLayout.Children.Add(emptyLabel);
            emptyGrid.Children.Add(emptyLayout);
            ticketsGrid.Children.Add(emptyGrid);

            // The list is added after the empty panel in the same row, so it draws above it, and
            // its transparent background lets the panel show through when the list has no rows.
            var ticketsList = new ListView
            {
                BackgroundColor = Color.Transparent,
                HasUnevenRows = true,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = (DataTemplate)FindStaticResource("ticketDataTemplateSelector"),
                SeparatorVisibility = SeparatorVisibility.None,
                IsGroupingEnabled = true,
                GroupHeaderTemplate = (DataTemplate)FindStaticResource("ListHeaderTemplate"),
                IsPullToRefreshEnabled = true,
                RefreshControlColor = (Color)FindStaticResource("ColorPrimary")
            };
            Grid.SetRow(ticketsList, 1);
            // The list spans rows 1 and 2, so it runs underneath the button; the button is added
            // later and floats over the bottom of the list.
            Grid.SetRowSpan(ticketsList, 2);
            ticketsList.SetBinding(ListView.ItemsSourceProperty, itemsPath);
            // ItemsSource and IsRefreshing come from the binding context, while the refresh
            // command is bound to the page via source: this, so GetTickets_Command must be a
            // member of the page.
            ticketsList.SetBinding(ListView.IsRefreshingProperty, "IsBusy");
            ticketsList.SetBinding(ListView.RefreshCommandProperty, new Binding("GetTickets_Command", source: this));
            ticketsGrid.Children.Add(ticketsList);

            var buyButton = new Button
            {
                Margin = new Thickness(15),
                HorizontalOptions = LayoutOptions.End,
                StyleClass = new List<string> { "Rounded" }
            };
            Grid.SetRow(buyButton, 2);
            buyButton.SetBinding(Button.TextProperty, CreateUpperCaseBinding(AppResources.Buy));
            buyButton.Clicked += Buy_clicked;
            // The image is produced by FontAwesomeConverter from the literal source "fas, plus"
            // with "White" as its parameter, not from any view-model value.
            buyButton.SetBinding(Button.ImageSourceProperty, new Binding(".",
                converter: (IValueConverter)FindStaticResource("FontAwesomeConverter"),
                converterParameter: "White",
                source: "fas, plus"));
            var claimTrigger = CreateFrequameNoTrigger(typeof(Button));
            claimTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = CreateUpperCaseBinding(AppResources.Claim) });
            buyButton.Triggers.Add(claimTrigger);
            ticketsGrid.Children.Add(buyButton);

            // Child order sets stacking: the ticket grid sits at the bottom, then the menu, then
            // the loading template, with the modal added last so it covers the rest.
            var contentGrid = new Grid();
            contentGrid.Children.Add(ticketsGrid);
            contentGrid.Children.Add(menu);
            contentGrid.Children.Add(new LoadingTemplate());
            contentGrid.Children.Add(modal);
            return contentGrid;
        }

        /// <summary>
        /// The trigger compares the "HasOnlyFrequameNo" resource with the string "True". When it
        /// matches, the buy texts switch to their claim versions.
        /// </summary>
        private DataTrigger CreateFrequameNoTrigger(Type targetType)
        {
            // FindStaticResource is called each time a trigger is built, so each trigger reads the
            // resource value as it was at that moment.
            return new DataTrigger(targetType)
            {
                Binding = new Binding(".", source: FindStaticResource("HasOnlyFrequameNo")),
                Value = "True"
            };
        }

        private Binding CreateUpperCaseBinding(string text)
        {
            // The "." path with a constant string source binds the text itself, and the upper-case
            // converter turns it into the displayed value.
            return new Binding(".",
                converter: (IValueConverter)FindStaticResource("stringToUpperCaseStringConverter"),
                source: text);
        }
    }
}

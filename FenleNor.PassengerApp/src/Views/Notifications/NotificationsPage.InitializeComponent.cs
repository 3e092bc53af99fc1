/*
 * Builds the notifications page in code, binding a refreshable list and an empty-state overlay to
 * the view model's items, busy flag and refresh command.
 */
using Dralenix.App.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleNor.PassengerApp.Views.Tickets;
using FenleNor.PassengerApp.Views.Components;
using FenleNor.PassengerApp.Views.Templates;
using Dralenix.App.Resources;
using FenleNor.PassengerApp.TemplateSelectors;

namespace FenleNor.PassengerApp.Views.Notifications
{
	public partial class NotificationsPage : ContentPage
	{
		NotificationsPage CurrentPage;
		ModalComponent Modal;
		MenuComponent Menu;

		/// <summary>
		/// Later children of the root grid draw on top, so the menu covers everything.
		/// </summary>
		void InitializeComponent()
		{
			CurrentPage = this;

			var busScanOnTemplate = new DataTemplate(LoadBusScanOnTemplate);
			var busScanOffTemplate = new DataTemplate(LoadBusScanOffTemplate);
			var bookingTemplate = new DataTemplate(LoadBookingTemplate);
			var ticketTemplate = new DataTemplate(LoadTicketTemplate);
			var genericContactTemplate = new DataTemplate(LoadGenericContactTemplate);
			var bookACoachContactTemplate = new DataTemplate(LoadBookACoachContactTemplate);
			var serviceUpdateTemplate = new DataTemplate(LoadServiceUpdateTemplate);
			var regionUpdateTemplate = new DataTemplate(LoadRegionUpdateTemplate);
			var journeyStartedTemplate = new DataTemplate(LoadJourneyStartedTemplate);
			var generalTemplate = new DataTemplate(LoadGeneralTemplate);
			var unknownTemplate = new DataTemplate(LoadUnknownTemplate);
			var affectedServicesTemplate = new DataTemplate(LoadAffectedServicesTemplate);

			var notificationTemplateSelector = new NotificationTemplateSelector
			{
				BusScanOnTemplate = busScanOnTemplate,
				BusScanOffTemplate = busScanOffTemplate,
				BookingTemplate = bookingTemplate,
				JourneyStartedTemplate = journeyStartedTemplate,
				ServiceUpdateTemplate = serviceUpdateTemplate,
				RegionTemplate = regionUpdateTemplate,
				TicketTemplate = ticketTemplate,
				GenericContactTemplate = genericContactTemplate,
				BookACoachContactTemplate = bookACoachContactTemplate,
				GeneralTemplate = generalTemplate,
				UnknownTemplate = unknownTemplate
			};

			Resources = new ResourceDictionary
			{
				{ "BusScanOnTemplate", busScanOnTemplate },
				{ "BusScanOffTemplate", busScanOffTemplate },
				{ "BookingTemplate", bookingTemplate },
				{ "TicketTemplate", ticketTemplate },
				{ "GenericContactTemplate", genericContactTemplate },
				{ "BookACoachContactTemplate", bookACoachContactTemplate },
				{ "ServiceUpdateTemplate", serviceUpdateTemplate },
				{ "RegionUpdateTemplate", regionUpdateTemplate },
				{ "JourneyStartedTemplate", journeyStartedTemplate },
				{ "GeneralTemplate", generalTemplate },
				{ "UnknownTemplate", unknownTemplate },
				{ "NotificationTemplateSelector", notificationTemplateSelector },
				{ "AffectedServicesTemplate", affectedServicesTemplate }
			};

			Title = "Recent notifications";

			var appResources = Application.Current.Resources;

			var background = new Image
			{
				Source = "bg_map",
				Aspect = Aspect.AspectFill,
				VerticalOptions = LayoutOptions.EndAndExpand
			};

			var listView = new ListView
			{
				BackgroundColor = Color.Transparent,
				HasUnevenRows = true,
				SelectionMode = ListViewSelectionMode.Single,
				ItemTemplate = notificationTemplateSelector,
				IsPullToRefreshEnabled = true,
				RefreshControlColor = (Color)appResources["ColorPrimary"]
			};
			listView.SetBinding(ListView.ItemsSourceProperty, "Items");
			listView.ItemSelected += ListView_ItemSelected;
			listView.SetBinding(ListView.SeparatorVisibilityProperty,
				new Binding("Items", converter: (IValueConverter)appResources["ListToSeparatorVisibilityConverter"]));
			listView.SetBinding(ListView.IsRefreshingProperty, "IsBusy");
			listView.SetBinding(ListView.RefreshCommandProperty, "GetItemsCommand");

			var emptyState = new Grid
			{
				InputTransparent = true,
				CascadeInputTransparent = false
			};
			emptyState.SetBinding(VisualElement.IsVisibleProperty,
				new Binding("Items", converter: (IValueConverter)appResources["EmptyListToBoolConverter"]));

			var emptyStack = new StackLayout
			{
				Spacing = 15,
				Margin = new Thickness(20),
				VerticalOptions = LayoutOptions.Center
			};
			emptyStack.Children.Add(new Image
			{
				Source = "emptystate_notifications",
				WidthRequest = 72,
				HeightRequest = 72
			});
			emptyStack.Children.Add(new Label
			{
				Text = AppResources.NoNotifications,
				StyleClass = new List<string> { "NoItems" }
			});
			emptyStack.Children.Add(new Label
			{
				Text = AppResources.NoNotificationWarning,
				StyleClass = new List<string> { "Paragraph", "Center" },
				Margin = new Thickness(30, 0)
			});
			emptyState.Children.Add(emptyStack);

			var listContainer = new Grid();
			listContainer.Children.Add(listView);
			listContainer.Children.Add(emptyState);

			Modal = new ModalComponent();
			Menu = new MenuComponent();

			var root = new Grid();
			root.Children.Add(background);
			root.Children.Add(listContainer);
			root.Children.Add(Modal);
			root.Children.Add(new LoadingTemplate());
			root.Children.Add(Menu);

			Content = root;
		}

	}
}

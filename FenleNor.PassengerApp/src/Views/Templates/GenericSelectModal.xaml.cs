/*
 * Shows a list of strings as (text, selected flag) pairs and lets the user pick one. Choosing an
 * entry rebuilds the list with only matching text flagged, raises SelectedItem with the chosen
 * text, then pops the modal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dralenix.App.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Templates
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GenericSelectModal : ContentPage
	{
		ObservableCollection<Tuple<string, bool>> _Items;
		public event EventHandler SelectedItem;
		public ObservableCollection<Tuple<string, bool>> Items { get => _Items; set { _Items = value; OnPropertyChanged(nameof(Items)); } }

		public GenericSelectModal(List<string> items, string preSelected = null)
		{
			// Every entry starts unflagged.
			Items = items.Select(x => new Tuple<string, bool>(x, false)).ToObservableCollection();

			InitializeComponent();

			BindingContext = this;

			// Matches by text, so a null or absent preSelected leaves nothing selected.
			List.SelectedItem = Items.FirstOrDefault(x => x.Item1 == preSelected);
		}

		private async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null || !(e.SelectedItem is Tuple<string, bool>))
				return;

			var item = (Tuple<string, bool>)e.SelectedItem;

			// Tuples are immutable, so the whole collection is rebuilt; duplicate texts are all
			// flagged.
			Items = Items.Select(x => new Tuple<string, bool>(x.Item1, x.Item1 == item.Item1)).ToObservableCollection();

			SelectedItem?.Invoke(this, new SelectModalEventArgs() { SelectedItem = item.Item1 });

			// Pops only when a modal is on the stack.
			if (Navigation.ModalStack.Count > 0)
				await Navigation.PopModalAsync();
		}

		private async void Close_Clicked(object sender, EventArgs e)
		{
			if (Navigation.ModalStack.Count > 0)
				await Navigation.PopModalAsync();
		}
	}
}

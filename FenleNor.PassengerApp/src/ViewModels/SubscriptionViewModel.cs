/*
 * Holds a user id, a chosen date and a last-updated time for a notifications list, and raises
 * change notifications when Date or Items is replaced.
 */
using System;
using System.Collections.ObjectModel;

using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.ViewModels
{
	public class SubscriptionViewModel : BaseViewModelExtendable
	{
		public SubscriptionViewModel(string userId, DateTime date, DateTime? lastUpdated)
		{
			UserId = userId;
			Date = date;
			LastUpdated = lastUpdated;
		}

		public SubscriptionViewModel() { }

		public string UserId { get; set; }
		/// <summary>
		/// Recomputed as the current time on every read.
		/// </summary>
		public DateTime MaxDate => DateTime.Now;

		DateTime date;
		public DateTime Date
		{
			get => date;
			set
			{
				date = value;
				RaisePropertyChanged(() => Date);
			}
		}

		/// <summary>
		/// Set only by the three-argument constructor; the parameterless one leaves it null.
		/// </summary>
		public DateTime? LastUpdated { get; private set; }

		ObservableCollection<NotificationItemViewModel> _Items;
		public ObservableCollection<NotificationItemViewModel> Items
		{
			get => _Items;
			set
			{
				_Items = value;
				RaisePropertyChanged(() => Items);
			}
		}
	}
}

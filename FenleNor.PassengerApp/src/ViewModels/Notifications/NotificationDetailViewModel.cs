using System;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels.Notifications
{
    /// <summary>
    /// One notification opened on its own page: its subject, date and message, and the page its
    /// "take a look" button opens, if any.
    /// </summary>
    public class NotificationDetailViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private NotificationMessage _Content;
        private DateTime _Date;
        private string _SubTitle;
        private ContentPage _ActionPage;

        public NotificationMessage Content
        {
            get => _Content;
            set
            {
                _Content = value;
                RaisePropertyChanged(() => Content);
            }
        }

        public DateTime Date
        {
            get => _Date;
            set
            {
                _Date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        /// <summary>
        /// The line under the subject: the notification's date as text.
        /// </summary>
        public string SubTitle
        {
            get => _SubTitle;
            set
            {
                _SubTitle = value;
                RaisePropertyChanged(() => SubTitle);
            }
        }

        /// <summary>
        /// The page the button opens; null hides the button.
        /// </summary>
        public ContentPage ActionPage
        {
            get => _ActionPage;
            set
            {
                _ActionPage = value;
                RaisePropertyChanged(() => ActionPage);
            }
        }

        #endregion Data Context

        public static NotificationDetailViewModel Convert(NotificationItemViewModelV2 item)
        {
            return new NotificationDetailViewModel
            {
                Content = item.Content,
                Date = item.Date,
                SubTitle = item.Date.ToString(AppResources.DateTimeFormat)
            };
        }
    }
}

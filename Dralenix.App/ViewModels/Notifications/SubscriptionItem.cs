using System;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels.Notifications
{
    /// <summary>
    /// A notification group the user can subscribe to. Two items are equal when their Key and
    /// Type match, so a new item finds (or removes) the saved one.
    /// </summary>
    public class SubscriptionItem : ExtendedBindableObject, IEquatable<SubscriptionItem>
    {
        public SubscriptionItem()
        {
        }

        public SubscriptionItem(string name, string key, AppNotificationActionEnum type)
        {
            Name = name;
            Key = key;
            Type = type;
        }

        #region Data Context

        private bool _IsSubscribed;

        /// <summary>
        /// The name shown.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The group's key: a region or service code.
        /// </summary>
        public string Key { get; set; }

        public AppNotificationActionEnum Type { get; set; }

        public bool IsSubscribed
        {
            get => _IsSubscribed;
            set
            {
                _IsSubscribed = value;
                RaisePropertyChanged(() => IsSubscribed);
            }
        }

        #endregion Data Context

        public bool Equals(SubscriptionItem other)
        {
            return !(other is null) && Key == other.Key && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SubscriptionItem);
        }

        public override int GetHashCode()
        {
            return ((Key ?? string.Empty).GetHashCode() * 397) ^ (int)Type;
        }
    }
}

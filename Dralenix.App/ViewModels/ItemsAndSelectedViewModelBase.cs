/*
 * Generic base for a bindable list plus one chosen entry.
 */
using System.Collections.ObjectModel;

namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// A list of items with one selected item.
    /// </summary>
    public class ItemsAndSelectedViewModelBase<T> : BaseViewModelExtendable
    {
        #region Data Context

        /// <summary>
        /// Starts as an empty collection rather than null, so items can be added straight away.
        /// </summary>
        private ObservableCollection<T> _Items = new ObservableCollection<T>();
        private T _Selected;

        public ObservableCollection<T> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// Nothing ties Selected to Items; the setter takes any value, including default(T).
        /// </summary>
        public T Selected
        {
            get => _Selected;
            set
            {
                _Selected = value;
                RaisePropertyChanged(() => Selected);
            }
        }

        #endregion Data Context
    }
}

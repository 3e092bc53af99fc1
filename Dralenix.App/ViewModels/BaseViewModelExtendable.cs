namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// Base of the screens' view models: the busy and loading flags and the page title.
    /// </summary>
    public class BaseViewModelExtendable : ExtendedBindableObject
    {
        #region Data Context

        private bool _IsBusy;
        private bool _IsLoading;
        private string _Title = string.Empty;

        /// <summary>
        /// True while a command runs; guards against the same command running twice.
        /// </summary>
        public bool IsBusy
        {
            get => _IsBusy;
            set
            {
                _IsBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// True while the page shows its loading indicator.
        /// </summary>
        public bool IsLoading
        {
            get => _IsLoading;
            set
            {
                _IsLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public string Title
        {
            get => _Title;
            set
            {
                _Title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        #endregion Data Context

        /// <summary>
        /// Called by the page when it appears; the base does nothing.
        /// </summary>
        public virtual void OnAppearing()
        {
        }
    }
}

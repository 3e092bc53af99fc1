namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// The landing page: the company, and which of its buttons show.
    /// </summary>
    public class MainPageViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private bool _HasMultipleCompanies;
        private bool _HasRegister;
        private CompanyViewModel _Company;

        /// <summary>
        /// True when the app serves more than one company, so the user can change company.
        /// </summary>
        public bool HasMultipleCompanies
        {
            get => _HasMultipleCompanies;
            set
            {
                _HasMultipleCompanies = value;
                RaisePropertyChanged(() => HasMultipleCompanies);
            }
        }

        /// <summary>
        /// True when the company has a registration flow.
        /// </summary>
        public bool HasRegister
        {
            get => _HasRegister;
            set
            {
                _HasRegister = value;
                RaisePropertyChanged(() => HasRegister);
            }
        }

        public CompanyViewModel Company
        {
            get => _Company;
            set
            {
                _Company = value;
                RaisePropertyChanged(() => Company);
            }
        }

        #endregion Data Context
    }
}

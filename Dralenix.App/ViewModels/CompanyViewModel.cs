/*
 * Copies a company's name and description into bindable properties for display.
 */
using Dralenix.Companies.Models;

namespace Dralenix.App.ViewModels
{
    /// <summary>
    /// The selected company's name and description; empty when no company is chosen.
    /// </summary>
    public class CompanyViewModel : ExtendedBindableObject
    {
        /// <summary>
        /// A null company, or one whose name or description is null, yields empty strings, so the
        /// bound labels never receive null.
        /// </summary>
        public CompanyViewModel(CompanyDetailsModel company)
        {
            Name = company?.Name ?? string.Empty;
            Description = company?.Description ?? string.Empty;
        }

        #region Data Context

        private string _Name;
        private string _Description;

        /// <summary>
        /// Set by the constructor here; a later assignment raises PropertyChanged like the other
        /// properties.
        /// </summary>
        public string Name
        {
            get => _Name;
            set
            {
                _Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Description
        {
            get => _Description;
            set
            {
                _Description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        #endregion Data Context
    }
}

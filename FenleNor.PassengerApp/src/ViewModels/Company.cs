/*
 * View models for choosing a company. CompanysViewModel maps company models to selectable items,
 * and selecting an item stores the new company, disposes company-specific services and restarts
 * authorisation. ServiceItemBasicViewModel is a plain holder with no change notification.
 */
using System.Collections.Generic;
using System.Windows.Input;
using FenleNor.PassengerApp;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.Companies;
using Dralenix.Companies.Models;
using Dralenix.App.ViewModels.Company;
using Dralenix.App.ViewModels;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace FenleNor.PassengerApp.ViewModels
{
    public class ServiceItemBasicViewModel
    {
        public ServiceItemBasicViewModel()
        {
        }

        public int Id { get; set; }
        public string LineName { get; set; }
        public string Description { get; set; }
    }

    public class CompanysViewModel : ItemsAndSelectedViewModelBase<CompanyItemViewModel>
    {
        /// <summary>
        /// Lazy: each enumeration creates new items, reading name and description from
        /// item.Company.
        /// </summary>
        internal static IEnumerable<CompanyItemViewModel> List(List<CompanyModel> items)
        {
            foreach (var item in items)
                yield return new CompanyItemViewModel(item.Id, item.Company.Name, item.Company.Description);
        }
    }


    public class CompanyItemViewModel : ExtendedBindableObject
    {
        /// <summary>
        /// Backs ItemSelected for binding only. The selection command neither reads nor sets it.
        /// </summary>
        bool _ISel = false;
        public bool ItemSelected
        {
            get => _ISel;
            set
            {
                _ISel = value;
                RaisePropertyChanged(() => ItemSelected);
            }
        }
        private string _Name = string.Empty;

        public CompanyItemViewModel() { }

        public CompanyItemViewModel(CompanyEnum id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public string Name
        {
            get => _Name;
            set
            {
                _Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public CompanyEnum Id { get; set; }

        private string _Description = string.Empty;

        public string Description
        {
            get => _Description;
            set
            {
                _Description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// The command acts on the item passed as its parameter, not on this instance.
        /// </summary>
        public ICommand SelectedCommand => new Command<CompanyItemViewModel>(async r => await SelectedCommandAsync(r));

        public async Task SelectedCommandAsync(CompanyItemViewModel r)
        {
            // The new company is stored before services are disposed and Authorize runs, so the
            // steps that follow see it.
            App.Current.SettingsService.Company = r.Id;

            App.Current.DisposeServicesForCompanyChange();

            // We have changed company so re initial into the app and go to the splash page/log in/out
            App.Current.Authorize();
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalroZo.GoogleServices;
using GalroZo.GoogleServices.Entities;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// The journey planner form: origin and destination (as place ids or positions, with the
    /// text shown), when, and the place suggestions for what is typed.
    /// </summary>
    public class JourneyPlannerViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private string _Origin;
        private string _Destination;
        private string _OriginText;
        private string _DestinationText;
        private DateTime _Date = DateTime.Today;
        private TimeSpan _Time = DateTime.Now.TimeOfDay;
        private DepartArrival _DepartArrival = DepartArrival.Depart;
        private TransitRoutingPreference _TransitRoutingPreference = TransitRoutingPreference.LessWalking;
        private ObservableCollection<Prediction> _FilteredItems;
        private bool _IsAutocompleting;

        /// <summary>
        /// "place_id:..." or "lat,lng".
        /// </summary>
        public string Origin
        {
            get => _Origin;
            set
            {
                _Origin = value;
                RaisePropertyChanged(() => Origin);
            }
        }

        /// <summary>
        /// "place_id:..." or "lat,lng".
        /// </summary>
        public string Destination
        {
            get => _Destination;
            set
            {
                _Destination = value;
                RaisePropertyChanged(() => Destination);
            }
        }

        public string OriginText
        {
            get => _OriginText;
            set
            {
                _OriginText = value;
                RaisePropertyChanged(() => OriginText);
            }
        }

        public string DestinationText
        {
            get => _DestinationText;
            set
            {
                _DestinationText = value;
                RaisePropertyChanged(() => DestinationText);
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

        public TimeSpan Time
        {
            get => _Time;
            set
            {
                _Time = value;
                RaisePropertyChanged(() => Time);
            }
        }

        /// <summary>
        /// Whether Time is when to leave or when to arrive.
        /// </summary>
        public DepartArrival DepartArrival
        {
            get => _DepartArrival;
            set
            {
                _DepartArrival = value;
                RaisePropertyChanged(() => DepartArrival);
            }
        }

        public TransitRoutingPreference TransitRoutingPreference
        {
            get => _TransitRoutingPreference;
            set
            {
                _TransitRoutingPreference = value;
                RaisePropertyChanged(() => TransitRoutingPreference);
            }
        }

        /// <summary>
        /// The places suggested for the text typed.
        /// </summary>
        public ObservableCollection<Prediction> FilteredItems
        {
            get => _FilteredItems;
            set
            {
                _FilteredItems = value;
                RaisePropertyChanged(() => FilteredItems);
            }
        }

        public bool IsAutocompleting
        {
            get => _IsAutocompleting;
            set
            {
                _IsAutocompleting = value;
                RaisePropertyChanged(() => IsAutocompleting);
            }
        }

        #endregion Data Context
    }

    /// <summary>
    /// The pick-up request form: the planner's fields, a date from today on, and a two-way
    /// switch between departing and arriving (0 and 1 on the slider).
    /// </summary>
    public class RequestPickUpViewModel : JourneyPlannerViewModel
    {
        #region Data Context

        public DateTime MinDate => DateTime.Today;

        /// <summary>
        /// 0 to depart at Time, 1 to arrive by it.
        /// </summary>
        public double DepartArrivalValue
        {
            get => DepartArrival == DepartArrival.Arrive ? 1 : 0;
            set
            {
                DepartArrival = value >= 0.5 ? DepartArrival.Arrive : DepartArrival.Depart;
                RaisePropertyChanged(() => DepartArrivalValue);
            }
        }

        #endregion Data Context

        /// <summary>
        /// Sets the switch to the tapped side (0 or 1).
        /// </summary>
        public ICommand SetDepartArrivalValueCommand => new Command<object>(value =>
            DepartArrivalValue = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
    }
}

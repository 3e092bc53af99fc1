/*
 * Runs a survey card as a Grid: the question slides in, an answer hides it and fades in a
 * confirmation, and submitting sends a health status and then shows a thank-you panel. The
 * confirmation and thank-you methods both write the shared ShowModal flag, so whichever runs last
 * sets its value. Dismiss and Done hide all three parts.
 */
using System;
using System.Threading.Tasks;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.ApiV2.Response;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactTracingComponent : Grid
    {

        public ContactTracingComponent()
        {
            InitializeComponent();

            // Bindings resolve against this control's own properties, such as ShowModal and
            // IsLoading.
            BindingContext = this;

            ShowModal = false;
            // These fades are not awaited, so both panels start hiding and ShowModal ends false.
            DisplayConfirmation(false);
            DisplayThankyou(false);
        }

        public async Task ShowQuestion()
        {
            // Slides the question back to offset zero over two seconds; HideQuestion moves it 300
            // units down.
            await SurveyQuestion.TranslateTo(0, 0, 2000, Easing.BounceOut);
        }

        async Task HideQuestion()
        {
            await SurveyQuestion.TranslateTo(0, 300, 1000, Easing.CubicOut);
        }


        async Task DisplayConfirmation(bool v)
        {
            // The flag changes at once, but IsVisible changes only after the 500 ms fade ends.
            ShowModal = v;
            await Confirmation.FadeTo(v ? 1 : 0, 500, Easing.CubicInOut);
            Confirmation.IsVisible = v; ;
        }

        async Task DisplayThankyou(bool v)
        {
            ShowModal = v;
            // Not awaited, so the slide and the fade run together: up to -100 when showing, down
            // to 100 when hiding.
            Thankyou.TranslateTo(0, v ? -100 : 100, 500, Easing.CubicInOut);
            await Thankyou.FadeTo(v ? 1 : 0, 500, Easing.CubicInOut);
            Thankyou.IsVisible = v; ;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        public bool Answer { get; set; }

        public bool _ShowModal { get; set; }

        public bool ShowModal
        {
            get
            {
                return this._ShowModal;
            }
            set
            {
                this._ShowModal = value;
                OnPropertyChanged(nameof(ShowModal));
            }
        }

        public bool _IsLoadingl { get; set; }

        public bool IsLoading
        {
            get
            {
                return this._IsLoadingl;
            }
            set
            {
                this._IsLoadingl = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        void Dismissed_Tapped(object sender, EventArgs e)
        {
            HideQuestion();
            DisplayConfirmation(false);
            DisplayThankyou(false);
        }

        async void SubmitSurvey(object sender, EventArgs e)
        {
            try
            {
                IsLoading = true;

                var hObject = new HealthObject()
                {
                    Reason = "covid19",
                    Date = DateTime.Now,
                };

                // Only a true result moves on to the thank-you panel; false leaves the
                // confirmation shown with no message.
                if (await App.Current.TelraVoApiService.SendHealthStatus(App.Current.SettingsService.AuthAccessToken, hObject))
                {
                    DisplayConfirmation(false);

                    // This runs last, so ShowModal ends true.
                    DisplayThankyou(true);
                }
            }
            catch (Exception ex)
            {
                await App.Current.DisplayErrorMessage(AppResources.HealthStatusTitle, ex.Message, "");
            }
            finally
            {
                // Clears the loading flag on success, on a false result and after an exception.
                IsLoading = false;
            }
        }

        public System.Windows.Input.ICommand SelectedCommand
        {
            get
            {
                // Builds a new Command each time the property is read; its bool parameter is the
                // chosen answer.
                return new Command<bool>(async r =>
                {

                    await SelectedCommandAsync(r);
                });
            }
        }

        public async Task SelectedCommandAsync(bool answer)
        {

            Answer = answer;

            // The question finishes sliding away before the confirmation starts fading in.
            await HideQuestion();

            DisplayConfirmation(true);

        }

        void Done_Clicked(object sender, EventArgs e)
        {

            HideQuestion();
            DisplayConfirmation(false);
            DisplayThankyou(false);
        }

    }
}

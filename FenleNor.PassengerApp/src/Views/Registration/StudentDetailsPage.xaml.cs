/*
 * Code-behind for a Xamarin.Forms page that gives itself an ExtraStudentDetailsViewModel as
 * binding context, then builds its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FenleNor.PassengerApp.Services;

namespace FenleNor.PassengerApp.Views.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudentDetailsPage : ContentPage
    {
        ExtraStudentDetailsViewModel ViewModel { get => (ExtraStudentDetailsViewModel)BindingContext; }

        public StudentDetailsPage()
        {
            // Setting the context before InitializeComponent means bindings resolve against this
            // view model when created.
            BindingContext = new ExtraStudentDetailsViewModel();

            InitializeComponent();
        }
    }
}

/*
 * Drives an animated yes/no survey overlay: a question slides up, an answer stores the choice and
 * brings in a comments panel, submitting swaps it for a thank-you panel, and dismissing resets all
 * three. ShowModal tracks whether a panel is shown, and calls after the first are not awaited and
 * may overlap.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SurveyComponent : Grid
	{
		public SurveyComponent()
		{
			InitializeComponent();
			// Binding to itself lets the XAML reach SelectedCommand and ShowModal on this control.
			BindingContext = this;
			// Starts with the question 300 units below its rest position and both panels faded
			// out.
			HideQuestion();
			DisplayComments(false);
			DisplayThankyou(false);
		}

		public async Task ShowQuestion() {
			await this.SurveyQuestion.TranslateTo(0, 0, 2000, Easing.BounceOut);
		}

		async Task HideQuestion() {
			await this.SurveyQuestion.TranslateTo(0, 300, 1000, Easing.CubicOut);
		}

		async Task DisplayComments(bool v) {
			this.ShowModal = v;
			await this.Comments.FadeTo(v ? 1 : 0, 500, Easing.CubicInOut);
			this.Comments.IsVisible = v;
		}

		async Task DisplayThankyou(bool v) {
			this.ShowModal = v;
			// Not awaited, so the slide runs alongside the fade.
			this.Thankyou.TranslateTo(0, v ? -100 : 100, 500, Easing.CubicInOut);
			await this.Thankyou.FadeTo(v ? 1 : 0, 500, Easing.CubicInOut);
			this.Thankyou.IsVisible = v;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
		}

		public bool Answer { get; set; }
		public string AnswerComments { get; set; }
		public bool _ShowModal { get; set; }
		/// <summary>
		/// Raising the change notification keeps bindings on ShowModal in step.
		/// </summary>
		public bool ShowModal { get { return this._ShowModal; } set { this._ShowModal = value; this.OnPropertyChanged(nameof(ShowModal)); } }


		void Dismissed_Tapped(object sender, EventArgs e)
		{
			// Dismiss the question
			HideQuestion();
			DisplayComments(false);
			DisplayThankyou(false);
		}

		void SubmitSurvey(object sender, EventArgs e)
		{
			DisplayComments(false);
			DisplayThankyou(true);
		}

		public ICommand SelectedCommand
		{
			// Each read builds a new Command that forwards the tapped boolean.
			get { return new Command<bool>(async (r) => { await this.SelectedCommandAsync(r); }); }
		}

		public async Task SelectedCommandAsync(bool answer)
		{
			Answer = answer;
			// Awaited so the question finishes sliding away before the comments fade in.
			await HideQuestion();
			DisplayComments(true);
		}

		void Done_Clicked(object sender, EventArgs e)
		{
			HideQuestion();
			DisplayComments(false);
			DisplayThankyou(false);
		}

	}
}

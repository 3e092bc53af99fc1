/*
 * A content view that shows one of five modal frames from its control template over a fading
 * backdrop, and lets callers await the user's answer. Each public show method makes a new
 * TaskCompletionSource and sets the bound text and image properties. It then hides every frame,
 * fades in the backdrop and the chosen frame, and awaits that task. CloseCommand completes the
 * task with true or with a "Cancelled" exception; for Success, the end of its Lottie animation
 * also completes it. The frame fields are filled in OnApplyTemplate, so the show methods rely on
 * the template having been applied first.
 */
using Dralenix.App.Converters;
using Dralenix.App.Resources;
using Lottie.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModalComponent : ContentView
    {
        /// <summary>
        /// Read once at construction and never refreshed afterwards.
        /// </summary>
        public DisplayInfo mainDisplayInfo { get; set; }

        string _Message { get; set; }
        /// <summary>
        /// Each public property raises OnPropertyChanged so that XAML bindings pick up new values,
        /// since the view is its own BindingContext.
        /// </summary>
        public string Message
        {
            get => _Message;
            set
            {
                _Message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        string _Title { get; set; }
        public string Title
        {
            get => _Title;
            set
            {
                _Title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        string _ButtonText { get; set; }
        public string ButtonText
        {
            get => _ButtonText;
            set
            {
                _ButtonText = value;
                OnPropertyChanged(nameof(ButtonText));
            }
        }

        public ImageSource _Image { get; set; }
        public ImageSource Image
        {
            get => _Image;
            set
            {
                _Image = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        string _CancelButtonText { get; set; }
        public string CancelButtonText
        {
            get => _CancelButtonText;
            set
            {
                _CancelButtonText = value;
                OnPropertyChanged(nameof(CancelButtonText));
            }
        }

        /// <summary>
        /// Shared by every show method: each call replaces it, and only the current instance is
        /// completed by CloseCommandAsync or the animation handler.
        /// </summary>
        TaskCompletionSource<bool> SuccessTask;

        Frame GenericSuccess, GenericSuccessWithClose, GenericMessageWithClose, GenericConfirm, GenericForm;
        AnimationView GenericSuccessAnimation, GenericSuccessWithCloseAnimation;

        Easing easing = Easing.CubicInOut;
        /// <summary>
        /// Duration in milliseconds for every fade in this view.
        /// </summary>
        uint t = 250;

        public ModalComponent()
        {
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Set before InitializeComponent so that bindings created by the XAML resolve against
            // this view's properties.
            BindingContext = this;
            InitializeComponent();
            Backdrop(false);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // GetTemplateChild finds named elements of the applied ControlTemplate; the casts
            // throw if an element of that name has another type.
            GenericSuccess = (Frame)GetTemplateChild(nameof(GenericSuccess));
            GenericSuccessWithClose = (Frame)GetTemplateChild(nameof(GenericSuccessWithClose));
            GenericMessageWithClose = (Frame)GetTemplateChild(nameof(GenericMessageWithClose));
            GenericConfirm = (Frame)GetTemplateChild(nameof(GenericConfirm));
            GenericForm = (Frame)GetTemplateChild(nameof(GenericForm));

            GenericSuccessAnimation = (AnimationView)GetTemplateChild(nameof(GenericSuccessAnimation));
            GenericSuccessWithCloseAnimation = (AnimationView)GetTemplateChild(nameof(GenericSuccessWithCloseAnimation));
        }

        async Task Backdrop(bool show)
        {
            // The fade runs before IsVisible changes, so the fade-out can be seen. A hidden
            // backdrop also stops catching taps.
            // A fade that was interrupted by a newer one leaves visibility to the newer call.
            if (await ModalBackdrop.FadeTo(show ? 1 : 0, t, null))
                return;
            ModalBackdrop.IsVisible = show;

            if (!show)
            {
                HideAllModals();
            }
        }

        void HideAllModals()
        {
            // Opacity is reset as well as visibility, so the next FadeTo(1) on any frame starts
            // from fully transparent.
            GenericSuccess.Opacity = 0;
            GenericSuccessWithClose.Opacity = 0;
            GenericMessageWithClose.Opacity = 0;
            GenericConfirm.Opacity = 0;
            GenericForm.Opacity = 0;

            GenericSuccess.IsVisible = false;
            GenericSuccessWithClose.IsVisible = false;
            GenericMessageWithClose.IsVisible = false;
            GenericConfirm.IsVisible = false;
            GenericForm.IsVisible = false;
        }

        /// <summary>
        /// The one modal that can close itself: its task completes when the success animation
        /// finishes, or earlier through CloseCommand.
        /// </summary>
        public async Task Success(string title = "", string message = "")
        {
            SuccessTask = new TaskCompletionSource<bool>();

            Title = title;
            Message = message;

            HideAllModals();

            Backdrop(true);

            //Show
            GenericSuccess.IsVisible = true;
            await GenericSuccess.FadeTo(1, t);

            // Removing before adding keeps exactly one subscription, however many times Success is
            // called.
            GenericSuccessAnimation.OnFinishedAnimation -= GenericSuccessAnimation_OnFinishedAnimation;
            GenericSuccessAnimation.OnFinishedAnimation += GenericSuccessAnimation_OnFinishedAnimation;
            // Playback is posted to the main thread, and the IsAnimating check avoids restarting
            // an animation that is already running.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (GenericSuccessAnimation != null && !GenericSuccessAnimation.IsAnimating)
                    GenericSuccessAnimation?.PlayAnimation();
            });

            await SuccessTask.Task;
        }

        /// <summary>
        /// Fades the backdrop out first, which also hides every frame, and then resolves the
        /// awaiting Success call with true.
        /// </summary>
        async void GenericSuccessAnimation_OnFinishedAnimation(object sender, EventArgs e)
        {
            AnimationView animationView = (AnimationView)sender;
            await Backdrop(false);

            // The guard skips SetResult when CloseCommand has already completed the task, because
            // completing it twice would throw.
            if (SuccessTask != null && !SuccessTask.Task.IsCompleted)
                SuccessTask.SetResult(true);
        }

        /// <summary>
        /// Unlike Success, no finish handler is attached here, so only CloseCommand ends this modal
        /// even after the animation stops.
        /// </summary>
        public async Task SuccessWithClose(string title = "", string message = "", string buttonText = "OK")
        {
            SuccessTask = new TaskCompletionSource<bool>();

            Title = title;
            Message = message;
            ButtonText = buttonText;

            HideAllModals();

            Backdrop(true);

            //Show
            GenericSuccessWithClose.IsVisible = true;
            await GenericSuccessWithClose.FadeTo(1, t);

            Device.BeginInvokeOnMainThread(() =>
            {
                if (GenericSuccessWithCloseAnimation != null && !GenericSuccessWithCloseAnimation.IsAnimating)
                    GenericSuccessWithCloseAnimation?.PlayAnimation();
            });

            await SuccessTask.Task;
        }

        public async Task MessageWithClose(string title = "", string message = "", string buttonText = "OK", string image = null, string icon = null)
        {
            SuccessTask = new TaskCompletionSource<bool>();

            Title = title;
            Message = message;
            ButtonText = buttonText;

            // The image is loaded as an embedded resource name. If neither image nor icon is
            // given, Image keeps whatever an earlier call set.
            if (image is string i)
                Image = ImageSource.FromResource(i);

            // An icon overrides any image, but only when a "ColorPrimary" resource exists; the
            // colour goes to FontAwesomeConverter as its parameter.
            if (icon is string is_)
            {
                if (Application.Current.Resources.TryGetValue("ColorPrimary", out var color))
                    Image = (ImageSource)new FontAwesomeConverter().Convert(is_, null, color, System.Globalization.CultureInfo.CurrentCulture);
            }

            HideAllModals();

            Backdrop(true);

            //Show
            GenericMessageWithClose.IsVisible = true;
            await GenericMessageWithClose.FadeTo(1, t);

            await SuccessTask.Task;
        }

        public async Task Confirm(string title = "", string message = "", string buttonText = null, string cancelButtonText = null, string image = null, string icon = null)
        {
            // A null or empty button text falls back to the localised OK string in upper case. The
            // cancel text is passed through even when null.
            if (string.IsNullOrEmpty(buttonText))
                buttonText = AppResources.OK.ToUpper();

            SuccessTask = new TaskCompletionSource<bool>();

            Title = title;
            Message = message;
            ButtonText = buttonText;
            CancelButtonText = cancelButtonText;

            if (image is string i)
                Image = ImageSource.FromResource(i);

            if (icon is string is_)
            {
                if (Application.Current.Resources.TryGetValue("ColorPrimary", out var color))
                    Image = (ImageSource)new FontAwesomeConverter().Convert(is_, null, color, System.Globalization.CultureInfo.CurrentCulture);
            }

            HideAllModals();

            Backdrop(true);

            //Show
            GenericConfirm.IsVisible = true;
            await GenericConfirm.FadeTo(1, t);

            await SuccessTask.Task;
        }

        public async Task CustomForm(string title = "", string message = "", string image = null, string icon = null)
        {
            SuccessTask = new TaskCompletionSource<bool>();

            Title = title;
            Message = message;

            // Here the string is assigned directly and relies on ImageSource's implicit conversion
            // from a string. The other methods use FromResource instead.
            if (image is string i)
                Image = i;

            if (icon is string is_)
            {
                if (Application.Current.Resources.TryGetValue("ColorPrimary", out var color))
                    Image = (ImageSource)new FontAwesomeConverter().Convert(is_, null, color, System.Globalization.CultureInfo.CurrentCulture);
            }

            HideAllModals();

            Backdrop(true);

            //Show
            GenericForm.IsVisible = true;
            await GenericForm.FadeTo(1, t);

            await SuccessTask.Task;
        }

        /// <summary>
        /// A new Command is built on each read. Its bool parameter comes from the binding's
        /// CommandParameter and chooses between confirm and cancel.
        /// </summary>
        public System.Windows.Input.ICommand CloseCommand => new Command<bool>(async (bool r) => await CloseCommandAsync(r));
        async Task CloseCommandAsync(bool r)
        {
            // The backdrop fade-out is posted to the main thread and is not awaited, so the task
            // below can complete while the fade is still running.
            Device.BeginInvokeOnMainThread(() =>
            {
                Backdrop(false);
            });

            // The completed check runs now, but completion happens later on the main thread. With
            // r false, awaiting callers such as Confirm get an exception with the message
            // "Cancelled" and must catch it to treat it as a cancel.
            if (SuccessTask != null && !SuccessTask.Task.IsCompleted)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (r)
                        SuccessTask.SetResult(true);
                    else
                        SuccessTask.SetException(new Exception("Cancelled"));
                });
            }
        }
    }
}

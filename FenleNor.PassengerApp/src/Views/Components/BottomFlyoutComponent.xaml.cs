/*
 * Shows a panel that slides up into view and back down, with message and button text bound from
 * outside. Setting Show, in code or through its two-way binding, starts the slide-in or slide-out
 * animation and then stores the value. The change callbacks send binding updates back through the
 * property setters, so the animation runs either way. A bound command's CanExecute result is
 * checked again whenever the command, its parameter or its CanExecuteChanged event changes, and it
 * is kept in the component's own enabled property.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomFlyoutComponent : ContentView
    {
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(BottomFlyoutComponent), propertyChanged:OnMessagePropertyChanged);
        public static readonly BindableProperty BtnTextProperty = BindableProperty.Create(nameof(BtnText), typeof(string), typeof(BottomFlyoutComponent), propertyChanged:OnBtnTextPropertyChanged);
        /// <summary>
        /// Two-way, so a value set inside the component also flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty ShowProperty = BindableProperty.Create(nameof(Show), typeof(bool), typeof(BottomFlyoutComponent), defaultBindingMode: BindingMode.TwoWay, propertyChanged:OnShowPropertyChanged);
        public string BtnText
        {
            get
            {
                return (string) GetValue(BtnTextProperty);
            }
            set
            {
                SetValue(BtnTextProperty, value);
                OnPropertyChanged(nameof(BtnText));
            }
        }

        public bool Show
        {
            get => (bool)GetValue(ShowProperty);

            set
            {
                if (value)
                {
                    In();
                }
                else
                {
                    Out();
                }
                // The changed callback calls this setter again with the same value. SetValue
                // raises propertyChanged only when the value differs, so the round trip ends after
                // one pass.
                SetValue(ShowProperty, value);
                OnPropertyChanged(nameof(Show));
            }
        }

        public string Message
        {
            get
            {
                return (string) GetValue(MessageProperty);
            }

            set
            {
                SetValue(MessageProperty, value);
                OnPropertyChanged(nameof(Message));
            }
        }
        
        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);

            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(BottomFlyoutComponent), defaultBindingMode: BindingMode.OneTime, propertyChanged:OnCommandParameterChanged);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BottomFlyoutComponent), defaultBindingMode: BindingMode.OneTime, propertyChanged: OnCommandChanged);
        /// <summary>
        /// Declared on this type, so it hides the inherited field of the same name. It defaults to
        /// true, and IsEnabledCore writes the CanExecute result into it.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(BottomFlyoutComponent), true, BindingMode.OneTime);
        private static void OnMessagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var messageObject = (BottomFlyoutComponent)bindable;
            var value = (string)newValue;
            messageObject.Message = value;
        }
        private static void OnBtnTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var messageObject = (BottomFlyoutComponent)bindable;
            var value = (string)newValue;
            messageObject.BtnText = value;
        }
        
        /// <summary>
        /// Sends binding-driven changes through the Show setter so the animation plays. For
        /// example, a source going from false to true ends in In().
        /// </summary>
        private static void OnShowPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var messageObject = (BottomFlyoutComponent)bindable;
            var value = (bool)newValue;
            messageObject.Show = value;
        }
        /// <summary>
        /// Detaching the old handler stops a replaced command from still changing the enabled
        /// state. The new command is evaluated at once rather than waiting for its first event.
        /// </summary>
        void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= CanExecuteChanged;

            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += CanExecuteChanged;
                IsEnabledCore = Command.CanExecute(CommandParameter);
            }
            else
                IsEnabledCore = true;
        }
        void OnCommandParameterChanged()
        {
            if (Command != null)
                IsEnabledCore = Command.CanExecute(CommandParameter);
        }

        /// <summary>
        /// Write-only: callers push CanExecute results in, and nothing here reads them back.
        /// </summary>
        bool IsEnabledCore
        {
            set => SetValueCore(IsEnabledProperty, value);
        }
        static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var config = (BottomFlyoutComponent)bindable;
            var oldCommand = (ICommand)oldValue;
            var newCommand = (ICommand)newValue;
            config.OnCommandChanged(oldCommand, newCommand);
        }
        static void OnCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var config = (BottomFlyoutComponent)bindable;
            config.OnCommandParameterChanged();
        }
        void CanExecuteChanged(object sender, System.EventArgs e)
        {
            // Runs on each CanExecuteChanged from the attached command and asks it again with the
            // current parameter.
            IsEnabledCore = Command.CanExecute(CommandParameter);
        }


        public BottomFlyoutComponent()
        {
            InitializeComponent();
            // Starts hidden: Out() moves the view 300 units below its layout position.
            Out();
        }
        
        private async System.Threading.Tasks.Task In()
        {
            // Returns the view to its layout position over 2000 ms, with a bounce at the end.
            await this.TranslateTo(0, 0, 2000, Easing.BounceOut);
        }
        
        private async System.Threading.Tasks.Task Out()
        {
            // Moves the view 300 units down over 1000 ms, which takes it out of view.
            await this.TranslateTo(0, 300, 1000, Easing.CubicOut);
        }
        
        /// <summary>
        /// A swipe slides the panel out, and Show keeps its current value.
        /// </summary>
        void SwipedAway(object sender, SwipedEventArgs e)
        {
            Out();
        }

    }
}

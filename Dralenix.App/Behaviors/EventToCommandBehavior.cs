/*
 * Hooks a named event of a View through reflection and turns each raise into a Command call.
 * EventName can be set before or after attaching: before, OnEventNameChanged only stores it and
 * OnAttachedTo registers it; after, the old handler is removed and the new event is hooked.
 * _EventInfo and _EventHandler hold the live subscription, so detaching removes the same delegate.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dralenix.App.Behaviors
{
    /// <summary>
    /// Runs <see cref="Command"/> when the element raises the event named <see cref="EventName"/>. The command
    /// gets <see cref="CommandParameter"/> when set, else the event args passed through
    /// <see cref="EventArgsConverter"/> (for example the tapped item), else the event args themselves.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);
        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior), null);

        private Delegate _EventHandler;
        private EventInfo _EventInfo;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            // Base runs first so AssociatedObject is set; otherwise RegisterEvent returns without
            // hooking anything.
            base.OnAttachedTo(bindable);
            RegisterEvent(EventName);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Must run before base clears AssociatedObject, or the guard in DeregisterEvent skips
            // the removal and the element keeps the handler.
            DeregisterEvent();
            base.OnDetachingFrom(bindable);
        }

        private void RegisterEvent(string name)
        {
            // A blank name or a missing element hooks nothing and raises no error.
            if (string.IsNullOrWhiteSpace(name) || AssociatedObject == null)
            {
                return;
            }

            // Looked up on the element's runtime type, so events of subclasses can be named; an
            // unknown name throws below.
            _EventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (_EventInfo == null)
            {
                throw new ArgumentException($"EventToCommandBehavior: cannot find the event '{name}' on {AssociatedObject.GetType().Name}.");
            }

            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent's (object, object) signature binds to any handler type whose parameters are
            // reference types, such as EventHandler<ItemTappedEventArgs>.
            _EventHandler = method.CreateDelegate(_EventInfo.EventHandlerType, this);
            _EventInfo.AddEventHandler(AssociatedObject, _EventHandler);
        }

        private void DeregisterEvent()
        {
            if (_EventInfo != null && _EventHandler != null && AssociatedObject != null)
            {
                _EventInfo.RemoveEventHandler(AssociatedObject, _EventHandler);
            }
            // Cleared so that a second call does nothing.
            _EventInfo = null;
            _EventHandler = null;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // Events raised while no Command is set are ignored.
            if (Command == null)
            {
                return;
            }

            object parameter;
            // A null CommandParameter counts as unset and falls through to the converter or the
            // raw args.
            if (CommandParameter != null)
            {
                parameter = CommandParameter;
            }
            else if (EventArgsConverter != null)
            {
                // The converter gets object as the target type and no parameter or culture.
                parameter = EventArgsConverter.Convert(eventArgs, typeof(object), null, null);
            }
            else
            {
                parameter = eventArgs;
            }

            // Nothing runs when the command refuses the parameter.
            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }

        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            if (behavior.AssociatedObject == null)
            {
                return;
            }
            behavior.DeregisterEvent();
            behavior.RegisterEvent((string)newValue);
        }
    }
}

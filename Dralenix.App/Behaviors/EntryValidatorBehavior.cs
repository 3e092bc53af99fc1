using Xamarin.Forms;

namespace Dralenix.App.Behaviors
{
    /// <summary>
    /// Base of the Entry validators: re-checks the text whenever it changes and publishes the result in the
    /// bindable <see cref="IsValid"/>, which pages read through x:Reference.
    /// </summary>
    public abstract class EntryValidatorBehavior : BehaviorBase<Entry>
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EntryValidatorBehavior), false);

        /// <summary>
        /// Whether the entry's current text passes this validator.
        /// </summary>
        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += Entry_TextChanged;
            Validate();
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= Entry_TextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        /// <summary>
        /// Sets <see cref="IsValid"/> from the entry's current text.
        /// </summary>
        protected void Validate()
        {
            IsValid = AssociatedObject != null && Check(AssociatedObject.Text);
        }

        protected abstract bool Check(string text);
    }
}

using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Behaviors
{
    /// <summary>
    /// Marks an entry whose text is not a well-formed email address: IsValid turns false and the
    /// text red.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        const string EmailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        static readonly BindablePropertyKey IsValidPropertyKey = BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(EmailValidatorBehavior), true);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnTextChanged;
            base.OnAttachedTo(bindable);
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty entry is left to the required-field check.
            IsValid = string.IsNullOrEmpty(e.NewTextValue) || Regex.IsMatch(e.NewTextValue, EmailPattern);
            ((Entry)sender).TextColor = IsValid ? Color.Default : Color.Red;
        }
    }
}

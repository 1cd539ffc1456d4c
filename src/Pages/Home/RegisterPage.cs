/*
 * Builds the registration screen. The constructor loads the markup, binds a RegisterViewModel and
 * wires control events to it, and each appearance scales the register button to full size after a
 * delay. Text edits all go to one view model handler, and picker choices are copied by index from
 * its name lists.
 */
using Dorriro.MobApp.SYROLIX.Behaviors;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Home;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorriro.MobApp.SYROLIX.Pages.Home
{
    public partial class RegisterPage : RegisterPageXaml
    {
        public RegisterPage()
        {
            InitializeComponent();

            // Init must run after InitializeComponent, because it uses the named controls that the
            // markup creates.
            Init();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The button's scale animation starts only after one animation interval has passed.
            await Task.Delay(Constants.AnimationSpeed);
            await RegisterButton.ScaleTo(1, (uint)Constants.AnimationSpeed, Easing.SinIn);
        }

        private void Init()
        {
            this.BindingContext = new RegisterViewModel(this)
            {
                Title = "REGISTER"
            };

            RegisterButton.Clicked += async (sender, e) => await ViewModel.ExecuteRegisterCommand();

            FirstNameValueLabel.TextChanged += ViewModel.OnTextChanged;
            LastNameValueLabel.TextChanged += ViewModel.OnTextChanged;
            EmailValueLabel.TextChanged += ViewModel.OnTextChanged;
            PhoneNumberValueLabel.TextChanged += ViewModel.OnTextChanged;
            PasswordValueLabel.TextChanged += ViewModel.OnTextChanged;

            CountryValueLabel.SelectedIndexChanged += (o, e) =>
            {
                // A SelectedIndex of -1 means nothing is chosen, so the name is cleared instead of
                // being read from the list. For example, index 2 takes CountryNameList[2].
                if (CountryValueLabel.SelectedIndex > -1)
                    ViewModel.CountryName = ViewModel.CountryNameList[CountryValueLabel.SelectedIndex];
                else
                    ViewModel.CountryName = string.Empty;
            };
            LanguageValueLabel.SelectedIndexChanged += (o, e) =>
            {
                // Works the same way as the country picker, reading from LanguageNameList.
                if (LanguageValueLabel.SelectedIndex > -1)
                    ViewModel.LanguageName = ViewModel.LanguageNameList[LanguageValueLabel.SelectedIndex];
                else
                    ViewModel.LanguageName = string.Empty;
            };
        }
    }

    public abstract class RegisterPageXaml : ModelBoundContentPage<RegisterViewModel>
    { }
}

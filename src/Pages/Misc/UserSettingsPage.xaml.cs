/*
 * Runs the user settings screen. Init binds a UserSettingsViewModel built from the menu item and
 * then connects the controls to it. The submit button awaits the view model's save. The two
 * pickers copy the chosen entry from the view model's name lists into CountryName and
 * LanguageName. A tap on the user image starts picture selection, and the first appearance starts
 * a single entity load.
 */
using Dorriro.MobApp.SYROLIX.Entities;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dorriro.MobApp.SYROLIX.Pages.Misc
{
    public partial class UserSettingsPage : UserSettingsPageXaml
    {
        public UserSettingsPage(NavigationMenuItem menuItem)
        {
            InitializeComponent();
            Init(menuItem);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ViewModel.IsInitialized)
                return;
            ViewModel.LoadEntityCommand.Execute(null);
            ViewModel.IsInitialized = true;
        }
        private void Init(NavigationMenuItem menuItem)
        {
            BindingContext = new UserSettingsViewModel(menuItem, this);
            ViewModel.Title = "User Settings";

            SubmitButton.Clicked += async (sender, e) => { await ViewModel.ExecuteSaveEntityCommand(); };
            // The picker index is used directly as a position in CountryNameList, so that list
            // must be in the same order as the picker items. For example, index 2 gives
            // CountryNameList[2], and -1 (nothing selected) clears the name.
            CountryValueLabel.SelectedIndexChanged += (o, e) =>
            { if (CountryValueLabel.SelectedIndex > -1)
                    ViewModel.CountryName = ViewModel.CountryNameList[CountryValueLabel.SelectedIndex];
                else
                    ViewModel.CountryName = string.Empty;
            };
            LanguageValueLabel.SelectedIndexChanged += (o, e) =>
            {
                if (LanguageValueLabel.SelectedIndex > -1)
                    ViewModel.LanguageName = ViewModel.LanguageNameList[LanguageValueLabel.SelectedIndex];
                else
                    ViewModel.LanguageName = string.Empty;

            };

            // A single tap on the image is enough to open picture selection.
            UserImageView.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() =>
                {
                    ViewModel.PerformSelectPicture();
                })
            });
        }

    }
    public abstract class UserSettingsPageXaml : ModelBoundContentPage<UserSettingsViewModel> { }
}

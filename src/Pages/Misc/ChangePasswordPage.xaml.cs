using Dorriro.MobApp.SYROLIX.Entities;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Pages.Misc
{
    public partial class ChangePasswordPage : ChangePasswordPageXaml
    {
        public ChangePasswordPage(NavigationMenuItem menuItem)
        {
            InitializeComponent();
            Init(menuItem);
        }

        /// <summary>
        /// Executes when the user client is on screen
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Check that the view is loaded, so it doesn't reload continually
            if (ViewModel.IsInitialized)
            {
                return;
            }

            // OnAppearing runs again every time the page comes back into view. The flag is set
            // once the command is started, even if loading later fails, so a failed load is not
            // retried here.
            ViewModel.LoadEntityCommand.Execute(null);

            ViewModel.IsInitialized = true;
        }

        /// <summary>
        /// Call to Set the page
        /// </summary>
        /// <param name="menuItem">The item selected from the menu</param>
        private void Init(NavigationMenuItem menuItem)
        {
            BindingContext = new ChangePasswordViewModel(menuItem, this);
            ViewModel.Title = "Change Password";

            // Init runs only from the constructor, so this handler is attached once per page.
            SubmitButton.Clicked += async (sender, e) =>
            {
                await ViewModel.ExecuteSaveEntityCommand();
            };
        }
    }
}

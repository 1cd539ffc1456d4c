/*
 * Shows the logout screen for a navigation menu entry. The constructor builds the XAML tree, binds
 * a UserSettingsViewModel built from the menu item and titled Logout, and routes button clicks to
 * its ExecuteLogOutCommand.
 */
using Dorriro.MobApp.SYROLIX.Entities;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Pages.Misc
{
	public abstract class LogoutPageXaml : ModelBoundContentPage<UserSettingsViewModel> { }

	public partial class LogoutPage : LogoutPageXaml
	{
		#region LIFECYCLE METHODS

		public LogoutPage(NavigationMenuItem menuItem)
		{
			this.InitializeComponent();
			this.Init(menuItem);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// IsInitialized becomes true on the first appearance, and later appearances return
			// here.
			if (this.ViewModel.IsInitialized)
			{
				return;
			}
			this.ViewModel.IsInitialized = true;
		}

		#endregion

		#region PRIVATE METHODS

		void Init(NavigationMenuItem menuItem)
		{
			this.BindingContext = new UserSettingsViewModel(menuItem,this);
			this.ViewModel.Title = "Logout";

			LogoutButton.Clicked += async (sender, e) =>
			{
				await ViewModel.ExecuteLogOutCommand();
			};
		}

		#endregion
	}
}

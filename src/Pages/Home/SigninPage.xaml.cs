/*
 * Shows the sign-in screen. The constructor builds the XAML tree, binds a SigninViewModel titled
 * LOGIN, and routes button clicks to its ExecuteSignIn. Each time the page appears, it waits
 * Constants.AnimationSpeed milliseconds and then scales the sign-in button to full size.
 */
using System;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.ViewModels.Home;
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.Views;

namespace Dorriro.MobApp.SYROLIX.Pages.Home
{
	public abstract class SigninPageXaml : ModelBoundContentPage<SigninViewModel> { }

	public partial class SigninPage : SigninPageXaml
	{
		public SigninPage()
		{
			// InitializeComponent creates SignInButton, so it must run before Init subscribes to
			// its Clicked event.
			this.InitializeComponent();
			this.Init();
		}
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await Task.Delay(Constants.AnimationSpeed);
            await SignInButton.ScaleTo(1, (uint)Constants.AnimationSpeed, Easing.SinIn);
        }
        #region PRIVATE METHODS
  
        void Init()
        {
            BindingContext = new SigninViewModel(this){ Title = "LOGIN"};

            SignInButton.Clicked += async (sender, e) =>
            {
                await ViewModel.ExecuteSignIn();
            };
        }

        #endregion
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.ViewModels.Base;
using Xamarin.Forms;

using Dorriro.MobApp.SYROLIX.Pages;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.Views;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Home
{
	public class SigninViewModel : BaseViewModel
	{
		IAuthenticationService _AuthenticationService;

		/// <summary>
		///  Gets whether both email and password are set
		/// </summary>
		bool _IsValid;
		public bool IsValid
		{
			get { return _IsValid; }
			private set { SetProperty(ref _IsValid, value); }
		}

		/// <summary>
		/// Gets or sets the signin email
		/// </summary>
		string _Email;
		public string Email
		{
			get { return _Email; }
			set { SetProperty(ref _Email, value); }
		}

		/// <summary>
		/// Gets or sets the signin password
		/// </summary>
		string _Password;
		public string Password
		{
			get { return _Password; }
			set { SetProperty(ref _Password, value); }
		}

		public SigninViewModel(Page ownerPage) : base(ownerPage)
		{
			this.Init(ownerPage);
		}

		
		public async Task ExecuteSignIn()
		{
			// Nothing is sent unless both fields are set. IsSavePossible has already shown an
			// alert listing what is missing.
			if (await this.IsSavePossible())
			{
				// Any exception from the service is caught and shown as a failure alert, and the
				// page stays open.
				try
				{
					var msg = await this._AuthenticationService.SignDocumentManager(this.Email, this.Password);
					msg += " Thanks";
					await this.OwnerPage.DisplayAlert("Signin", msg, "OK");
					// The page is popped only after the user dismisses the success alert.
					await this.OwnerPage.Navigation.PopAsync(true);
				}
				catch (Exception ex)
				{
					await this.DisplaySignInFailureMessage(ex.Message);
				}
			}
		}


		#region OVERRIDEN METHODS

		/// <summary>
		/// Notifies the OnPropertyChanged event has fired, updates Validation on model
		/// </summary>
		/// <param name="propertyName"></param>
		public override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			// Skipping IsValid keeps UpdateIsValid, which sets IsValid, from being re-entered by
			// its own change notification.
			if (propertyName != "IsValid")
			{
				this.UpdateIsValid();
			}
		}

		#endregion

		#region PRIVATE METHODS

		/// <summary>
		/// Initializes this instance
		/// </summary>
		/// <param name="ownerPage"></param>
		void Init(Page ownerPage)
		{
			// The service is resolved once, when the view model is created.
			this._AuthenticationService = DependencyService.Get<IAuthenticationService>();
		}

		/// <summary>
		/// Updates the valid.
		/// </summary>
		void UpdateIsValid()
		{
			// Empty counts as missing, like null, but whitespace-only text counts as entered.
			this.IsValid = !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password);
		}

		/// <summary>
		/// Loads the demo credentials
		/// </summary>
		void LoadDemoCredentials()
		{
			this.Email = "demo.user@example.com";
			this.Password = "<demo-password>";
		}


		/// <summary>
		/// Determines if a save is possible
		/// </summary>
		/// <returns></returns>
		async Task<bool> IsSavePossible()
		{
			var missingFields = new List<string>();
			if (string.IsNullOrEmpty(this.Email))
            {
                missingFields.Add("Email is required.");
            }

			if (string.IsNullOrEmpty(this.Password))
			{
				missingFields.Add("Password is required.");
			}


			// One message per line, e.g. "Email is required." then "Password is required." when
			// both are empty.
			if (missingFields.Count > 0)
			{
				await OwnerPage.DisplayAlert(
					"Signin",
					string.Join(Environment.NewLine, missingFields),
					"OK");
			}

			return missingFields.Count == 0;
		}

		async Task DisplaySignInFailureMessage(string reason)
		{
			await OwnerPage.DisplayAlert(
				null,
				string.Concat("Signin was not successful", Environment.NewLine, reason),
				"OK");
		}

		#endregion
	}
}

/*
 * A view model for a change-password page. The constructor resolves the authentication service,
 * whose user ID keys both the load request and the cache. Loading fills the user image from the
 * loaded entity. Every property change except IsValid re-runs a silent check that drives IsValid.
 * Saving runs a stricter check that shows alerts, then posts the passwords as compact JSON under
 * the CHANGEPASSWORD action and reports the outcome.
 */
#region "Imports"

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

#endregion

namespace Dorriro.MobApp.SYROLIX.Entities
{
	public class ChangePasswordViewModel : ViewModels.Entities.EntityViewModel
	{
		#region "Constants & Data Members"

		/// <summary>
		/// Replace in RequestData fills both {UserId} placeholders with the same user ID.
		/// </summary>
		private const string REQUESTDATA = "EntityType:\"9011\", EntityID:\"{UserId}\", UserID:\"{UserId}\", ViewId:\"47521\"";

		private IAuthenticationService _AuthenticationService;

		private ImageSource _UserImage;
		private bool _IsValid;
		private string _OldPassword;
		private string _NewPassword;
		private string _ConfirmPassword;

		#endregion

		#region "Public Methods"

		/// <summary>
		/// Init has to run here, because RequestData and CacheKey read the service's UserID.
		/// </summary>
		public ChangePasswordViewModel(NavigationMenuItem menu, Page ownerPage) : base(menu, ownerPage) { Init(); }

		#endregion

		#region "Public Properties"

		public bool IsValid
		{
			get { return _IsValid; }

			private set { SetProperty(ref _IsValid, value); }
		}

		public ImageSource UserImage
		{
			get { return _UserImage; }
			set { SetProperty(ref _UserImage, value); }
		}

		public string NewPassword
		{
			get { return _NewPassword; }
			set { SetProperty(ref _NewPassword, value); }
		}

		public string ConfirmPassword
		{
			get { return _ConfirmPassword; }
			set { SetProperty(ref _ConfirmPassword, value); }
		}

		public string OldPassword
		{
			get { return _OldPassword; }
			set { SetProperty(ref _OldPassword, value); }
		}

		public override string RequestData
		{
			// Reads the service on every call, so the user ID is never stored here.
			get { return REQUESTDATA.Replace("{UserId}", _AuthenticationService.UserID.ToString()); }
		}

		public override CacheStrategy CacheMode
		{
			get { return CacheStrategy.InDatabase; }
		}

		public override string CacheKey
		{
			get { return "USERSETTINGS-" + _AuthenticationService.UserID.ToString(); }
		}

		public override string SaveRequestData
		{
			get
			{
				// Null fields are sent as empty strings. The UserId key carries the login email,
				// and VerificationCode is always empty.
				JObject request = new JObject
				{
					["OldPassword"] = OldPassword ?? string.Empty,
					["NewPassword"] = NewPassword ?? string.Empty,
					["UserId"] = _AuthenticationService.LoginEmail ?? string.Empty,
					["VerificationCode"] = string.Empty
				};

				return request.ToString(Newtonsoft.Json.Formatting.None);
			}
		}

		public override string SaveRequestAction
		{
			get { return "CHANGEPASSWORD"; }
		}

		public override async Task<JsonModel> ExecuteSaveEntityCommand()
		{
			JsonModel result;

			// If the check fails, the method returns null and the base save is never called.
			if (!await IsSavePossible()) return null;

			result = await base.ExecuteSaveEntityCommand();

			// A null result, or one without IsRequestSuccessful, counts as a failure.
			bool success = result?.Value<bool>(nameof(result.IsRequestSuccessful)) ?? false;

			if (success)
				await DisplaySuccessMessage("Password change was successfully.");
			else
				await DisplayErrorMessage("Failed to change password.", result?.Value<string>(nameof(result.Error)));

			return result;
		}

		public override async Task ExecuteLoadEntityCommand()
		{
			await base.ExecuteLoadEntityCommand();

			if (Entity != null)
			{
				string base64String = Entity.Value<string>("BgImage");

				if (!string.IsNullOrEmpty(base64String))
					UserImage = ImageSource.FromStream(() => { return new MemoryStream(Convert.FromBase64String(base64String)); });
				else
					UserImage = ImageSource.FromFile("profile.png");
			}
		}

		public override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			// Skipping IsValid stops UpdateIsValid from running again when it sets IsValid itself.
			if (propertyName != nameof(IsValid))
				UpdateIsValid();
		}

		#endregion

		#region "Utils"

		private void Init()
		{
			_AuthenticationService = DependencyService.Get<IAuthenticationService>();
		}

		private void UpdateIsValid()
		{
			// The earlier null checks short-circuit, so Equals never runs on a null NewPassword.
			// The comparison is case-sensitive.
			IsValid = !string.IsNullOrEmpty(OldPassword) &&
					  !string.IsNullOrEmpty(NewPassword) &&
					  !string.IsNullOrEmpty(ConfirmPassword) &&
					  NewPassword.Equals(ConfirmPassword);
		}

		private async Task<bool> IsSavePossible()
		{
			List<string> messages = new List<string>();

			if (string.IsNullOrEmpty(OldPassword))
				messages.Add("Old Password is required.");

			if (string.IsNullOrEmpty(NewPassword))
				messages.Add("New Password is required.");

			if (string.IsNullOrEmpty(ConfirmPassword))
				messages.Add("Confirm Password is required.");

			// string.Equals treats two nulls as equal, so empty fields only get "required"
			// messages. For example, New "abc" with Confirm empty gives both a required message
			// and a mismatch message.
			if (!string.Equals(NewPassword, ConfirmPassword))
				messages.Add("New Password and Confirm Password do not match.");

			// All failures are joined into a single alert, one per line.
			if (messages.Count > 0)
				await OwnerPage.DisplayAlert("Change Password", string.Join(Environment.NewLine, messages), "OK");

			return messages.Count == 0;
		}

		#endregion
	}
}

using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Dorriro.MobApp.SYROLIX;
using Dorriro.MobApp.SYROLIX.Droid;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Pages.Home;
using Dorriro.MobApp.SYROLIX.Pages.Misc;
using Dorriro.MobApp.SYROLIX.Services;
using Xamarin.Forms;
using Xunit;
using static Dorriro.Tests.Phone;

namespace Dorriro.Tests
{
    public class AccountTests
    {
        const string Demo = "demo.user@example.com";

        /// <summary>
        /// Returns null unless the screen's top page is a NavigationPage whose current page is an
        /// AuthenticationPage, so Wait can be given it directly.
        /// </summary>
        static AuthenticationPage AuthenticationShown()
        {
            return (Xamarin.Forms.Platform.Android.Screen.CurrentPage as NavigationPage)?.CurrentPage as AuthenticationPage;
        }

        [Fact]
        public void LaunchWithNothingStoredShowsSignInAndRegisterTabs()
        {
            Wipe();
            Start();

            var tabs = Wait(AuthenticationShown);
            Assert.Equal(new[] { "LOGIN", "REGISTER" }, tabs.Children.Select(c => c.Title));
            Assert.IsType<SigninPage>(Shown);
        }

        [Fact]
        public void SignInKeepsTheUserSignedInAcrossARestart()
        {
            StartSignedIn();

            // Takes the newest alert titled Signin, because Alerts can hold earlier alerts of
            // other kinds.
            Assert.EndsWith(" Thanks", Alerts.Last(a => a.Title == "Signin").Message);
            Assert.Equal("Home", Shown.Title);

            // Starting again with the sign-in still stored must reach RootPageMaster rather than
            // the sign-in tabs.
            Start();
            Assert.IsType<RootPageMaster>(Wait(() => Xamarin.Forms.Platform.Android.Screen.Application.MainPage as RootPageMaster));
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndEmptyFields()
        {
            Wipe();
            Start();
            var signin = Wait(() => Shown as SigninPage);
            var button = Named<Button>(signin, "SignInButton");

            // Only the email is filled, so the app names the missing password. The wrong password
            // on the second click gets the portal's Login failure text.
            Entries(signin)[0].Text = Demo;
            Assert.Equal("Password is required.", AlertAfter(button.SendClicked));

            Entries(signin)[1].Text = "wrong";
            Assert.Equal("Signin was not successful" + Environment.NewLine + "Email or password is wrong.", AlertAfter(button.SendClicked));
            // A failed sign-in leaves the same SigninPage on screen.
            Assert.Same(signin, Shown);
        }

        [Fact]
        public void RegisterCreatesAUserWhoCanThenSignIn()
        {
            Wipe();
            Start();
            var tabs = Wait(AuthenticationShown);
            // The register form is the second tab, and the test makes it current before filling
            // it.
            var register = (RegisterPage)tabs.Children[1];
            tabs.CurrentPage = register;
            // A fresh Guid keeps the address distinct from any user registered in an earlier run,
            // which the portal's CreateUser would refuse.
            var email = "new." + Guid.NewGuid().ToString("N") + "@example.com";

            Named<Entry>(register, "FirstNameValueLabel").Text = "Kamau";
            Named<Entry>(register, "LastNameValueLabel").Text = "Otieno";
            Named<Entry>(register, "EmailValueLabel").Text = email;
            Named<Entry>(register, "PhoneNumberValueLabel").Text = "5550111";
            Named<Entry>(register, "PasswordValueLabel").Text = "pass1";
            Pick(Named<Picker>(register, "CountryValueLabel"), "Kenya");
            Pick(Named<Picker>(register, "LanguageValueLabel"), "Swahili");
            Named<Button>(register, "RegisterButton").SendClicked();

            // After registering, the app shows a new AuthenticationPage, so the wait ends only
            // when that page differs from tabs and its shown page is the sign-in page.
            Wait(() => AuthenticationShown() is AuthenticationPage shown && shown != tabs ? Shown as SigninPage : null);
            StartSignedIn(email, "pass1");
            Assert.Equal("Home", Shown.Title);
        }

        [Fact]
        public void RegisterListsMissingFieldsAndRefusesATakenEmail()
        {
            Wipe();
            Start();
            var register = (RegisterPage)Wait(AuthenticationShown).Children[1];
            var email = Named<Entry>(register, "EmailValueLabel");

            // With every field empty, the alert text splits into 7 lines.
            Assert.Equal(7, AlertAfter(Named<Button>(register, "RegisterButton").SendClicked).Split(Environment.NewLine).Length);

            // The entry turns red while the address is incomplete and loses the red once it is a
            // full address.
            email.Text = "demo.user@";
            Assert.Equal(Color.Red, email.TextColor);
            email.Text = Demo;
            Assert.NotEqual(Color.Red, email.TextColor);
            Named<Entry>(register, "FirstNameValueLabel").Text = "Demo";
            Named<Entry>(register, "LastNameValueLabel").Text = "Again";
            Named<Entry>(register, "PhoneNumberValueLabel").Text = "5550111";
            Named<Entry>(register, "PasswordValueLabel").Text = "pass1";
            Pick(Named<Picker>(register, "CountryValueLabel"), "India");
            Pick(Named<Picker>(register, "LanguageValueLabel"), "Hindi");

            // Every field is valid here, so only the portal's check on an existing email fails.
            Assert.Equal("Registration was not successful" + Environment.NewLine + "Email already registered.", AlertAfter(Named<Button>(register, "RegisterButton").SendClicked));
        }

        [Fact]
        public void UserSettingsSaveTheProfileAndShowItOnTheNextLoad()
        {
            StartSignedIn(NewUser(), "secret1");
            var settings = (UserSettingsPage)OpenMenuItem("User Settings");
            var country = Named<Picker>(settings, "CountryValueLabel");
            // Wait is used because the pickers get their values only after the profile loads.
            Assert.Equal("India", Wait(() => country.SelectedItem as string));
            Assert.Equal("English", Wait(() => Named<Picker>(settings, "LanguageValueLabel").SelectedItem as string));

            Entries(settings)[0].Text = "Ravi";
            Pick(country, "Nepal");
            Assert.Equal("Profile was saved successfully.", AlertAfter(Named<Button>(settings, "SubmitButton").SendClicked));

            // Popping and reopening makes the values come from a fresh profile load, not from the
            // page that was edited.
            settings.Navigation.PopAsync();
            settings = (UserSettingsPage)OpenMenuItem("User Settings");
            Assert.Equal("Nepal", Wait(() => Named<Picker>(settings, "CountryValueLabel").SelectedItem as string));
            Assert.Equal("English", Wait(() => Named<Picker>(settings, "LanguageValueLabel").SelectedItem as string));
            Assert.Equal("Ravi", Entries(settings)[0].Text);

            // The second entry is the last name: clearing it gives the required-field message.
            Entries(settings)[1].Text = "";
            Assert.Equal("Last Name is required.", AlertAfter(Named<Button>(settings, "SubmitButton").SendClicked));
        }

        [Fact]
        public void PickingAPictureShowsItOnUserSettingsAndACancelOrAMissingPictureChangesNothing()
        {
            StartSignedIn(NewUser(), "secret1");
            var settings = (UserSettingsPage)OpenMenuItem("User Settings");
            var picture = Named<Image>(settings, "UserImageView");
            // This is the image source once the profile has loaded; a cancelled or failed pick
            // must leave this same object.
            var shown = Wait(() => Named<Picker>(settings, "CountryValueLabel").SelectedItem != null ? picture.Source : null);
            var file = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            Tap(picture);
            // This answers the picker that the tap opened; Canceled must change nothing.
            MainActivity.DefaultActivity.FinishActivityForResult(Result.Canceled, null);
            Assert.Same(shown, picture.Source);

            Tap(picture);
            // An image URI that ContentResolver was never given stands for a picture that cannot
            // be read.
            var gone = Android.Net.Uri.Parse("content://com.android.providers.media.documents/document/image:404");
            MainActivity.DefaultActivity.FinishActivityForResult(Result.Ok, new Intent(null) { Data = gone });
            Assert.Same(shown, picture.Source);

            Tap(picture);
            // AddImage gives a URI for the temporary file, and a successful pick shows that file
            // as a FileImageSource.
            var pick = MainActivity.DefaultActivity.ContentResolver.AddImage(file);
            MainActivity.DefaultActivity.FinishActivityForResult(Result.Ok, new Intent(null) { Data = pick });
            Assert.Equal(file, ((FileImageSource)picture.Source).File);
        }

        [Fact]
        public void ChangePasswordChecksTheOldPasswordAndSetsTheNewOne()
        {
            var email = NewUser();
            StartSignedIn(email, "secret1");
            var page = (ChangePasswordPage)OpenMenuItem("Change Password");
            var entries = Entries(page);
            var submit = Named<Button>(page, "SubmitButton");

            entries[0].Text = "secret1";
            entries[1].Text = "secret2";
            entries[2].Text = "secret3";
            // The confirmation differs from the new password, so the app refuses the change with
            // its own message.
            Assert.Equal("New Password and Confirm Password do not match.", AlertAfter(submit.SendClicked));

            // Confirmation and new password now match, so the wrong old password reaches the
            // portal's ChangePassword check.
            entries[0].Text = "wrong";
            entries[2].Text = "secret2";
            Assert.Equal("Failed to change password." + Environment.NewLine + "Old password is wrong.", AlertAfter(submit.SendClicked));

            entries[0].Text = "secret1";
            Assert.Equal("Password change was successfully.", AlertAfter(submit.SendClicked));
            // Signing in with secret2 shows that the new password was stored.
            StartSignedIn(email, "secret2");
        }

        [Fact]
        public void LogoutEmptiesTheLocalDatabaseAndShowsTheSignIn()
        {
            StartSignedIn();
            var database = new GlobalObritiaDatabase();
            // The MYORDERS-1 cache key shows that the signed-in load has finished before logout
            // runs.
            Wait(() => database.GetCacheKeys().Contains("MYORDERS-1"));
            var logout = OpenMenuItem("Logout");
            Named<Button>(logout, "LogoutButton").SendClicked();

            Assert.IsType<SigninPage>(Wait(() => Shown as SigninPage));
            // Logout must clear both the stored AuthenticationModel rows and the orders cache key.
            Assert.Equal(0, database.GetRowCount<AuthenticationModel>());
            Assert.DoesNotContain("MYORDERS-1", database.GetCacheKeys());

            // With nothing stored, a restart shows the sign-in page again.
            Start();
            Assert.IsType<SigninPage>(Wait(() => Shown as SigninPage));
        }
    }
}

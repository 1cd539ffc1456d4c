/*
 * A view model for a registration page that fills a UserDetailModel, loads country and language
 * lists from the data service, turns picked names into ID strings, keeps a validity flag current
 * and submits through an authentication service. The constructor starts Init, which resolves the
 * service and creates an empty UserDetail. It then loads countries and, after that, languages;
 * because Init is async void, the constructor returns before either list arrives. Choosing a
 * CountryName or LanguageName writes the matching ID into UserDetail. The register command checks
 * the required fields again, showing alerts, then calls Register and pops the page on success.
 */
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Home
{
    public class RegisterViewModel : BaseViewModel
    {
        #region Members

        IAuthenticationService _AuthenticationService;
        Command _RegisterCommand;

        /// <summary>
        /// Holds the result of UpdateIsValid's rule; only the private setter writes it.
        /// </summary>
        bool _IsValid;

        UserDetailModel _UserDetail;

        string _CountryName;
        /// <summary>
        /// Full records from the data service, read by the Name and ID keys; the matching string
        /// list holds only the names, sorted, for display.
        /// </summary>
        ObservableCollection<JsonModel> _CountryList;
        ObservableCollection<string> _CountryNameList;

        string _LanguageName;
        ObservableCollection<JsonModel> _LanguageList;
        ObservableCollection<string> _LanguageNameList;

        #endregion

        #region Constructors

        public RegisterViewModel(Page ownerPage) : base(ownerPage)
        {
            // Not awaited, since Init is async void, so the lists and the service may still be
            // loading when the page first binds.
            Init(ownerPage);
        }

        #endregion

        #region Properties

        public bool IsValid
        {
            get
            {
                return this._IsValid;
            }
            private set
            {
                SetProperty(ref this._IsValid, value, nameof(IsValid));
            }
        }

        public string CountryName
        {
            get
            {
                return this._CountryName;
            }
            set
            {
                // Passes OnCountryNameChanged so that the picked name is translated into
                // UserDetail.Country.
                SetProperty(ref this._CountryName, value, nameof(CountryName), OnCountryNameChanged);
                
            }
        }
        public ObservableCollection<JsonModel> CountryList
        {
            get
            {
                return this._CountryList;
            }
            set
            {
                SetProperty(ref this._CountryList, value, nameof(CountryList));
            }
        }
        public ObservableCollection<string> CountryNameList
        {
            get
            {
                return this._CountryNameList;
            }
            set
            {
                SetProperty(ref this._CountryNameList, value, nameof(CountryNameList));
            }
        }

        public string LanguageName
        {
            get
            {
                return this._LanguageName;
            }
            set
            {
                SetProperty(ref this._LanguageName, value, nameof(LanguageName), OnLanguageNameChanged);
            }
        }
        public ObservableCollection<JsonModel> LanguageList
        {
            get
            {
                return this._LanguageList;
            }
            set
            {
                SetProperty(ref this._LanguageList, value, nameof(LanguageList));
            }
        }
        public ObservableCollection<string> LanguageNameList
        {
            get
            {
                return this._LanguageNameList;
            }
            set
            {
                SetProperty(ref this._LanguageNameList, value, nameof(LanguageNameList));
            }
        }

        public UserDetailModel UserDetail
        {
            get
            {
                return this._UserDetail;
            }
            set
            {
                SetProperty(ref this._UserDetail, value, nameof(UserDetail));
            }
        }

        public Command RegisterCommand
        {
            get
            {
                // Created once on first read and then reused; the async lambda does not make
                // Execute wait, and ExecuteRegisterCommand handles its own exceptions.
                return this._RegisterCommand ?? (this._RegisterCommand = new Command(async () => await ExecuteRegisterCommand()));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validation must pass before any network call; a false result from Register is reported
        /// as a duplicate email, and true closes the page.
        /// </summary>
        public async Task ExecuteRegisterCommand()
        {
            try
            {
                var validationResult = await IsSavePossible();
                if (!validationResult)
                    return;

                var responseValue = await this._AuthenticationService.Register(UserDetail);
                if (!responseValue)
                    await DisplayRegisterFailureMessage("Email already registered.");
                else
                    await this.OwnerPage.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await DisplayErrorMessage(ex);
            }
        }

        /// <summary>
        /// Recomputes IsValid on each text edit, which covers changes to UserDetail's own fields
        /// that this class's setters never see.
        /// </summary>
        public void OnTextChanged(object sender, EventArgs e)
        {
            UpdateIsValid();
        }

        public override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Setting IsValid raises OnPropertyChanged for IsValid itself; without this check that
            // call would run UpdateIsValid again.
            if (propertyName != nameof(IsValid))
            {
                UpdateIsValid();
            }
        }
        
        async void Init(Page ownerPage)
        {
            this._AuthenticationService = DependencyService.Get<IAuthenticationService>();

            this.UserDetail = new UserDetailModel();
            
            // The loads run one after the other, so a slow country request also delays the
            // language list.
            await LoadCountryList();
            await LoadLanguageList();
        }

        async Task LoadCountryList()
        {
            try
            {
                // Results are cached in the database under the given key; RequestData is passed
                // through as a fixed fragment.
                var data = await this.DataService.EntityListAsync(new EntityListRequest
                {
                    RequestData = "\"EntityType\":\"155\", \"Viewid\":\"1000246\"",
                    DataCache = CacheStrategy.InDatabase,
                    CacheKey = "COUNTRIES"
                });

                this.CountryList = new ObservableCollection<JsonModel>(data);
                // Only the name list is sorted; CountryList keeps the service's order, so lookups
                // go by name, never by index.
                this.CountryNameList = new ObservableCollection<string>(this.CountryList.Select(o => o.Value<string>("Name")).OrderBy(n => n));
            }
            catch (Exception ex)
            {
                // On failure the user sees an error alert and both country collections keep their
                // previous values, which are null on the first load.
                ex.Data["DebugInfo"] = "Error while parsing card json";
                await DisplayErrorMessage(ex);
            }
        }

        void OnCountryNameChanged()
        {
            if (UserDetail != null)
            {
                // Takes the ID of the first record whose Name equals the picked name. If no record
                // matches, FirstOrDefault gives 0 and Country becomes "0", which still passes the
                // non-empty checks.
                UserDetail.Country = this.CountryList.Where(c => c.Value<string>("Name") == this._CountryName).Select(c => c.Value<long>("ID")).FirstOrDefault().ToString();
            }
        }


        async Task LoadLanguageList()
        {
            try
            {
                var data = await this.DataService.EntityListAsync(new EntityListRequest
                {
                    RequestData = "\"EntityType\":\"35\", \"Viewid\":\"3492\"",
                    DataCache = CacheStrategy.InDatabase,
                    CacheKey = "LANGUAGES"
                });

                this.LanguageList = new ObservableCollection<JsonModel>(data);
                // Same pattern as the country list: records in service order, names sorted
                // separately.
                this.LanguageNameList = new ObservableCollection<string>(this.LanguageList.Select(o => o.Value<string>("Name")).OrderBy(n => n));
            }
            catch (Exception ex)
            {
                ex.Data["DebugInfo"] = "Error while parsing card json";
                await DisplayErrorMessage(ex);
            }
        }

        void OnLanguageNameChanged()
        {
            if (UserDetail != null)
            {
                // Same lookup as for country; with duplicate names, the first record's ID wins.
                UserDetail.Language = this.LanguageList.Where(c => c.Value<string>("Name") == this._LanguageName).Select(c => c.Value<long>("ID")).FirstOrDefault().ToString();
            }
        }

        void UpdateIsValid()
        {
            // Requires the same seven fields that IsSavePossible checks, but shows no messages, so
            // it can run on every change.
            IsValid = UserDetail != null && !String.IsNullOrEmpty(UserDetail.FirstName) && !String.IsNullOrEmpty(UserDetail.LastName)
                && !String.IsNullOrEmpty(UserDetail.EmailId) && !String.IsNullOrEmpty(UserDetail.MobileNo) && !String.IsNullOrEmpty(UserDetail.Password)
                && !String.IsNullOrEmpty(UserDetail.Country) && !String.IsNullOrEmpty(this.UserDetail.Language);
        }

        /// <summary>
        /// Collects every missing field before alerting, so one dialog lists them all; for example,
        /// an empty FirstName and Password produce two lines joined by newlines.
        /// </summary>
        async Task<bool> IsSavePossible()
        {
            var errors = new List<string>();

            if (string.IsNullOrEmpty(UserDetail.FirstName))
            {
                errors.Add("First Name is required.");
            }
            if (string.IsNullOrEmpty(UserDetail.LastName))
            {
                errors.Add("Last Name is required.");
            }
            if (string.IsNullOrEmpty(UserDetail.EmailId))
            {
                errors.Add("Email is required.");
            }
            if (string.IsNullOrEmpty(UserDetail.MobileNo))
            {
                errors.Add("Mobile No is required.");
            }
            if (string.IsNullOrEmpty(UserDetail.Password))
            {
                errors.Add("Password is required.");
            }
            if (string.IsNullOrEmpty(UserDetail.Country))
            {
                errors.Add("Country is required.");
            }
            if (string.IsNullOrEmpty(UserDetail.Language))
            {
                errors.Add("Language is required.");
            }

            if (errors.Count > 0)
            {
                await this.OwnerPage.DisplayAlert("Register", string.Join(Environment.NewLine, errors), "OK");
            }

            // Returns true only when no message was added, and in that case no alert is shown.
            return (errors.Count == 0);
        }

        async  Task DisplayRegisterFailureMessage(string reason)
        {
            // The alert has no title; the reason appears on its own line below the fixed sentence.
            await this.OwnerPage.DisplayAlert(null, "Registration was not successful" + Environment.NewLine + reason, "OK");
        }
        #endregion
    }
}

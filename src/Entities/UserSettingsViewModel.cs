/*
 * Backs a user profile settings page. Construction resolves the authentication and picture
 * services and starts loading the country and language lists on the main thread. Loading the
 * profile waits for those lists so stored IDs can be shown as names. Picking a name, or a picture,
 * writes the matching ID or Base64 image back into Entity. IsValid is refreshed on every change,
 * and saving validates the same five fields, posts them as JSON built from a template, and drops
 * the cached profile if the save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Entities
{
    public partial class UserSettingsViewModel : Dorriro.MobApp.SYROLIX.ViewModels.Entities.EntityViewModel
    {


        #region [---CONSTANTS---]
        /// <summary>
        /// Query template for loading the profile; both {UserId} placeholders are filled with the
        /// same value.
        /// </summary>
        private const string REQUESTDATA = "EntityType:\"9011\", EntityID:\"{UserId}\", UserID:\"{UserId}\", ViewId:\"47521\"";
        /// <summary>
        /// Save body template; each placeholder is replaced with a JSON-escaped value, so it must
        /// stay inside the quotes around it.
        /// </summary>
        private const string SAVE_REQUEST_DATA = "{\"FirstName\":\"{FirstName}\", \"LastName\":\"{LastName}\", \"MobileNo\":\"{MobileNo}\", \"Attachment\":\"{Attachment}\", \"EntityID\":\"{EntityID}\", \"AuthenticationToken\":\"{AuthenticationToken}\",\"EntityType\":\"9011\",\"CountryID\":\"{CountryID}\",\"LocalizationId\":\"{LocalizationId}\"}";
        #endregion
        #region [---PRIVATE FIELDS---]
        private IAuthenticationService _AuthenticationService;
        private IPictureSelector _PictureSelector;

        private Command _LogOutCommand;

        private bool _IsValid;

        private string _CountryName;
        private ObservableCollection<JsonModel> _CountryList;
        private ObservableCollection<string> _CountryNameList;

        private string _LanguageName;
        private ObservableCollection<JsonModel> _LanguageList;
        private ObservableCollection<string> _LanguageNameList;

        private ImageSource _UserImage;
        /// <summary>
        /// Set once in Init and awaited by every ExecuteLoadEntityCommand call, so a reload after
        /// the lists have loaded continues at once.
        /// </summary>
        private Task dataSourceTask;
        #endregion
        #region [---CONSTRUCTOR---]
        public UserSettingsViewModel(NavigationMenuItem menu, Page ownerPage) : base(menu, ownerPage)
        {
            Init();
        }
        #endregion
        #region [---PUBLIC PROPERTIES---]
        public bool IsValid { get { return _IsValid; } private set { SetProperty(ref _IsValid, value); } }

        /// <summary>
        /// String.Replace swaps every match, so user ID 42 gives EntityID:"42", UserID:"42".
        /// </summary>
        public override string RequestData { get { return REQUESTDATA.Replace("{UserId}", _AuthenticationService.UserID.ToString()); } }

        /// <summary>
        /// Entity keys map to different JSON names: BgImage becomes Attachment, Country becomes
        /// CountryID and Language becomes LocalizationId. A null entity value is sent as an empty
        /// string.
        /// </summary>
        public override string SaveRequestData { get { return SAVE_REQUEST_DATA.Replace("{FirstName}", JsonStringContent(Entity.Value<string>("FirstName"))).Replace("{LastName}", JsonStringContent(Entity.Value<string>("LastName"))).Replace("{MobileNo}", JsonStringContent(Entity.Value<string>("MobileNo"))).Replace("{Attachment}", JsonStringContent(Entity.Value<string>("BgImage"))).Replace("{EntityID}", JsonStringContent(_AuthenticationService.UserID.ToString())).Replace("{AuthenticationToken}", JsonStringContent(_AuthenticationService.AuthenticationToken)).Replace("{CountryID}", JsonStringContent(Entity.Value<string>("Country"))).Replace("{LocalizationId}", JsonStringContent(Entity.Value<string>("Language"))); } }

        public override CacheStrategy CacheMode { get { return CacheStrategy.InDatabase; } }

        /// <summary>
        /// The key is per user, so two accounts on one device keep separate cached profiles.
        /// </summary>
        public override string CacheKey { get { return "USERSETTINGS-" + _AuthenticationService.UserID.ToString(); } }


        public ImageSource UserImage
        {
            get
            {
                return _UserImage;
            }
            set
            {
                // A change triggers OnUserImageChnaged, which stores the picture in Entity as
                // Base64.
                SetProperty(ref _UserImage, value, onChanged: OnUserImageChnaged);
            }
        }

        public string CountryName
        {
            get { return _CountryName; }
            set { SetProperty(ref _CountryName, value, onChanged: OnCountryNameChanged); }
        }

        public ObservableCollection<JsonModel> CountryList { get { return _CountryList; } set { SetProperty(ref _CountryList, value); } }

        public ObservableCollection<string> CountryNameList { get { return _CountryNameList; } set { SetProperty(ref _CountryNameList, value); } }

        public string LanguageName
        {
            get { return _LanguageName; }
            set { SetProperty(ref _LanguageName, value, onChanged: OnLanguageNameChanged); }
        }

        public ObservableCollection<JsonModel> LanguageList { get { return _LanguageList; } set { SetProperty(ref _LanguageList, value); } }

        public ObservableCollection<string> LanguageNameList { get { return _LanguageNameList; } set { SetProperty(ref _LanguageNameList, value); } }


        public Command LogOutCommand
        {
            get
            {

                // The command is created on first access and reused after that.
                return _LogOutCommand ??
                (_LogOutCommand = new Command(async () => await ExecuteLogOutCommand()));

            }
        }
        #endregion
        #region [---PUBLIC METHODS---]
        public async override Task ExecuteLoadEntityCommand()
        {
            // The base load runs first; PopulateEntityDetails returns early if Entity is still
            // null afterwards.
            await base.ExecuteLoadEntityCommand();
            // Waits for the country and language lists, since PopulateEntityDetails needs them to
            // turn stored IDs into names. Both loaders catch their own errors, so this task does
            // not fault from them. The details are set on the main thread, as the page binds them.
            await dataSourceTask.ContinueWith(T => Device.InvokeOnMainThreadAsync(PopulateEntityDetails)).Unwrap();
        }



        /// <summary>
        /// Returns null when validation fails, so callers cannot tell a blocked save from a null
        /// base result.
        /// </summary>
        public async override Task<JsonModel> ExecuteSaveEntityCommand()
        {
            JsonModel result = null;
            if (await IsSavePossible())
            {
                result = await base.ExecuteSaveEntityCommand();
                var isSuccess = result == null ? (bool?)null : result.Value<bool>("IsRequestSuccessful");
                // A null result counts as failure.
                bool rSuccess = isSuccess == null ? false : (bool)isSuccess;
                if (rSuccess)
                {
                    await DisplaySuccessMessage("Profile was saved successfully.");
                }
                else
                {
                    await DisplayErrorMessage("Profile update was not successful.", result == null ? null : result.Value<string>("Error"));
                }
                if (rSuccess)
                {
                    // Runs only after a successful save, dropping the copy cached under CacheKey.
                    DataService.RemoveFromCache(CacheKey);
                }
            }
            return result;
        }

        public void PerformSelectPicture()
        {
            if (_PictureSelector == null)
                return;
            _PictureSelector.SelectPicture();
        }
        public override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Setting IsValid would reach this override again; skipping that name stops validation
            // from calling itself in a loop.
            if (propertyName != "IsValid")
                UpdateIsValid();
        }

        #endregion
        #region [---PRIVATE METHODS---]

        /// <summary>
        /// Escapes a value for use inside an existing JSON string. For example, He said "hi"
        /// becomes "He said \"hi\"" through JsonConvert.ToString, and stripping the outer quotes
        /// leaves He said \"hi\".
        /// </summary>
        private static string JsonStringContent(string value)
        {
            if (value == null)
                return string.Empty;
            var quoted = JsonConvert.ToString(value);
            return quoted.Substring(1, quoted.Length - 2);
        }

        private void Init()
        {
            _AuthenticationService = DependencyService.Get<IAuthenticationService>();
            _PictureSelector = DependencyService.Get<IPictureSelector>();
            if (_PictureSelector != null)
            {
                // An empty or null path, such as from a cancelled pick, leaves the current image
                // unchanged.
                _PictureSelector.OnPictureSelected += (filepath) => {
                    if(!string.IsNullOrEmpty(filepath))
                        UserImage = ImageSource.FromFile(filepath);
                };
            }
            // The lists load on the main thread, as the page binds them; dataSourceTask finishes
            // only after both lists have loaded, countries first.
            dataSourceTask = Device.InvokeOnMainThreadAsync(async () => {
                await LoadCountryList();
                await LoadLanguageList();
            });
        }


        /// <summary>
        /// Sorted names feed the picker, while CountryList keeps the records with IDs. On failure
        /// the error is shown and both lists keep their earlier values, which are null on first
        /// load, so PopulateEntityDetails then skips the name mapping.
        /// </summary>
        private async Task LoadCountryList()
        {
            try
            {
                var countries = await DataService.EntityListAsync(new EntityListRequest { RequestData = "\"EntityType\":\"155\", \"Viewid\":\"1000246\"", DataCache = CacheStrategy.InDatabase, CacheKey = "COUNTRIES" });
                CountryList = new ObservableCollection<JsonModel>(countries);
                CountryNameList = new ObservableCollection<string>(CountryList.Select(o => o.Value<string>("Name")).OrderBy(n => n)); ;
            }
            catch (Exception ex)
            {
                ex.Data["DebugInfo"] = "Error while parsing card json";
                await DisplayErrorMessage(ex);
            }
        }

        /// <summary>
        /// Same pattern as LoadCountryList, for languages under the LANGUAGES cache key.
        /// </summary>
        private async Task LoadLanguageList()
        {
            try
            {
                var languages = await DataService.EntityListAsync(new EntityListRequest { RequestData = "\"EntityType\":\"35\", \"Viewid\":\"3492\"", DataCache = CacheStrategy.InDatabase, CacheKey = "LANGUAGES" });
                LanguageList = new ObservableCollection<JsonModel>(languages);
                LanguageNameList = new ObservableCollection<string>(LanguageList.Select(o => o.Value<string>("Name")).OrderBy(n => n)); ;
            }
            catch (Exception ex)
            {
                ex.Data["DebugInfo"] = "Error while parsing card json";
                await DisplayErrorMessage(ex);
            }
        }


        private void OnUserImageChnaged()
        {
            if (Entity != null)
            {
                // The FileImageSource cast, then its implicit string conversion, gives the file
                // path. This works only for images set through the picker, because
                // PopulateEntityDetails writes _UserImage directly and never reaches this handler.
                Entity["BgImage"] = Convert.ToBase64String(File.ReadAllBytes((FileImageSource)UserImage));
            }
        }

        private void OnCountryNameChanged()
        {
            if (Entity != null)
            {
                // FirstOrDefault on a long gives 0 when no country matches, so an unknown name
                // stores "0". That value is not empty and passes validation.
                Entity["Country"] = CountryList.Where(c => c.Value<string>("Name") == _CountryName).Select(c => c.Value<long>("ID")).FirstOrDefault().ToString();
            }
        }

        private void OnLanguageNameChanged()
        {
            if (Entity != null)
            {
                // Mirrors OnCountryNameChanged; an unmatched language name stores "0".
                Entity["Language"] = LanguageList.Where(c => c.Value<string>("Name") == _LanguageName).Select(c => c.Value<long>("ID")).FirstOrDefault().ToString();
            }
        }



        /// <summary>
        /// Runs on the main thread after both lists have loaded. It sets the picture and maps the
        /// stored IDs to display names.
        /// </summary>
        private void PopulateEntityDetails()
        {
            if (Entity == null)
                return;
            var base64String = Entity.Value<string>("BgImage");
            if (!string.IsNullOrEmpty(base64String))
            {
                // The backing field is set, not the property, so the stored Base64 is not read
                // back and re-encoded; the change is raised by hand below.
                _UserImage = ImageSource.FromStream(() =>
                {
                    return new MemoryStream(Convert.FromBase64String(base64String));
                });
            }
            else
            {
                // With no stored picture, the bundled default image is shown.
                _UserImage = ImageSource.FromFile("profile.png");
            }
            OnPropertyChanged("UserImage");
            if (Entity != null && CountryList != null && LanguageList != null)
            {
                // The ID is read from CountryId, but setting CountryName fires
                // OnCountryNameChanged, which writes the resolved ID into Country. With no match,
                // the name becomes null.
                CountryName = CountryList.Where(c => c.Value<string>("ID") == Entity.Value<string>("CountryId")).Select(c => c.Value<string>("Name")).FirstOrDefault();
                LanguageName = LanguageList.Where(c => c.Value<string>("ID") == Entity.Value<string>("LocalizationId")).Select(c => c.Value<string>("Name")).FirstOrDefault();
                // Edits made directly on Entity then refresh IsValid too.
                Entity.PropertyChanged += (sender, e) =>
                {
                    UpdateIsValid();
                };
            }
        }


        private void UpdateIsValid()
        {
            // True only when Entity exists and all five required fields are non-empty;
            // IsSavePossible checks the same fields.
            IsValid = Entity != null && !string.IsNullOrEmpty(Entity.Value<string>("FirstName")) && !string.IsNullOrEmpty(Entity.Value<string>("LastName")) && !string.IsNullOrEmpty(Entity.Value<string>("MobileNo")) && !string.IsNullOrEmpty(Entity.Value<string>("Country")) && !string.IsNullOrEmpty(Entity.Value<string>("Language"));
        }

        private async Task<bool> IsSavePossible()
        {
            if (Entity == null)
                return false;
            // Collects one message per missing field; missing first and last names give a two-line
            // alert.
            var rList = new List<string>();
            if (string.IsNullOrEmpty(Entity.Value<string>("FirstName")))
            {
                rList.Add("First Name is required.");
            }
            if (string.IsNullOrEmpty(Entity.Value<string>("LastName")))
            {
                rList.Add("Last Name is required.");
            }
            if (string.IsNullOrEmpty(Entity.Value<string>("MobileNo")))
            {
                rList.Add("Mobile No is required.");
            }
            if (string.IsNullOrEmpty(Entity.Value<string>("Country")))
            {
                rList.Add("Country is required.");
            }
            if (string.IsNullOrEmpty(Entity.Value<string>("Language")))
            {
                rList.Add("Language is required.");
            }
            if (rList.Count > 0)
            {
                await OwnerPage.DisplayAlert("Profile", String.Join(Environment.NewLine, rList), "OK");
            }
            // The save goes ahead only when no message was added.
            return rList.Count == 0;
        }
        #endregion
    }
}

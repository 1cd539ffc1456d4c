/*
 * View model for the side menu. It loads model records through the base list load, using a request
 * filtered by the signed-in user's country, then groups them by their ModelType field into
 * SideMenuGroup lists of SideMenuItem. Both the normal and the refresh commands run the base load
 * first and then rebuild Menus from Entities. A grouping error is tagged and shown as an alert.
 * SideMenuGroup also picks an icon from its model type, and each SideMenuItem carries the id and
 * name that the menu page passes on when it is tapped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Home
{
    public class MenuViewModel : EntityListViewModel
    {
        /// <summary>
        /// {CountryID} is replaced with the authentication service's country ID when RequestData is
        /// read.
        /// </summary>
        private const string REQUESTDATA = "EntityType : \"212\", ViewId : \"1000160\",\"Filterstring\":\"Country ={CountryID}\"";

        IAuthenticationService _AuthenticationService;

        public MenuViewModel(Page ownerPage) : base(ownerPage)
        {
            Init();
        }


        public override string RequestData
        {
            get
            {
                return REQUESTDATA.Replace("{CountryID}", _AuthenticationService.CountryID.ToString());
            }
        }

        public override CacheStrategy CacheMode
        {
            get
            {
                return CacheStrategy.InDatabase;
            }
        }

        public override string CacheKey
        {
            get
            {
                return "ITEMMENU";
            }
        }

        ObservableCollection<SideMenuGroup> _Menus;
        public ObservableCollection<SideMenuGroup> Menus
        {
            get
            {
                return _Menus;
            }
            set
            {
                SetProperty(ref _Menus, value);
            }
        }

        public override async Task ExecuteLoadEntitiesCommand()
        {
            await base.ExecuteLoadEntitiesCommand();

            // The try covers only the grouping; the base load runs before it.
            try
            {
                if (Entities != null)
                {
                    // Example: records typed A, B, A give two groups, A with two items and B with
                    // one.
                    Menus = new ObservableCollection<SideMenuGroup>(Entities.Select(m => m.Value<string>("ModelType")).Distinct().Select(s => GenerateMenuGroup(s)).ToList());
                }
            }
            catch (Exception error)
            {
                // The tag is added to the exception's Data before it is shown, to mark the step
                // where it failed.
                error.Data["DebugInfo"] = "Error while parsing menu json";
                await DisplayErrorMessage(error);
            }
        }
        public override async Task ExecuteLoadEntitiesRefreshCommand()
        {
            await base.ExecuteLoadEntitiesRefreshCommand();

            try
            {
                if (Entities != null)
                {
                    Menus = new ObservableCollection<SideMenuGroup>(Entities.Select(m => m.Value<string>("ModelType")).Distinct().Select(s => GenerateMenuGroup1(s)).ToList());
                }
            }
            catch (Exception error)
            {
                error.Data["DebugInfo"] = "Error while parsing menu json";
                await DisplayErrorMessage(error);
            }
        }

        private void Init()
        {
            // The service must be set here, since RequestData reads its CountryID.
            _AuthenticationService = DependencyService.Get<IAuthenticationService>();
        }

        /// <summary>
        /// Scans all Entities once per group, keeping the records whose ModelType equals s, in
        /// their order.
        /// </summary>
        SideMenuGroup GenerateMenuGroup(string s)
        {
            return new SideMenuGroup(s, Entities.Where(m => m.Value<string>("ModelType") == s).Select(m => new SideMenuItem(m.Value<string>("ModelName"), m.Value<int>("ModelId"), m.Value<string>("CountryName"), m.Value<int>("CountryId"))));
        }

        SideMenuGroup GenerateMenuGroup1(string s)
        {
            return new SideMenuGroup(s, Entities.Where(m => m.Value<string>("ModelType") == s).Select(m => new SideMenuItem(m.Value<string>("ModelName"), m.Value<int>("ModelId"), m.Value<string>("CountryName"), m.Value<int>("CountryId"))));
        }
    }

    /// <summary>
    /// Subclassing List lets one group be both a list of items and carry its own heading data.
    /// </summary>
    public class SideMenuGroup : List<SideMenuItem>
    {
        public SideMenuGroup(string modelType, IEnumerable<SideMenuItem> items) : base()
        {
            ModelType = modelType;
            this.AddRange(items);
        }
        public string ModelType { get; set; }

        public ImageSource ModelTypeImage
        {
            get
            {
                // Any type other than these two, null included, gets the four-wheeler icon.
                if (ModelType == "Two Wheeler")
                {
                    return ImageSource.FromFile("menu_two_wheeler");
                }
                else if (ModelType == "Three Wheeler")
                {
                    return ImageSource.FromFile("menu_three_wheeler");
                }
                else
                {
                    return ImageSource.FromFile("menu_four_wheeler");
                }
            }
        }

    }

    /// <summary>
    /// Plain values for one menu row; MenuPage reads ModelId and ModelName when the row is tapped.
    /// </summary>
    public class SideMenuItem
    {
        public SideMenuItem(string modelName, int modelId,
            string countryName, int countryId)
        {
            ModelName = modelName;
            ModelId = modelId;
            CountryName = countryName;
            CountryId = countryId;
        }
        public string ModelName { get; set; }
        public int ModelId { get; set; }
        public string CountryName { get; set; }
        public int CountryId { get; set; }
    }
}

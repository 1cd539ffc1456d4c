/*
 * View model for the home screen. It holds three fixed banners with the first one selected, the
 * main menu items, and the current user's orders. Orders come from DataService, using a request
 * and cache key built from the user ID of the authentication service fetched in Init, so Init must
 * run before either is read. Each loaded record is mapped field by field into an OrderDetail. The
 * normal load passes the app's refresh flag, while the refresh command always bypasses the cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Home
{
    public class HomeViewModel : EntityListViewModel
    {
        /// <summary>
        /// {UserId} is a placeholder that RequestData replaces with the signed-in user's ID.
        /// </summary>
        private const string REQUESTDATA = "EntityType : 9026, ViewId : '1000173', filterString:'UserID={UserId}'";

        IAuthenticationService _AuthenticationService;

        public HomeViewModel(Page ownerPage) : base(ownerPage)
        {
            Init();
        }

        ObservableCollection<BannerModel> _pages;
        ObservableCollection<OrderDetail> _orders;

        BannerModel _currentPage;

        List<NavigationMenuItem> _MenuItems;

        public ObservableCollection<BannerModel> Pages
        {
            get
            {
                return _pages;
            }
            set
            {
                SetProperty(ref _pages, value);
                // Replacing the banner set resets the selection to its first banner, or to null
                // when the set is empty.
                CurrentPage = Pages.FirstOrDefault();
            }
        }

        public ObservableCollection<OrderDetail> Orders
        {
            get
            {
                return _orders;
            }
            set
            {
                SetProperty(ref _orders, value);
            }
        }

        public BannerModel CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                SetProperty(ref _currentPage, value);
            }
        }

        public List<NavigationMenuItem> MenuItems
        {
            get
            {
                return _MenuItems;
            }

            set
            {
                SetProperty(ref _MenuItems, value);
            }
        }

        public override string RequestData
        {
            get
            {
                // Example: with UserID 42, the filter part becomes filterString:'UserID=42'.
                return REQUESTDATA.Replace("{UserId}", _AuthenticationService.UserID.ToString());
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
                // Example: UserID 42 gives MYORDERS-42, so cached orders are kept apart for each
                // user.
                return "MYORDERS-" + _AuthenticationService.UserID.ToString();
            }
        }

        public override async Task ExecuteLoadEntitiesCommand()
        {
            // App.RefreshHomeData decides whether this ordinary load skips the cache.
            await LoadOrders(App.RefreshHomeData);
        }

        async Task LoadOrders(bool forceRefresh = false)
        {
            try
            {
                // Orders are read through DataService with this view model's request, not through the
                // base class load.
                var entity = await DataService.EntityListAsync(new EntityListRequest { RequestData = RequestData, DataCache = CacheMode, CacheKey = CacheKey, ForceRefresh = forceRefresh });
                // A null result leaves the current Orders untouched.
                if (entity != null)
                {
                    // The collection is replaced whole rather than updated, so bindings see a
                    // single change of Orders.
                    Orders = new ObservableCollection<OrderDetail>(entity.Select(e => new OrderDetail
                    {
                        OrderID = e.Value<string>("OrderID"),
                        ImportedDate = e.Value<DateTime>("ImportedDate"),
                        Name = e.Value<string>("Name"),
                        ItemCount = e.Value<long>("ItemCount"),
                        TotalQty = e.Value<long>("TotalQty")
                    }));
                }
            }
            catch (Exception ex)
            {
                // A failed load is alerted as in the base class; the orders shown stay in place.
                await DisplayErrorMessage(ex);
            }
        }


        public override async Task ExecuteLoadEntitiesRefreshCommand()
        {
            // The refresh command always forces fresh data past the cache.
            await LoadOrders(true);
        }

        private void Init()
        {
            // The menu items are taken from MainMenu as they are when the view model is built.
            MenuItems = MainMenu.MenuItems;
            // Must be set here, before RequestData or CacheKey is read, since both dereference it.
            _AuthenticationService = DependencyService.Get<IAuthenticationService>();
            Pages = new ObservableCollection<BannerModel>
            {
                new BannerModel { Title = "1", Background = Color.White, PromoImage = ImageSource.FromFile("banner1.png") },
                new BannerModel { Title = "2", Background = Color.Red, PromoImage = ImageSource.FromFile("banner2.png") },
                new BannerModel { Title = "3", Background = Color.Blue, PromoImage = ImageSource.FromFile("banner3.png") }
            };
            CurrentPage = Pages.First();
        }
    }

    /// <summary>
    /// One row of the orders list, filled from the loaded record's fields of the same names.
    /// </summary>
    public class OrderDetail : BaseModel
    {
        string _OrderID;
        DateTime _ImportedDate;
        string _Name;
        long _ItemCount;
        long _TotalQty;
        public string OrderID
        {
            get
            {
                return _OrderID;
            }
            set
            {
                SetProperty(ref _OrderID, value);
            }
        }
        public DateTime ImportedDate
        {
            get
            {
                return _ImportedDate;
            }
            set
            {
                SetProperty(ref _ImportedDate, value);
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                SetProperty(ref _Name, value);
            }
        }
        public long ItemCount
        {
            get
            {
                return _ItemCount;
            }
            set
            {
                SetProperty(ref _ItemCount, value);
            }
        }
        public long TotalQty
        {
            get
            {
                return _TotalQty;
            }
            set
            {
                SetProperty(ref _TotalQty, value);
            }
        }
    }
}

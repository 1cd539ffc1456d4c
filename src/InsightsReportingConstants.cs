using Newtonsoft.Json;
using Xamarin.Forms;

using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Services;

namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// Names used when reporting page views (PAGE_) and operation timings (TIME_). As const fields,
    /// their strings are copied into each caller at compile time.
    /// </summary>
    public class InsightsReportingConstants
    {
        public InsightsReportingConstants()
        {
        }
        public const string PAGE_LOGIN = "Login Page";
        public const string PAGE_REGISTER = "Login Page";
        public const string PAGE_HOME = "Login Page";
        public const string PAGE_MENU = "Menu Page";
        public const string PAGE_CHANGE_PASSWORD = "Login Page";
        public const string PAGE_NEAR_BY_DEALERS = "Login Page";
        public const string PAGE_USER_SETTINGS = "Login Page";
        public const string PAGE_ITEM_LIST = "Login Page";
        public const string PAGE_ITEM_PAGE = "Login Page";
        public const string PAGE_MYCART = "Login Page";
        public const string PAGE_MYORDERS = "Login Page";
        public const string PAGE_SALESORDER = "Login Page";
        /// <summary>
        /// Each TIME_ value names one timed operation; keep them distinct so timings of different
        /// operations are not merged.
        /// </summary>
        public const string TIME_LOGIN = "TimeToLogin";
        public const string TIME_SAVE_REGISTER = "TimeToSaveRegister";
        public const string TIME_MENU = "TimeToGetMenu";
        public const string TIME_HOME = "TimeToGetHome";
        public const string TIME_CHANGE_PASSOWRD = "TimeToChangePassword";
        public const string TIME_NEAR_BY_DEALERS = "TimeToGetNearbyDealers";
        public const string TIME_USER_SETTINGS = "TimeToGetUserSettings";
        public const string TIME_ITEM_LIST = "TimeToGetItemList";
        public const string TIME_ITEM_PAGE = "TimeToGetItem";
        public const string TIME_MYORDERS = "TimeToGetMyOrders";
        public const string TIME_SALESORDER = "TimeToGetSaleOrder";
        public const string TIME_SAVE_CART = "TimeToSaveCart";
    }
}

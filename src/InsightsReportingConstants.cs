/*
 * Collects reporting names as string constants. PAGE_ values are readable page names, and TIME_
 * values name timed operations such as logging in, saving the cart or fetching a list.
 */
using Newtonsoft.Json;
using Xamarin.Forms;

using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Services;

namespace Dorriro.MobApp.SYROLIX
{
    public class InsightsReportingConstants
    {
        /// <summary>
        /// Every member is a const, so instances carry no state and the values are read through the
        /// class name.
        /// </summary>
        public InsightsReportingConstants()
        {
        }
        /// <summary>
        /// C# compiles const values into each caller, so changing a text here takes effect only in
        /// code rebuilt against it.
        /// </summary>
        public const string PAGE_LOGIN = "Login Page";
        public const string PAGE_REGISTER = "Register Page";
        public const string PAGE_HOME = "Home Page";
        public const string PAGE_MENU = "Menu Page";
        public const string PAGE_CHANGE_PASSWORD = "Change Password Page";
        public const string PAGE_NEAR_BY_DEALERS = "Near By Dealers Page";
        public const string PAGE_USER_SETTINGS = "User Settings Page";
        public const string PAGE_ITEM_LIST = "Item List Page";
        public const string PAGE_ITEM_PAGE = "Item Page";
        public const string PAGE_MYCART = "My Cart Page";
        public const string PAGE_MYORDERS = "My Orders Page";
        public const string PAGE_SALESORDER = "Sales Order Page";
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

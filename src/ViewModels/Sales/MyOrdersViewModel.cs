/*
 * Gives the base list view model the request and cache settings for the signed-in user's orders,
 * taking the user id from the authentication service that is resolved during construction.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Statics;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Sales
{
    public class MyOrdersViewModel : EntityListViewModel
    {
        /// <summary>
        /// The {UserId} placeholder is replaced on each read of RequestData, so a user id of 42
        /// yields filterString:'UserID=42'.
        /// </summary>
        private const string REQUESTDATA = "EntityType : 9026, ViewId : '1000173', filterString:'UserID={UserId}'";

        private IAuthenticationService _AuthenticationService;

        #region Public Properties

        /// <summary>
        /// Request data for the orders of the current user
        /// </summary>
        public override string RequestData
        {
            get { return REQUESTDATA.Replace("{UserId}", _AuthenticationService.UserID.ToString()); }
        }

        public override CacheStrategy CacheMode
        {
            get { return CacheStrategy.InDatabase; }
        }

        public override string CacheKey
        {
            // The user id in the key keeps one user's cached orders apart from another's.
            get { return "MYORDERS-" + _AuthenticationService.UserID.ToString(); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a default instance of ListViewModel
        /// </summary>
        public MyOrdersViewModel(Page ownerPage) : base(ownerPage)
        {
            Init();
        }

        #endregion

        #region Command Execute Methods

        public async override Task ExecuteLoadEntitiesCommand()
        {
            await base.ExecuteLoadEntitiesCommand();
        }

        public async override Task ExecuteLoadEntitiesRefreshCommand()
        {
            await base.ExecuteLoadEntitiesRefreshCommand();
        }

        #endregion

        #region Private Instance Methods

        private void Init()
        {
            // RequestData and CacheKey read this field, so they depend on this call having run
            // first.
            _AuthenticationService = DependencyService.Get<IAuthenticationService>();

        }

        #endregion

    }
}

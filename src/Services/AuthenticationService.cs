/*
 * Holds the current sign-in in memory and in the local database, and keeps the portal service's
 * token in step with it. The constructor restores the first stored authenticated row, or an empty
 * model. Sign-in stores a new row, sign-out deletes every row, and each change goes through
 * SetAuthentication.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Models;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Services
{
    /// <summary>
    /// Keeps the sign-in as the AuthenticationModel row, read back at start, and hands its token to
    /// the portal service.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private IPortalRestService _DataService;
        private GlobalObritiaDatabase _Database;
        private AuthenticationModel _Authentication;

        public AuthenticationService()
        {
            // The portal service is looked up here, so it must be registered before this
            // constructor runs, as App's constructor does.
            _DataService = DependencyService.Get<IPortalRestService>();
            _Database = new GlobalObritiaDatabase();
            // If several authenticated rows are stored, FirstOrDefault takes the first of them.
            SetAuthentication(_Database.GetRows<AuthenticationModel>().FirstOrDefault(a => a.IsAuthenticated) ?? new AuthenticationModel());
        }

        public bool IsAuthenticated => _Authentication.IsAuthenticated;
        public long UserID => _Authentication.UserID;
        public long CountryID => _Authentication.CountryID;
        public string AuthenticationToken => _Authentication.AuthenticationToken;
        public string LoginEmail => _Authentication.LoginEmail;

        public async Task<string> SignDocumentManager(string email, string password)
        {
            var response = await _DataService.LoginAsync(new LoginRequest { Email = email, Password = password });
            // A null response or a refused sign-in throws, carrying the portal's Error text as the
            // message for the caller to show.
            if (response == null || !response.IsRequestSuccessful)
                throw new ApplicationException(response?.Error);

            var authentication = new AuthenticationModel
            {
                IsAuthenticated = true,
                AuthenticationToken = response.AuthenticationToken,
                UserID = response.UserID,
                UserName = response.UserName,
                CountryID = response.CountryID,
                LoginEmail = email
            };
            // The row is stored before the in-memory state changes, so the constructor finds the
            // sign-in again on the next start.
            _Database.InsertRow(authentication);
            SetAuthentication(authentication);
            return "Welcome " + response.UserName + ".";
        }

        public async Task<bool> Register(UserDetailModel userDetail)
        {
            var response = await _DataService.RegisterAsync(new RegisterRequest
            {
                FirstName = userDetail.FirstName,
                LastName = userDetail.LastName,
                EmailId = userDetail.EmailId,
                MobileNo = userDetail.MobileNo,
                Password = userDetail.Password,
                Country = userDetail.Country,
                Language = userDetail.Language
            });
            // A missing response counts as a refusal.
            return response?.IsRequestSuccessful ?? false;
        }

        public void SignOut()
        {
            // Every stored row is deleted, not only the authenticated one, so the next start finds
            // no sign-in.
            foreach (var row in _Database.GetRows<AuthenticationModel>())
                _Database.DeleteRow<AuthenticationModel>(row.ID);
            SetAuthentication(new AuthenticationModel());
        }

        private void SetAuthentication(AuthenticationModel authentication)
        {
            _Authentication = authentication;
            // Every change of sign-in passes through here, so the portal service learns the new
            // state and token each time.
            _DataService.SetAuthenticated(authentication.IsAuthenticated, authentication.AuthenticationToken);
        }
    }
}

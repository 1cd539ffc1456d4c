using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Models;

namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// The signed-in user: sign-in, registration and sign-out.
    /// </summary>
    public interface IAuthenticationService
    {
        bool IsAuthenticated { get; }

        long UserID { get; }

        long CountryID { get; }

        string AuthenticationToken { get; }

        string LoginEmail { get; }

        /// <summary>
        /// Signs in and returns the greeting to show; a refused sign-in throws with the reason.
        /// </summary>
        Task<string> SignDocumentManager(string email, string password);

        /// <summary>
        /// Creates the user; false when the portal refuses it.
        /// </summary>
        Task<bool> Register(UserDetailModel userDetail);

        void SignOut();
    }
}

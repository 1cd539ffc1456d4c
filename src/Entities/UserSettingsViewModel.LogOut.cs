using System.Threading.Tasks;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Entities
{
    public partial class UserSettingsViewModel
    {
        /// <summary>
        /// Signs out, empties the local database and drops the cart page, then goes back to the
        /// start.
        /// </summary>
        public Task ExecuteLogOutCommand()
        {
            _AuthenticationService.SignOut();
            new GlobalObritiaDatabase().CleanDatabase();
            App.MyCartPage = null;
            ((App)Application.Current).ShowStart();
            return Task.CompletedTask;
        }
    }
}

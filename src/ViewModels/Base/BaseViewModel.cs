/*
 * Gives each page's view model its owning page, the portal service and bindable Title, Icon and
 * IsBusy, and shows alerts on the owner page.
 */
using System;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Services;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Base
{
    /// <summary>
    /// Screen logic of one page: its bindable state, the page's alerts and the portal service.
    /// </summary>
    public class BaseViewModel : BaseModel
    {
        string _Title;
        string _Icon;
        bool _IsBusy;

        public BaseViewModel(Page ownerPage)
        {
            OwnerPage = ownerPage;
            // Looked up once per view model. App registers the service before it makes any page.
            DataService = DependencyService.Get<IPortalRestService>();
        }

        public Page OwnerPage { get; private set; }

        public IPortalRestService DataService { get; private set; }

        public bool IsInitialized { get; set; }

        public string Title
        {
            get { return _Title; }
            // SetProperty raises PropertyChanged only when the value differs, so bindings update
            // only on real changes.
            set { SetProperty(ref _Title, value); }
        }

        public string Icon
        {
            get { return _Icon; }
            set { SetProperty(ref _Icon, value); }
        }

        public bool IsBusy
        {
            get { return _IsBusy; }
            set { SetProperty(ref _IsBusy, value); }
        }

        public Task DisplayErrorMessage(Exception exception)
        {
            return DisplayErrorMessage("Something went wrong.", exception.Message);
        }

        public Task DisplayErrorMessage(string message, string error)
        {
            // A null or empty error shows the message alone. Otherwise the error goes on its own
            // line after the message, for example "Something went wrong." followed by the
            // exception's message.
            return OwnerPage.DisplayAlert("Error", string.IsNullOrEmpty(error) ? message : message + Environment.NewLine + error, "OK");
        }

        public Task DisplaySuccessMessage(string message)
        {
            return OwnerPage.DisplayAlert(null, message, "OK");
        }
    }
}

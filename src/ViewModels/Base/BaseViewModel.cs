using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Services;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Base
{
    /// <summary>
    /// Screen logic of one page: change notification, the page's alerts and the portal service.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        string _Title;
        string _Icon;
        bool _IsBusy;

        public BaseViewModel(Page ownerPage)
        {
            OwnerPage = ownerPage;
            DataService = DependencyService.Get<IPortalRestService>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Page OwnerPage { get; private set; }

        public IPortalRestService DataService { get; private set; }

        public bool IsInitialized { get; set; }

        public string Title
        {
            get { return _Title; }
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

        /// <summary>
        /// An equal value changes nothing; otherwise the value is stored, the change announced and
        /// onChanged run.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke();
            return true;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Task DisplayErrorMessage(Exception exception)
        {
            return DisplayErrorMessage("Something went wrong.", exception.Message);
        }

        public Task DisplayErrorMessage(string message, string error)
        {
            return OwnerPage.DisplayAlert("Error", string.IsNullOrEmpty(error) ? message : message + Environment.NewLine + error, "OK");
        }

        public Task DisplaySuccessMessage(string message)
        {
            return OwnerPage.DisplayAlert(null, message, "OK");
        }
    }
}

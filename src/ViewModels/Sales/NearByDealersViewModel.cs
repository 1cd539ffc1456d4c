/*
 * Loads the nearby dealers for the signed-in user through the inherited entity load. The request's
 * coordinates and distance are fixed in the constant and are not read from the device. The
 * returned ResponseJson text is then split into one JsonModel per dealer. Results are cached per
 * user, and load or parse errors are shown with an alert that depends on the platform.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Dialogs;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.Pages.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using string_ = System.String;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Sales
{
    public class NearByDealersViewModel : EntityViewModel
    {
        ObservableCollection<JsonModel> _DealersList;
        private IAuthenticationService _AuthenticationService;

        public NearByDealersViewModel(Page ownerPage)
                 : base(ownerPage)
        {
            Init();
        }

        const string REQUESTDATA = "EntityType:9021, EntityID:32, UserID:'{UserID}', ViewId:47518, OwnerPage:'1', CurrentLatitude:10.0000000, CurrentLongitude:20.0000000, Distance:'100'";

        public override string RequestData => REQUESTDATA.Replace("{UserID}", _AuthenticationService.UserID.ToString());

        public ObservableCollection<JsonModel> DealersList
        {
            get { return _DealersList; }
            set { SetProperty(ref _DealersList, value); }
        }

        public override CacheStrategy CacheMode => CacheStrategy.InDatabase;

        public override string CacheKey => "NEARBYDEALERS-" + _AuthenticationService.UserID.ToString();

        public override async Task ExecuteLoadEntityCommand()
        {
            await base.ExecuteLoadEntityCommand();
            // PopulateDelaerList is async void and is not awaited, so this method can return
            // before any error alert is shown.
            PopulateDelaerList();
        }

        private void Init()
        {
            _AuthenticationService = DependencyService.Get<IAuthenticationService>();
        }

        private async void PopulateDelaerList()
        {
            Exception exception = null;
            try
            {
                var baseJsonString = Entity.Value<string>("ResponseJson");
                // ResponseJson is treated as an array of arrays. For [[a],[b]], splitting on ,[
                // gives [[a] and b]], and removing every bracket leaves a and b to parse. A null
                // ResponseJson makes Split throw, and the catch below handles it.
                DealersList = new ObservableCollection<JsonModel>(
                    baseJsonString.Split(new string[] { ",[" }, StringSplitOptions.None)
                        .Select(c => JsonModel.Parse(c.Replace("[", string.Empty).Replace("]", string.Empty)))
                );
                
            }
            catch (Exception e)
            {
                exception = e;
                exception.Data["DebugInfo"] = "Near By Dealers Page Loading failed";
            }
            if (exception != null)
            {
                // On iOS the error is published as an AlertDialogue through App.Messenger with the
                // localized Ok label. On other platforms the inherited DisplayErrorMessage shows
                // it.
                if(Device.RuntimePlatform==Device.iOS)
                    await App.Messenger.Publish(new AlertDialogue(null, exception.Message, App.MultilingualResource["Ok"], true));
                else
                    await DisplayErrorMessage(exception);
            }
        }

    }
}

/*
 * Loads and saves one JsonModel record through the portal service and shows any failure on the
 * owner page. The request contents come from virtual members, so a subclass can change what is
 * fetched or saved without touching the load and save steps. The defaults send the menu item's
 * RequestData uncached.
 */
using System;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.ViewModels.Base;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Entities
{
    /// <summary>
    /// Screen logic for one record. Subclasses pick what is loaded and saved by overriding
    /// RequestData, CacheMode, CacheKey, SaveRequestData and SaveRequestAction.
    /// </summary>
    public class EntityViewModel : BaseViewModel
    {
        JsonModel _Entity;
        Command _LoadEntityCommand;

        public EntityViewModel(NavigationMenuItem menuItem, Page ownerPage)
            : base(ownerPage)
        {
            Title = menuItem?.Title;
            Icon = menuItem?.Icon;
            NavigationMenuItem = menuItem;
        }

        /// <summary>
        /// Without a menu item, Title, Icon and NavigationMenuItem stay null, so RequestData is
        /// null unless a subclass overrides it.
        /// </summary>
        public EntityViewModel(Page ownerPage)
            : base(ownerPage)
        {
        }

        public NavigationMenuItem NavigationMenuItem { get; private set; }

        public JsonModel Entity
        {
            get { return _Entity; }
            set { SetProperty(ref _Entity, value); }
        }

        public virtual string RequestData => NavigationMenuItem?.RequestData;

        public virtual CacheStrategy CacheMode => CacheStrategy.NoCache;

        public virtual string CacheKey => string.Empty;

        public virtual string SaveRequestData => string.Empty;

        public virtual string SaveRequestAction => string.Empty;

        public Command LoadEntityCommand
        {
            get
            {
                // Made on first use and reused after that, so bindings always get the same
                // command.
                return _LoadEntityCommand ?? (_LoadEntityCommand = new Command(async () => await ExecuteLoadEntityCommand()));
            }
        }

        public virtual async Task ExecuteLoadEntityCommand()
        {
            try
            {
                IsBusy = true;
                // RequestData, CacheMode and CacheKey are read at call time, so overrides take
                // effect. On failure, Entity keeps its previous value.
                Entity = await DataService.EntityAsync(new EntityRequest { RequestData = RequestData, DataCache = CacheMode, CacheKey = CacheKey });
            }
            catch (Exception ex)
            {
                await DisplayErrorMessage(ex);
            }
            finally
            {
                // Cleared in finally, so IsBusy goes back to false even after an error.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Null when the save failed; the error has then been shown.
        /// </summary>
        public virtual async Task<JsonModel> ExecuteSaveEntityCommand()
        {
            try
            {
                // DataCache is not set, so the save request carries the enum's default,
                // CacheStrategy.NoCache.
                return await DataService.SaveEntityAsync(new SaveEntityRequest { RequestData = SaveRequestData, RequestAction = SaveRequestAction });
            }
            catch (Exception ex)
            {
                await DisplayErrorMessage(ex);
            }
            return null;
        }
    }
}

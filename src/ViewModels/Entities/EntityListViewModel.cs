/*
 * Loads a list of JSON models through DataService into a bindable collection and saves a record
 * through the same service, exposing each action as a lazily created Command for pages to bind.
 * Both load methods build an EntityListRequest from the virtual RequestData and CacheKey plus a
 * cache strategy; the plain load passes CacheMode while the refresh load always passes
 * CacheStrategy.Refresh. Results are copied into a new ObservableCollection that replaces Entities
 * and raises change notification. Failures are written to debug output and shown with
 * DisplayErrorMessage.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Newtonsoft.Json;
using Dorriro.MobApp.SYROLIX.ViewModels.Base;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Entities
{
    public class EntityListViewModel : BaseViewModel
    {

        #region fields        
        ObservableCollection<JsonModel> _Entities;
        Command _LoadEntitiesCommand;
        Command _LoadEntitiesRemoteCommand;
        Command _SaveEntityCommand;
        #endregion


        #region constructor

        /// <summary>
        /// Init runs first so Entities already holds a collection that the load methods can clear.
        /// </summary>
        public EntityListViewModel( NavigationMenuItem menuItem, Page ownerPage )
            : base( ownerPage )
        {
            Init();

            // Title, icon and request data all come from the menu item; the other constructor
            // leaves NavigationMenuItem null, so RequestData is null unless a subclass overrides
            // it.
            Title = menuItem.Title;
            Icon = menuItem.Icon;
            NavigationMenuItem = menuItem;
        }

        /// <summary>
        /// ctor
        /// </summary>
        public EntityListViewModel( Page ownerPage )
            : base( ownerPage )
        {
            Init();
        }
        #endregion


        #region properties
        public ObservableCollection<JsonModel> Entities
        {
            get
            {
                return _Entities;
            }
            set
            {
                _Entities = value;
                OnPropertyChanged( "Entities" );
            }
        }

        public NavigationMenuItem NavigationMenuItem { get; private set; }

        public virtual string RequestData
        {
            get
            {
                return NavigationMenuItem?.RequestData;
            }
        }

        /// <summary>
        /// This is virtual so a subclass can supply the record to post; the base returns an empty
        /// string.
        /// </summary>
        public virtual string SaveRequestData
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The base passes NoCache and an empty key; subclasses can override CacheMode and CacheKey
        /// to change what the normal load sends, while the refresh load ignores CacheMode.
        /// </summary>
        public virtual CacheStrategy CacheMode
        {
            get
            {
                return CacheStrategy.NoCache;
            }
        }

        public virtual string CacheKey
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        #region command instances

        /// <summary>
        /// Command for loading the entities
        /// </summary>
        public Command LoadEntitiesCommand
        {
            get
            {
                // The command is created on first access and then reused, so every binding sees
                // the same Command instance.
                return _LoadEntitiesCommand ?? (_LoadEntitiesCommand = new Command( async () => await ExecuteLoadEntitiesCommand() ));
            }
        }

        /// <summary>
        /// Command for reloading the entities from the backend
        /// </summary>
        public Command LoadEntitiesRefreshCommand
        {
            get
            {
                return _LoadEntitiesRemoteCommand ?? (_LoadEntitiesRemoteCommand = new Command( async () => await ExecuteLoadEntitiesRefreshCommand() ));
            }
        }

        /// <summary>
        /// Command for saving the entity
        /// </summary>
        public Command SaveEntityCommand
        {
            get
            {
                return _SaveEntityCommand ?? (_SaveEntityCommand = new Command( async () => await ExecuteSaveEntityCommand() ));
            }
        }
        #endregion

        #region command methods

        /// <summary>
        /// Method that handles loading of data into the list
        /// </summary>
        public virtual async Task ExecuteLoadEntitiesCommand()
        {
            try
            {

                // IsBusy is set before the request and cleared in finally, so it returns to false
                // after both success and failure.
                IsBusy = true;

                // This variable carries an exception out of the background task so the outer catch
                // can handle it after the task is awaited.
                Exception ex = null;

                string req = RequestData;

                var objects = await DataService.EntityListAsync( new EntityListRequest { RequestData = req, DataCache = CacheMode, CacheKey = CacheKey } );

                // The old items are removed before the copy; if the service returns null, the page
                // is left with this empty list.
                Entities.Clear();


                // The copy runs on a thread-pool thread started by Task.Factory.StartNew, not on
                // the calling thread.
                await Task.Factory.StartNew( () =>
                {
                    try
                    {
                        if (objects == null)
                            return;

                        var oc = new ObservableCollection<JsonModel>();

                        foreach (var item in objects)
                        {
                            oc.Add( item );
                        }


                        // Assigning through the property raises a single PropertyChanged for
                        // Entities, so the bound list switches to the filled collection in one
                        // step rather than one event per item.
                        Entities = oc;

                    }
                    catch (Exception exe)
                    {
                        ex = exe;
                    }
                } );

                // The captured exception is rethrown so the outer catch logs and displays it, just
                // like a failure of the service call itself.
                if (null != ex)
                    throw ex;

            }
            catch (Exception ex)
            {
                // Debug.WriteLine output appears only in debug builds; the user sees the message
                // from DisplayErrorMessage.
                Debug.WriteLine( ex );

                await DisplayErrorMessage( ex );
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Method that handles loading of data into the list
        /// </summary>
        public virtual async Task ExecuteLoadEntitiesRefreshCommand()
        {
            try
            {

                IsBusy = true;

                Exception ex = null;

                string req = RequestData;

                // This follows the same flow as ExecuteLoadEntitiesCommand, except the cache
                // strategy is always Refresh, whatever CacheMode returns.
                var objects = await DataService.EntityListAsync( new EntityListRequest { RequestData = req, DataCache = CacheStrategy.Refresh, CacheKey = CacheKey } );

                Entities.Clear();


                await Task.Factory.StartNew( () =>
                {
                    try
                    {
                        if (objects == null)
                            return;

                        var oc = new ObservableCollection<JsonModel>();

                        foreach (var item in objects)
                        {
                            oc.Add( item );
                        }


                        Entities = oc;

                    }
                    catch (Exception exe)
                    {
                        ex = exe;
                    }
                } );

                if (null != ex)
                    throw ex;

            }
            catch (Exception ex)
            {
                Debug.WriteLine( ex );

                await DisplayErrorMessage( ex );
            }
            finally
            {
                IsBusy = false;
            }
        }


        /// <summary>
        /// Saves the entity to the backend
        /// </summary>
        public virtual async Task<JsonModel> ExecuteSaveEntityCommand()
        {
            try
            {
                // SaveRequestData is the whole record that is posted.
                var o = await DataService.SaveEntityAsync( new SaveEntityRequest { RequestData = SaveRequestData } );

                return o;
            }
            catch (Exception ex)
            {
                Debug.WriteLine( ex );
                await DisplayErrorMessage( ex );
            }

            // On any exception the error is shown and null is returned, so direct callers must
            // handle null; unlike the loads, saving never sets IsBusy, and SaveEntityCommand
            // discards the returned model.
            return null;
        }
        #endregion


        #region helpers

        /// <summary>
        /// Both constructors call this method, so Entities is non-null from construction.
        /// </summary>
        void Init()
        {
            _Entities = new ObservableCollection<JsonModel>();
        }
        #endregion
    }
}

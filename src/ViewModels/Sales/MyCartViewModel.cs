/*
 * Keeps a cart of sale order lines stored in a local database, lets the user pick a dealer, and
 * sends the cart as an order. Init loads the stored lines, computes the totals, starts the dealer
 * fetch and sets IsValid. AddOrderLine, RemoveOrderLine and DeleteMarkedLines change the bound
 * collection and the database, then recompute the totals. Choosing a dealer name sets DealerId,
 * and each DealerId change sets CompanyId on the cart lines that differ. Saving validates the
 * cart, runs the base save and, on success, empties the cart and returns to the root page.
 */
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Sales
{
    /// <summary>
    /// The owner page passed in is used for alerts and navigation.
    /// </summary>
    public class MyCartViewModel : EntityListViewModel
    {
        /// <summary>
        /// {UserID} is replaced with the signed-in user's ID in PopulateDelaerList, and the rest of
        /// the string is sent as it stands.
        /// </summary>
        private const string DEALER_LIST_REQUESTDATA = "EntityType:9021, EntityID:32, UserID:'{UserID}', ViewId:47518, OwnerPage:'1', CurrentLatitude:18.5667015, CurrentLongitude:73.8299456, Distance:'100'";
        /// <summary>
        /// Template for one order line; SaveRequestData fills in CompanyID, UserId, ItemId and Qty
        /// for each line.
        /// </summary>
        private const string SAVE_REQUEST_DATA = "{ EntityType:\"9026\", AuthenticationToken:\"{AuthenticationToken}\", CompanyId:'{CompanyID}', UserId:'{UserId}', ItemId:'{ItemId}', Qty:'{Qty}' }";

        #region Initialization
        IAuthenticationService _AuthenticationService;
        GlobalObritiaDatabase _Database;
        /// <summary>
        /// Backing list bound to the view; each add, remove or clear changes both this list and the
        /// database table.
        /// </summary>
        ObservableCollection<SaleOrderModel> _OrderLines;
        ObservableCollection<JsonModel> _DealerList;
        ObservableCollection<string> _DealerNameList;
        bool _IsValid;
        string _DealerName;
        string _DealerAddress;
        /// <summary>
        /// OnDealerIdChanged and UpdateIsValid read this field directly rather than through the
        /// property.
        /// </summary>
        long _DealerId;
        /// <summary>
        /// Counts cart rows, not units; _TotalQty holds the unit sum.
        /// </summary>
        long _TotalParts;
        long _TotalQty;

        public MyCartViewModel(Page ownerPage)
            : base(ownerPage)
        {
            this.Init();
        }

        void Init()
        {
            this._AuthenticationService = DependencyService.Get<IAuthenticationService>();
            this._Database = new GlobalObritiaDatabase();

            // The cart starts with whatever lines were stored in the database earlier.
            this._OrderLines = new ObservableCollection<SaleOrderModel>(_Database.GetRows<SaleOrderModel>());
            this._DealerList = new ObservableCollection<JsonModel>();
            this._DealerNameList = new ObservableCollection<string>();

            // UpdateSummary runs before the dealer fetch, so DealerId already comes from the first
            // stored line while the dealer lists are still empty.
            this.UpdateSummary();
            // Not awaited, so the constructor returns before the dealer lists arrive.
            this.PopulateDelaerList();
            this.UpdateIsValid();
        }
        #endregion

        #region Properties
        public bool IsValid
        {
            get
            {
                return this._IsValid;
            }
            private set
            {
                this.SetProperty(ref this._IsValid, value);
            }
        }

        public string DealerName
        {
            get
            {
                return this._DealerName;
            }
            set
            {
                this.SetProperty(
                    ref this._DealerName,
                    value,
                    onChanged: this.OnDealerNameChanged);
            }
        }

        public long DealerId
        {
            get
            {
                return this._DealerId;
            }
            set
            {
                this.SetProperty(
                    ref this._DealerId,
                    value,
                    onChanged: this.OnDealerIdChanged);
            }
        }

        public string DealerAddress
        {
            get
            {
                return this._DealerAddress;
            }
            private set
            {
                this.SetProperty(ref this._DealerAddress, value);
            }
        }

        public long TotalParts
        {
            get
            {
                return this._TotalParts;
            }
            private set
            {
                this.SetProperty(ref this._TotalParts, value);
            }
        }

        public long TotalQty
        {
            get
            {
                return this._TotalQty;
            }
            private set
            {
                this.SetProperty(ref this._TotalQty, value);
            }
        }

        public override string SaveRequestData
        {
            get
            {
                // Joins one filled template per line inside brackets: two lines give
                // [{...},{...}], and an empty cart gives [].
                return string.Format("[{0}]",
                    string.Join(",", this.OrderLines.Select(o =>
                        SAVE_REQUEST_DATA
                            .Replace("{CompanyID}", o.CompanyId.ToString())
                            .Replace("{UserId}", o.UserId)
                            .Replace("{ItemId}", o.ItemId.ToString())
                            .Replace("{Qty}", o.Qty.ToString()))));
            }
        }

        public ObservableCollection<SaleOrderModel> OrderLines
        {
            get
            {
                return this._OrderLines;
            }
            set
            {
                this.SetProperty(ref this._OrderLines, value);
            }
        }

        public ObservableCollection<JsonModel> DealerList
        {
            get
            {
                return this._DealerList;
            }
            set
            {
                this.SetProperty(ref this._DealerList, value);
            }
        }

        public ObservableCollection<string> DealerNameList
        {
            get
            {
                return this._DealerNameList;
            }
            set
            {
                this.SetProperty(ref this._DealerNameList, value);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// With orderId above zero, the line with that ID gets its Qty replaced. With orderId zero,
        /// the line with the same ItemId gets the new Qty added, so 2 in the cart plus 3 gives 5. A
        /// negative orderId matches by ItemId but replaces Qty. If no line matches, newOrder is
        /// added as a new row.
        /// </summary>
        public async Task AddOrderLine(SaleOrderModel newOrder, long orderId)
        {
            SaleOrderModel orderLineToUse = null;

            //Certain devices may not support value 0 as AutoIncrement proper value, SQLite would throw exception that
            //column ID is being duplicated. to avoid this in-seworthy situation, I am explicitly checking from explicit use.
            //Also, OrderId is required to perform update, hence checking by OrderId is necessary

            //Check if we already have this item in the list, if so update the same item
            if (orderId > 0)
                orderLineToUse = this.OrderLines.Where(o => o.ID == orderId).FirstOrDefault();
            else
                orderLineToUse = this.OrderLines.Where(o => o.ItemId == newOrder.ItemId).FirstOrDefault();

            if (orderLineToUse != null)
            {
                //Save Index
                int index = this.OrderLines.IndexOf(orderLineToUse);

                //Update Count
                if (orderId == 0)
                    orderLineToUse.Qty = orderLineToUse.Qty + newOrder.Qty;
                else
                    orderLineToUse.Qty = newOrder.Qty;
                //At this point we are passing reference but it wont matter as we will immediately remove and insert new

                //First remove Item from backing collection
                this.OrderLines.Remove(orderLineToUse);

                // The line was taken out of the collection before this update and is reinserted at
                // its old index afterwards, so observers of the collection see a remove and an
                // insert while the row keeps its position.
                await Task.Factory.StartNew(() =>
                {
                    //After modifying Items, update the row
                    this._Database.UpdateRow(orderLineToUse);
                });

                //Insert at the saved Index
                this.OrderLines.Insert(index, orderLineToUse);
            }
            else
            {
                //Set Dealer, Set UserId
                newOrder.CompanyId = this.DealerId;
                // The dealer comes from DealerId, so a new line joins whatever dealer the cart
                // currently uses.
                newOrder.UserId = _AuthenticationService.UserID.ToString();

                //Add to collection
                this.OrderLines.Add(newOrder);

                // The row is already in the collection, so the view shows it while the insert runs
                // on a background task.
                await Task.Factory.StartNew(() =>
                {
                    this._Database.InsertRow(newOrder);
                });
            }

            //Recalculate summary
            this.UpdateSummary();
            // UpdateSummary can change DealerId to the first line's CompanyId, so validity is
            // checked after it.
            this.UpdateIsValid();
        }

        public async Task RemoveOrderLine(SaleOrderModel orderLineToRemove)
        {
            //Remove from Collection
            this.OrderLines.Remove(orderLineToRemove);

            // The database row is deleted by its ID, not by reference.
            await Task.Factory.StartNew(() =>
            {
                //Remove from Database
                this._Database.DeleteRow<SaleOrderModel>(orderLineToRemove.ID);
            });

            //Recalculate summary
            this.UpdateSummary();
            this.UpdateIsValid();
        }

        public async Task DeleteMarkedLines()
        {
            // Copied to an array first because RemoveOrderLine removes from OrderLines, which
            // would break enumeration of the live collection.
            SaleOrderModel[] orderLinesToRemove = this.OrderLines.ToArray();
            foreach (SaleOrderModel orderLineToRemove in orderLinesToRemove)
            {
                // Each removal is awaited in turn, so totals and validity are recomputed after
                // every removal.
                if (orderLineToRemove.DeleteIem)
                    await this.RemoveOrderLine(orderLineToRemove);
            }
        }

        public void UpdateSummary()
        {
            // TotalParts counts rows and the same count goes to App.CartItemCount, while TotalQty
            // sums units: lines of 2 and 3 give 2 parts and 5 units.
            App.CartItemCount = this.TotalParts = this.OrderLines.Count();
            this.TotalQty = this.OrderLines.Sum(o => o.Qty);

            // The first line decides the dealer; if it differs from the current DealerId,
            // OnDealerIdChanged moves the other lines to it. An empty cart leaves DealerId as it
            // was.
            if (this.OrderLines.Count > 0)
                this.DealerId = this.OrderLines.FirstOrDefault().CompanyId;
        }

        public void UpdateIsValid()
        {
            // True only with at least one line and a dealer ID above zero.
            this.IsValid = (this.OrderLines != null && this.OrderLines?.Count() > 0 && this._DealerId > 0);
        }

        /// <summary>
        /// Execute both request and remove from backing collection
        /// </summary>
        /// <returns></returns>
        public async override Task<JsonModel> ExecuteSaveEntityCommand()
        {
            // Stays null when validation fails and is returned that way.
            JsonModel result = null;

            if (await IsSavePossible())
            {
                result = await base.ExecuteSaveEntityCommand();

                // A null result or a missing flag counts as failure, and SaveFailed then receives
                // whatever Error holds, which is null when result is null.
                bool albested = result?.Value<bool>("IsRequestSuccessful") ?? false;
                if (albested)
                    await SaveSuccessfull(result?.Value<string>("OrderId"));
                else
                    await SaveFailed(result?.Value<string>("Error"));
            }

            return result;
        }
        #endregion

        #region Events
        //DealrName is the Item Source for picker, it is string as Picker isn't to use Model based list
        protected virtual void OnDealerNameChanged()
        {
            // The first dealer whose NAME equals the chosen name is used; an unknown name returns
            // early and keeps the earlier address and ID.
            var item = _DealerList?.Where(d => d.Value<string>("NAME") == _DealerName).FirstOrDefault();
            if (item == null)
                return;

            this.DealerAddress = item.Value<string>("ADDRESS");
            // Setting DealerId here runs OnDealerIdChanged, which moves the cart lines to this
            // dealer.
            this.DealerId = item.Value<long>("ID");
        }

        /// <summary>
        /// async void, so the setter that calls this does not wait for the database update and
        /// cannot catch its exceptions.
        /// </summary>
        protected async virtual void OnDealerIdChanged()
        {
            // The lines are copied here, on the caller's thread, so edits to the cart cannot race
            // the loop below.
            var orderLines = this.OrderLines.ToList();
            // The loop reads _DealerId when it runs on the background task, not the value it had
            // at the time of the call.
            await Task.Factory.StartNew(() =>
            {
                //Also update the dealer for each item we try to put to cart
                //Only for those which do not  match their dealer
                List<SaleOrderModel> orderLinesToUpdate = new List<SaleOrderModel>();
                foreach (SaleOrderModel orderLine in orderLines)
                {
                    if (orderLine.CompanyId != this._DealerId)
                    {
                        // The snapshot holds the same objects as OrderLines, so this changes the
                        // cart lines themselves.
                        orderLine.CompanyId = this._DealerId;
                        orderLinesToUpdate.Add(orderLine);
                    }
                }

                // Only lines whose dealer changed are written; an empty array still reaches
                // UpdateRows.
                this._Database.UpdateRows(orderLinesToUpdate.ToArray(), false);
            });
        }

        public override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Every other property change re-checks validity; skipping IsValid keeps UpdateIsValid
            // from re-entering itself when its own change is reported here.
            if (propertyName != "IsValid")
                this.UpdateIsValid();
        }

        async Task SaveSuccessfull(string orderId)
        {
            // The alert is awaited before the cart is cleared, so the user dismisses it first.
            await this.OwnerPage.DisplayAlert(
                null,
                "Order was placed successfully." + Environment.NewLine + "Your order No is: " + orderId,
                "OK");

            #region Clear Cart
            await ClearLocalLines();
            // With the cart empty, TotalParts, TotalQty and App.CartItemCount drop to zero,
            // DealerId is kept, and IsValid becomes false.
            UpdateSummary();
            this.UpdateIsValid();
            #endregion

            App.RefreshHomeData = true;
            await this.OwnerPage.Navigation.PopToRootAsync();
        }

        async Task SaveFailed(string error)
        {
            await this.OwnerPage.DisplayAlert(
                null,
                "Failed to place Order" + Environment.NewLine + error,
                "OK");
        }
        #endregion

        #region Helpers
        async Task ClearLocalLines()
        {
            // Rows are read back from the database rather than taken from OrderLines, so stored
            // rows missing from the collection are deleted too.
            await Task.Factory.StartNew(() =>
            {
                //Delete Sales Trans
                var orderLinesFromBackup = _Database.GetRows<SaleOrderModel>();
                foreach (var orderLine in orderLinesFromBackup)
                    this._Database.DeleteRow<SaleOrderModel>(orderLine.ID);
            });
            //Clear Backing List, after the await so on the caller's (main) thread
            this.OrderLines.Clear();
            //Myorders are loaded offline using cached data
            this.DataService.RemoveFromCache("MYORDERS-" + this._AuthenticationService.UserID.ToString());
        }

        /// <summary>
        /// This is async void, started from the constructor, so the dealer lists fill in after
        /// construction. The fields are assigned directly, so only DealerNameList raises a change.
        /// Any exception leaves both lists as they were and is shown in an alert.
        /// </summary>
        async void PopulateDelaerList()
        {
            try
            {
                JsonModel dealerResult = await this.DataService.EntityAsync(new EntityRequest { RequestData = DEALER_LIST_REQUESTDATA.Replace("{UserID}", _AuthenticationService.UserID.ToString()) });

                // A null response leaves both lists as they were.
                if (dealerResult != null)
                {
                    //Deserialize Inner Object JSON
                    var resultJson = JsonModel.Parse(dealerResult.Value<string>("ResponseJson"));

                    //Save to Local DB
                    this._DealerList =
                        new ObservableCollection<JsonModel>(resultJson.GetDataRows());
                    // Names are deduplicated and sorted for the picker; when two dealers share a
                    // name, OnDealerNameChanged uses the first one in DealerList.
                    this._DealerNameList =
                        new ObservableCollection<string>(
                            _DealerList
                                .Select(o => o.Value<string>("NAME"))
                                .Distinct()
                                .OrderBy(n => n));
                    // Raised by hand because the field was assigned directly; DealerList gets no
                    // such notification.
                    this.OnPropertyChanged("DealerNameList");
                }

            }
            catch (Exception ex)
            {
                await DisplayErrorMessage(ex);
            }
        }

        /// <summary>
        /// Gathers every failed rule before showing one alert, so the user sees all messages
        /// together, and returns true only when none failed.
        /// </summary>
        async Task<bool> IsSavePossible()
        {
            List<string> validationMessages = new List<string>();

            if (this.OrderLines.Count() == 0)
                validationMessages.Add("At least one order line is required.");
            if (this.DealerId == 0)
                validationMessages.Add("Please select the delaer you want to raise order to.");

            if (validationMessages.Count > 0)
                await this.OwnerPage.DisplayAlert("Save", string.Join(Environment.NewLine, validationMessages), "OK");

            return validationMessages.Count == 0;
        }
        #endregion
    }
}

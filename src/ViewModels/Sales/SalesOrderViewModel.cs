/*
 * Backs the sales order page by loading the order's rows through the base list view model, with
 * the request filtered by DocName. It also fetches the user's dealer list as a separate step.
 * UpdateSummary works out part and quantity totals from the rows and fills the dealer name and
 * address by matching the first row against that list. Both Init and ExecuteLoadEntitiesCommand
 * call UpdateSummary, so the dealer details appear after whichever of the two loads finishes last.
 */
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Xamarin.Forms;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Sales
{
    public class SalesOrderViewModel : EntityListViewModel
    {
        private const string REQUESTDATA = "EntityType : \"9026\", ViewId : \"1000183\", filterString:\"OrderID='{OrderID}'\"";
        /// <summary>
        /// Only {UserID} is replaced; every other field, including the position and distance, stays
        /// fixed text.
        /// </summary>
        private const string DEALER_REQUESTDATA = "EntityType:9021, EntityID:32, UserID:'{UserID}', ViewId:47518, OwnerPage:'1', CurrentLatitude:18.5667015, CurrentLongitude:73.8299456, Distance:'100'";

        private IAuthenticationService _AuthenticationService;

	    public SalesOrderViewModel(Page ownerPage, string docName) : base(ownerPage)
        {
            Init(docName);
        }
	    public override string RequestData
        {
            get
            {
                // Single quotes are doubled so the name stays inside the quoted filter, e.g.
                // O'Neil becomes OrderID='O''Neil'. A null DocName gives OrderID=''.
                return REQUESTDATA.Replace("{OrderID}", (DocName ?? string.Empty).Replace("'", "''"));
            }
        }
        public string DocName { get; set; }

        private string _DealerName;
        public string DealerName
        {
            get
            {
                return _DealerName;
            }
            set
            {
                _DealerName = value;
                OnPropertyChanged("DealerName");
            }
        }
        private string _DealerAddress;
        public string DealerAddress
        {
            get
            {
                return _DealerAddress;
            }
            private set
            {
                _DealerAddress = value;
                OnPropertyChanged("DealerAddress");
            }
        }
        private long _TotalParts = 0;
        public long TotalParts
        {
            get
            {
                return _TotalParts;
            }
            private set
            {
                _TotalParts = value;
                OnPropertyChanged("TotalParts");
            }
        }
        private long _TotalQty = 0;
        public long TotalQty
        {
            get
            {
                return _TotalQty;
            }
            private set
            {
                _TotalQty = value;
                OnPropertyChanged("TotalQty");
            }
        }

        public override async Task ExecuteLoadEntitiesCommand()
        {
            await base.ExecuteLoadEntitiesCommand();
            UpdateSummary();
        }
        /// <summary>
        /// The constructor cannot await this method, so it returns before the dealer list has been
        /// fetched.
        /// </summary>
        private async void Init(string docName)
        {
            DocName = docName;
            _AuthenticationService = DependencyService.Get<IAuthenticationService>();
            await PopulateDelaerList();
            UpdateSummary();
        }

        private void UpdateSummary()
        {
            if (Entities == null)
                return;

            // The totals are the row count and the sum of each row's Qty; for example, rows with
            // Qty 2 and 5 give TotalParts 2 and TotalQty 7.
            TotalParts = Entities.Count();
            TotalQty = Entities.Sum(o => o.Value<long>("Qty"));
            if (Entities.Count > 0)
            {
                // Only the first row's CompanyID chooses the dealer. A value of zero or less, or a
                // dealer list not yet loaded, leaves the earlier name and address in place.
                var delaerID = Entities.FirstOrDefault().Value<long>("CompanyID");
                if (delaerID > 0 && _DealerList != null)
                {
                    // When no dealer ID matches, the dealer fields keep their current values.
                    var dealarInfo = _DealerList.Where(o => o.Value<long>("ID") == delaerID).FirstOrDefault();
                    if (dealarInfo != null)
                    {
                        DealerName = dealarInfo.Value<string>("NAME");
                        DealerAddress = dealarInfo.Value<string>("ADDRESS");

                    }

                }
            }

        }
        private ObservableCollection<JsonModel> _DealerList;
        private async Task PopulateDelaerList()
        {
            try
            {
                // The user ID comes from the authentication service set in Init, which is assigned
                // before this call.
                var responseParser = await DataService.EntityAsync(new EntityRequest { RequestData = DEALER_REQUESTDATA.Replace("{UserID}", _AuthenticationService.UserID.ToString()) });
                if (responseParser == null)
                    return;
                // The dealer rows come back as a JSON string inside the response, so they are
                // parsed a second time before the rows are read.
                var oModel = JsonModel.Parse(responseParser.Value<string>("ResponseJson"));
                var oDataRows = oModel.GetDataRows();
                if (oDataRows == null)
                    return;
                _DealerList = new ObservableCollection<JsonModel>(oDataRows);
            }
            catch (Exception e)
            {
                // Errors are only written to debug output. _DealerList keeps its previous value,
                // null on the first failure, and UpdateSummary then skips the dealer lookup.
                System.Diagnostics.Debug.WriteLine(e.Message);
            }
        }
    }
}

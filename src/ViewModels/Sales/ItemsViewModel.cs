/*
 * Loads the items for one model id through the base list view model and turns them into sale order
 * lines filtered by category, subcategory and search text. The constructor starts Init, which sets
 * the model id and authentication service that RequestData and CacheKey read, then loads the
 * category and subcategory lookups. Choosing a category name resolves its ID, narrows the
 * subcategory names to that category and re-runs the filter. Choosing a subcategory name resolves
 * its ID the same way. ApplySearchFilter rebuilds FilteredEntities from Entities after each
 * ExecuteLoadEntitiesCommand, and AddToCart passes a chosen line to the cart page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Dorriro.MobApp.SYROLIX.Models;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Sales
{
    /// <summary>
    /// ViewModel for loading inventory items
    /// </summary>
    public class ItemsViewModel : EntityListViewModel
    {
        private const string CATEGORY_REQUESTDATA = "EntityType : 5025, ViewID:'1000166'";
        private const string SUBCATEGORY_REQUESTDATA = "EntityType : 5026, ViewID:'1000167'";

        /// <summary>
        /// RequestData fills the {ModelId} and {CountryID} placeholders by plain text replacement.
        /// For example, model 7 and country 3 give "ModelId =7 and CountryID=3".
        /// </summary>
        private const string REQUESTDATA = "EntityType : 102, ViewID:'1000172'," +
                                           "\"Filterstring\":\"ModelId ={ModelId} and CountryID={CountryID}\"";

        /// <summary>
        /// Each filter pass replaces this collection with a new one instead of editing it in place.
        /// </summary>
        private ObservableCollection<SaleOrderModel> _FilteredEntities;

        private Command _AddtoCartCommand;
        private IAuthenticationService _AuthenticationService;

        private string _FilterText;
        private string _CategoryName;
        private ObservableCollection<JsonModel> _CategoryList;
        private ObservableCollection<string> _CategoryNameList;

        private string _SubCategoryName;
        private ObservableCollection<JsonModel> _SubCategoryList;
        private ObservableCollection<string> _SubCategoryNameList;
        private List<NavigationMenuItem> _MenuItems;


        /// <summary>
        /// Holds an upper-cased copy of FilterText taken at the start of each filter pass.
        /// FilterEntity compares it with the upper-cased PartName and PartNo, so the search ignores
        /// case. It is null when FilterText is null.
        /// </summary>
        private string FilterTextToUse
        {
            get;
            set;
        }

        /// <summary>
        /// Init sets this once. Both the request filter and the cache key use it.
        /// </summary>
        private int FilterModelId
        {
            get;
            set;
        }

        /// <summary>
        /// A value of zero means no name was chosen or the chosen name matched nothing.
        /// FilterEntity then lets every value through, and SubCategoryID works the same way.
        /// </summary>
        private long CategoryID { get; set; }
        private long SubCategoryID { get; set; }

        public string FilterText
        {
            get => _FilterText;
            set => SetProperty(ref _FilterText, value);
        }

        public List<NavigationMenuItem> MenuItems
        {
            get => _MenuItems;
            set => SetProperty(ref _MenuItems, value);
        }
        /// <summary>
        /// Dynamic request data
        /// </summary>
        public override string RequestData =>
            REQUESTDATA.Replace("{ModelId}", FilterModelId.ToString())
                .Replace("{CountryID}", _AuthenticationService.CountryID.ToString());

        /// <summary>
        /// Items are cached in memory under a key for each model, so model 7 uses "ITEMLIST-7" and
        /// no other model shares that entry.
        /// </summary>
        public override CacheStrategy CacheMode => CacheStrategy.InMemory;
        public override string CacheKey => "ITEMLIST-" + FilterModelId.ToString();

        public ObservableCollection<SaleOrderModel> FilteredEntities
        {
            get => _FilteredEntities;
            set => SetProperty(ref _FilteredEntities, value);
        }

        public ObservableCollection<JsonModel> CategoryList
        {
            get => _CategoryList;
            set => SetProperty(ref _CategoryList, value);
        }

        public ObservableCollection<string> CategoryNameList
        {
            get => _CategoryNameList;
            set => SetProperty(ref _CategoryNameList, value);
        }

        public string CategoryName
        {
            get => _CategoryName;
            set => SetProperty(ref _CategoryName, value, onChanged: OnCategoryNameChanged);
        }

        public ObservableCollection<JsonModel> SubCategoryList
        {
            get => _SubCategoryList;
            set => SetProperty(ref _SubCategoryList, value);
        }

        public ObservableCollection<string> SubCategoryNameList
        {
            get => _SubCategoryNameList;
            set => SetProperty(ref _SubCategoryNameList, value);
        }

        public string SubCategoryName
        {
            get => _SubCategoryName;
            set => SetProperty(ref _SubCategoryName, value, onChanged: OnSubCategoryNameChanged);
        }


        /// <summary>
        /// The command is created the first time it is read and reused after that. Its parameter is
        /// cast with "as", so anything that is not a SaleOrderModel becomes null, and AddToCart
        /// ignores null.
        /// </summary>
        public Command AddtoCartCommand => _AddtoCartCommand ??
                                           (_AddtoCartCommand = new Command(
                                               async (o) => await this.ExecuteAddtoCartCommand(o)));

        /// <summary>
        /// Create viewmodel
        /// </summary>
        /// <param name="modelId"></param>
        public ItemsViewModel(Page ownerPage, int modelId) : base(ownerPage)
        {
            // Init sets the services and the model before its first await, so RequestData can be
            // read as soon as the constructor returns; the category lists then load on their own.
            _ = Init(modelId);
        }

        public async Task ApplySearchFilter()
        {
            try
            {
                // Entities is null until the first load has run, and the pass then leaves
                // FilteredEntities unchanged.
                if (Entities != null)
                {
                    FilterTextToUse = FilterText?.ToUpper();
                    // Every item that matches becomes a new SaleOrderModel with Qty 1, so a
                    // quantity set on an earlier line does not carry over to the rebuilt list.
                    FilteredEntities = new ObservableCollection<SaleOrderModel>(Entities
                        .Where(FilterEntity)
                        .Select(CreateSaleOrderModel)
                        .ToList());
                }
            }
            catch (Exception ex)
            {
                // The error is tagged and shown to the user instead of being rethrown.
                ex.Data["DebugInfo"] = "Failed to apply search filter";
                await DisplayErrorMessage(ex);
            }
        }

        public async Task AddToCart(SaleOrderModel saleOrder)
        {
            try
            {
                if (saleOrder != null)
                {
                    // A quantity of zero becomes 1 before the line is sent to the cart.
                    if (saleOrder.Qty == 0)
                        saleOrder.Qty = 1;

                    await App.MyCartPage.AddOrderLine(saleOrder);
                }
            }
            catch (Exception ex)
            {
                ex.Data["DebugInfo"] = "Add to cart failed";

                await DisplayErrorMessage(ex);
            }
        }

        /// <summary>
        /// Load items refresh command
        /// </summary>
        public override async Task ExecuteLoadEntitiesCommand()
        {
            // The filter runs after the base load so that FilteredEntities reflects the newly
            // loaded Entities and the current selections.
            await base.ExecuteLoadEntitiesCommand();
            await ApplySearchFilter();
        }

        public override async Task ExecuteLoadEntitiesRefreshCommand()
        {
            // This override does not call ApplySearchFilter, unlike ExecuteLoadEntitiesCommand.
            await base.ExecuteLoadEntitiesRefreshCommand();
        }

        /// <summary>
        /// Add item to cart
        /// </summary>
        protected async Task ExecuteAddtoCartCommand(object data)
        {
            await AddToCart(data as SaleOrderModel);
        }

        private async Task Init(int modelId)
        {
            _AuthenticationService = DependencyService.Get<IAuthenticationService>();
            MenuItems = MainMenu.MenuItems;
            FilterModelId = modelId;
            // Categories load before subcategories. OnCategoryNameChanged returns early until both
            // lists are set.
            await LoadCategoryList();
            await LoadSubCategoryList();
        }


        /// <summary>
        /// Example: with CategoryID 4, SubCategoryID 0 and search text "BOLT", an item with
        /// Category "4" and PartNo "bolt-12" passes, because "BOLT-12" contains "BOLT". Without
        /// search text, only the two ID conditions apply.
        /// </summary>
        private bool FilterEntity(JsonModel entity)
        {
            long mCategory = 0, mSubCategory = 0;
            // When parsing fails or the field is missing, the value stays 0, so the item matches
            // only while no category or subcategory is chosen.
            long.TryParse(entity.Value<string>("Category"), out mCategory);
            long.TryParse(entity.Value<string>("SubCategory"), out mSubCategory);
            if (!string.IsNullOrEmpty(FilterTextToUse))
            {
                return
                    ((CategoryID == 0 || mCategory == CategoryID)
                     && (SubCategoryID == 0 || mSubCategory == SubCategoryID)
                     && ((entity.Value<string>("PartName") ?? string.Empty).ToUpper().Contains(FilterTextToUse)
                         || (entity.Value<string>("PartNo") ?? string.Empty).ToUpper().Contains(FilterTextToUse)));
            }

            return ((CategoryID == 0 || mCategory == CategoryID)
                    && (SubCategoryID == 0 || mSubCategory == SubCategoryID));
        }

        private SaleOrderModel CreateSaleOrderModel(JsonModel item)
        {
            // Each line gets a fixed EntityType, and the item's "Id" becomes ItemId. A missing
            // PartName or PartNo becomes an empty string.
            return new SaleOrderModel
            {
                EntityType = "9026",
                Qty = 1,
                ItemId = item.Value<long>("Id"),
                PartName = ((item.Value<string>("PartName") ?? string.Empty)).ToString(),
                PartNo = ((item.Value<string>("PartNo") ?? string.Empty)).ToString()
            };
        }

        private async Task LoadCategoryList()
        {
            try
            {
                // The lookup is cached in the database under a fixed key, so every model uses the
                // same category list.
                CategoryList = new ObservableCollection<JsonModel>(await DataService.EntityListAsync(new EntityListRequest
                {
                    RequestData = CATEGORY_REQUESTDATA,
                    DataCache = CacheStrategy.InDatabase,
                    CacheKey = "CATEGORIES"
                }));
                if (CategoryList != null)
                {
                    // The names keep the order of CategoryList, and the picker binds to them.
                    CategoryNameList = new ObservableCollection<string>(CategoryList.Select(o => o.Value<string>("Name")));
                }
            }
            catch (Exception ex)
            {
                ex.Data["DebugInfo"] = "Error while parsing card json";

                await DisplayErrorMessage(ex);
            }
        }

        private async Task LoadSubCategoryList()
        {
            try
            {
                SubCategoryList = new ObservableCollection<JsonModel>(await DataService.EntityListAsync(new EntityListRequest
                {
                    RequestData = SUBCATEGORY_REQUESTDATA,
                    DataCache = CacheStrategy.InDatabase,
                    CacheKey = "SUBCATEGORIES"
                }));
                if (SubCategoryList != null)
                {
                    SubCategoryNameList =
                        new ObservableCollection<string>(SubCategoryList.Select(o => o.Value<string>("Name")));
                }
            }
            catch (Exception ex)
            {
                ex.Data["DebugInfo"] = "Error while parsing card json";

                await DisplayErrorMessage(ex);
            }
        }

        private void OnCategoryNameChanged()
        {
            // Both lists are needed here, because the subcategory names are rebuilt from
            // SubCategoryList.
            if (CategoryList == null || SubCategoryList == null)
                return;


            // The ID is taken from the first category whose Name equals the selection, so the
            // first entry wins when names repeat. If nothing matches, FirstOrDefault gives 0.
            CategoryID = CategoryList
                .Where(c => c.Value<string>("Name") == _CategoryName)
                .Select(c => c.Value<long>("ID"))
                .FirstOrDefault();
            // When CategoryID is zero, the full subcategory name list is restored.
            if (CategoryID == 0)
            {
                SubCategoryNameList =
                    new ObservableCollection<string>(SubCategoryList.Select(o => o.Value<string>("Name")));
            }
            else
            {
                // Only subcategories whose "Category" field equals the chosen category ID are
                // kept. For example, category 4 keeps only rows with Category 4.
                SubCategoryNameList = new ObservableCollection<string>(SubCategoryList
                    .Where(c => c.Value<long>("Category") == CategoryID)
                    .Select(o => o.Value<string>("Name")));
            }


            // The filter is started on a separate task, so the property setter returns without
            // waiting for it.
            Task.Factory.StartNew(async () => { await ApplySearchFilter(); });
        }

        private void OnSubCategoryNameChanged()
        {
            if (SubCategoryList == null)
                return;


            // A name that matches nothing gives 0, which turns off the subcategory condition in
            // FilterEntity.
            SubCategoryID = SubCategoryList
                .Where(c => c.Value<string>("Name") == _SubCategoryName)
                .Select(c => c.Value<long>("ID"))
                .FirstOrDefault();



            // As with a category change, the filter runs on a separate task so that the setter
            // does not block.
            Task.Factory.StartNew(async () => { await ApplySearchFilter(); });
        }
    }
}

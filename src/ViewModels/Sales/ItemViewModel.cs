/*
 * Holds the state of one item for the item page. Constructor arguments seed the identifiers and
 * quantity, and the inherited load fills the code, name, model name and image from the fetched
 * entity. Add-to-cart checks the quantity before passing an order line and the order id to the
 * cart page. RequestData reads the current user's country and CacheKey reads SelectedItemID, so
 * Init must resolve the authentication service before RequestData is read. IsValid is recomputed
 * from AddToCartQty whenever any other property change is reported.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Dorriro.MobApp.SYROLIX.Models;
using System.Collections.Generic;
using Dorriro.MobApp.SYROLIX.Pages.Sales;
using Dorriro.MobApp.SYROLIX.ViewModels.Base;
using Dorriro.MobApp.SYROLIX.ViewModels.Entities;
using Xamarin.Forms;
using string_ = System.String;
using Newtonsoft.Json.Linq;

namespace Dorriro.MobApp.SYROLIX.ViewModels.Sales
{
    public class ItemViewModel : EntityViewModel
    {
        #region Properties
        public bool IsValid
        {
            get { return _IsValid; }
            private set { SetProperty(ref _IsValid, value); }
        }
        /// <summary>
        /// RequestData replaces the placeholders. For item 42 and country 3, the text becomes
        /// EntityId:'42' and countryID: 3.
        /// </summary>
        const string REQUESTDATA = "EntityType:102, EntityId:'{EntityId}', ViewID:'1000172', EntityTableName:'ItemMaster', countryID: {CountryId}";
        private bool _IsValid;

        private long SelectedItemID { get; set; }

        public override CacheStrategy CacheMode
        {
            get { return CacheStrategy.InDatabase; }
        }
        public override string CacheKey
        {
            // Gives one cache entry per item, for example ITEM-42.
            get { return "ITEM-" + SelectedItemID.ToString(); }
        }

        public long AddToCartQty
        {
            get { return _AddToCartQty; }
            set { SetProperty(ref _AddToCartQty, value); }
        }

        #endregion
        #region MvvmSupport
        public ItemViewModel(long itemID, string partName, string partNo, long orderId, long orderQty, Page ownerPage)
                 : base(ownerPage)
        {
            Init(itemID,partName,partNo,orderId,orderQty);
        }
        #endregion

        public string PartName
        {
            get { return _PartName; }
            set { SetProperty(ref _PartName, value); }
        }

        public string PartNo
        {
            get { return _PartNo; }
            set { SetProperty(ref _PartNo, value); }
        }

        public string ModelName
        {
            get { return _ModelName; }
            set { SetProperty(ref _ModelName, value); }
        }

        public ImageSource ItemImage
        {
            get { return _ItemImage; }
            set { SetProperty(ref _ItemImage, value); }
        }

        private string _PartNo;
        private string _PartName;

        private string _ModelName;
        private long _AddToCartQty;
        private long _OrderId;
        private ImageSource _ItemImage;
        private IAuthenticationService _AuthenticationService;

        public override string RequestData
        {
            get
            {
                return REQUESTDATA
                    .Replace("{EntityId}", SelectedItemID.ToString())
                    .Replace("{CountryId}", _AuthenticationService.CountryID.ToString());
            }
        }

        public override async Task ExecuteLoadEntityCommand()
        {
            await base.ExecuteLoadEntityCommand();
            if (Entity != null)
            {
                // Loaded values replace the name and number that were passed to the constructor.
                PartNo = Entity.Value<string>("Code");
                PartName = Entity.Value<string>("Name");
                ModelName = Entity.Value<string>("ModelName");
                string base64String = Entity.Value<string>("Attachment");
                // The base64 text is only decoded when the stream factory is called, so a
                // malformed string fails then rather than here. An empty or missing attachment
                // falls back to the bundled itemimage.png.
                if (!string.IsNullOrEmpty(base64String))
                {
                    ItemImage = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(base64String)));   
                }
                else
                {
                    ItemImage = ImageSource.FromFile("itemimage.png");
                }
            }
        }

        public override void OnPropertyChanged(string_ propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // don't update IsValid property itself
            if (propertyName != "IsValid")
                UpdateIsValid();
        }

        private void Init(long itemID, string partName, string partNo, long orderId, long orderQty)
        {
            SelectedItemID = itemID;
            PartName = partName;
            PartNo = partNo;
            // orderQty becomes the starting quantity, and the page passes 1 when no quantity is
            // given.
            AddToCartQty = orderQty;
            _OrderId = orderId;
            _AuthenticationService = DependencyService.Get<IAuthenticationService>();
        }

        public virtual async Task ExecuteAddToCartCommand()
        {
            // A failed check has already shown its own alert, so nothing further happens here.
            if (await IsSavePossible())
            {
                Exception exception = null;
                try
                {
                    SaleOrderModel saveOrderModel = new SaleOrderModel();
                    saveOrderModel.EntityType = "9026";
                    saveOrderModel.ItemId = SelectedItemID;
                    saveOrderModel.Qty = AddToCartQty;
                    saveOrderModel.PartName = PartName;
                    saveOrderModel.PartNo = PartNo;
                    // The modal is popped only after the cart accepts the line. If AddOrderLine
                    // throws, the page stays open and the error is shown after the try block.
                    App.MyCartPage.AddOrderLine(saveOrderModel, _OrderId);
                    await OwnerPage.Navigation.PopModalAsync();
                }
                catch (Exception e)
                {
                    exception = e;
                    exception.Data["DebugInfo"] = "Add to cart failed";
                }
                if (exception != null)
                    await DisplayErrorMessage(exception);
            }
        }

        private void UpdateIsValid()
        {
            // For a long, AddToCartQty > 0 here and AddToCartQty < 1 in IsSavePossible are the
            // same rule seen from opposite sides.
            IsValid = AddToCartQty > 0;
        }

        private async Task<bool> IsSavePossible()
        {
            // Messages are collected and joined with new lines into one alert. With a quantity of
            // 0, the user sees one message and the method returns false.
            List<string> errorMessageMap = new List<string>();
            if (AddToCartQty < 1)
            {
                errorMessageMap.Add("Please select the qty you want to add to cart.");
            }
            if (errorMessageMap.Count > 0)
            {
                await OwnerPage.DisplayAlert("Save", string.Join(Environment.NewLine, errorMessageMap), "OK");
            }
            return errorMessageMap.Count == 0;
        }
    }
}

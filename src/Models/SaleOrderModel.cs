/*
 * Represents one cart line, holding an item, a quantity, and a part name and number. Each line is
 * stored as a row in the table that GlobalObritiaDatabase creates. Every property except ID keeps
 * a private backing field, and its setter passes that field by reference, with the property's
 * name, to base.SetProperty. ID is a plain auto-increment key. Clone copies the line's values into
 * a new object.
 */
using SQLite;

namespace Dorriro.MobApp.SYROLIX.Models
{
    public class SaleOrderModel : BaseModel, IDatabaseBaseModel
    {
        public SaleOrderModel()
        {
        }
        //ID is primaryKey
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        private string _EntityType;
        public string EntityType
        {
            get
            {
                return this._EntityType;
            }
            set
            {
                // This string must match the property name. A rename that leaves the literal
                // behind would pass the wrong name to SetProperty.
                base.SetProperty(ref this._EntityType, value, "EntityType", null, null);
            }
        }

        private long _CompanyId;
        public long CompanyId
        {
            get
            {
                return this._CompanyId;
            }
            set
            {
                base.SetProperty(ref this._CompanyId, value, "CompanyId", null, null);
            }
        }

        private string _UserId;
        public string UserId
        {
            get
            {
                return this._UserId;
            }
            set
            {
                base.SetProperty(ref this._UserId, value, "UserId", null, null);
            }
        }

        private long _ItemId;
        public long ItemId
        {
            get
            {
                return this._ItemId;
            }
            set
            {
                base.SetProperty(ref this._ItemId, value, "ItemId", null, null);
            }
        }

        private long _Qty;
        public long Qty
        {
            get
            {
                return this._Qty;
            }
            set
            {
                base.SetProperty(ref this._Qty, value, "Qty", null, null);
            }
        }

        private bool _DeleteIem;
        /// <summary>
        /// MyCartPage shows the delete panel instead of the summary while any line has this set.
        /// </summary>
        public bool DeleteIem
        {
            get
            {
                return this._DeleteIem;
            }
            set
            {
                base.SetProperty(ref this._DeleteIem, value, "DeleteIem", null, null);
            }
        }

        private string _PartName;
        public string PartName
        {
            get
            {
                return this._PartName;
            }
            set
            {
                base.SetProperty(ref this._PartName, value, "PartName", null, null);
            }
        }
        private string _PartNo;
        public string PartNo
        {
            get
            {
                return this._PartNo;
            }
            set
            {
                base.SetProperty(ref this._PartNo, value, "PartNo", null, null);
            }
        }

        public SaleOrderModel Clone()
        {
            // ID is not copied, so the clone keeps 0 and is not tied to the original's row.
            // Inserting the clone adds a new row.
            return new SaleOrderModel()
            {
                EntityType = this.EntityType,
                CompanyId = this.CompanyId,
                UserId = this.UserId,
                ItemId = this.ItemId,
                Qty = this.Qty,
                DeleteIem = this.DeleteIem,
                PartName = this.PartName,
                PartNo = this.PartNo
            };
        }
    }
}

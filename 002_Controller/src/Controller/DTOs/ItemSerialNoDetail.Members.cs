using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemSerialNoDetail members the program reads and sets.
    /// </summary>
    public partial class ItemSerialNoDetail
    {
        public int tmpItemCode { get; set; }
        public int tmpMCCode { get; set; }
        public double AltQty { get; set; }
        public string AltUnitPrice { get; set; }
        public long AutoSrNo { get; set; }
        public DateTime Date { get; set; }
        public Descriptions Descriptions { get { return descriptions; } set { descriptions = value; } }
        public int GridSN { get; set; }
        public int ItemCode { get { return itemCode; } set { itemCode = value; } }
        public int MCCode { get { return mcCode; } set { mcCode = value; } }
        public double MRP { get { return mrp; } set { mrp = value; } }
        public double MainQty { get; set; }
        public double MainUnitPrice { get; set; }
        public string Remark { get; set; }
        public double SalesPrice { get; set; }
        public string SerialNo { get { return serialNo; } set { serialNo = value; } }
        public int VchItemSN { get; set; }
        public string VchNo { get { return vchNo; } set { vchNo = value; } }
        public int VchType { get { return vchType; } set { vchType = value; } }
        public int WarrantyMonth { get; set; }
        public DateTime WarrantyExpDate { get; set; }
        public long tmpVchCode { get; set; }
    }
}

using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemSerialNoDataDTO members the program reads and sets.
    /// </summary>
    public partial class ItemSerialNoDataDTO
    {
        public double AltQty { get; set; }
        public string AltUnitPrice { get; set; }
        public long AutoSrNo { get; set; }
        public DateTime Date { get; set; }
        public string[] Desc { get; set; }
        public Descriptions Descriptions { get { return descriptions; } set { descriptions = value; } }
        public int GridSN { get; set; }
        public long ItemCode { get { return itemCode; } set { itemCode = value; } }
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
        public DateTime WarrantyExpDate { get; set; }
        public short WarrantyMonth { get; set; }
        public long tmpItemCode { get; set; }
        public long tmpMCCode { get; set; }
        public long tmpVchCode { get; set; }
    }
}

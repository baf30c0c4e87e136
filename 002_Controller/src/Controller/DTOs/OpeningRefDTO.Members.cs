using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The OpeningRefDTO members the program reads and sets.
    /// </summary>
    public partial class OpeningRefDTO
    {
        public double Amount { get { return amount; } set { amount = value; } }
        public DateTime? Date { get { return refDate; } set { refDate = value; } }
        public DateTime? DueDate { get { return dueDate; } set { dueDate = value; } }
        public bool HasAdjustments { get; set; }
        public double Price { get; set; }
        public double Qty1 { get; set; }
        public double Qty2 { get; set; }
        public int RefCode { get { return refCode; } set { refCode = value; } }
        public string RefNo { get { return refNo; } set { refNo = value; } }
        public int SrNo { get { return srNo; } set { srNo = value; } }
        public int WarehouseCode { get; set; }
        public string WarehouseName { get; set; }
    }
}

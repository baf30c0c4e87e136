using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The GroupMastDTO members the program reads and sets.
    /// </summary>
    public partial class GroupMastDTO
    {
        public string Alias { get; set; }
        public string BCNStructure { get; set; }
        public string BSScheduleIIITaggedName { get; set; }
        public string BillRefGrpName { get; set; }
        public bool ChangeGrpNameInOtherFY { get; set; }
        public bool ChangeNameInOtherFY { get; set; }
        public int Code { get; set; }
        public int CreditDaysForPurc { get; set; }
        public int CreditDaysForSale { get; set; }
        public string CreditDaysPurc { get; set; }
        public string CreditDaysSale { get; set; }
        public bool DefineCreditLimit { get; set; }
        public string ItemHSNCode { get; set; }
        public bool MasterBlocked { get; set; }
        public bool MasterDeactive { get; set; }
        public string MasterSeriesGroup { get; set; }
        public short MasterType { get; set; }
        public double MaxCrdtLmt { get; set; }
        public string Name { get; set; }
        public int NoOfStockParam { get; set; }
        public string PLScheduleIIITaggedName { get; set; }
        public string PurcAccName { get; set; }
        public string SalesAccName { get; set; }
        public bool SpecifyItemHSNCode { get; set; }
        public string StockAccName { get; set; }
        public List<Controller.Constants.StockParamDetail> StockParamCol { get; set; }
        public int StockParamConfMode { get; set; }
        public string TaxCatName { get; set; }
        public int tmpBSScheduleIIIAcCode { get; set; }
        public int tmpPLScheduleIIIAcCode { get; set; }
    }
}

/*
 * Holds one row of the item list for barcode printing, as returned by
 * IBarCodeRepository.getItemList and getItemStockList. All properties are plain values with no
 * initialisers, so strings and CostingData are null and numbers zero until assigned.
 */
using Domain.DTOs;
using System;

namespace Controller.Printing.DTOs
{
    public partial class BCItemDetDTO
    {
        public int Item_ID { get; set; }

        public string Item_Name { get; set; }

        public double PhyStock { get; set; }

        public int UOM_ID { get; set; }

        public string UOM_Name { get; set; }

        public double Quantity { get; set; }

        public double PU_r { get; set; }

        public double BRate_r { get; set; }

        public string BYUnit { get; set; }

        public double BasicRate { get; set; }

        public double AvgROMMSUd { get; set; }

        public string[] CostingData { get; set; }

        public string BarCode { get; set; }

        public string BarCode2 { set; get; }

        public string RefNo { set; get; }

        public string Print_Name { get; set; }

        public string Category_Name { get; set; }

        public string HSN_Code { get; set; }

        public string CatPName { get; set; }

        public string CParty { set; get; }

        public string Alias { get; set; }

        public string Description { get; set; }

        public double TaxRate { get; set; }

        public double MRP_r { get; set; }

        public double MRP_RPP { get; set; }

        public double MRP_PU { get; set; }

        public double SRState_1_Rate { get; set; }

        /// <summary>
        /// Both default to DateTime.MinValue when never set.
        /// </summary>
        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public string PartyName { get; set; }

        public double MRP_WT { get; set; }

        public int ManuFacturer_Id { get; set; }

        public int Distributor_Id { get; set; }

        public string Phrase1 { get; set; }

        /// <summary>
        /// Defaults to false when never set.
        /// </summary>
        public bool StoredPrinted { set; get; }
        /// <summary>
        /// A separate double from PhyStock; this type does not compute one from the other.
        /// </summary>
        public double Curr_Stk { get; set; }
    }
}

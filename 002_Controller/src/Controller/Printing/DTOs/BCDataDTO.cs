/*
 * Holds the label data for one item as returned by IBarCodeRepository.getBCData and
 * getBCDataForCode. It covers identity and category, prices and rates, codes, units, batch and
 * serial details, party details, weights, dates, parameter lists and fifteen custom fields. No
 * property has an initialiser, so every List and object property is null, every number is zero and
 * every DateTime is DateTime.MinValue until something assigns it.
 */
using Controller.DTOs;
using System;
using System.Collections.Generic;

namespace Controller.Printing.DTOs
{
    public partial class BCDataDTO
    {
        public int ItemId { get; set; }

        public string ItemName { get; set; }

        public int CategoryId { get; set; }

        public string CategoryName { get; set; }

        /// <summary>
        /// A list of names rather than one string. Check it for null before looping, because it is
        /// never created empty.
        /// </summary>
        public List<string> MarketedBy { get; set; }

        public string Unit {  get; set; }

        public double DisPer1 { get;set; }

        public bool GotPriceList {  get; set; }

        /// <summary>
        /// The prices are doubles, not decimals, so sums or products of them can carry binary
        /// rounding error. Round them when formatting for a label.
        /// </summary>
        public double MRP { get; set; }

        public double Mrp_r { get; set; }

        public double MRP_RPP { get; set; }

        public double MRP_PU { get; set; }

        public double B2CPrice {  get; set; }

        public double SchPrice { get; set; }

        public string BarCode { get; set; }

        public string UreBarCode { get; set; }

        public string QR_Code {  get; set; }

        public double PcBarCodeAl {  get; set; }

        public double P1_Rate { get; set; }

        public double P_TaxRate { get; set; }

        public double QlRWPP { get; set; }

        public string CustomField1 { get; set; }

        public string CustomField2 { get; set; }

        public string CustomField3 { get; set; }

        public double PU_r { get; set; }

        public double OnPurRate { get; set; }

        public double RPP {  get; set; }

        public double RPU { get; set; }

        public string D_MSty {  get;set; }

        /// <summary>
        /// DateFrom and DateTo are DateTime values, while MfgDate, ExpDate and PackingDate below
        /// are stored as long.
        /// </summary>
        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }

        public string PcBarCode { get; set; }

        public double PU_I { get; set; }

        public int MRPID {  get; set; }

        public int SrlNo { get; set; }

        public string BatchName { get; set; }

        public string BatchNo1 { get; set; }

        public string BYUnts {  get; set; }

        public string PRUnit { get; set; }

        public string SRUnit { get;set; }

        public string Nutritional {  get; set; }

        public string Description { get; set; }

        public string PriceList { get; set; }

        public string Divisions { get; set; }

        public string Departments { get; set; }

        public string Sortment1 { get; set; }

        public string Sortment2 {  get; set; }

        public string Sortment3 { get; set; }

        public string Sortment4 { get; set; }

        public string Sortment5 { get; set; }

        public string Sortment6 { get; set; }

        public string Sortment7 { get; set; }

        public string PartyAlias { get; set; }

        public string PartyName { get; set; }

        public string PartyGSTN {  get; set; }

        public string PartyAdd1 {  get; set; }

        public string PartyAdd2 {  get; set; }

        public string PartyAdd3 {  get; set; }

        public string PartyPhones {  get; set; }

        public string PartyMobile1 {  get; set; }

        public string PartyMobile2 {  get; set; }

        public string PartyMoblie1 {  get; set; }

        public string ExpDescription {  get; set; }

        public double GrossWeight {  get; set; }

        public int BoxNo {  get; set; }

        public int TotalBoxNo {  get; set; }

        public string PrintName {  get; set; }

        public double BRate {  get; set; }

        public double TaxRate {  get; set; }

        public double MRP_WT {  get; set; }

        public double MRP_WT_PC {  get; set; }

        public double MRP_WT_PKT {  get; set; }

        public double MRP_WT_BAG { get; set; }

        public double MRP_WT_BOX { get; set; }

        public double AvgPurPrice { get; set; }

        public double ProdnCost { get; set; }

        public string HSN { get; set; }

        /// <summary>
        /// ParamName, ParaValue and ParamValue1 to ParamValue5 are separate lists, each assigned on
        /// its own. This type does not tie their lengths together, so indexing one by another's
        /// position needs a bounds check.
        /// </summary>
        public List<string> ParamName {  get; set; }

        public List<string> ParaValue {  get; set; }
        public List<string> ParamValue1 {  get; set; }
        public List<string> ParamValue2 {  get; set; }
        public List<string> ParamValue3 {  get; set; }
        public List<string> ParamValue4 {  get; set; }
        public List<string> ParamValue5 {  get; set; }

        public List<string> PrintWithLabel {  get; set; }

        public double SelfLife {  get; set; }

        /// <summary>
        /// A long rather than a DateTime, like ExpDate and PackingDate. It has to be converted
        /// before any date arithmetic or formatting.
        /// </summary>
        public long MfgDate { get; set; }

        public long ExpDate { get; set; }

        public string BatchNo {  get; set; }

        public string CD_Type {  get; set; }

        public string CONTDetail {  get; set; }

        public double CurExMarka {  get; set; }

        public double CurExTarish {  get; set; }

        public double CurSTP_Cl {  get; set; }

        public double CurTaxRate {  get; set; }

        public string ECP {  get; set; }

        public string MRN_No {  get; set; }

        public long PackingDate { get; set; }

        public string CustomField4 { get; set; }

        public string CustomField5 { get; set; }

        public string CustomField6 { get; set; }

        public string CustomField7 { get; set; }

        public string CustomField8 { get; set; }

        public string CustomField9 { get; set; }

        public string CustomField10 { get; set; }

        public string CustomField11 { get; set; }

        public string CustomField12 { get; set; }

        public string CustomField13 { get; set; }

        public string CustomField14 { get; set; }

        public string CustomField15 { get; set; }

        /// <summary>
        /// BatchReferences, CartoonRangeSerialNos and ParamStockDetails hold nested detail rows.
        /// Each is null until assigned, just like the string lists above.
        /// </summary>
        public List<BatchReference> BatchReferences { get; set; }

        public List<ItemSerialNoDataDTO> CartoonRangeSerialNos {  get; set; }

        public List<ParamStockDetails> ParamStockDetails {  get; set; }

        /// <summary>
        /// A separate reference to the item's DTO. This class does not fill the flat fields above
        /// from it, so the two can differ.
        /// </summary>
        public ItemDTO ItemDTO {  get; set; }

        /// <summary>
        /// An integer separate from SrlNo; both read as 0 when never set.
        /// </summary>
        public int ItemSrlNo {  get; set; }
    }
}

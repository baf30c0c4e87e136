/*
 * Bundles per-voucher POS configuration into one object: a POSGridConfigDTO under Grid, a
 * POSSettlementConfigDTO under Settlement, and a flat set of ids, int codes, rates, flags, strings
 * and arrays. Neither nested object is created here, so both stay null until a caller assigns
 * them. Reading Grid.RowHeight or Settlement.AllowCreditSale on an unpopulated instance therefore
 * throws a NullReferenceException. The class is partial, so more members may be declared elsewhere
 * under the same name.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// POS voucher configuration.
    /// </summary>
    public partial class POSVchConfigDTO
    {
        public POSGridConfigDTO Grid { get; set; }
        public POSSettlementConfigDTO Settlement { get; set; }

        /// <summary>
        /// Identifiers such as VchBaseId, TxccdMyId, DecMyId, SpecifiedMyId and AnotherVchMasterId
        /// are longs, while the other codes and counts are ints.
        /// </summary>
        public long VchBaseId { get; set; }
        public int AySNo { get; set; }
        public int BayelcoonClr { get; set; }
        public int LayConstruction { get; set; }
        public int LayWeight { get; set; }
        public int AnotherVchType { get; set; }
        public int LayItemName { get; set; }
        public int ForegoundClr { get; set; }
        public int LayWidth { get; set; }
        public int LayYarnDesc { get; set; }
        public int CrasaSno { get; set; }
        public int LayUnit { get; set; }
        public int LayFinish { get; set; }
        public int LayDueDate { get; set; }
        public int FinishedGoodsClr { get; set; }
        public int NumberOfBarcodes { get; set; }
        public int LastForegroundClr { get; set; }
        public int VoucherTypeBase { get; set; }
        public int EcAm { get; set; }
        public int LastVoucherType { get; set; }
        public int ComboVoucherTypeBase { get; set; }
        public long TxccdMyId { get; set; }
        public long DecMyId { get; set; }
        public long SpecifiedMyId { get; set; }
        public int PurReq { get; set; }
        public int UsableForCallingFucntionThatDoesntUseIt { get; set; }
        /// <summary>
        /// ExRate and UserExRate are separate doubles that both read 0 when unset. Dividing by
        /// either one before it is assigned gives Infinity or NaN rather than an exception.
        /// </summary>
        public double ExRate { get; set; }
        public double UserExRate { get; set; }
        public long AnotherVchMasterId { get; set; }
        public string QrCodeText { get; set; }
        public int PrintingLayoutSNo { get; set; }
        /// <summary>
        /// These arrays, like AddedFormulaForEntry and the LInnoCode list further down, start as
        /// null rather than empty, so a foreach over an unset one throws.
        /// </summary>
        public long[] LedgerAcCodesSelected { get; set; }
        public int[] ExDutyDescIds { get; set; }
        public int[] VaatDescIds { get; set; }
        public bool[] SvStockAccessPerm { get; set; }
        public bool IsConsumption { get; set; }
        public bool IsBranPurchase { get; set; }
        public bool EnablePackAndCarton_Earlier { get; set; }
        public bool DisableDescreteOfferForFDS { get; set; }
        public bool IsConsumptionPOS { get; set; }
        public bool IsAutoPO { get; set; }
        public bool IsPurchase { get; set; }
        public bool DisableExDutyForAll { get; set; }
        public bool DisableBlockQty { get; set; }
        public bool IsSalesLocalBase { get; set; }
        public bool IsPaymentVoucher { get; set; }
        public bool IsMMChecked { get; set; }
        public bool DisableBlockedStock { get; set; }
        public bool EnablePackAndCarton { get; set; }
        public int WharehouseAcCode { get; set; }
        public string LVType { get; set; }
        public string AddedFieldsForEntry { get; set; }
        public string VchListOtherTyp { get; set; }
        public string TotalCaption { get; set; }
        public string[] AddedFormulaForEntry { get; set; }
        public int iPhoneVoucherType { get; set; }
        public List<int> LInnoCode { get; set; }
    }
}

/*
 * Holds the GST summary values of one row: keys such as AutoVoucher, VchNumber, VchItemTax and
 * Item, the GSTIN, company and party states, warehouses, and two lists of ItemGstDetDTO. It has no
 * logic of its own.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// Voucher G S T summary d t o
    /// </summary>
    public partial class VchGstSumDTO
    {
        public long AutoVoucher { get; set; }
        /// <summary>
        /// VchType is a short here while most other DTOs use int, so copying between them needs an
        /// explicit cast, which wraps values above 32,767.
        /// </summary>
        public short VchType { get; set; }
        public long VchNumber { get; set; }
        public long VchItemTax { get; set; }
        public string VchItemSlNo { get; set; }
        public long Item { get; set; }
        public string VchGstIn { get; set; }
        public long Account { get; set; }
        public string GstnRegType { get; set; }
        public DateTime VchDate { get; set; }
        public long InvoiceId { get; set; }
        public string PriceCategory { get; set; }
        public short VchSubType { get; set; }
        public List<ItemGstDetDTO> InvoiceOIDet { get; set; }
        public short VchSummaryCompSys { get; set; }
        /// <summary>
        /// A short, not a bool, so any value from -32,768 to 32,767 can appear; the class does not
        /// restrict it to 0 or 1.
        /// </summary>
        public short VchIsCanceled { get; set; }
        public short VchSupplyCategory { get; set; }
        public short VchSupplyType { get; set; }
        public string VchBarcode { get; set; }
        public string TaxBrk { get; set; }
        public long VchStateItem { get; set; }

        public short VchSrPy { get; set; }
        public string GstnRevPerChrg { get; set; }
        public string VchBilledWarehouse { get; set; }


        public string VchShippedWarehouse { get; set; }

        public string VchCompState { get; set; }
        public string VchPartyState { get; set; }
        public List<ItemGstDetDTO> InvoiceOIExemptSaleDet { get; set; }
    }
}

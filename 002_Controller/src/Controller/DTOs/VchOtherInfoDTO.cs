/*
 * Holds extra details of a Vch: OF details, transport and dispatch, the ship-to party, buyer order
 * and delivery note, e-way bill, export and SEZ flags, e-invoice results, and cancellation and
 * original-invoice data. It has no logic. Strings and lists start null, numbers start at 0 and
 * flags start at false.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class VchOtherInfoDTO
    {
        /// <summary>
        /// OFDetails, OFLineNos and OFCount are set independently, so OFCount is not derived from
        /// the list and can differ from OFDetails.Count if a caller sets only one of them.
        /// </summary>
        public List<VchOFDetDTO> OFDetails { get; set; }

        public List<string> OFLineNos { get; set; }

        public string TransportName { get; set; }

        public string TransportId { get; set; }

        public string VehicleNo { get; set; }

        public string VehicleType { get; set; }

        public string LrNo { get; set; }

        public string DispatchFrom { get; set; }

        public string DispatchTo { get; set; }

        public string ShipToName { get; set; }

        public string ShipToAddress { get; set; }

        public string ShipToGstIn { get; set; }

        public int ShipToStateCode { get; set; }

        public string BuyerOrderNo { get; set; }

        public string DeliveryNoteNo { get; set; }

        public string DeliveryTerms { get; set; }

        public string PaymentTerms { get; set; }

        public long ShipToAccount { get; set; }

        /// <summary>
        /// Every DateTime here is non-nullable, so a missing date reads as DateTime.MinValue;
        /// callers must test for that value, not for null.
        /// </summary>
        public DateTime BuyerOrderDate { get; set; }

        public DateTime DeliveryNoteDate { get; set; }

        public string EwayBillNo { get; set; }

        public int EwayBillStatus { get; set; }

        public double Distance { get; set; }

        /// <summary>
        /// EwayBillGenerated and EwayBillCancelled are separate flags, so both can be true at once;
        /// the class neither orders nor excludes them.
        /// </summary>
        public bool EwayBillGenerated { get; set; }

        public string TransportMode { get; set; }

        /// <summary>
        /// The TransportMode text and the TransportModeCode number are stored separately, and
        /// nothing keeps them in step.
        /// </summary>
        public int TransportModeCode { get; set; }

        public double EwayBillValue { get; set; }

        public string EwayBillRemarks { get; set; }

        public bool EwayBillCancelled { get; set; }

        public DateTime EwayBillDate { get; set; }

        public bool IsExport { get; set; }

        public int ExportType { get; set; }

        public string PortCode { get; set; }

        public int CountryCode { get; set; }

        public bool IsSez { get; set; }

        public bool IsReverseCharge { get; set; }

        public bool IsEcommerce { get; set; }

        public bool IsDeemedExport { get; set; }

        public string ShippingBillNo { get; set; }

        public string EcommerceGstIn { get; set; }

        public string IrnNo { get; set; }

        public string AckNo { get; set; }

        public string SignedQrCode { get; set; }

        public string SignedInvoice { get; set; }

        public string EInvoiceStatus { get; set; }

        public long EInvoiceAccount { get; set; }

        public string EInvoiceRemarks { get; set; }

        /// <summary>
        /// As with the e-way bill flags, EInvoiceGenerated and EInvoiceCancelled are independent
        /// bools set by the caller.
        /// </summary>
        public bool EInvoiceGenerated { get; set; }

        public string CancelReason { get; set; }

        public string CancelRemarks { get; set; }

        public DateTime AckDate { get; set; }

        public bool EInvoiceCancelled { get; set; }

        public string ReferenceNo { get; set; }

        public string ReferenceText { get; set; }

        public int ReferenceType { get; set; }

        public string OriginalInvoiceNo { get; set; }

        public string OriginalInvoiceGstIn { get; set; }

        public string OriginalInvoiceReason { get; set; }

        public bool IsAmended { get; set; }

        public string ContactPerson { get; set; }

        public string ContactNo { get; set; }

        public DateTime OriginalInvoiceDate { get; set; }

        public string Notes { get; set; }

        public int OFCount { get; set; }

        /// <summary>
        /// OFInfo here is a nested OFInfoDTO, whereas VchOFDetDTO.OFInfo is a long key.
        /// </summary>
        public OFInfoDTO OFInfo { get; set; }
    }
}

/*
 * Carries one e-way bill entry tied to a voucher: identifiers, vehicle and transport details,
 * validity, and the raw API response and status text. It is a plain property bag with no logic or
 * validation.
 */
using System;

namespace Controller.DTOs
{
    public partial class EWayBillVchDTO
    {
        public int KVchMstId { get; set; }

        public int KEWayBillVchId { get; set; }
        public int CompId { get; set; }
        public string EWayBillNo { get; set; }
        /// <summary>
        /// The dates here are nullable and stay null until set, while DocDate and CreationDate are
        /// plain strings, so this type does not check their format.
        /// </summary>
        public DateTime? EWayBillDate { get; set; }
        public string TransactionId { get; set; }
        public double Distance { get; set; }
        public string VehicleNo { get; set; }
        public DateTime? TransactionDate { get; set; }
        public string TransDispatchFrom { get; set; }
        public DateTime? EWayBillValidTill { get; set; }
        public string UpdatedMode { get; set; }
        public string TransDispAddress { get; set; }
        public DateTime? TrDisDateTime { get; set; }
        public string DocNo { get; set; }
        public string DocDate { get; set; }
        public string OriginalInvNo { get; set; }
        public double? OriginalInvValue { get; set; }
        public short? VehicleEnteredBy { get; set; }
        public bool? IsVehicleEnteredChangeable { get; set; }
        public int KEWayBillVchGUId { get; set; }
        /// <summary>
        /// IsActive is an int, not a bool, so any integer can be stored; it is 0 when unset.
        /// </summary>
        public int IsActive { get; set; }
        public string ApiResponse { get; set; }
        public string ApiStatus { get; set; }
        public bool IsEWayBillCancel { get; set; }
        public string CreationDate { get; set; }
        public string Ewb_Validity_Response { get; set; }
        public string Remarks { get; set; }
        public double? StateWiseTaxInvoiceValue { get; set; }
    }
}

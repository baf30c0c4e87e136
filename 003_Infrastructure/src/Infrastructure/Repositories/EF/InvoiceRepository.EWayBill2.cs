using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using VC = Controller.Constants.VoucherConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The e-invoice check of the e-way bill selection and the purchase list of Update Purchase Bill
    /// Details, over the voucher's other info as GSTRepository keeps it (EInvoiceReq, EInvoiceAckNo,
    /// PurchaseBillNo / PurchaseBillDate).
    /// </summary>
    public partial class InvoiceRepository
    {
        /// <summary>
        /// Whether the voucher is one e-invoice applies to (its other info requires an e-invoice) that
        /// has no e-invoice acknowledgement yet, so an e-way bill by IRN cannot be made for it; message
        /// says why when the voucher is not there.
        /// </summary>
        public bool checkIfEInvAppForVch(long vchCode, out string message)
        {
            message = "";
            if (!vchCodeExist(vchCode))
            {
                message = "Voucher not found.";
                return false;
            }
            var info = new GSTRepository(oDbcontext).loadVchOtherInfo(vchCode);
            return info.EInvoiceReq && string.IsNullOrWhiteSpace(info.EInvoiceAckNo);
        }

        /// <summary>
        /// The purchase vouchers dated fromDate..toDate (of the voucher number, series, party or party
        /// name and purchase bill number when given), with pendingOnly only those without a purchase bill
        /// number yet; each with its bill number (OriginalInvNo) and the voucher amount (OriginalInvValue).
        /// </summary>
        public List<EWayBillVchDTO> getVouchersForPurchaseBillDet(DateTime fromDate, DateTime toDate, string vchNo = "", int seriesCode = 0, long partyCode = 0L, bool pendingOnly = true, string billNo = "", string partyName = "")
        {
            var gst = new GSTRepository(oDbcontext);
            string key = vchKey(vchNo);
            var result = new List<EWayBillVchDTO>();
            foreach (var t in oDbcontext.Tran1Set.Where(t => t.VchType == VC.PURCHASE && t.Date >= fromDate && t.Date <= toDate).ToList().OrderBy(t => t.Date).ThenBy(t => t.VchCode))
            {
                if (key.Length > 0 && vchKey(t.VchNo) != key) continue;
                if ((seriesCode > 0 && t.VchSeriesCode != seriesCode) || (partyCode > 0 && t.MasterCode1 != partyCode)) continue;
                string party = t.MasterCode1.HasValue ? getMasterNameByCode(t.MasterCode1.Value) : "";
                if (!string.IsNullOrWhiteSpace(partyName) && vchKey(party) != vchKey(partyName)) continue;
                var info = gst.loadVchOtherInfo(t.VchCode);
                string bill = info.PurchaseBillNo ?? "";
                if ((pendingOnly && bill.Trim().Length > 0) || (!string.IsNullOrWhiteSpace(billNo) && vchKey(bill) != vchKey(billNo))) continue;
                result.Add(new EWayBillVchDTO
                {
                    VchCode = t.VchCode, VchNo = t.VchNo, VchDate = t.Date ?? DateTime.MinValue, VchTypeCode = t.VchType ?? 0, PartyName = party,
                    Amount = t.VchAmtBaseCur ?? 0, OriginalInvNo = bill, OriginalInvValue = t.VchAmtBaseCur ?? 0, DocDate = info.PurchaseBillDate,
                    MCCode = t.MasterCode2, ApprovalStatus = t.ApprovalStatus
                });
            }
            return result;
        }
    }
}

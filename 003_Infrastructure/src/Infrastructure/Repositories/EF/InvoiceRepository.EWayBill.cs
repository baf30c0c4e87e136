using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using VC = Controller.Constants.VoucherConstants;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    public partial class InvoiceRepository
    {
        /// <summary>
        /// The voucher types each document of the e-way bill / e-invoice selection screen is made for
        /// (status 0 e-way bill, 1 e-invoice, 2 e-invoice with e-way bill), as the screen lists them.
        /// </summary>
        private static readonly int[][] eWayBillVchTypes =
        {
            new[] { VC.SALE, VC.SALE_QUOTATION, VC.MATERIAL_ISSUE, VC.RECEIPT, VC.MATERIAL_RECEIPT, VC.PURCHASE_RETURN, VC.STOCK_TRANSFER },
            new[] { VC.SALE, VC.MATERIAL_ISSUE, VC.DR_NOTE, VC.CR_NOTE },
            new[] { VC.SALE, VC.MATERIAL_ISSUE },
        };

        /// <summary>
        /// The vouchers dated fromDate..toDate for the document status names (see eWayBillVchTypes):
        /// of vchType (0: every type of the document), of the voucher series group seriesCode (0: any),
        /// of the party partyCode (0: any), among vchCodes when given; with pendingOnly only those
        /// still without the document (e-way bill no., e-invoice acknowledgement, or either for both).
        /// Cancelled vouchers are left out. Each comes with its e-way bill, e-invoice and transport
        /// details as GSTRepository keeps them.
        /// </summary>
        public List<EWayBillVchDTO> getEWayBillVchList(int vchType, long seriesCode, DateTime fromDate, DateTime toDate, bool pendingOnly, long partyCode, int status, List<long> vchCodes = null)
        {
            var types = vchType != 0 ? new[] { vchType } : eWayBillVchTypes[status >= 1 && status <= 2 ? status : 0];
            var series = seriesCode > 0
                ? new HashSet<int>(oDbcontext.Master1Set.Where(m => m.MasterType == MC.SERIES_MAST && m.ParentGroupCode == seriesCode).Select(m => m.Code).ToList())
                : null;
            DateTime from = fromDate.Date, next = toDate.Date.AddDays(1);
            var gst = new GSTRepository(oDbcontext);
            var result = new List<EWayBillVchDTO>();
            foreach (var t in oDbcontext.Tran1Set.Where(t => t.Date >= from && t.Date < next).ToList().OrderBy(t => t.Date).ThenBy(t => t.VchCode))
            {
                int type = t.VchType ?? 0;
                if (!types.Contains(type) || (series != null && !series.Contains(t.VchSeriesCode ?? 0))) continue;
                if ((partyCode > 0 && t.MasterCode1 != partyCode) || (vchCodes != null && !vchCodes.Contains(t.VchCode)) || isVchCancelled(t.VchCode)) continue;
                var info = gst.loadVchOtherInfo(t.VchCode);
                bool hasEWB = !string.IsNullOrWhiteSpace(info.EWayBillNo), hasEInv = !string.IsNullOrWhiteSpace(info.EInvoiceAckNo);
                if (pendingOnly && (status == 1 ? hasEInv : status == 2 ? hasEInv || hasEWB : hasEWB)) continue;
                result.Add(new EWayBillVchDTO
                {
                    VchCode = t.VchCode, VchTypeCode = type, VchNo = t.VchNo, VchDate = t.Date ?? DateTime.MinValue,
                    VchSeries = getMasterNameByCode(t.VchSeriesCode ?? 0), ApprovalStatus = t.ApprovalStatus,
                    PartyName = t.MasterCode1.HasValue ? getMasterNameByCode(t.MasterCode1.Value) : "", Amount = t.VchAmtBaseCur ?? 0,
                    MCCode = t.MasterCode2, MCCode1 = stockVch(type) ? t.MasterCode1 ?? 0 : 0,
                    EWayBillNo = info.EWayBillNo, EWayBillDate = dateOrNull(info.EWayBillDate),
                    EInvAckNo = info.EInvoiceAckNo, EInvAckDate = dateOrNull(info.EInvoiceAckDate), EInvIRN = info.EInvoiceIrn,
                    CombinedEInvEWB = info.CombinedEwayBillEInvoice, QRCode = configOf<string[]>(GSTRepository.RECTYPE_VCH_OTHER_INFO_SIGNED, t.VchCode)?.FirstOrDefault(),
                    TransportName = info.TransportName ?? info.Transport, GRRRNo = info.GRNo, GRRRDate = dateOrNull(info.GrDate), Station = info.Station
                });
            }
            return result;
        }

        private static DateTime? dateOrNull(DateTime d) => d == DateTime.MinValue ? (DateTime?)null : d;
    }
}

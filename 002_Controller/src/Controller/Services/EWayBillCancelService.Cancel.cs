using System;
using System.Threading.Tasks;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// What a voucher holds for cancelling its e-way bill: the bill's number and date (from the voucher's other
    /// information), whether an e-invoice (IRN) is on it too, and whether the 24 hours the portal allows for a
    /// cancellation have passed since the bill was made.
    /// </summary>
    public class EWayBillCancelContext
    {
        public long VchCode { get; set; }
        public bool HasEWayBill { get; set; }
        public string EWayBillNo { get; set; }
        public DateTime EWayBillDate { get; set; }
        public bool HasEInvoice { get; set; }
        public bool IsBeyond24Hours { get; set; }
    }

    /// <summary>
    /// Outcome of one cancellation: cancelled, refused before the portal was asked (Blocked; for every voucher
    /// when the user may not cancel at all), or the portal's refusal, where it may say the bill is already
    /// cancelled. Title and Message are what the screens show.
    /// </summary>
    public class EWayBillCancelResult
    {
        public bool Success { get; set; }
        public bool Blocked { get; set; }
        public bool BlockedForAllVouchers { get; set; }
        public bool PortalSaysAlreadyCancelled { get; set; }
        public string EWayBillNo { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }

    public partial class EWayBillCancelService
    {
        /// <summary>Hours after its making within which the portal takes an e-way bill's cancellation.</summary>
        private const int CancelWindowHours = 24;

        private static IGSTRepository gstRepository() => ServiceRegistry.Resolve<IGSTRepository>();

        /// <summary>
        /// The e-way bill and e-invoice details of the voucher as they are saved with it.
        /// </summary>
        public EWayBillCancelContext getCancelContext(long vchCode)
        {
            var info = gstRepository().loadVchOtherInfo(vchCode);
            var ctx = new EWayBillCancelContext { VchCode = vchCode, EWayBillNo = string.Empty, EWayBillDate = DateTime.MinValue };
            if (info == null) return ctx;
            ctx.EWayBillNo = normalizeEWayBillNo(info.EWayBillNo);
            ctx.EWayBillDate = info.EWayBillDate;
            ctx.HasEWayBill = ctx.EWayBillNo.Length > 0;
            ctx.HasEInvoice = !CommonFnc.BlankStr(info.IrnNo) || !CommonFnc.BlankStr(info.EInvoiceIrn);
            ctx.IsBeyond24Hours = ctx.HasEWayBill && ctx.EWayBillDate > DateTime.MinValue
                && DateTime.Now - ctx.EWayBillDate > TimeSpan.FromHours(CancelWindowHours);
            return ctx;
        }

        /// <summary>
        /// Cancels the voucher's e-way bill on the portal; on success the bill is taken off the voucher and the
        /// cancellation is logged for the Cancelled E-Way Bills register. The voucher itself stays.
        /// </summary>
        public async Task<EWayBillCancelResult> cancelEWayBillAsync(long vchCode, int reasonCode, string reasonRemark, int vchType,
            string vchSeries, string vchNo, DateTime vchDate, string partyName)
        {
            const string title = "Cancel E-Way Bill";
            if (!isUserAllowedToCancel(out string reason))
                return new EWayBillCancelResult { Blocked = true, BlockedForAllVouchers = true, Title = "Can't Cancel!", Message = reason };

            var ctx = getCancelContext(vchCode);
            if (!ctx.HasEWayBill)
                return new EWayBillCancelResult { Blocked = true, Title = "Nothing to Cancel!", Message = $"Voucher {vchNo} does not have an E-Way Bill." };
            if (ctx.IsBeyond24Hours)
                return new EWayBillCancelResult
                {
                    Blocked = true, EWayBillNo = ctx.EWayBillNo, Title = "Can't Cancel!",
                    Message = $"E-Way Bill {ctx.EWayBillNo} was generated more than {CancelWindowHours} hours ago; the portal does not allow its cancellation."
                };

            var (success, msg, errorCode, alreadyCancelled) = await new GWSService()
                .CancelEwayBillFromGWS(ctx.EWayBillNo, reasonCode, reasonRemark, ctx.EWayBillDate, "", vchNo).ConfigureAwait(false);

            if (success)
            {
                removeEWayBillFromVch(vchCode);
                logAttempt(vchCode, vchType, vchNo, vchDate, partyName, ctx.EWayBillNo, ctx.EWayBillDate, reasonCode, reasonRemark,
                    (int)Domain.Gateway.GWSErrorCode.Success);
                return new EWayBillCancelResult
                {
                    Success = true, EWayBillNo = ctx.EWayBillNo, Title = "Success!",
                    Message = $"E-Way Bill {ctx.EWayBillNo} of voucher {vchNo} cancelled successfully on govt. portal."
                };
            }
            if (alreadyCancelled)
                return new EWayBillCancelResult
                {
                    PortalSaysAlreadyCancelled = true, EWayBillNo = ctx.EWayBillNo, Title = "Already Cancelled",
                    Message = $"The portal reports E-Way Bill {ctx.EWayBillNo} as already cancelled.\r\n\r\n" +
                              $"Do you want to remove it from voucher {vchNo} and record it in the Cancelled E-Way Bills Report?"
                };
            return new EWayBillCancelResult
            {
                EWayBillNo = ctx.EWayBillNo, Title = "E-Way Bill Cancellation Failed!",
                Message = $"E-Way Bill {ctx.EWayBillNo} could not be cancelled.\nReason: {msg}"
            };
        }

        /// <summary>
        /// The portal has the bill cancelled already: the voucher is brought in line (the bill taken off) and the
        /// cancellation recorded as reconciled. False when the voucher could not be updated.
        /// </summary>
        public bool reconcileAlreadyCancelled(long vchCode, int vchType, string vchNo, DateTime vchDate, string partyName,
            EWayBillCancelContext ctx, int reasonCode, string reasonRemark)
        {
            if (ctx == null || !ctx.HasEWayBill) return false;
            try
            {
                removeEWayBillFromVch(vchCode);
                log(vchCode, vchType, vchNo, vchDate, partyName, ctx.EWayBillNo, ctx.EWayBillDate, EWayBillCancelStatus.Reconciled, string.Empty);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Logs a cancellation attempt for the Cancelled E-Way Bills register: a success (GWS code Success) as
        /// cancelled, any other code with the code kept as the error.
        /// </summary>
        public void logAttempt(long vchCode, int vchType, string invoiceNo, DateTime vchDate, string party, string ewbNo, DateTime ewbDate,
            int reasonCode, string reasonRemark, int gwsErrorCode)
        {
            bool ok = gwsErrorCode == (int)Domain.Gateway.GWSErrorCode.Success;
            log(vchCode, vchType, invoiceNo, vchDate, party, ewbNo, ewbDate, ok ? EWayBillCancelStatus.Cancelled : 0,
                ok ? string.Empty : "GWS error " + gwsErrorCode);
        }

        private void log(long vchCode, int vchType, string vchNo, DateTime vchDate, string party, string ewbNo, DateTime ewbDate, int status, string error)
        {
            var repo = gstRepository();
            repo.logEWayBillCancellation(new EWayBillCancelDTO
            {
                MstId = vchCode,
                VoucherTypeId = vchType,
                VoucherTypeName = CommonFnc.vchType2FullName(vchType),
                Date = vchDate == DateTime.MinValue ? (DateTime?)null : vchDate,
                VoucherNumber = vchNo ?? string.Empty,
                PartyLedgerId = repo.getVchAccCode(vchCode),
                PartyLedgerName = party ?? string.Empty,
                EwbDate = ewbDate == DateTime.MinValue ? (DateTime?)null : ewbDate,
                EwbNumber = normalizeEWayBillNo(ewbNo),
                CreatedOn = DateTime.Now,
                ErrorMessage = error,
                Status = status
            });
        }

        /// <summary>Takes the e-way bill off the voucher: its number and dates and its e-way bill detail rows.</summary>
        private static void removeEWayBillFromVch(long vchCode)
        {
            ServiceRegistry.Resolve<IInvoiceRepository>().updateVchOtherInfoForEWayBill(vchCode, string.Empty, DateTime.MinValue, DateTime.MinValue, false);
            gstRepository().DeleteEWayBillDet(vchCode);
        }
    }
}

using System;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Services
{
    /// <summary>What BankRecoVoucherPoster.Post did: the saved voucher's code and number, or the reason it failed.</summary>
    public class BankRecoVoucherPostResult
    {
        public bool Ok { get; set; }
        public string Error { get; set; }
        public long VchCode { get; set; }
        public string VchNo { get; set; }
    }

    /// <summary>
    /// Posts the receipt or payment that the AI bank reconciliation creates for an unmatched statement line,
    /// through InvoiceService.createInvoice like the voucher screens: the bank is debited and the party credited
    /// for a deposit, the other way round for a withdrawal, in the first series of the type the user may use.
    /// </summary>
    public class BankRecoVoucherPoster
    {
        private const int DR = 1, CR = 2;

        /// <summary>The voucher type as the AI bank-reconciliation service names it ("receipt", "payment", ...).</summary>
        public static string VchTypeApiName(short vchType)
        {
            switch (vchType)
            {
                case VoucherConstants.RECEIPT: return "receipt";
                case VoucherConstants.PAYMENT: return "payment";
                default: return (CommonFnc.vchType2FullName(vchType) ?? "").Trim().ToLowerInvariant();
            }
        }

        public BankRecoVoucherPostResult Post(short vchType, string partyName, string bankName, double amount, DateTime date,
            string instrument, string narration, bool isDeposit)
        {
            var result = new BankRecoVoucherPostResult();
            try
            {
                var invoiceService = new InvoiceService();
                string series = invoiceService.GetSeriesList(vchType).FirstOrDefault();
                if (string.IsNullOrEmpty(series))
                {
                    result.Error = "No " + CommonFnc.vchType2FullName(vchType) + " series is open to you.";
                    return result;
                }
                double amt = Math.Round(amount, 2);
                var dto = new InvoiceDTO
                {
                    VchType = vchType,
                    VchSeriesName = series,
                    tmpVchSeriesCode = MasterHelper.MasterName2CodeIfExist(series, (int)MasterType.Series),
                    Date = date,
                    Narration = narration ?? "",
                    InstrumentNo = instrument ?? "",
                    Amount = amt,
                    MasterName1 = bankName,
                };
                dto.AccEntries.Add(new AccDetail { SrNo = 1, AccountName = bankName, AmountType = isDeposit ? DR : CR, AmtMainCur = amt, Date = date, VchType = vchType, InstrumentNo = instrument ?? "", ShortNar = narration ?? "" });
                dto.AccEntries.Add(new AccDetail { SrNo = 2, AccountName = partyName, AmountType = isDeposit ? CR : DR, AmtMainCur = amt, Date = date, VchType = vchType, ShortNar = narration ?? "" });

                string err = "";
                long code = 0;
                if (!invoiceService.createInvoice(dto, ref err, false, 0, ref code))
                {
                    result.Error = err;
                    return result;
                }
                result.Ok = true;
                result.VchCode = code;
                result.VchNo = invoiceService.getInvoiceByCode(code, vchType)?.VchNo ?? "";
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("[BANKRECO] voucher post failed", partyName + " | " + bankName, ex);
                result.Error = result.Ok ? result.Error : ex.Message;
            }
            return result;
        }
    }
}

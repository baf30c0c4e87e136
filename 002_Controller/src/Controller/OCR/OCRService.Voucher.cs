using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controller.OCR
{
    /// <summary>
    /// The read document turned into voucher data. The payload is the "json" part of the service's
    /// reply: the keys of OcrJsonData (parties, invoice number and date, lines, charges, totals), and for
    /// receipts and payments a "voucher_details" object: notes, amount, cash_bank_account (the cash or bank
    /// account the money went through, when the document names it), instrument_no, and entries (rows of
    /// account, amount, type "Dr"/"Cr", narration) when the document lists the accounts itself.
    /// </summary>
    public partial class OCRService
    {
        private static readonly string[] DateFormats =
            { "dd-MM-yyyy", "dd/MM/yyyy", "dd.MM.yyyy", "yyyy-MM-dd", "d-M-yyyy", "d/M/yyyy", "dd-MMM-yyyy", "dd MMM yyyy", "yyyy-MM-ddTHH:mm:ss" };

        /// <summary>
        /// The voucher data of a payload in standard form; null when it is not a JSON object. The whole
        /// payload is kept in <paramref name="unmapped"/> for the fields InvoiceDTO has no place for.
        /// </summary>
        public InvoiceDTO JsonToInvoiceDTO(string json, out OcrUnmappedDataDTO unmapped)
        {
            unmapped = null;
            if (string.IsNullOrWhiteSpace(json)) return null;
            JObject payload;
            try
            {
                payload = JObject.Parse(json);
            }
            catch (JsonException)
            {
                return null;
            }
            unmapped = new OcrUnmappedDataDTO { OriginalPayload = payload };
            OcrJsonData data = payload.ToObject<OcrJsonData>();

            var dto = new InvoiceDTO
            {
                Date = parseOcrDate(data.invoiceDate),
                VchNo = data.invoiceNo,
                Amount = (double)(data.totalAmount.HasValue ? data.totalAmount.Value : data.summary?.NetAmount ?? data.summary?.Total ?? 0m)
            };
            bool sale = isSaleSide(data.transactionType);
            string partyName = sale ? data.buyer?.Name ?? data.seller?.Name : data.seller?.Name ?? data.buyer?.Name;
            dto.MasterName1 = partyName ?? string.Empty;
            dto.PartyName = dto.MasterName1;
            dto.tmpPartyGstin = ((sale ? data.buyer?.Gstin ?? data.seller?.Gstin : data.seller?.Gstin ?? data.buyer?.Gstin) ?? string.Empty).Trim().ToUpperInvariant();
            if (sale ? data.buyer == null : data.seller != null)
            {
                dto.tmpPartyState = data.seller.State;
                dto.tmpPartyAddress = string.Join(", ", new[] { data.seller.AddressLine1, data.seller.AddressLine2, data.seller.City, data.seller.Pincode }.Where(x => !string.IsNullOrWhiteSpace(x)));
                dto.tmpPartyEmail = data.seller.Email;
                dto.tmpPartyPhone = data.seller.Phone;
            }
            else if (data.buyer != null)
            {
                dto.tmpPartyAddress = string.Join(", ", new[] { data.buyer.AddressLine1, data.buyer.AddressLine2 }.Where(x => !string.IsNullOrWhiteSpace(x)));
                dto.tmpPartyEmail = data.buyer.Email;
            }
            dto.VchOtherInfoDetails.PurchaseBillNo = data.invoiceNo;
            if (data.eInvoice != null)
            {
                dto.VchOtherInfoDetails.EInvoiceIrn = data.eInvoice.irn;
                dto.VchOtherInfoDetails.EInvoiceAckNo = data.eInvoice.ackNo;
            }
            if (data.lineItems != null)
            {
                dto.ItemEntries = data.lineItems.Where(l => l != null).Select(l => new ItemDetail
                {
                    ItemName = l.Name,
                    Qty = (double)(l.Qty ?? 0m),
                    QtyMainUnit = (double)(l.Qty ?? 0m),
                    Price = (double)(l.Rate ?? 0m),
                    Amt = (double)(l.Amount ?? 0m)
                }).ToList();
            }
            return dto;
        }

        /// <summary>The checks stored with a payload (its "validation" part); null when there are none.</summary>
        public OcrValidationDTO ParseValidation(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                return (JObject.Parse(json)["validation"] as JObject)?.ToObject<OcrValidationDTO>();
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// When the party's GSTIN passes its check, the PAN (characters 3 to 12) and the state digits
        /// (the first two) are taken from it; a GSTIN that fails is dropped.
        /// </summary>
        public static void applyGstinDerivedFields(InvoiceDTO dto)
        {
            if (dto == null || string.IsNullOrEmpty(dto.tmpPartyGstin)) return;
            string msg = null;
            if (!MasterHelper.GSTINValidation4CheckSum(dto.tmpPartyGstin, ref msg))
            {
                dto.tmpPartyGstin = string.Empty;
                return;
            }
            dto.tmpPartyStateTin = dto.tmpPartyGstin.Substring(0, 2);
            dto.tmpPartyPan = dto.tmpPartyGstin.Substring(2, 10);
        }

        /// <summary>
        /// True when the document names the cash or bank account the money went through: the party
        /// then goes on the row opposite that account.
        /// </summary>
        public static bool isOcrOppositeMoneyVch(OcrUnmappedDataDTO unmapped, bool receipt)
            => !string.IsNullOrWhiteSpace(unmapped?.Get("voucher_details", "cash_bank_account"));

        /// <summary>
        /// Receipt or payment as two rows: the cash or bank account first (debited on a receipt,
        /// credited on a payment), then the party on the other side, both for the document's amount.
        /// </summary>
        public static void applyOcrOppositeParty(InvoiceDTO dto, OcrUnmappedDataDTO unmapped, bool receipt)
        {
            if (dto == null) return;
            double amount = moneyAmount(dto, unmapped);
            dto.AccEntries = new List<AccDetail>
            {
                new AccDetail { AccountName = unmapped?.Get("voucher_details", "cash_bank_account")?.Trim(), AmtMainCur = amount, AmountType = receipt ? DR : CR },
                new AccDetail
                {
                    AccountName = partyOf(dto), AmtMainCur = amount, AmountType = receipt ? CR : DR,
                    InstrumentNo = unmapped?.Get("voucher_details", "instrument_no"), ShortNar = dto.VchOtherInfoDetails?.PurchaseBillNo
                }
            };
            dto.Amount = amount;
        }

        /// <summary>
        /// Receipt or payment without a named cash or bank account: the payment-mode row stays blank for
        /// the user to pick; the rows are the accounts the document lists, else the party for the amount.
        /// </summary>
        public static void applyOcrSingleEntries(InvoiceDTO dto, OcrUnmappedDataDTO unmapped, bool receipt)
        {
            if (dto == null) return;
            dto.AccEntries = new List<AccDetail> { new AccDetail { AccountName = string.Empty, AmountType = receipt ? DR : CR } };
            List<AccDetail> listed = listedEntries(unmapped);
            if (listed.Count > 0)
            {
                foreach (AccDetail row in listed) row.AmountType = receipt ? CR : DR;
                dto.AccEntries.AddRange(listed);
            }
            else
            {
                dto.AccEntries.Add(new AccDetail { AccountName = partyOf(dto), AmtMainCur = moneyAmount(dto, unmapped), AmountType = receipt ? CR : DR });
            }
            dto.Amount = dto.AccEntries.Skip(1).Sum(a => a.AmtMainCur);
        }

        /// <summary>
        /// The Dr and Cr rows the document lists, when it lists both sides (true); otherwise only the
        /// party row for the amount, its other side left to the user (false).
        /// </summary>
        public static bool applyOcrDoubleEntries(InvoiceDTO dto, OcrUnmappedDataDTO unmapped)
        {
            if (dto == null) return false;
            List<AccDetail> listed = listedEntries(unmapped);
            if (listed.Any(a => a.AmountType == DR) && listed.Any(a => a.AmountType == CR))
            {
                dto.AccEntries = listed;
                dto.Amount = listed.Where(a => a.AmountType == DR).Sum(a => a.AmtMainCur);
                return true;
            }
            dto.AccEntries = new List<AccDetail> { new AccDetail { AccountName = partyOf(dto), AmtMainCur = moneyAmount(dto, unmapped), AmountType = DR } };
            return false;
        }

        private const int DR = 1;
        private const int CR = 2;

        private static string partyOf(InvoiceDTO dto) => string.IsNullOrWhiteSpace(dto.PartyName) ? dto.MasterName1 : dto.PartyName;

        private static double moneyAmount(InvoiceDTO dto, OcrUnmappedDataDTO unmapped)
            => double.TryParse(unmapped?.Get("voucher_details", "amount"), NumberStyles.Any, CultureInfo.InvariantCulture, out double amt) && amt != 0
                ? amt : dto.Amount;

        /// <summary>The rows of voucher_details.entries that name an account.</summary>
        private static List<AccDetail> listedEntries(OcrUnmappedDataDTO unmapped)
        {
            var rows = new List<AccDetail>();
            if (!(unmapped?.OriginalPayload?["voucher_details"]?["entries"] is JArray entries)) return rows;
            foreach (JObject e in entries.OfType<JObject>())
            {
                string account = ((string)e["account"])?.Trim();
                if (string.IsNullOrEmpty(account)) continue;
                double.TryParse((string)e["amount"], NumberStyles.Any, CultureInfo.InvariantCulture, out double amount);
                rows.Add(new AccDetail
                {
                    AccountName = account,
                    AmtMainCur = amount,
                    AmountType = string.Equals(((string)e["type"])?.Trim(), "Cr", StringComparison.OrdinalIgnoreCase) ? CR : DR,
                    ShortNar = (string)e["narration"]
                });
            }
            return rows;
        }

        private static bool isSaleSide(string transactionType)
        {
            string t = (transactionType ?? "").Trim().ToLowerInvariant();
            return t.StartsWith("sale") || t == "receipt" || t == "credit note";
        }

        /// <summary>The document date as printed; DateTime.MinValue when none was read.</summary>
        private static DateTime parseOcrDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return DateTime.MinValue;
            return DateTime.TryParseExact(text.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)
                ? d.Date : DateTime.MinValue;
        }
    }
}

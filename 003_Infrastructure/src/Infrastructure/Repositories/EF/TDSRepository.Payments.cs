using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using VC = Controller.Constants.VoucherConstants;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The payee's earlier transactions and the TDS accounts and bill sundries, read from the vouchers
    /// (Tran1 / Tran2 account lines, InvoiceRepository.Vouchers.cs) and the masters: an expense of a TDS
    /// category is an account whose AccountDTO names the category; a TDS account has tax type 1 (TDS)
    /// and names the category it is kept for; a TDS bill sundry posts its purchase amount to a TDS
    /// account; salary TDS is the category of section 192.
    /// </summary>
    public partial class TDSRepository
    {
        private const short TAX_TYPE_TDS = 1;
        private const string SALARY_SECTION = "192";

        private List<(int Code, AccountDTO Dto)> accountDtos()
            => oDbcontext.ConfigSet.Where(c => c.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO).ToList()
                .Select(c => (c.Code, JsonConvert.DeserializeObject<AccountDTO>(c.Value ?? "{}"))).Where(a => a.Item2 != null).ToList();

        private string nameOf(int code) => oDbcontext.Master1Set.Where(m => m.Code == code).Select(m => m.Name).FirstOrDefault() ?? "";

        private List<(int Code, AccountDTO Dto)> tdsAccounts() => accountDtos().Where(a => a.Dto.TaxType == TAX_TYPE_TDS).OrderBy(a => a.Code).ToList();

        private long categoryCode(string catName)
            => string.IsNullOrWhiteSpace(catName) ? 0 : ShortMasterStore.FindByName(oDbcontext, MC.TDS_MAST, catName)?.Code ?? 0;

        /// <summary>The first TDS account kept for the category; "" when none.</summary>
        public string getTDSAccountFromTDSCatCode(long TDSCatCode)
        {
            var acc = tdsAccounts().FirstOrDefault(a => TDSCatCode != 0 && categoryCode(a.Dto.TDSCatName) == TDSCatCode);
            return acc.Dto == null ? "" : nameOf(acc.Code);
        }

        /// <summary>The TDS accounts, but those kept for a salary (section 192) category.</summary>
        public List<string> getTDSNonSalaryAccounts()
        {
            var cats = new TDSMastRepository(oDbcontext);
            return tdsAccounts().Where(a => string.IsNullOrWhiteSpace(a.Dto.TDSCatName)
                    || (cats.getTDSCatMastDTO(MC.TDS_MAST, a.Dto.TDSCatName, DateTime.Today)?.TDSSecCode ?? "").Trim() != SALARY_SECTION)
                .Select(a => nameOf(a.Code)).ToList();
        }

        /// <summary>The bill sundries whose purchase amount goes to a TDS account, by name.</summary>
        public List<string> getTDSApplicableBSList()
        {
            var tdsNames = new HashSet<string>(tdsAccounts().Select(a => nameOf(a.Code).Trim()), StringComparer.OrdinalIgnoreCase);
            return oDbcontext.ConfigSet.Where(c => c.RecType == BSMastRepository.RECTYPE_BS_DTO).ToList()
                .Where(c => tdsNames.Contains((JsonConvert.DeserializeObject<BSMastDTO>(c.Value ?? "{}")?.PurcAccName ?? "").Trim()))
                .Select(c => nameOf(c.Code)).Where(n => n.Length > 0).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>The TDS bill sundry a purchase starts with: the first of getTDSApplicableBSList; "" when none.</summary>
        public string selectTDSBS() => getTDSApplicableBSList().FirstOrDefault() ?? "";

        /// <summary>
        /// The payee's vouchers up to upTo (this year's, exclVchCode left out) with an expense of the
        /// TDS category (catCode 0: of the account expCode), and the expense amount of each. The payee
        /// is payeeCode and, when pan is given, every account with that PAN. Also tells whether one of
        /// them posts to a TDS account (TDS already deducted on them).
        /// </summary>
        private List<(GeneralDTO Row, bool Deducted)> payeeExpenses(long catCode, long expCode, long payeeCode, string pan, DateTime upTo, long exclVchCode)
        {
            int excl = (int)exclVchCode;
            DateTime next = upTo.Date.AddDays(1);
            pan = (pan ?? "").Trim().ToUpperInvariant();
            var expense = new Dictionary<int, bool>();
            var payee = new Dictionary<int, bool>();
            var tds = new Dictionary<int, bool>();
            bool isExpense(int acc) => expense.TryGetValue(acc, out bool e) ? e
                : expense[acc] = catCode != 0 ? getExpTDSCategoryCode(acc) == catCode : acc == expCode;
            bool isPayee(int acc) => payee.TryGetValue(acc, out bool p) ? p
                : payee[acc] = acc == payeeCode || (pan.Length > 0 && getITPANForMastercode(acc).ToUpperInvariant() == pan);
            bool isTDS(int acc) => tds.TryGetValue(acc, out bool t) ? t : tds[acc] = account(acc)?.TaxType == TAX_TYPE_TDS;

            var result = new List<(GeneralDTO, bool)>();
            var lines = oDbcontext.Tran2Set.Where(l => l.RecType == VC.T2_ACC_DATA && l.VchCode != excl && l.Date < next).ToList();
            foreach (var vch in lines.GroupBy(l => l.VchCode).OrderBy(g => g.First().Date).ThenBy(g => g.Key))
            {
                double amt = vch.Where(l => isExpense(l.MasterCode1 ?? 0)).Sum(l => l.Value1);
                if (amt <= 0 || !vch.Any(l => !isExpense(l.MasterCode1 ?? 0) && isPayee(l.MasterCode1 ?? 0))) continue;
                var first = vch.First();
                result.Add((new GeneralDTO
                {
                    L1 = vch.Key, S1 = first.VchNo ?? "", S2 = Controller.Helpers.MasterHelper.VchType2ShortName(first.VchType),
                    Date1 = first.Date, D1 = amt
                }, vch.Any(l => isTDS(l.MasterCode1 ?? 0))));
            }
            return result;
        }

        /// <summary>
        /// The total of the payee's expenses of TDS category expCode (expense account mCode when the
        /// category is 0) in the year up to txnDate, voucher vchCode left out: what the payee was paid
        /// or credited before, for the category's threshold.
        /// </summary>
        public double checkPayeeTansactions(long expCode, long mCode, DateTime txnDate, long vchCode, long payeeCode)
            => payeeExpenses(expCode, mCode, payeeCode, "", txnDate, vchCode).Sum(x => x.Row.D1);

        /// <summary>
        /// The payee's (mCode, and the accounts with the PAN itPAN) earlier vouchers of TDS category
        /// expCode in the year up to txnDate, voucher vchCode left out: L1 the voucher code, S1 its
        /// number, S2 its type, Date1 its date, D1 the expense. tdsApplicable tells that TDS was already
        /// applied to them (one posts to a TDS account); tdsThresholdAmt is the category's threshold
        /// for the payee.
        /// </summary>
        public List<GeneralDTO> getAllPrevPaymentVchToCalTDS(long expCode, long mCode, DateTime txnDate, long vchCode, string itPAN, out bool tdsApplicable, out double tdsThresholdAmt)
        {
            var rows = expCode == 0 ? new List<(GeneralDTO Row, bool Deducted)>() : payeeExpenses(expCode, 0, mCode, itPAN, txnDate, vchCode);
            tdsApplicable = rows.Any(r => r.Deducted);
            tdsThresholdAmt = expCode == 0 ? 0 : getPayeeTDSCategroyDetails(mCode, expCode, txnDate)?.ThresholdLimit ?? 0;
            return rows.Select(r => r.Row).ToList();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The TDS facts of accounts and categories: an account's PAN, IT-return flag, TDS applicability,
    /// TDS category (by name) and deductee category come from the AccountDTO its master saved
    /// (AccountRepository, Config RECTYPE_ACCOUNT_DTO), the PAN else from its GSTIN; TDS categories are
    /// TDS_MAST masters with their rates as TDSMastRepository keeps them. The TDS references of vouchers
    /// are in TDSRepository.Refs.cs.
    /// </summary>
    public partial class TDSRepository : ITDSRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public TDSRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private AccountDTO account(long code)
        {
            int c = (int)code;
            string json = oDbcontext.ConfigSet.Where(x => x.RecType == AccountRepository.RECTYPE_ACCOUNT_DTO && x.Code == c).Select(x => x.Value).FirstOrDefault();
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<AccountDTO>(json);
        }

        /// <summary>
        /// The PAN of the account's master, else characters 3 to 12 of its GSTIN; "" when neither.
        /// </summary>
        public string getITPANForMastercode(long masterCode)
        {
            string pan = account(masterCode)?.Address?.ITPAN;
            if (!string.IsNullOrWhiteSpace(pan)) return pan.Trim();
            string gstin = (new AccountRepository(oDbcontext).getGSTINForPartyCode(masterCode) ?? "").Trim();
            return gstin.Length >= 12 ? gstin.Substring(2, 10) : "";
        }

        public bool checkIfITReturnNotFiled(long masterCode) => account(masterCode)?.ITReturnNotFiled ?? false;

        /// <summary>
        /// The TDS category the expense account names; 0 when none.
        /// </summary>
        public long getExpTDSCategoryCode(long expCode)
        {
            string cat = account(expCode)?.TDSCatName;
            return string.IsNullOrWhiteSpace(cat) ? 0 : ShortMasterStore.FindByName(oDbcontext, MC.TDS_MAST, cat)?.Code ?? 0;
        }

        public long getTDSCatCode(long expCode) => getExpTDSCategoryCode(expCode);

        public bool checkforTDSTaxType(long expCode) => account(expCode)?.TDSApplicable ?? false;

        public List<string> getTDSMasterList()
            => oDbcontext.Master1Set.Where(m => m.MasterType == MC.TDS_MAST).Select(m => m.Name).ToList().OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();

        /// <summary>
        /// The payee's deductee category (AccountDTO.TDSDeducteeCatCode); 0 when none.
        /// </summary>
        public int getTDSPayeeCategory(long tdsPayeeCat) => account(tdsPayeeCat)?.TDSDeducteeCatCode ?? 0;

        /// <summary>
        /// The rates of TDS category expCode in force on txnDate (today when none) for the payee's
        /// deductee category: the category's rate rows are ordered by deductee category (1 = the first);
        /// the first row when the payee names none; null when the category has no rates.
        /// </summary>
        public TDSCatDetDTO getPayeeTDSCategroyDetails(long payeeCode, long expCode, DateTime? txnDate = null)
        {
            var rates = new TDSMastRepository(oDbcontext).loadDataFromMasterSupport(expCode, txnDate ?? DateTime.Today);
            if (rates.Count == 0) return null;
            int payeeCat = getTDSPayeeCategory(payeeCode);
            var det = payeeCat >= 1 && payeeCat <= rates.Count ? rates[payeeCat - 1] : rates[0];
            det.PayeeCatCode = payeeCat;
            return det;
        }
    }
}

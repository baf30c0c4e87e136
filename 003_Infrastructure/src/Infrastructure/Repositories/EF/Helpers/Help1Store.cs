using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.Helpers;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF.Helpers
{
    /// <summary>
    /// HELP1, the name list the master browse (CBrHelp1) reads: for each master a row of its name (NameOrAlias 1) and
    /// one of its alias (2) when it has one, under the browse record type of its master type (MasterConstants.H1_*; an
    /// account also under 107; an optional field's master under the record type of its field's list) and master series 0, with its
    /// status (Master1.RecordStatus: 0 active). The repositories keep a master's rows when
    /// they save, rename or delete it (Keep, Drop, before their SaveChanges); Regen rebuilds them (the engine's
    /// RegenHelp1, and a new company's predefined masters).
    /// </summary>
    public static class Help1Store
    {
        private static readonly Dictionary<int, int> recTypes = new Dictionary<int, int>
        {
            { MasterConstants.AGRP_MAST, MasterConstants.H1_AGRP }, { MasterConstants.ACC_MAST, MasterConstants.H1_ACC },
            { MasterConstants.CCGRP_MAST, MasterConstants.H1_CCGRP }, { MasterConstants.CC_MAST, MasterConstants.H1_CC },
            { MasterConstants.IGRP_MAST, MasterConstants.H1_IGRP }, { MasterConstants.ITEM_MAST, MasterConstants.H1_ITEM },
            { MasterConstants.CUR_MAST, MasterConstants.H1_CUR }, { MasterConstants.UNIT_MAST, MasterConstants.H1_UNIT },
            { MasterConstants.BS_MAST, MasterConstants.H1_BS }, { MasterConstants.MCGRP_MAST, MasterConstants.H1_MCGRP },
            { MasterConstants.MC_MAST, MasterConstants.H1_MC }, { MasterConstants.FORM_MAST, MasterConstants.H1_FORM },
            { MasterConstants.ST_MAST, MasterConstants.H1_ST }, { MasterConstants.PT_MAST, MasterConstants.H1_PT },
            { MasterConstants.BOM_MAST, MasterConstants.H1_BOM }, { MasterConstants.BROKER_MAST, MasterConstants.H1_BROKER },
            { MasterConstants.AUTHOR_MAST, MasterConstants.H1_AUTHOR }, { MasterConstants.SERIES_MAST, MasterConstants.H1_SERIES },
            { MasterConstants.TDS_MAST, MasterConstants.H1_TDS }, { MasterConstants.PARTY_MAST, MasterConstants.H1_PARTYMAST },
            { MasterConstants.BRANCH_MAST, MasterConstants.H1_BRANCH_MAST }, { MasterConstants.TAX_CATEGORY_MAST, MasterConstants.H1_TAX_CATEGORY_MAST },
            { MasterConstants.MAST_SERIES_GRP_MAST, MasterConstants.H1_MAST_SERIES_GRP }, { MasterConstants.EMPLOYEE_MAST, MasterConstants.H1_EMPLOYEE },
            { MasterConstants.EMP_GRP_MAST, MasterConstants.H1_EMP_GRP }, { MasterConstants.SALARY_COMPONENT_MAST, MasterConstants.H1_SAL_COMP },
            { MasterConstants.DS_MAST, MasterConstants.H1_DS }, { MasterConstants.MS_MAST, MasterConstants.H1_MS },
            { MasterConstants.SCHEME_MAST, MasterConstants.H1_SCHEME }, { MasterConstants.EXECUTIVE_MAST, MasterConstants.H1_EXECUTIVE },
            { MasterConstants.CONT_GRP_MAST, MasterConstants.H1_CONT_GRP }, { MasterConstants.CONTACT_MAST, MasterConstants.H1_CONTACT },
            { MasterConstants.VCH_SERIES_GRP_MAST, MasterConstants.H1_VCH_SERIES_GRP }, { MasterConstants.BILL_REFGRP_MAST, MasterConstants.H1_BILL_REFGRP },
            { MasterConstants.BATCH_REFGRP_MAST, MasterConstants.H1_BATCH_REFGRP }, { MasterConstants.ORDER_REFGRP_MAST, MasterConstants.H1_ORDER_REFGRP },
            { MasterConstants.COUNTRY_MAST, MasterConstants.H1_COUNTRY_MAST }, { MasterConstants.STATE_MAST, MasterConstants.H1_STATE_MAST },
            { MasterConstants.CITY_MAST, MasterConstants.H1_CITY_MAST }, { MasterConstants.REGION_MAST, MasterConstants.H1_REGION_MAST },
            { MasterConstants.AREA_MAST, MasterConstants.H1_AREA_MAST }, { MasterConstants.CONT_DEPT_MAST, MasterConstants.H1_CONT_DEPT_MAST },
            { MasterConstants.CRM_SOURCE_MAST, MasterConstants.H1_SOURCE_MAST }, { MasterConstants.CALL_CLOSE_SUB_STATUS_MAST, MasterConstants.H1_CLOSE_CALL_SUB_STATUS },
            { MasterConstants.NEXT_ACTION_MAST, MasterConstants.H1_NEXT_ACTION }, { MasterConstants.SALUTATION_MAST, MasterConstants.H1_SALUTATION_MAST },
            { MasterConstants.CALL_OPEN_SUB_STATUS_MAST, MasterConstants.H1_OPEN_CALL_SUB_STATUS }, { MasterConstants.CALL_CATEGORY_ENQUIRY_MAST, MasterConstants.H1_ENQUIRY_CALL_CATEGORY },
            { MasterConstants.CALL_CATEGORY_SUPPORT_MAST, MasterConstants.H1_SUPPORT_CALL_CATEGORY }, { MasterConstants.TRADE_MAST, MasterConstants.H1_TRADE_MAST },
            { MasterConstants.ITEM_CATEGORY_MAST, MasterConstants.H1_ITEM_CATEGORY_MAST }, { MasterConstants.ACC_CATEGORY_MAST, MasterConstants.H1_ACC_CATEGORY_MAST },
            { MasterConstants.FAQ_GRP_ENQUIRY_MAST, MasterConstants.H1_ENQUIRY_FAQ_GRP }, { MasterConstants.FAQ_GRP_SUPPORT_MAST, MasterConstants.H1_SUPPORT_FAQ_GRP },
        };

        /// <summary>The rows the master should have (none for a master type the browse does not list).</summary>
        private static List<Help1Entity> rowsOf(Master1Entity m)
        {
            var rows = new List<Help1Entity>();
            if (m == null || !recTypes.TryGetValue(m.MasterType, out int h1) && (h1 = ofRecType(m.MasterType)) == 0) return rows;
            // An account is also listed under 107 (H1_JRNL), the accounts browse of the ledger and report options
            // (RepOptionViewCodes.RecType.Account); a discount structure of one discount (Option2, its NoOfDisc) also
            // under 501 (H1_DS_SINGLE), the item master's list when the item-wise discount type is 0.
            foreach (int recType in m.MasterType == MasterConstants.ACC_MAST ? new[] { h1, MasterConstants.H1_JRNL }
                : m.MasterType == MasterConstants.DS_MAST && m.Option2 == 1 ? new[] { h1, MasterConstants.H1_DS_SINGLE } : new[] { h1 })
            foreach (var (text, nameOrAlias) in new[] { (m.Name, (short)1), (m.Alias, (short)2) })
                if (!string.IsNullOrWhiteSpace(text))
                    rows.Add(new Help1Entity
                    {
                        RecordType = (short)recType, MasterSeries = 0, Code = m.Code, NameOrAlias = nameOrAlias, NameAlias = text.Trim(),
                        MasterType = m.MasterType, Status = (short)(m.RecordStatus ?? 0), Name = m.Name, Alias = m.Alias, PrintName = m.PrintName,
                        ParentCode = m.ParentGroupCode, AdditionalInfo = "", DefaultMCCode = 0
                    });
            return rows;
        }

        /// <summary>
        /// The record type an optional field's master is listed under, the one the field's list reads: field n of an
        /// item, account, material centre, employee, contact or cost centre (master types OF1_* + n-1, n 1-10) under
        /// H1_OF1_* + n-1, as MasterFormHelper.getOFRecType and the master optional fields page pair them; a voucher
        /// optional field's master (1000-5000) under its master type (MasterService.getOFRecTypeMastType). 0 for others.
        /// </summary>
        private static int ofRecType(int t)
            => t >= MasterConstants.OF1_ITEM_MAST && t < MasterConstants.OF1_CC_MAST + 10 && (t - MasterConstants.OF1_ITEM_MAST) % 50 < 10
                ? t + (t < MasterConstants.OF1_CONTACT_MAST ? 100 : 150) : MasterHelper.VchOFFromMastType(t, out _, out _) ? t : 0;

        /// <summary>Brings the master's rows in line with it (its rows kept in place where their key stays); saved with the caller's SaveChanges.</summary>
        public static void Keep(IMasterDbContext db, Master1Entity master)
        {
            int code = master.Code;
            var have = db.Help1Set.Where(h => h.Code == code).ToList();
            var want = rowsOf(master);
            foreach (var h in have.Where(h => !want.Any(w => sameKey(w, h))))
                db.Help1Set.Remove(h);
            foreach (var w in want)
            {
                var h = have.FirstOrDefault(x => sameKey(x, w));
                if (h == null) { db.Help1Set.Add(w); continue; }
                h.NameAlias = w.NameAlias; h.MasterType = w.MasterType; h.Status = w.Status; h.Name = w.Name; h.Alias = w.Alias;
                h.PrintName = w.PrintName; h.ParentCode = w.ParentCode;
            }
        }

        /// <summary>Removes the rows of a master being deleted; saved with the caller's SaveChanges.</summary>
        public static void Drop(IMasterDbContext db, int code)
        {
            foreach (var h in db.Help1Set.Where(h => h.Code == code).ToList()) db.Help1Set.Remove(h);
        }

        /// <summary>Rebuilds the rows of every master of the type (0: of all masters) and saves them.</summary>
        public static void Regen(IMasterDbContext db, int masterType)
        {
            foreach (var h in db.Help1Set.Where(h => masterType == 0 || h.MasterType == masterType).ToList()) db.Help1Set.Remove(h);
            db.SaveChanges();
            foreach (var m in db.Master1Set.Where(m => masterType == 0 || m.MasterType == masterType).ToList())
                foreach (var row in rowsOf(m)) db.Help1Set.Add(row);
            db.SaveChanges();
        }

        private static bool sameKey(Help1Entity a, Help1Entity b)
            => a.RecordType == b.RecordType && a.MasterSeries == b.MasterSeries && a.NameOrAlias == b.NameOrAlias;
    }
}

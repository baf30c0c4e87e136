/*
 * Carries the settings and running totals handed to a voucher import, and the tallies it reports
 * back, as plain mutable property bags with no behavior of their own. ImportVchContextDTO mixes
 * flags, integer codes, strings, long totals and GST field-mapping lists. ImportVchResultDTO holds
 * per-outcome counts plus message text, and InputModeConstants supplies two fixed integer codes.
 * Nothing here enforces an order of calls; callers set and read properties as they need.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    // ===== INPUT =====
    public partial class ImportVchContextDTO
    {
        public bool uifrmVismoRoundoffBy { get; set; }
        public bool roundingMethod { get; set; }
        public int vsmORndBrule { get; set; }
        public bool showCurSysDiff { get; set; }
        public bool vbAlwAddRnOff { get; set; }
        public bool uifrmVmchCnfgSD { get; set; }
        public string dSerAc { get; set; }
        public int curCurDigit { get; set; }

        public int uifrmimpVDBEntryModeD { get; set; }
        public int tDBkCode { get; set; }
        public bool istPhyStk { get; set; }
        public int parSvCode { get; set; }
        public int importStkValType { get; set; }
        public string stkValMethod { get; set; }
        public string OPType { get; set; }
        public string vDBDtString { get; set; }
        public string hQCode { get; set; }
        public string gSBCode { get; set; }
        /// <summary>
        /// Totals are long, so they hold whole numbers only; any fractional amount must be scaled
        /// or rounded before it is stored here.
        /// </summary>
        public long GrsAmt { get; set; }
        public long totDisc { get; set; }
        public long totBCess { get; set; }
        public long totNetAmt { get; set; }
        public long totCrnAmt { get; set; }
        public long totTaxAmt { get; set; }
        public int totPks { get; set; }
        public int uifrmVDBEntryMode { get; set; }
        public long otherAdd { get; set; }
        /// <summary>
        /// Defaults to DateTime.MinValue when never set, not null, so a null check cannot tell an
        /// unset date from an assigned one.
        /// </summary>
        public DateTime INVMinDt { get; set; }
        public long TCSAmt { get; set; }
        public long FrCTotAmt { get; set; }
        public int optRndOffMargin { get; set; }
        public long DispTotAmt { get; set; }
        public long DispBalAmt { get; set; }
        public string DispOPType { get; set; }
        public string vuId { get; set; }
        public string FinVersion { get; set; }
        public string QTypName { get; set; }
        public string LocCode { get; set; }
        public string OrgHSN { get; set; }
        public string dbDiscFlag { get; set; }

        public bool isDSaleCashBillType { get; set; }
        public string dbSlNo { get; set; }
        public string tDBName { get; set; }
        public string tDBBill { get; set; }
        public string vDBGRNNo { get; set; }
        public string dbPayDays { get; set; }
        public bool vbCrdTDRequired { get; set; }
        public bool vbKeepPackOFF { get; set; }
        public bool vbModifyCancelOrder { get; set; }
        public bool vbSavetoIRNGen { get; set; }
        public bool lbCrDtprnInvClick { get; set; }
        public bool vbInvInPU { get; set; }
        public bool lbGenIRN { get; set; }

        /// <summary>
        /// The mapping lists start empty rather than null, so callers can add to or enumerate them
        /// at once; a setter can still replace them with null.
        /// </summary>
        public List<FormatFieldMapping> CGstMap { get; set; } = new List<FormatFieldMapping>();
        public List<FormatFieldMapping> SGstMap { get; set; } = new List<FormatFieldMapping>();
        public List<FormatFieldMapping> IGstMap { get; set; } = new List<FormatFieldMapping>();
        public List<PredefinedBSEntry> PredefinedBSList { get; set; } = new List<PredefinedBSEntry>();
        public string SchemeXML { get; set; }
        public string BatchCnfg { get; set; }
    }

    // ===== OUTPUT =====
    public partial class ImportVchResultDTO
    {
        /// <summary>
        /// All counts start at 0, and no code here ties them to one another, so any sum between
        /// them holds only if the code that fills them keeps it.
        /// </summary>
        public int ProcessedCount { get; set; }
        public int ImportedCount { get; set; }
        public int AddCount { get; set; }
        public int ModifyCount { get; set; }
        public int SkipCount { get; set; }
        public int ForceSaveCount { get; set; }
        public int ErrorCount { get; set; }
        public int StockInvalidCount { get; set; }
        public int ReconStatusWarningCount { get; set; }
        public int MobileSmsFailedCount { get; set; }
        public string Message { get; set; }
        public string ErrorDetails { get; set; }
        /// <summary>
        /// Has no initializer, unlike the context lists, so it is null until assigned and readers
        /// must check it before enumerating.
        /// </summary>
        public List<string> ErrorLogEntries { get; set; }
    }

    // ===== Shared constants =====
    public static class InputModeConstants
    {
        /// <summary>
        /// As const fields, these values are copied into calling assemblies at compile time, so
        /// changing one needs those callers rebuilt.
        /// </summary>
        public const int Add = 0;
        public const int Modify = 1;
    }
}

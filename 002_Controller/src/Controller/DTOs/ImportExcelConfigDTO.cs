/*
 * Holds the settings for an Excel import. These are index fields for masters, branches and
 * ledgers, voucher type and series ids, default Qty and Amt, a date format string and a cash
 * account id. ErrAcCrSheet is a list of strings that stays null until assigned.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class ImportExcelConfigDTO
    {
        public bool DefaultsSetFromSys { get; set; }
        public bool ProductTransPostingPartyIsMdl { get; set; }
        public int AcMasterIdx { get; set; }
        public int ProdMasterIdx { get; set; }
        public int CategoryMasterIdx { get; set; }
        public int BranchIdx { get; set; }
        public short VchTypeId { get; set; }
        public short VchSeriesId { get; set; }
        public double Qty { get; set; }
        public double Amt { get; set; }
        public List<string> ErrAcCrSheet { get; set; }
        public string VchDateFormat { get; set; }
        public short TrfInDayNday { get; set; }
        public int TransFromBranchIdx { get; set; }
        public int TransToBranchIdx { get; set; }
        public short CashAcctId { get; set; }
        public string Transportation { get; set; }
        /// <summary>
        /// SundryDiscLedgIdx and SchemeLedgIdx are short while SundryDiscLossLedgIdx is int, so the
        /// first two hold at most 32,767.
        /// </summary>
        public short SundryDiscLedgIdx { get; set; }
        public int SundryDiscLossLedgIdx { get; set; }
        public short SchemeLedgIdx { get; set; }
    }
}

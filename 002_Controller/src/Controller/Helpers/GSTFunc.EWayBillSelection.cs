// The e-way bill / e-invoice voucher selection screen's members: the report options of its check and generation
// reports, the temp folders of the offline (JSON / Excel) files, and its generation and printing calls. Generation,
// the portal error check and printing go through the GST portal (a GST Suvidha Provider with the company's portal
// sign-in); that client is not in this tree, so those calls report that the portal is not available, as the
// stand-ins of GSTFunc.EInvoiceGeneration.cs do, and no IRN, acknowledgement or e-way bill number is made up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        private const string PortalNotAvailable = "GST portal client is not available in this build.";

        /// <summary>
        /// Whether a voucher type is a GST invoice document the e-invoice portal takes: sale and the debit and credit
        /// notes (a note may be a service document without items).
        /// </summary>
        public static bool InvVch(int vchType)
        {
            return vchType == VoucherConstants.SALE || vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE;
        }

        /// <summary>The options shared by the screen's reports: dates, the selected vouchers, series group, warehouse,
        /// the chosen way (1 API, 2 JSON, 3 Govt. template, 4 plain Excel) and the GSP.</summary>
        private static RepOptionsDTO ewbRepOptions(int repID, List<long> vchCodes, DateTime startDate, DateTime endDate, long vchSeriesGrpCode,
            bool filterOnWH, long godownCode, int optionSel, int gspCode)
        {
            return new RepOptionsDTO
            {
                RepID = repID,
                StartDate = startDate,
                EndDate = endDate,
                SelectedVchCol = vchCodes ?? new List<long>(),
                tmpVchSeriesGrpCode = vchSeriesGrpCode,
                tmpMCCode = filterOnWH ? (int)godownCode : 0,
                Int3 = optionSel,
                tmpMasterCode1 = gspCode,
            };
        }

        private static List<int> ewbDateOptions() => new List<int> { RepOptions.OPT_START_DATE, RepOptions.OPT_END_DATE };

        /// <summary>Options of the e-invoice details check report (IRN details of the selected vouchers).</summary>
        public static void BuildCheckEInvoiceDetailsRepOptions(List<long> vchCodes, DateTime startDate, DateTime endDate, long vchSeriesGrpCode,
            bool filterOnWH, long godownCode, int optionSel, int gspCode, bool includeServDoc, ref RepOptionsDTO repOpt, ref List<int> option)
        {
            repOpt = ewbRepOptions(RepIDs.RID_GST_EINV_GEN_IRN_DET, vchCodes, startDate, endDate, vchSeriesGrpCode, filterOnWH, godownCode, optionSel, gspCode);
            repOpt.Bool1 = includeServDoc;
            option = ewbDateOptions();
        }

        /// <summary>Options of the e-way bill details check report of the selected vouchers.</summary>
        public static void BuildCheckEWayBillDetailsRepOptions(List<long> vchCodes, DateTime startDate, DateTime endDate, long vchSeriesGrpCode,
            bool filterOnWH, long godownCode, int optionSel, int gspCode, ref RepOptionsDTO repOpt, ref List<int> option)
        {
            repOpt = ewbRepOptions(RepIDs.RID_GST_UP_EWAYBILL_REG, vchCodes, startDate, endDate, vchSeriesGrpCode, filterOnWH, godownCode, optionSel, gspCode);
            option = ewbDateOptions();
        }

        /// <summary>
        /// Options of the e-invoice generation form; the export folder goes to FilePath1 (a failure to get it is
        /// returned in exportMsg). Bool2 marks the combined e-invoice + e-way bill mode.
        /// </summary>
        public static void BuildEInvoiceRepOptions4Form(List<long> vchCodes, DateTime startDate, DateTime endDate, long vchSeriesGrpCode,
            bool filterOnWH, long godownCode, int optionSel, int gspCode, bool includeServDoc, bool withEWayBill,
            ref RepOptionsDTO repOpt, ref List<int> option, ref string exportMsg)
        {
            repOpt = ewbRepOptions(RepIDs.RID_GST_GEN_PRINT_EWAY_EINVOICE, vchCodes, startDate, endDate, vchSeriesGrpCode, filterOnWH, godownCode, optionSel, gspCode);
            repOpt.Bool1 = includeServDoc;
            repOpt.Bool2 = withEWayBill;
            repOpt.FilePath1 = GetAppPathForExport(out string err);
            exportMsg = err;
            option = ewbDateOptions();
        }

        /// <summary>Options of the e-way bill generation form; the export folder as for e-invoices.</summary>
        public static void BuildEWayBillRepOptions4Form(List<long> vchCodes, DateTime startDate, DateTime endDate, long vchSeriesGrpCode,
            bool filterOnWH, long godownCode, int optionSel, int gspCode, ref RepOptionsDTO repOpt, ref List<int> option, ref string exportMsg)
        {
            repOpt = ewbRepOptions(RepIDs.RID_GST_GEN_PRINT_EWAY_EINVOICE, vchCodes, startDate, endDate, vchSeriesGrpCode, filterOnWH, godownCode, optionSel, gspCode);
            repOpt.FilePath1 = GetAppPathForExport(out string err);
            exportMsg = err;
            option = ewbDateOptions();
        }

        /// <summary>Temp folder of the offline files under the export folder: EInvJson for e-invoices, EWBJson for e-way bills.</summary>
        public static string TempJsonFolder(string appPath, bool eInvoice)
        {
            return Path.Combine(appPath ?? "", eInvoice ? "EInvJson" : "EWBJson");
        }

        /// <summary>Deletes the files of the mode's temp folder (the folder stays); a missing folder is left alone.</summary>
        public static void ClearTempJsonFolder(string appPath, bool eInvoice)
        {
            string folder = TempJsonFolder(appPath, eInvoice);
            if (!Directory.Exists(folder)) return;
            foreach (string f in Directory.GetFiles(folder)) File.Delete(f);
        }

        /// <summary>
        /// Writes the offline upload file (JSON / Govt. template / plain Excel) of the options' vouchers. The file
        /// layout is the portal's, built from the portal client's voucher mapping, which is not in this tree: nothing
        /// is written, actionTaken stays false and resultMsg says why.
        /// </summary>
        public static void GenEwbandEinvFile(RepOptionsDTO repOpt, ref bool actionTaken, ref bool actionTakenEInv, ref string filePath, ref string resultMsg)
        {
            actionTaken = false;
            actionTakenEInv = false;
            filePath = "";
            resultMsg = "E-Way Bill / E-Invoice file generation: " + PortalNotAvailable;
        }

        /// <summary>One error row of the screen's error grid: date, vch no., party, message, code, series, voucher code.</summary>
        private static string[] ewbErrorRow((long vchCode, string vchNo, string series, int vchType, DateTime date) v, string msg)
        {
            return new[] { v.date.ToString("dd-MM-yyyy"), v.vchNo ?? "", "", msg, "", v.series ?? "", v.vchCode.ToString() };
        }

        /// <summary>The failed portal check: one row whose message (field 3) says the portal cannot be reached.</summary>
        private static List<string[]> portalCheckFailed(string what)
        {
            return new List<string[]> { new[] { "", "", "", what + ": " + PortalNotAvailable, "", "", "0" } };
        }

        /// <summary>
        /// Checks the vouchers with the portal's error check and generates the e-invoices of the clean ones.
        /// Returns (error rows, generated voucher codes, whether the check itself failed). Stand-in: the check fails.
        /// </summary>
        public static Task<(List<string[]> errors, List<long> successIds, bool apiCheckFailed)> GenerateEInvoicePerVoucher(RepOptionsDTO repOpt,
            List<(long, string, string, int, DateTime)> vouchers, bool withEWayBill, Func<string, string, bool> askYesNo, Action<string> status, bool checkOnly)
        {
            return Task.FromResult((portalCheckFailed("E-Invoice error check"), new List<long>(), true));
        }

        /// <summary>
        /// As GenerateEInvoicePerVoucher for e-way bills; generate asks for generation of the listed vouchers even when
        /// they had errors, checkOnly only checks, warn shows warnings. Stand-in: the check fails.
        /// </summary>
        public static Task<(List<string[]> errors, List<long> successIds, bool apiCheckFailed)> GenerateEWayBillPerVoucher(RepOptionsDTO repOpt,
            List<(long, string, string, int, DateTime)> vouchers, Func<string, string, bool> askYesNo, Action<string> status, bool generate, bool checkOnly,
            Action<string, string> warn = null)
        {
            return Task.FromResult((portalCheckFailed("E-Way Bill error check"), new List<long>(), true));
        }

        /// <summary>Generates the e-invoices of the vouchers; returns (error rows, generated codes). Stand-in: one error row a voucher.</summary>
        public static Task<(List<string[]> errors, List<long> generated)> GenerateEInvoiceBatch(RepOptionsDTO repOpt,
            List<(long, string, string, int, DateTime)> vouchers, bool withEWayBill, Func<string, string, bool> askYesNo)
        {
            var errors = new List<string[]>();
            foreach (var v in vouchers ?? new List<(long, string, string, int, DateTime)>())
                errors.Add(ewbErrorRow(v, "E-Invoice generation: " + PortalNotAvailable));
            return Task.FromResult((errors, new List<long>()));
        }

        /// <summary>Generates the e-way bills of the vouchers; returns (error rows, generated codes). Stand-in: one error row a voucher.</summary>
        public static Task<(List<string[]> errors, List<long> generated)> GenerateEWayBillBatch(RepOptionsDTO repOpt,
            List<(long, string, string, int, DateTime)> vouchers, Func<string, string, bool> askYesNo)
        {
            var errors = new List<string[]>();
            foreach (var v in vouchers ?? new List<(long, string, string, int, DateTime)>())
                errors.Add(ewbErrorRow(v, "E-Way Bill generation: " + PortalNotAvailable));
            return Task.FromResult((errors, new List<long>()));
        }

        /// <summary>Rechecks one voucher with the portal's e-invoice error check; returns (has errors, error rows).</summary>
        public static Task<(bool hasErrors, List<string[]> errors)> CheckSingleVoucherForEInvoiceErrors(RepOptionsDTO repOpt,
            (long, string, string, int, DateTime) voucher)
        {
            return Task.FromResult((true, new List<string[]> { ewbErrorRow(voucher, "E-Invoice error check: " + PortalNotAvailable) }));
        }

        /// <summary>Rechecks one voucher with the portal's e-way bill error check; returns (has errors, error rows).</summary>
        public static Task<(bool hasErrors, List<string[]> errors)> CheckSingleVoucherForErrors(RepOptionsDTO repOpt,
            (long, string, string, int, DateTime) voucher)
        {
            return Task.FromResult((true, new List<string[]> { ewbErrorRow(voucher, "E-Way Bill error check: " + PortalNotAvailable) }));
        }

        /// <summary>Prints the e-invoice of a voucher ({vchCode, series, vchNo}), one copy, with messages.</summary>
        public Task<(bool success, string reason, string message, bool sslExpired)> PrintEInvoice4API(List<object> vchInfo)
        {
            return PrintEInvoice4API(vchInfo, 1, false);
        }

        /// <summary>
        /// Prints an e-way bill from the portal ({vchCode, ewbNo, print mode, series, vchNo, ..}). Returns (success,
        /// portal message, problem, whether the portal error persists). Stand-in: always fails.
        /// </summary>
        public Task<(bool success, string message, string problem, bool portalErrorPersist)> printEWayBill4API(List<object> ewbInfo)
        {
            return Task.FromResult((false, "E-Way Bill printing: " + PortalNotAvailable, "GST portal not reachable", false));
        }
    }
}

// Stand-in for the legacy accounting engine's CFixedInterface and CFixedInterface1 objects (ProgIDs
// BM2L.CFixedInterface and BM2L.CFixedInterface1), a host program that is not rebuilt here. They carry only the
// members the BusyMagicRealProcessor service calls: CFixedInterface opens and closes a company's year
// (openDB for a data folder, OpenCSDBForYear for a database server) and CFixedInterface1 takes a message that an
// XMPP user sent (and, for the Controller's reports, gives a screen report's recordset: none, as it keeps no data).
// The other members the Controller and the WPF program call late-bound (company/year housekeeping, user logs,
// mobile-app and cloud sync, exclusive mode) give plain empty answers: nothing found, nothing done, false, or read
// what the program keeps (ProgramData: financial years, master names, the user's GST configuration right, its super
// user, the voucher series it makes for the mobile app), the financial year's text is the date's, and a
// voucher series master's name gives back its series (MasterName2Series); only
// DownloadMobileData does the host's part, keeping the mobile app's entries in the engine folder (EngineStore),
// SaveGSTReturnFiles hands the GST return files it is given to the store the program set (GSTReturnFileStore), and
// UpdateClearingDate the clearing date of a bank entry to the store the program set (ClearingDateStore), and the
// clearing dates a branch or head office syncs go into the program's data-sync queue (ProgramData.QueueBankReco).
// The stand-in keeps no accounting data: it records each received message as one line
// "CompCode|FinYear|Flag|Message" in XMPPMessages.txt in the engine folder (BusyMagicPath) of the open company.
// As in the engine, the open company belongs to the calling thread; a missing data folder or a message with no
// company open fails with a COMException.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BusyEngine.BM2L
{
    [ComVisible(true)]
    [ProgId("BM2L.CFixedInterface")]
    public class CFixedInterface
    {
        public void openDB(string busyMagicPath, string dataPath, string compCode, int finYear)
        {
            if (string.IsNullOrWhiteSpace(dataPath) || !Directory.Exists(dataPath))
                throw new COMException("Company data folder not found: " + dataPath);
            OpenCompany.Open(busyMagicPath, compCode, finYear);
        }

        public void OpenCSDBForYear(string busyMagicPath, string serverName, string userName, string password,
                                    string compCode, int finYear)
        {
            if (string.IsNullOrWhiteSpace(serverName))
                throw new COMException("No database server given for company " + compCode);
            OpenCompany.Open(busyMagicPath, compCode, finYear);
        }

        public void CloseDB()
        {
            OpenCompany.Close();
        }

        /// <summary>
        /// The series name held in a voucher series master's name (COtherServices.Series2MasterName): the name after its
        /// two-digit voucher type; a name that does not start so is given back as it is.
        /// </summary>
        public string MasterName2Series(object masterName)
        {
            string name = Convert.ToString(masterName) ?? "";
            return name.Length > 2 && char.IsDigit(name[0]) && char.IsDigit(name[1]) ? name.Substring(2) : name;
        }

        /// <summary>The name of the master of the code, from the masters the program keeps; empty when there is none.</summary>
        public string MasterCode2Name(object masterCode, object masterType) { return ProgramData.MasterName?.Invoke(Convert.ToInt64(masterCode)) ?? ""; }
    }

    [ComVisible(true)]
    [ProgId("BM2L.CFixedInterface1")]
    public class CFixedInterface1
    {
        public void RecieveMsgFromXMPPUser(string message, int flag)
        {
            OpenCompany.Record(message, flag);
        }

        /// <summary>Screen report rows as a recordset (Controller's ReportsService); the stand-in keeps no data: null, no rows.</summary>
        public object GetScreenReportRecordset4SyteRia(string projectName, string csrName, string optionsXml)
        {
            return null;
        }

        // Company and financial years: the stand-in keeps none; the years are the program's (ProgramData).
        public void InitLayerWithoutDB(object multiUser) { }
        public void ChangeDB(object finYearStr) { }
        public void SaveCurrentDB(ref object curData, ref object extra) { }
        public void RestoreCurrentDB(ref object curData, ref object extra) { }
        /// <summary>Whether the open company has the financial year starting in the year (the program's year check).</summary>
        public bool FinYrExist(object finYear) { return ProgramData.FinancialYearExists != null && ProgramData.FinancialYearExists(Convert.ToInt32(finYear)); }
        /// <summary>The financial years of the open company, or of the company of the code: a 1-based collection.</summary>
        public object GetAllFinYears() { return ProgramData.Years(""); }
        public object GetAllFinYearsOfSpecificCompCode(object compCode) { return ProgramData.Years(Convert.ToString(compCode)); }
        /// <summary>The financial year starting on the date, without the "F.Y." caption: "2024" from January, else "2024-2025".</summary>
        public string GetFYStrWithoutCaption(object date)
        {
            DateTime d = Convert.ToDateTime(date);
            return d.Month == 1 ? d.Year.ToString() : d.Year + "-" + (d.Year + 1);
        }
        public DateTime GetFirstVchDate { get { return DateTime.MinValue; } }
        public string GetAppPathForExport() { return ""; }
        /// <summary>The folder under which the online (hosted) mode shows image paths (the program's setting).</summary>
        public string GetImagePathToBeShownInBONL() { return ProgramData.ImagePathShownOnline?.Invoke() ?? ""; }
        public string GetMastJSON(object masterCode) { return null; }
        public object ShowBusyForms(object formId, object args) { return null; }
        public void RepPendingQtyForGenBCN() { }
        /// <summary>The code of the voucher series of the name for the voucher type, made when the program keeps none (ProgramData).</summary>
        public int SaveVchSeriesForMultiSeriesCreation(object seriesName, object vchType)
        {
            return ProgramData.SaveVchSeries?.Invoke(Convert.ToString(seriesName), Convert.ToInt32(vchType)) ?? 0;
        }
        public void ConfigMobileAppSeries(object seriesCode) { }

        /// <summary>A date written in the universal "yyyy-MM-dd" form (time allowed); DateTime.MinValue when it is not one.</summary>
        public DateTime GetDateFromUnivFormatDateStr(object dateStr)
        {
            DateTime d;
            return DateTime.TryParse(Convert.ToString(dateStr), System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }

        // Users, rights and logs: the users and rights are the program's, logs are not written.
        /// <summary>The company's super user, as the program keeps its users.</summary>
        public string GetSuperUserName() { return ProgramData.SuperUserName?.Invoke() ?? ""; }
        public bool UserExistInCompany(object companyPath, object userCode) { return false; }
        public void setBusyUserProfile(object userName) { }
        /// <summary>Whether the user may open the GST configuration, from the rights the program keeps for him.</summary>
        public bool ChkUserRightsForGSTConfiguration { get { return ProgramData.CanConfigureGST != null && ProgramData.CanConfigureGST(); } }
        public bool CheckCLNetSecurityFile { get { return false; } }
        public void SaveConfigUserLog(object menuCode, object caption, object p3, object p4) { }
        public void SaveUtilitesUserLog(object menuCode, object p2, object p3, object p4, object p5, object p6) { }

        // Exclusive use of a company: no other user is ever in it here.
        public bool ExclusiveOperationInCompany(object companyPath, object flag) { return false; }
        // Called with and without the flag (Receive Data from BO passes it and reads the answer).
        public bool SetExclusiveMode(object companyPath, object flag = null) { return true; }
        public void ResetExclusiveMode(object flag = null) { }

        // Mobile app / cloud sync through the engine.
        public bool InputBDEPPwdForCloudSync(object bdepId, ref string password) { return false; }
        public bool SaveCloudSyncUID(object uid, object serviceUrl, object whereCond) { return false; }
        /// <summary>Downloads the mobile app's entries into the engine folder, as CProcesses.DownloadMobileData.</summary>
        public bool DownloadMobileData(object process, object uid, object serviceUrl, ref bool uploadedAtLeastOne, ref string err, ref bool isLocalHostUrl)
        {
            return EngineStore.Download(Convert.ToString(uid), Convert.ToString(serviceUrl), ref uploadedAtLeastOne, ref err, ref isLocalHostUrl);
        }
        public bool StartApprovalEntriesSync(object process, object uid, object serviceUrl, ref bool uploadedAtLeastOne, ref string err, ref bool isLocalHostUrl)
        {
            err = "The accounting engine is not available.";
            return false;
        }

        /// <summary>Makes a GST e-return file from the report options; the stand-in keeps no data: no file, the reason in errorMsg.</summary>
        public void ProcessGSTeReturn4SyteRia(string projectName, string csrName, string optionsXml, ref string outputPath, ref string errorMsg,
                                              ref bool gstReturnErrorFound, bool isDirectPrint)
        {
            outputPath = "";
            errorMsg = "The accounting engine is not available.";
        }

        /// <summary>Regularises post-dated vouchers; the stand-in keeps no data: nothing done, the reason in errorMsg.</summary>
        public void UpdatePDCDetailsForSyteRia(object vchCodes, object vchTypes, ref string errorMsg, object bankName, object savePdcDate,
                                               object saveChqRcvdDate, object retainVchDate)
        {
            errorMsg = "The accounting engine is not available.";
        }

        /// <summary>
        /// Where the clearing dates handed to UpdateClearingDate are kept: the engine writes them into the open company's
        /// data, so the program that opens a company hands in its store (voucher code, bank account, the date or null to
        /// take it off; false when the voucher has no entry of that account). None set: nothing is kept.
        /// </summary>
        public static Func<int, int, DateTime?, bool> ClearingDateStore;

        /// <summary>
        /// Sets the date the bank cleared a voucher's entry of the account accCode (bankCode when none), or takes it off
        /// when clearDate is no date (0, or the zero date 30-12-1899). Fails with a COMException when it is not kept.
        /// </summary>
        public void UpdateClearingDate(object clearDate, int vchCode, int accCode, int srNo, short type, int bankCode, bool clearFullVoucher,
                                       int oldVchCode, string vchNo)
        {
            DateTime? date = clearDate is DateTime d && d > new DateTime(1899, 12, 30) ? d.Date : (DateTime?)null;
            var store = ClearingDateStore;
            if (store == null || !store(vchCode, accCode != 0 ? accCode : bankCode, date))
                throw new COMException("The clearing date of voucher " + vchCode + " was not kept: it has no entry of the bank account.");
        }

        // A clearing date set on a branch or a head office (FrmClrDate) goes over the data sync as the program keeps it.
        /// <summary>Whether the head office has this branch's clearing dates sent to it (the configuration the branch keeps).</summary>
        public bool CheckFromBOControlsForBankRecoInHOFlag { get { return ProgramData.BankRecoSynced != null && ProgramData.BankRecoSynced(0); } }

        /// <summary>The branch the voucher series belongs to; 0 when none.</summary>
        public long GetBranchForVSCode(object vchSeriesCode) { return ProgramData.SeriesBranch?.Invoke(Convert.ToInt64(vchSeriesCode)) ?? 0; }

        /// <summary>
        /// Queues, from a branch for its head office, the clearing date kept for the voucher's entry of the bank account
        /// (accCode, bankCode when none); the voucher is found by its type, series and number. False when none is kept
        /// (an entry taken off is not sent: the other side applies clearing dates only).
        /// </summary>
        public bool SaveBankRecoEntriesInDataSync(object recType, object vchType, object type, object vchSeriesCode, object vchDate, object vchNo,
                                                  object srNo, object accCode, object bankCode, object clearFullVoucher, object clearDate)
        {
            return queueBankReco(recType, 0, vchType, vchSeriesCode, vchNo, accCode, bankCode);
        }

        /// <summary>As SaveBankRecoEntriesInDataSync, from the head office for the branch of the code.</summary>
        public bool SendBankRecoEntries2BO(object recType, object vchType, object type, object vchSeriesCode, object vchDate, object vchNo,
                                           object srNo, object accCode, object bankCode, object clearFullVoucher, object clearDate, object branchCode)
        {
            return queueBankReco(recType, Convert.ToInt64(branchCode), vchType, vchSeriesCode, vchNo, accCode, bankCode);
        }

        private static bool queueBankReco(object recType, long branch, object vchType, object vchSeriesCode, object vchNo, object accCode, object bankCode)
        {
            int account = Convert.ToInt32(accCode) != 0 ? Convert.ToInt32(accCode) : Convert.ToInt32(bankCode);
            return ProgramData.QueueBankReco != null && ProgramData.QueueBankReco(Convert.ToInt32(recType), branch, Convert.ToInt32(vchType),
                Convert.ToInt32(vchSeriesCode), Convert.ToString(vchNo), account);
        }

        /// <summary>
        /// Where the GST return files handed to SaveGSTReturnFiles are kept: the engine writes them into the open
        /// company's data, so the program that opens a company hands in its store (record type, financial month,
        /// downloaded automatically, file text; true when kept). None set: nothing is kept.
        /// </summary>
        public static Func<int, int, bool, string, bool> GSTReturnFileStore;

        /// <summary>
        /// Keeps GST return files: finMonths[i] is the financial month of files[i], the portal's JSON itself or
        /// (a file the user saved) the path of a JSON file. { kept, 0, 0 }: the return's figures the engine
        /// works out from a file are not worked out here.
        /// </summary>
        public object[] SaveGSTReturnFiles(object finMonths, object files, object recType, object autoDownloaded, object quarterly, object gspCode, object b2bSection = null)
        {
            var store = GSTReturnFileStore;
            var months = finMonths as System.Collections.IList;
            var texts = files as System.Collections.IList;
            bool kept = store != null && months != null && texts != null && months.Count > 0 && months.Count == texts.Count;
            for (int i = 0; kept && i < months.Count; i++)
            {
                string text = Convert.ToString(texts[i]) ?? "";
                if (!text.TrimStart().StartsWith("{") && !text.TrimStart().StartsWith("[") && File.Exists(text)) text = File.ReadAllText(text);
                kept = store(Convert.ToInt32(recType), Convert.ToInt32(months[i]), Convert.ToBoolean(autoDownloaded), text);
            }
            return new object[] { kept, 0.0, 0.0 };
        }
    }

    /// <summary>The company year opened by CFixedInterface on this thread.</summary>
    static class OpenCompany
    {
        [ThreadStatic] static string enginePath;
        [ThreadStatic] static string compCode;
        [ThreadStatic] static int finYear;
        static readonly object fileLock = new object();

        /// <summary>The engine folder of the company open on this thread; null when none is open.</summary>
        public static string EnginePath { get { return string.IsNullOrWhiteSpace(enginePath) ? null : enginePath; } }

        public static void Open(string busyMagicPath, string code, int year)
        {
            enginePath = busyMagicPath;
            compCode = code;
            finYear = year;
        }

        public static void Close()
        {
            enginePath = null;
            compCode = null;
            finYear = 0;
        }

        public static void Record(string message, int flag)
        {
            if (compCode == null)
                throw new COMException("No company is open.");
            string folder = string.IsNullOrWhiteSpace(enginePath) ? AppDomain.CurrentDomain.BaseDirectory : enginePath;
            lock (fileLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "XMPPMessages.txt"),
                    compCode + "|" + finYear + "|" + flag + "|" + message + Environment.NewLine);
            }
        }
    }
}

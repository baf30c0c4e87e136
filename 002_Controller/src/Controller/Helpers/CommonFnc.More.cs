using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        private const double TWIPS_PER_INCH = 1440;

        /// <summary>
        /// Standard names of the voucher types (VoucherConstants codes), as the voucher screens
        /// and lists show them.
        /// </summary>
        private static readonly Dictionary<int, string> VchTypeFullNames = new Dictionary<int, string>
        {
            { VoucherConstants.PURCHASE, "Purchase" }, { VoucherConstants.SALE_RETURN, "Sales Return" }, { VoucherConstants.MATERIAL_RECEIPT, "Mat. Rcvd. from Party" }, { VoucherConstants.STOCK_TRANSFER, "Stock Transfer" },
            { VoucherConstants.PRODUCTION, "Production" }, { VoucherConstants.UNASSEMBLE, "Unassemble" }, { VoucherConstants.STOCK_JOURNAL, "Stock Journal" }, { VoucherConstants.SALE, "Sales" },
            { VoucherConstants.PURCHASE_RETURN, "Purchase Return" }, { VoucherConstants.MATERIAL_ISSUE, "Mat. Issued to Party" }, { VoucherConstants.SALE_ORDER, "Sales Order" },
            { VoucherConstants.PURCHASE_ORDER, "Purchase Order" }, { VoucherConstants.RECEIPT, "Receipt" }, { VoucherConstants.CONTRA, "Contra" }, { VoucherConstants.JOURNAL, "Journal" },
            { VoucherConstants.DR_NOTE, "Dr. Note" }, { VoucherConstants.CR_NOTE, "Cr. Note" }, { VoucherConstants.PAYMENT, "Payment" }, { VoucherConstants.SALE_QUOTATION, "Sales Quotation" },
            { VoucherConstants.PURCHASE_QUOTATION, "Purchase Quotation" }
        };

        /// <summary>
        /// Name of a voucher type; "" for a code without a name. The series and the flag do not
        /// change the standard name.
        /// </summary>
        public static string vchType2FullName(int vchType, long vchSeriesCode = 0, bool flag = false, int option = 0)
        {
            return VchTypeFullNames.TryGetValue(vchType, out string name) ? name : string.Empty;
        }

        public static string VchType2Name(int vchType) => vchType2FullName(vchType);

        /// <summary>
        /// Names of all voucher types, in voucher-type code order.
        /// </summary>
        public static List<string> getAllVoucherTypesList(bool flag = false)
        {
            var keys = new List<int>(VchTypeFullNames.Keys);
            keys.Sort();
            return keys.ConvertAll(k => VchTypeFullNames[k]);
        }

        public static string masterCode2Name(long code) => MasterHelper.masterCode2NameIfExist(code);

        public static string masterName2Series(string masterName) => MasterHelper.MasterName2Series(masterName);

        /// <summary>
        /// The company's number format: "." decimals, "," groups, in threes when the company uses
        /// the millions format (999,999,999.99), else in the Indian lakh grouping (9,99,99,999.99).
        /// </summary>
        public static NumberFormatInfo getCompanyNumberFormat()
        {
            var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            int[] groups = Controller.Constants.CompSettings.MillionsFormat ? new[] { 3 } : new[] { 3, 2 };
            nfi.NumberDecimalSeparator = nfi.CurrencyDecimalSeparator = ".";
            nfi.NumberGroupSeparator = nfi.CurrencyGroupSeparator = ",";
            nfi.NumberGroupSizes = groups;
            nfi.CurrencyGroupSizes = groups;
            return nfi;
        }

        /// <summary>
        /// True when the company works under GST in India and the engine reports the licence
        /// service expired, so the GST online features stay closed.
        /// </summary>
        public static bool BLSExpired4BasicOnwardEditionInGSTIndia(ref string msg)
        {
            bool expired = BLSExpired4BasicOnwardEditionInGSTIndia();
            msg = expired ? "Your licence service has expired." : string.Empty;
            return expired;
        }

        public static bool BLSExpired4BasicOnwardEditionInGSTIndia()
        {
            if (!Controller.Constants.CompSettings.ApplicableGSTIndia) return false;
            try
            {
                return (bool)Controller.BusyObjects.BusyObj.comp.BLSExpired;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Whether master mastCode is group grpCode or lies under it.
        /// </summary>
        public static bool IfChild(long grpCode, long mastCode) => MasterHelper.ifChild(mastCode, grpCode);

        /// <summary>
        /// Whether master mastCode is group grpCode or lies under it, looked up within the cached
        /// group list grpCol (e.g. g_Agrps).
        /// </summary>
        public static bool IfChildInGrpCol(long grpCode, long mastCode, List<string> grpCol)
        {
            if (grpCode == 0 || mastCode == 0) return false;
            if (grpCode == mastCode) return true;
            List<long> children = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>()
                .getAllChildsInGrpCol(grpCode, true, grpCol);
            return children != null && children.Contains(mastCode);
        }

        /// <summary>
        /// A compound discount text ("5+2.5") is blank when it is empty or its '+'-separated
        /// stages add up to zero.
        /// </summary>
        public static bool BlankCompDiscStr(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return true;
            double val = 0;
            foreach (string stage in str.Split('+'))
                val += Text2Dbl(stage);
            return IfZero(val);
        }

        /// <summary>
        /// True (with a reason in msg) when this copy runs as a demo or its licence service has
        /// expired, so the online GST services are not to be used.
        /// </summary>
        public static bool DemoOrBLSExpired(ref string msg)
        {
            if (Controller.Constants.GlobalVars.DEMO_COPY)
            {
                msg = "This feature is not available in the demo copy.";
                return true;
            }
            bool expired;
            try
            {
                expired = (bool)Controller.BusyObjects.BusyObj.comp.BLSExpired;
            }
            catch (Exception)
            {
                expired = true;
            }
            if (expired)
            {
                msg = "Your licence service has expired.";
                return true;
            }
            msg = string.Empty;
            return false;
        }

        public static int masterName2Code(string name, int masterType = 0) => MasterHelper.MasterName2CodeIfExist(name, masterType);

        /// <summary>
        /// Date of the last voucher of the open company, or DateTime.MinValue when there is none.
        /// </summary>
        public static DateTime getLastVchDate()
        {
            return Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>().getLastVchDate() ?? DateTime.MinValue;
        }

        /// <summary>
        /// Inventory vouchers: purchase and sale kinds, returns, material issue/receipt, stock
        /// transfer, production, unassembly, stock journal, orders and quotations.
        /// </summary>
        public static bool invVch(int vchType)
        {
            return (vchType >= VoucherConstants.PURCHASE && vchType <= VoucherConstants.PURCHASE_ORDER) || vchType == VoucherConstants.SALE_QUOTATION || vchType == VoucherConstants.PURCHASE_QUOTATION;
        }

        /// <summary>
        /// Accounting vouchers: receipt, contra, journal, debit and credit note, payment.
        /// </summary>
        public static bool isAccountingVchType(int vchType)
        {
            return vchType >= VoucherConstants.RECEIPT && vchType <= VoucherConstants.PAYMENT;
        }

        public static bool IfSaleReturn(int vchType, int tranType = 0) => vchType == VoucherConstants.SALE_RETURN;

        public static bool IfPurcReturn(int vchType, int tranType = 0) => vchType == VoucherConstants.PURCHASE_RETURN;

        /// <summary>
        /// A currency symbol other than the company's own.
        /// </summary>
        public static bool alternateCurrency(string curSymbol)
        {
            return !BlankStr(curSymbol) && CompareStr(curSymbol, Controller.Constants.CompSettings.CurSymbol) != 0;
        }

        /// <summary>
        /// Splits an address into lineCount lines of at most lineWidth characters, breaking at
        /// spaces where it can; missing lines are "" and text beyond the last line is dropped.
        /// </summary>
        public static string[] splitAddress(string address, int lineWidth, int lineCount)
        {
            string[] lines = new string[lineCount];
            for (int i = 0; i < lineCount; i++) lines[i] = string.Empty;
            string rest = (address ?? string.Empty).Replace("\r", " ").Replace("\n", " ").Trim();
            for (int i = 0; i < lineCount && rest.Length > 0; i++)
            {
                if (rest.Length <= lineWidth)
                {
                    lines[i] = rest;
                    rest = string.Empty;
                    break;
                }
                int cut = rest.LastIndexOf(' ', lineWidth);
                if (cut <= 0) cut = lineWidth;
                lines[i] = rest.Substring(0, cut).Trim();
                rest = rest.Substring(cut).Trim();
            }
            return lines;
        }

        /// <summary>
        /// The taxable value inside a total that includes tax and cess, both charged on the
        /// taxable value: total / (1 + (tax% + cess%) / 100), to 2 decimals.
        /// </summary>
        public static decimal calculateTaxableFromTotal(decimal totalAmt, decimal taxPerc, decimal schgPerc)
        {
            decimal factor = 1 + (taxPerc + schgPerc) / 100m;
            return factor == 0 ? 0 : Math.Round(totalAmt / factor, 2);
        }

        /// <summary>
        /// Voucher type code of a name, ignoring case and surrounding spaces; 0 when unknown.
        /// </summary>
        public static int fullName2VchType(string name)
        {
            string s = (name ?? string.Empty).Trim();
            foreach (KeyValuePair<int, string> kv in VchTypeFullNames)
                if (string.Equals(kv.Value, s, StringComparison.OrdinalIgnoreCase)) return kv.Key;
            return 0;
        }

        private static readonly string[] DateFormats =
        {
            "d/M/yyyy", "d-M-yyyy", "d.M.yyyy", "d/M/yy", "d-M-yy", "d-MMM-yyyy", "d MMM yyyy", "yyyy-MM-dd", "yyyyMMdd"
        };

        /// <summary>
        /// A date typed day first (d/m/yyyy, d-m-yyyy, d-MMM-yyyy ...), or DateTime.MinValue.
        /// </summary>
        public static DateTime str2Date(string text)
        {
            DateTime d;
            if (!BlankStr(text) && DateTime.TryParseExact(text.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return DateTime.MinValue;
        }

        public static bool ifDateIsValid(string text) => str2Date(text) != DateTime.MinValue;

        /// <summary>
        /// A date in universal form (yyyy-MM-dd, optionally with time, or yyyyMMdd), or
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime GetUniversalDateStr2Date(string text)
        {
            if (BlankStr(text)) return DateTime.MinValue;
            string s = text.Trim();
            DateTime d;
            if (DateTime.TryParseExact(s, new[] { "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "yyyy/MM/dd" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }

        public static DateTime getUniversalDateStr2Date(string text) => GetUniversalDateStr2Date(text);

        /// <summary>
        /// The date as the company shows dates.
        /// </summary>
        public static string DateStr(DateTime date) => formatDate(date, true);

        public static double twips2Inches(double twips) => twips / TWIPS_PER_INCH;

        public static double inches2Twips(double inches) => inches * TWIPS_PER_INCH;

        public static string getWinUserDocFolder() => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        /// <summary>
        /// Folder for PDFs made for preview or mailing (created when missing).
        /// </summary>
        public static string getTempPdfGenerationPath()
        {
            string dir = Path.Combine(Path.GetTempPath(), "BusyMagicPdf");
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void ensureHiddenDirectoryExists(string path)
        {
            DirectoryInfo di = Directory.CreateDirectory(path);
            di.Attributes |= FileAttributes.Hidden;
        }

        /// <summary>
        /// Deletes the files of a folder, skipping any still in use.
        /// </summary>
        public static void deleteAllFilesInFolder(string folder)
        {
            if (!doesDirectoryExists(folder)) return;
            foreach (string f in Directory.GetFiles(folder))
            {
                try { File.Delete(f); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }

        public static void deleteAllFilesExceptTheProvidedOne(string folder, string keepFile)
        {
            if (!doesDirectoryExists(folder)) return;
            string keep = Path.GetFullPath(keepFile ?? string.Empty);
            foreach (string f in Directory.GetFiles(folder))
            {
                if (string.Equals(Path.GetFullPath(f), keep, StringComparison.OrdinalIgnoreCase)) continue;
                try { File.Delete(f); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }

        /// <summary>
        /// Whether files can be created and deleted in the folder.
        /// </summary>
        public static bool hasFullAccessOnDataPath(string folder)
        {
            if (!doesDirectoryExists(folder)) return false;
            string probe = Path.Combine(folder, "~access" + Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        public static string urlEncodeForWhatsApp(string text) => Uri.EscapeDataString(text ?? string.Empty);

        public static List<string> getInstalledFonts()
        {
            var names = new List<string>();
            using (var fonts = new System.Drawing.Text.InstalledFontCollection())
            {
                foreach (System.Drawing.FontFamily f in fonts.Families)
                    names.Add(f.Name);
            }
            return names;
        }

        /// <summary>
        /// Free space on the program's drive: below BLOCK_DISABLE it is critical (the program
        /// cannot go on), below BLOCK_CHECK a warning.
        /// </summary>
        public static DriveSpaceStatus CheckDriveSpaceStatus()
        {
            var status = new DriveSpaceStatus { Severity = DriveSpaceSeverity.Ok, Message = string.Empty };
            try
            {
                string root = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
                var drive = new DriveInfo(root);
                long free = drive.AvailableFreeSpace;
                string freeMb = (free / (1024 * 1024)).ToString(CultureInfo.InvariantCulture);
                if (free < BLOCK_DISABLE)
                {
                    status.Severity = DriveSpaceSeverity.Critical;
                    status.Message = "Only " + freeMb + " MB is free on drive " + drive.Name + ". Free some space and start again.";
                }
                else if (free < BLOCK_CHECK)
                {
                    status.Severity = DriveSpaceSeverity.Warning;
                    status.Message = "Only " + freeMb + " MB is free on drive " + drive.Name + ".";
                }
            }
            catch (IOException)
            {
            }
            catch (ArgumentException)
            {
            }
            return status;
        }

        /// <summary>
        /// MSME (Udyam) types in the order the pickers list them: Micro 1, Small 2, Medium 3,
        /// None 0 (CustomerMast, CreateCompany and CompConfigAccounts use these codes).
        /// </summary>
        private static readonly string[] MSMETypeNames = { "None", "Micro", "Small", "Medium" };

        public static List<int> getMSMETypeCol() => new List<int> { 1, 2, 3, 0 };

        public static string getMSMETypeInt2Str(int msmeType)
        {
            return msmeType > 0 && msmeType < MSMETypeNames.Length ? MSMETypeNames[msmeType] : MSMETypeNames[0];
        }

        public static int getMSMETypeStr2Int(string msmeType)
        {
            int i = Array.FindIndex(MSMETypeNames, n => string.Equals(n, msmeType?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i > 0 ? i : 0;
        }
    }
}

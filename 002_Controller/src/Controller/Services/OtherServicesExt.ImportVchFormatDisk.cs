using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Controller.Constants;

namespace Controller.Services
{
    // Voucher-import-from-Excel formats copied to and from a disk file (.FMT): fields split by U+00FF; line 0 is
    // the import report and the format name (field 1, which the configuration screen reads), each further line one
    // mapped field: serial, kind, name, caption, Excel column.
    public partial class OtherServicesExt
    {
        private const char FmtSeparator = '\u00FF';

        /// <summary>
        /// The file a voucher import format is copied to / from for the import report prid (the voucher import
        /// reports, RepIDs.PRID_IMPORT_*_FROM_EXCEL 240 to 252, 257, 258): "IMPVCH" + prid + ".FMT"; "" for any other report.
        /// </summary>
        public static string RepID2ImportFormatFileName(int prid)
            => (prid >= RepIDs.PRID_IMPORT_SALE_VOUCHER_FROM_EXCEL && prid <= RepIDs.PRID_IMPORT_CREDIT_NOTE_FROM_EXCEL)
               || prid == RepIDs.PRID_IMPORT_SALEORDER_FROM_EXCEL || prid == RepIDs.PRID_IMPORT_PURCORDER_FROM_EXCEL
                ? "IMPVCH" + prid.ToString(CultureInfo.InvariantCulture) + ".FMT"
                : "";

        /// <summary>The lines of the disk file for the saved format; null with the reason when it has no fields.</summary>
        public List<string> CopyImportVchFromExcelFormat2Disk(int prid, string formatName, out string errorMessage)
        {
            errorMessage = "";
            var fields = LoadImportVchFromExcelFormatConfig(formatName, prid);
            if (fields.Count == 0)
            {
                errorMessage = "Format '" + (formatName ?? "").Trim() + "' has no configured columns.";
                return null;
            }
            var lines = new List<string> { prid.ToString(CultureInfo.InvariantCulture) + FmtSeparator + (formatName ?? "").Trim() };
            lines.AddRange(fields.Select(f => string.Join(FmtSeparator.ToString(),
                f.SrNo.ToString(CultureInfo.InvariantCulture), f.FldType.ToString(CultureInfo.InvariantCulture),
                f.FldName ?? "", f.FldCaption ?? "", f.ExcelColValue ?? "")));
            return lines;
        }

        /// <summary>
        /// Saves the format read from a disk file (lines as CopyImportVchFromExcelFormat2Disk writes them) under its
        /// name for the import report, over a saved format of that name; false with the reason otherwise.
        /// </summary>
        public bool CopyImportVchFromExcelFormatFromDisk(string formatName, int prid, List<string> fileLines, out string errorMessage)
        {
            errorMessage = "";
            var fields = new List<ImportVchFormatField>();
            foreach (string line in (fileLines ?? new List<string>()).Skip(1))
            {
                if (string.IsNullOrWhiteSpace(line)) continue;
                string[] p = line.Split(FmtSeparator);
                if (p.Length < 5 || !int.TryParse(p[0], out int srNo) || !int.TryParse(p[1], out int fldType))
                {
                    errorMessage = "The file holds a line that is no format field: '" + line + "'.";
                    return false;
                }
                fields.Add(new ImportVchFormatField { SrNo = srNo, FldType = fldType, FldName = p[2], FldCaption = p[3], ExcelColValue = p[4] });
            }
            string name = (formatName ?? "").Trim();
            if (!ImportVchFromExcelFormatNameExist(prid, name) && !SaveImportVchFromExcelFormatName(name, prid, out errorMessage))
                return false;
            return SaveImportVchFromExcelFormatConfig(name, prid, fields, ref errorMessage);
        }
    }
}

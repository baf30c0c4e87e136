using System.Collections.Generic;
using System.Linq;

namespace Controller.Services
{
    // The mapped columns of a saved voucher-import-from-Excel format (FrmPartyItemCols writes them, FrmImportInvVch
    // reads them), kept in the same format store as the format names (OtherServicesExt.ImportVchFormats.cs): the
    // bank feed repository's format row of the name under format type = the import report's prid.
    public partial class OtherServicesExt
    {
        /// <summary>The mapped fields of the format in saved order; empty when the format has none or can not be read.</summary>
        public List<ImportVchFormatField> LoadImportVchFromExcelFormatConfig(string formatName, int prid)
        {
            if (!importFormats.LoadImportBankStatementFormatConfig((formatName ?? "").Trim(), (short)prid,
                    out List<ImportBankStatementFormatField> fields, out _, out _) || fields == null)
                return new List<ImportVchFormatField>();
            return fields.Select(f => new ImportVchFormatField
            {
                SrNo = f.SrNo, FldName = f.FldName, FldCaption = f.FldCaption, FldType = f.FldType, ExcelColValue = f.ExcelColValue,
            }).ToList();
        }

        /// <summary>Saves the mapped fields of the format (its first data row kept as saved); false with the repository's reason.</summary>
        public bool SaveImportVchFromExcelFormatConfig(string formatName, int prid, List<ImportVchFormatField> fields, ref string errorMessage)
        {
            string name = (formatName ?? "").Trim();
            importFormats.LoadImportBankStatementFormatConfig(name, (short)prid, out _, out int startingRow, out _);
            var rows = (fields ?? new List<ImportVchFormatField>()).Select(f => new ImportBankStatementFormatField
            {
                SrNo = f.SrNo, FldName = f.FldName, FldCaption = f.FldCaption, FldType = f.FldType, ExcelColValue = f.ExcelColValue,
            }).ToList();
            bool ok = importFormats.SaveImportBankStatementFormatConfig(name, (short)prid, rows, startingRow, out string err);
            if (!ok) errorMessage = err;
            return ok;
        }
    }
}

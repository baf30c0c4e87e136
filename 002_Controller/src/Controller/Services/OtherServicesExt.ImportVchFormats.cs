using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    // Saved formats for importing vouchers from Excel, one list per import report (its prid). They are kept
    // with the other import formats in the format store the bank feed repository reads by format type.
    public partial class OtherServicesExt
    {
        private static IBankFeedRepository importFormats => ServiceRegistry.Resolve<IBankFeedRepository>();

        /// <summary>Names of the saved import formats of the import report prid.</summary>
        public List<string> GetAllImportVchFromExcelFormats(int prid)
            => importFormats.GetImportBankStatementFormatNames((short)prid) ?? new List<string>();

        /// <summary>Whether a format of the name is saved for the import report (case ignored).</summary>
        public bool ImportVchFromExcelFormatNameExist(int prid, string formatName)
        {
            string name = (formatName ?? "").Trim();
            return GetAllImportVchFromExcelFormats(prid).Any(n => string.Equals((n ?? "").Trim(), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Renames the saved format oldName of the import report to newName; false with the repository's reason.</summary>
        public bool UpdateImportVchFromExcelFormat(string newName, string oldName, int prid, out string errorMessage)
            => importFormats.UpdateImportBankStatementFormat((oldName ?? "").Trim(), (newName ?? "").Trim(), (short)prid, out errorMessage);

        /// <summary>Deletes the saved format of the import report; false with the repository's reason.</summary>
        public bool DeleteImportVchFromExcelFormat(string formatName, int prid, out string errorMessage)
            => importFormats.DeleteImportBankStatementFormat((formatName ?? "").Trim(), (short)prid, out errorMessage);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    // The bank feed configuration screen's format list: existence, rename and delete of a saved
    // bank statement import format, through the bank feed repository.
    public partial class OtherServicesExt
    {
        /// <summary>
        /// Whether a bank statement import format of the name is saved (case ignored); false with the reason
        /// when the names can not be read.
        /// </summary>
        public bool IsImportBankStatementFromExcelFormatExists(string formatName, out bool exists, out string errorMessage)
        {
            exists = false;
            if (!GetImportBankStatementFromExcelFormatNamesList(out List<string> names, out errorMessage))
                return false;
            string name = (formatName ?? "").Trim();
            exists = names.Any(n => string.Equals((n ?? "").Trim(), name, StringComparison.OrdinalIgnoreCase));
            return true;
        }

        /// <summary>Deletes the saved format of the name and type; false with the repository's reason.</summary>
        public bool DeleteImportBankStatementFromExcelFormat(string formatName, short formatType, out string errorMessage)
            => ServiceRegistry.Resolve<IBankFeedRepository>().DeleteImportBankStatementFormat((formatName ?? "").Trim(), formatType, out errorMessage);

        /// <summary>Renames the saved format oldName of the type to newName; false with the repository's reason.</summary>
        public bool UpdateImportBankStatementFromExcelFormat(string newName, string oldName, short formatType, out string errorMessage)
            => ServiceRegistry.Resolve<IBankFeedRepository>().UpdateImportBankStatementFormat((oldName ?? "").Trim(), (newName ?? "").Trim(), formatType, out errorMessage);
    }
}

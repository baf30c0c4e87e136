using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        /// <summary>
        /// Names of the saved formats for importing bank statements from Excel (format type
        /// RepIDs.PRID_IMPORT_BANK_STATEMENT_FROM_EXCEL, 259, as the bank feed screen saves them). False with
        /// the reason when they can not be read.
        /// </summary>
        public bool GetImportBankStatementFromExcelFormatNamesList(out List<string> formatNames, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                formatNames = ServiceRegistry.Resolve<IBankFeedRepository>()
                    .GetImportBankStatementFormatNames((short)RepIDs.PRID_IMPORT_BANK_STATEMENT_FROM_EXCEL) ?? new List<string>();
                return true;
            }
            catch (Exception ex)
            {
                formatNames = new List<string>();
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}

using System;
using System.Linq;


namespace Controller.Interfaces
{
    /// <summary>
    /// Keeps bank statement import formats and bank feed mappings.
    /// </summary>
    public interface IBankFeedRepository
    {
        /// <summary>
        /// To Delete Import Bank Statement Format
        /// </summary>
        bool DeleteImportBankStatementFormat(string sFormatName, Int16 iFormatType, out string sErrorMessage);
        /// <summary>
        /// The names of the saved formats of the type, in saved order; empty when none.
        /// </summary>
        System.Collections.Generic.List<string> GetImportBankStatementFormatNames(short iFormatType);

        /// <summary>
        /// To Update Import Bank Statement Format
        /// </summary>
        bool UpdateImportBankStatementFormat(string sFormatName, string sNewFormatName, Int16 iFormatType, out string sErrorMessage);

        /// <summary> To update bank feed mapping for the selected row</summary>
        bool UpdateBankFeedMapping(int iMasterCode, int iRecACode, int iRecVType, string sRecVRefNo, string sUpdatedMap, string sDescription, out string sErrorMessage);

        /// <summary> To delete bank feed mapping from the selected docs</summary>
        bool DeleteBankFeedMapping(int iMasterCode, int iRecVType, string sRecVRefNo, out string sErrorMessage);
    }
}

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
        /// Adds a new, empty format of the type; false with the reason when the name is blank or used.
        /// </summary>
        bool SaveImportBankStatementFormatName(string formatName, short formatType, out string err);

        /// <summary>
        /// The format's columns and the statement row its data starts at; false when the format is missing.
        /// </summary>
        bool LoadImportBankStatementFormatConfig(string formatName, short formatType, out System.Collections.Generic.List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField> fields, out int startingRow, out string err);

        bool SaveImportBankStatementFormatConfig(string formatName, short formatType, System.Collections.Generic.List<Controller.Services.OtherServicesExt.ImportBankStatementFormatField> fields, int startingRow, out string err);

        /// <summary>
        /// The key-field defaults saved with a voucher import format; null when the format is missing or
        /// has none. Save keeps them on the format row beside its columns; false when the format is missing.
        /// </summary>
        Controller.DTOs.GeneralDTO LoadImportVchKeyField(string formatName, short formatType);
        bool SaveImportVchKeyField(string formatName, short formatType, Controller.DTOs.GeneralDTO keyField, out string err);

        /// <summary>
        /// Mappings by names: statement rows whose narration is narrationToMap go to the account, for the
        /// bank account (both accounts by name); false with the reason.
        /// </summary>
        bool SaveBankFeedMapping(string bankAccName, string accountName, string narrationToMap, out string err);
        bool UpdateBankFeedMapping(string bankAccName, string oldAccountName, string newAccountName, string oldNarration, string newNarration, out string err);
        bool DeleteBankFeedMapping(string bankAccName, string accountName, string narration, out string err);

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

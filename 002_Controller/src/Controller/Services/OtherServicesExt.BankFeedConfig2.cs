using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    // Creating and configuring bank statement (and voucher) import formats and the bank feed's narration
    // mappings, through the bank feed repository.
    public partial class OtherServicesExt
    {
        private static IBankFeedRepository bankFeed => ServiceRegistry.Resolve<IBankFeedRepository>();

        /// <summary>Saves a new, empty format of the name and type; false with the repository's reason.</summary>
        public bool SaveImportBankFeedStatementFromExcelFormatName(string formatName, short formatType, out string errorMessage)
            => bankFeed.SaveImportBankStatementFormatName((formatName ?? "").Trim(), formatType, out errorMessage);

        /// <summary>The saved columns and first data row of the format; false with the reason when it can not be read.</summary>
        public bool LoadImportBankStatementFromExcelFormatConfig(string formatName, short formatType, out List<ImportBankStatementFormatField> fields, out int startingRow, out string errorMessage)
            => bankFeed.LoadImportBankStatementFormatConfig((formatName ?? "").Trim(), formatType, out fields, out startingRow, out errorMessage);

        /// <summary>Saves the columns and first data row of the format; false with the repository's reason.</summary>
        public bool SaveImportBankStatementFromExcelFormatConfig(string formatName, short formatType, List<ImportBankStatementFormatField> fields, int startingRow, out string errorMessage)
            => bankFeed.SaveImportBankStatementFormatConfig((formatName ?? "").Trim(), formatType, fields, startingRow, out errorMessage);

        /// <summary>Maps a statement narration of the bank to an account.</summary>
        public bool SaveBankFeedMapping(string bankAccName, string accountName, string narrationToMap, out string errorMessage)
            => bankFeed.SaveBankFeedMapping(bankAccName, accountName, narrationToMap, out errorMessage);

        /// <summary>Changes a mapping of the bank (found by its old account and narration).</summary>
        public bool UpdateBankFeedMapping(string bankAccName, string oldAccountName, string newAccountName, string oldNarration, string newNarration, out string errorMessage)
            => bankFeed.UpdateBankFeedMapping(bankAccName, oldAccountName, newAccountName, oldNarration, newNarration, out errorMessage);

        /// <summary>Removes a mapping of the bank.</summary>
        public bool DeleteBankFeedMapping(string bankAccName, string accountName, string narration, out string errorMessage)
            => bankFeed.DeleteBankFeedMapping(bankAccName, accountName, narration, out errorMessage);

        /// <summary>Saves a new, empty voucher import format for the import report prid; false with the repository's reason.</summary>
        public bool SaveImportVchFromExcelFormatName(string formatName, int prid, out string errorMessage)
            => bankFeed.SaveImportBankStatementFormatName((formatName ?? "").Trim(), (short)prid, out errorMessage);
    }
}

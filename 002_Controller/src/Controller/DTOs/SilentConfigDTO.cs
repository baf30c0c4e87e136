/*
 * Carries import and export settings: file names and paths, format switches, default party,
 * voucher, ledger, cost-centre and godown IDs, and int option codes. The class has no logic, so
 * deciding which import or export fields apply is left to the caller.
 */
namespace Controller.DTOs
{
    public partial class SilentConfigDTO
    {
        public long CompAgencyID { get; set; }
        public int CreationMode_ExternalImportExport { get; set; }
        public int DefaultParty { get; set; }
        public int DefaultVoucherType_ExternalImport { get; set; }
        /// <summary>
        /// ExportInDBFFormat and ExportFileType_External both describe an export format, as the
        /// import pair does for import. Nothing here resolves a conflict between them.
        /// </summary>
        public bool ExportInDBFFormat { get; set; }
        public string ImportFile { get; set; }
        public string ImportFilePath { get; set; }
        public string ExportFilePath { get; set; }
        public string ItemsPrintOnDescription { get; set; }
        public int ExportOption { get; set; }
        public int ExportParty { get; set; }
        public bool ImportInDBFFormat { get; set; }
        public string StockMasterName { get; set; }
        public int StockMasterType { get; set; }
        public int TextFileDelimiter_External { get; set; }
        public int ExportFileType_External { get; set; }
        public bool ImportStockJournalInDetail { get; set; }
        /// <summary>
        /// These long IDs sit beside the int DefaultParty and DefaultVoucherType_ExternalImport.
        /// The class keeps both sets and does not keep them in step.
        /// </summary>
        public long DefaultPartyID { get; set; }
        public long DefaultVoucherTypeID { get; set; }
        public long DefaultLedgerID { get; set; }
        public long DefaultCostCentreID { get; set; }
        public long DefaultGodownID { get; set; }
        public bool UseTallyExchangeValuesIfBilled { get; set; }
        public int ImportOption { get; set; }
        public int ImportParty { get; set; }
        public int ImportFileType_External { get; set; }
        public int DateFormat_External { get; set; }
        public bool ImportMode { get; set; }
        public bool OverwriteExisting { get; set; }
        public string ExportFile { get; set; }
    }
}

using Controller.DTOs;

namespace Controller.Services
{
    // The key-field defaults of a saved voucher-import-from-Excel format (FrmImportInvVch: series, party, sale type,
    // account / item / warehouse groups, unit and tax category codes in L1..L10, options in I*/B*, HSN in S5), kept
    // on the format's row in the format store (format type = the import report's prid).
    public partial class OtherServicesExt
    {
        /// <summary>The defaults saved with the format; null when the format does not exist or has none saved.</summary>
        public GeneralDTO LoadImportVchFromExcelKeyField(string formatName, int prid)
            => importFormats.LoadImportVchKeyField((formatName ?? "").Trim(), (short)prid);

        /// <summary>Saves the defaults on the format; false with the reason when the format does not exist.</summary>
        public bool SaveImportVchFromExcelKeyField(string formatName, int prid, GeneralDTO keyField, out string errorMessage)
            => importFormats.SaveImportVchKeyField((formatName ?? "").Trim(), (short)prid, keyField, out errorMessage);
    }
}

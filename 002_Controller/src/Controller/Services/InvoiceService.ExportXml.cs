using System.IO;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// Exports the vouchers exportInfo selects as XML (the repository builds it) into exportInfo.FileName;
        /// false with errorMessage when the repository gives no data (its text, when it gives one, is the reason).
        /// </summary>
        public bool exportVchData2XML(XMLVchExportInfoDTO exportInfo, ref string errorMessage)
        {
            if (!Repo.exportVchData2XML(exportInfo, out string xmlData))
            {
                errorMessage = string.IsNullOrEmpty(xmlData) ? "No voucher could be exported." : xmlData;
                return false;
            }
            File.WriteAllText(exportInfo.FileName, xmlData ?? string.Empty);
            return true;
        }
    }
}

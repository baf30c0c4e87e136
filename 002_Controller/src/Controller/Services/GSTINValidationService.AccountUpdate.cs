// Stand-in: validating a party's GSTIN asks the GST portal's taxpayer API (through the GST web service) for the
// registered name, address, status, type of dealer and filing frequency, and builds from them the record that
// updates the account. Neither that API's client nor its protocol is in this tree, so this member calls nothing:
// it reports that the service is not available and builds no record; no portal detail is ever made up.
using Controller.DTOs;

namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        /// <summary>
        /// Fetches the GSTIN's details from the portal and builds in data the update of the account (addnlData holds
        /// the form's values by position: 0 party name, 1 GSTIN, ... 12 contact person). Returns false with the
        /// reason in err when nothing was built. Stand-in: always false, data left as given.
        /// </summary>
        public bool TryBuildAccountUpdateUdt(string gstin, int filingFreq, int dealerType, Microsoft.VisualBasic.Collection addnlData,
            ref udtGeneral data, ref string err, bool showMsg)
        {
            err = "GSTIN validation from the GST portal is not available in this build (no GST portal client).";
            return false;
        }
    }
}

using System.Collections;

namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        /// <summary>
        /// Checks the GSTIN (form and check character, as the 4-argument CheckGSTIN) and, with the GST
        /// portal, fills details (the party's address and filing period) and validation (its status
        /// rows). The portal's taxpayer API client is not in this tree, so no details are fetched:
        /// details and validation stay as given and only the check's result and message come back.
        /// </summary>
        public bool CheckGSTIN(string gstin, ref string message, int mode, IList details, IList validation, bool showForm, bool silent)
            => CheckGSTIN(gstin, ref message, mode, (IList)null);
    }
}

// GSTIN lookup on the GST portal (the registered party's trade name, address and status). The portal's taxpayer
// API is reached through a GST Suvidha Provider with the company's portal sign-in; that client is not in this tree,
// so, like the other portal stand-ins of GSTFunc, the lookup reports that the portal is not available and fills nothing.
using Microsoft.VisualBasic;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// Looks the GSTIN up on the portal: responseJson the portal's answer, addressCol the address lines,
        /// tradeName the trade name, oCol the status rows (oCol[1] the registration status). False (with the
        /// reason in responseJson) when the GSTIN is malformed or the portal can not be asked. Stand-in: the
        /// portal is never asked.
        /// </summary>
        public bool CheckGSTIN1(string gstin, ref string responseJson, ref Collection addressCol, ref string tradeName, bool silent, Collection oCol)
        {
            string message = "";
            if (!new Services.GSTINValidationService().CheckGSTIN(gstin, ref message, 0, (System.Collections.IList)null))
            {
                responseJson = message;
                return false;
            }
            responseJson = "GSTIN lookup " + NotAvailable;
            return false;
        }
    }
}

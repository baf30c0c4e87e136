using System;
using Controller.Constants;
using CrossCutting.Constants;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// Stores CompSettings (as saveCompSettings(ref string)) and then refreshes the firm's GSTIN
        /// in the GST web service's request headers from the saved settings. A failed refresh does
        /// not undo the save: its reason goes to step and the result stays true.
        /// </summary>
        public bool saveCompSettings(ref string result, ref string step)
        {
            if (!saveCompSettings(ref result)) return false;
            try
            {
                GWSDefaultHeaders.FirmGSTNo = CompSettings.GSTNo ?? string.Empty;
            }
            catch (Exception ex)
            {
                step = ex.Message;
            }
            return true;
        }
    }
}

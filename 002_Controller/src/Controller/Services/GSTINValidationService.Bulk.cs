// Stand-in: bulk GSTIN validation asks the GST portal's taxpayer API (through the GST web service) for
// each GSTIN's status, type of dealer and filing frequency; neither that API's client nor its protocol
// is in this tree. The member reports that the service is not available and changes nothing: no
// status, dealer type or filing frequency is ever made up.
using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        private const string BulkValidationNotAvailable = "GSTIN validation from the GST portal is not available in this build (no GST portal client).";

        /// <summary>
        /// Validates gstinCol (each with its party row in detCol) and looks up the filing frequency of
        /// filingFreqCol, reporting progress; fills responseStrCol, errMsg and the two error flags.
        /// Stand-in: sets serviceNotAvailable with the reason in errMsg.
        /// </summary>
        public void CheckGSTINForBulk(List<string> gstinCol, List<GeneralDTO> detCol, ref List<string> responseStrCol,
            List<string> filingFreqCol, ref string errMsg, ref bool serverErrorFound, ref bool serviceNotAvailable,
            bool updateTypeOfDealer, Action<string, int> progress)
        {
            serviceNotAvailable = true;
            errMsg = BulkValidationNotAvailable;
        }
    }
}

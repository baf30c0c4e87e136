using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report on interest for each bill. It uses TranServices, which is set once because the
    /// field is readonly.
    /// </summary>
    public class CSR_IntBills : IScreenReport
    {
        readonly TranServices tranServices;
        bool showDetails;
        /// <summary>
        /// includeZero decides whether rows with a zero result are kept.
        /// </summary>
        bool includeZero;
        double interestRate;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}

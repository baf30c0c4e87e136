using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Point-of-sale summary report, with a show flag for each payment kind and for returns.
    /// </summary>
    public class CSR_POS_Summary : IScreenReport
    {
        bool showCash;
        bool showCard;
        bool showUpi;
        bool showCredit;
        bool showCoupon;
        bool showOther;
        bool showReturn;
        bool showTotal;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}

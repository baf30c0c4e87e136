using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Settlement detail report. Each payment kind has its own show flag, and all but "other" have
    /// a caption.
    /// </summary>
    public class CSR_POS_SettlementDet : IScreenReport
    {
        bool showCash;
        bool showCard;
        bool showUpi;
        bool showCredit;
        bool showCoupon;
        bool showOther;
        string cashCaption;
        string cardCaption;
        string upiCaption;
        string creditCaption;
        string couponCaption;
        bool showTotal;
        /// <summary>
        /// counterId picks out the counter being reported.
        /// </summary>
        int counterId;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}

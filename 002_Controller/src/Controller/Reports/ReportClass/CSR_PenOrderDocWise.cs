using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Pending order report arranged by document, using the same picture name.
    /// </summary>
    public class CSR_PenOrderDocWise : IScreenReport
    {
        const string redBulletPicture = "PIC_RED_BULLET";
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

	}
}

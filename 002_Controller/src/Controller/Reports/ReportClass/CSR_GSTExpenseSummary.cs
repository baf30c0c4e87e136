using Controller.DTOs;
using Controller.gst;
using Domain;
using Heimdall;
using System.Collections.Generic;


namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the GST expense summary, holding options and field layout.
    /// </summary>
    public class CSR_GSTExpenseSummary : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}

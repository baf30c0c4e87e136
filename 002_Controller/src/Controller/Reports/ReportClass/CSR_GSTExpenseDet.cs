using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;


namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for GST expense details, holding its options and field layout.
    /// </summary>
    public class CSR_GSTExpenseDet : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}

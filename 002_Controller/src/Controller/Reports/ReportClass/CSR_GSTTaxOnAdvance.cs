using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;




namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for tax on advances, holding options and field layout.
    /// </summary>
    public class CSR_GSTTaxOnAdvance : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
    }
}

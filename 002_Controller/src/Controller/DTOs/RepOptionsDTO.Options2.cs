using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The RepOptionsDTO members the program reads and sets.
    /// </summary>
    public partial class RepOptionsDTO
    {
        public string AccOFName { get; set; }
        public bool AllowAllCurrencies { get; set; }
        public bool AllowAllUsers { get; set; }
        public bool AllowDuplicationFromRepListView { get; set; }
        public bool AllowTitleChange { get; set; }
        public bool BlockCallAllocationBodyInReportForCustomCol { get; set; }
        public bool BlockCallAllocationVchInReportForCustomColumn { get; set; }
        public bool BlockCallRcptBodyInReportForCustomCol { get; set; }
        public bool BlockCallRcptVchInReportForCustomColumn { get; set; }
        public bool BlockCallReportVchInReportForCustomColumn { get; set; }
        public bool BlockContactMastInReportForCustomCol { get; set; }
        public bool BlockEmpMastInReportForCustomColumn { get; set; }
        public bool BusyAppThruReports { get; set; }
        public int CallStatus { get; set; }
        public bool CurTypeAllowBoth { get; set; }
        public bool EmailSMSNotificationSendToParty { get; set; }
        public string EmpOFName { get; set; }
        public int EmployeeInfoChoice { get; set; }
        public bool FixFilterAmtType { get; set; }
        public int FormAmtType { get; set; }
        public bool IncludeAllAnalysisType { get; set; }
        public int InitRow { get; set; }
        public string ItemOFName { get; set; }
        public string MCOFName { get; set; }
        public int PaymentModeChoice { get; set; }
        public string RepEMailMsg { get; set; }
        public string RepExportMsg { get; set; }
        public string RepPrintMsg { get; set; }
        public string RepSMSMsg { get; set; }
        public int Text4Len { get; set; }
        public int Text5Len { get; set; }
        public int Text6Len { get; set; }
        public int Text7Len { get; set; }
        public int Text8Len { get; set; }
        public int Text9Len { get; set; }
        public int TranType { get; set; }
        public int UnitTextLen { get; set; }
        public bool WinFonts { get; set; }
        public int tmpMCGRPCode { get; set; }
        public int tmpOFMasterType1 { get; set; }
        public int tmpOFMasterType2 { get; set; }
        public int tmpRecType5 { get; set; }
        public int tmpRecType6 { get; set; }
        public object tmpRefcode { get; set; }
        public long tmpVchCode { get; set; }
    }
}

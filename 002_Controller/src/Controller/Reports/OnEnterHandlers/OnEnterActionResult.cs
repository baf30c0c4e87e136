/*
 * Carries what a handler decided for an Enter on a report row. That covers whether it was handled,
 * what to open (sub-report id and options, voucher type and code, master code), a return value, a
 * message, the choices to offer and the columns to refresh. Only the properties in this part
 * expose fields; the other private fields have no accessor here.
 */
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Reports.OnEnterHandlers
{
    public partial class OnEnterActionResult
    {
        private bool shouldHandled;
        private int returnValue;
        private RepOptionsDTO repOptions;
        private long reportId;
        private int voucherType;
        private long bookNo;
        private int voucherSeriesId;
        private List<string> selectedSeries;
        private string voucherClassCode;
        private string message;
        private List<string> choiceTitles;
        private int invokeProc;
        private OnEnterContext context;
        private string refreshAction;
        private string accessCommand;
        private List<OnEnterUserChoice> choiceRules;
        private bool isModal;
        private List<string> refreshCols;
        private int rSNo;
        private long cmpAccId;
        private bool autoExecute;
        private bool setChsDelay;
        private SROnEnterInfoDTO onEnterInfo;
        private int invokedFromFieldNo;
        private int vchColIdx;

        public bool Handled { get { return shouldHandled; } set { shouldHandled = value; } }
        /// <summary>
        /// Kept in a long field and cast back to int on read.
        /// </summary>
        public int SubReportRepID { get { return (int)reportId; } set { reportId = value; } }
        public RepOptionsDTO SubReportOptions { get { return repOptions; } set { repOptions = value; } }
        public int VchType { get { return voucherType; } set { voucherType = value; } }
        /// <summary>
        /// VchCode alone is an automatic property rather than one backed by a named field.
        /// </summary>
        public long VchCode { get; set; }
        /// <summary>
        /// MasterCode is kept in the field cmpAccId.
        /// </summary>
        public long MasterCode { get { return cmpAccId; } set { cmpAccId = value; } }
        public int ReturnValue { get { return returnValue; } set { returnValue = value; } }
        public string Message { get { return message; } set { message = value; } }
        /// <summary>
        /// Stored in choiceRules; each choice holds its own finished result to apply when picked.
        /// </summary>
        public List<OnEnterUserChoice> Choices { get { return choiceRules; } set { choiceRules = value; } }
        public List<string> RefreshCols { get { return refreshCols; } set { refreshCols = value; } }
    }
}

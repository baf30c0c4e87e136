/*
 * Defines the states of one e-way bill generation run, and a context object that holds the run's
 * state, voucher details, report options and revalidation counter. The context only stores values:
 * any state may be set at any time, and the count and its limit are plain members.
 */
using System;
using Controller.DTOs;

namespace Controller.Helpers
{
    // State enum
    public enum EWBWorkflowState
    {
        /// <summary>
        /// Idle is 0, so default(EWBWorkflowState) and a new context's State are both Idle.
        /// </summary>
        Idle,
        AwaitingConfirmation, 
        ShowingRepOptions,  
        Validating,           
        ShowingErrors,        
        ModifyingVoucher,
        Revalidating,        
        Generating,         
        Printing,           
        Completed,            
        Failed,
        // States the report and e-way bill screens move the workflow through.
        ExecutingPrintEWB,
        ErrorReportDisplayed,
        ErrorDisplayed,
        ErrorGridShown,
        ShowingErrorGrid,
        EditMode,
        RevalidationRequired,
        UserProceedWithValidVouchers
    }

    /// Holds all state for one EWB generation workflow
    public class EWBWorkflowContext
    {
        /// <summary>
        /// A public const is compiled into its callers, so a changed value needs them rebuilt.
        /// </summary>
        public const int MAX_REVALIDATIONS = 5; 
        private EWBWorkflowState _state;
        private long _vchId;
        private string _tblName;
        private string _vchUID;
        private DateTime _vchDate;
        private int _vchType;
        private int _mastId;

        private RepOptionsDTO _repOptions;
        private bool _saveRepOptions = false;
        private bool _printEWB = false;

        private int _revalidationCount;
        private string _lastVchUid;
        private DateTime _validationStartTime;
        private bool _checkErrAlsoInAlter = false;
        private DateTime _startTime;
        private RepOptionsDTO _editRepOptions;
        private bool _isRevalidation;

        public EWBWorkflowState State { get { return _state; } set { _state = value; } }
        public DateTime VchDate { get { return _vchDate; } set { _vchDate = value; } }
        /// <summary>
        /// RepOpt and EditRepOpt are separate references; assigning one object to both makes edits
        /// through either visible to both.
        /// </summary>
        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public RepOptionsDTO EditRepOpt { get { return _editRepOptions; } set { _editRepOptions = value; } }
        public bool IsRevalidation { get { return _isRevalidation; } set { _isRevalidation = value; } }
        /// <summary>
        /// The setter takes any int, including negatives and values past MAX_REVALIDATIONS.
        /// </summary>
        public int RevalidationCount { get { return _revalidationCount; } set { _revalidationCount = value; } }
    }
}

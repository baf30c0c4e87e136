using System;
using Controller.DTOs;

namespace Controller.Helpers
{
    // State enum
    public enum EWBWorkflowState
    {
        /// <summary>
        /// Idle is 0, so a new context starts in Idle.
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
        Failed             
    }

    /// Holds all state for one EWB generation workflow
    public class EWBWorkflowContext
    {
        /// <summary>
        /// Public const, so callers compiled against it keep the old value until they are rebuilt.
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

        /// <summary>
        /// Starts at 0 for each new context.
        /// </summary>
        private int _revalidationCount;
        private string _lastVchUid;
        private DateTime _validationStartTime;
        private bool _checkErrAlsoInAlter = false;
        /// <summary>
        /// DateTime.MinValue until set, so check it before measuring elapsed time.
        /// </summary>
        private DateTime _startTime;
    }
}

using System;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Event args carrying the DSC configuration popup result.
    /// </summary>
    public class DSCConfigResultEventArgs : EventArgs
    {
        /// <summary>Selected DSC certificate name.</summary>
        public string DSCName { get; }

        /// <summary>DSC password entered by user.</summary>
        public string DSCPwd { get; }

        /// <summary>Search text for the DSC certificate.</summary>
        public string DSCSearchText { get; }

        /// <summary>DSC serial number.</summary>
        public string DSCSrNo { get; }

        /// <summary>True if user clicked Save; false if cancelled.</summary>
        public bool IsSaved { get; }

        /// <summary>
        /// Built once by the DSC popup and read by its listener; all values are set here and stay
        /// read-only after.
        /// </summary>
        public DSCConfigResultEventArgs(
            string dscName,
            string dscPwd,
            string dscSearchText,
            string dscSrNo,
            bool isSaved)
        {
            DSCName = dscName;
            DSCPwd = dscPwd;
            DSCSearchText = dscSearchText;
            DSCSrNo = dscSrNo;
            // When this is false the other values should not be taken as a confirmed choice.
            IsSaved = isSaved;
        }
    }
}

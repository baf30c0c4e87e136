/*
 * Immutable event payload whose four values are set once by the constructor: a serial-number
 * string, an error message, and two flags for listing the company and for whether saving
 * succeeded.
 */
using System;

namespace Presentation.ViewModels
{
    public class HDDBindingResultEventArgs : EventArgs
    {
        public string HardDiskSerialNo { get; }
        public string ErrorMessage { get; }
        public bool DisplayCompanyInList { get; }
        public bool IsSaved { get; }

        public HDDBindingResultEventArgs(string hardDiskSerialNo, string errorMessage, bool displayCompanyInList, bool isSaved)
        {
            HardDiskSerialNo = hardDiskSerialNo;
            ErrorMessage = errorMessage;
            DisplayCompanyInList = displayCompanyInList;
            IsSaved = isSaved;
        }
    }
}

using System;
using System.Windows.Controls;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Arguments for nested popup request events
    /// </summary>
    public class NestedPopupRequestEventArgs : EventArgs
    {
        public Page PopupPage { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Callback for the caller to run when the nested popup closes; it may be null.
        /// </summary>
        public Action OnClosed { get; set; }
    } 
}

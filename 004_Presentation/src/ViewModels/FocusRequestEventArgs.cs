using System;

namespace Presentation.ViewModels {
    /// <summary>
    /// Event data asking the view to move keyboard focus to a named control.
    /// </summary>
    public class FocusRequestEventArgs : EventArgs {
        /// <summary>Name of the control that should receive focus.</summary>
        public string ControlName { get; }

        public FocusRequestEventArgs(string controlName) {
            ControlName = controlName;
        }
    }
}

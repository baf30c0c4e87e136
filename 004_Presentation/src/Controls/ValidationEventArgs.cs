/*
 * Event argument types: one carries a validity flag that defaults to true; the other carries
 * action type, master type, current text and a Handled flag.
 */
using System;

namespace Presentation.Controls
{
    public class ValidateEntryEventArgs : EventArgs
    {
        public bool IsValid { get; set; } = true;
    }

    public class MasterActionEventArgs : EventArgs
    {
        public string ActionType { get; set; }
        public int MasterType { get; set; }
        public string CurrentText { get; set; }
        public bool Handled { get; set; }
    }
}

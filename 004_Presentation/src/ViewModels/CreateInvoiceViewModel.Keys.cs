// Written: the invoice as the main window's key handler (IKeyHandler), as the other voucher screens
// are: F2 saves through the view's Save path (SaveRequested, the Save button's checks first).
// The invoice screen has no delete, copy, print or record browsing, so those keys do nothing.
using System;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class CreateInvoiceViewModel : IKeyHandler
    {
        /// <summary>Raised by F2; the view runs its Save button's path.</summary>
        public event EventHandler SaveRequested;

        public string FormTag => "VOUCHER";
        public int FormState => 0;
        public bool KeyPressed { get; set; }
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;

        public void saveRec() => SaveRequested?.Invoke(this, EventArgs.Empty);
        public void deleteRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }
    }
}

using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The stock journal answers the main window's function keys (F2 save, delete, copy, previous/next, print)
    /// through the record actions it already has, as the account voucher screens do.
    /// </summary>
    public partial class frmStockJournalVchViewModel : IKeyHandler
    {
        public string FormTag => "VOUCHER";
        public int FormState => 0;
        public bool AllowCopyRec => _inputMode == 2;
        public bool AllowPrevRec => true;
        public bool AllowNextRec => true;
        public bool AllowPrintRec => _inputMode == 2;
    }
}

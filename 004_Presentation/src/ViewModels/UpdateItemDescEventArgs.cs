using System;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Descriptions of one item serial-number row, passed from ItemSNQtyOutViewModel to the view to open the
    /// description popup (frmItemDesc), and back to the view model with the edited texts.
    /// </summary>
    public class UpdateItemDescEventArgs : EventArgs
    {
        public string SerialNo { get; set; }
        public int RowIndex { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public string Description4 { get; set; }
        public string Description5 { get; set; }
        public string Description6 { get; set; }
        public string Description7 { get; set; }
        public string Description8 { get; set; }
        public string Description9 { get; set; }
        public string Description10 { get; set; }
        public int DescLineCount { get; set; }
        public bool EntryDone { get; set; }
    }
}

namespace Presentation.ViewModels.Barcode_Printing
{
    /// <summary>Describes one column of the barcode grid.</summary>
    public class BCGridColumnDef
    {
        /// <summary>Column caption.</summary>
        public string Header { get; set; }
        /// <summary>The BCGridItem property the column shows.</summary>
        public string BindingPath { get; set; }
        /// <summary>Pixel width as text; empty or "*" fills the rest.</summary>
        public string Width { get; set; }
        /// <summary>Whether the cell may be typed in (the label quantity only).</summary>
        public bool IsEditable { get; set; }
    }
}

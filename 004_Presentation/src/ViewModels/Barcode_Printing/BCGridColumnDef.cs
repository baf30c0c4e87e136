namespace Presentation.ViewModels.Barcode_Printing
{
    /// <summary>Describes one column of the barcode grid.</summary>
    public class BCGridColumnDef
    {
    }
}

namespace Controller.Printing.Barcode_Printing.Services
{
    public partial class BarCodeService
    {
        /// <summary>Whether the company holds any voucher (labels can be printed from transactions only then).</summary>
        public bool isAnyVchExists() => Repo.isAnyVchExists();
    }
}

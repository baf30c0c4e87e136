// Which screen the printing/report options dialog is opened for (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum RepoptionSection
    {
        Report,
        Accounting,
        Sale,
        Payment,
        DebitCredit,
        Quotation,
        Barcode
    }
}

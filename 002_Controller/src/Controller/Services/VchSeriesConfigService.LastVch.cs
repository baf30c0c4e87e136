using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class VchSeriesConfigService
    {
        /// <summary>
        /// The last voucher of the voucher type (cash and/or credit bills as asked), read through the invoice
        /// repository; the screens take the series and date of a new voucher from it. Null when there is none.
        /// </summary>
        public InvoiceDTO getLastVch(int vchType, bool includeCashBills, bool includeCreditBills = true)
            => ServiceRegistry.Resolve<IInvoiceRepository>().getLastVch((short)vchType, includeCashBills, includeCreditBills);
    }
}

using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class VchSeriesConfigService
    {
        /// <summary>
        /// The last voucher saved in any of the given series (the series a user profile allows),
        /// cash and/or credit bills as asked; null when there is none.
        /// </summary>
        public InvoiceDTO getLastVchForFixSeriesCol(List<long> seriesCodes, bool includeCashBills, bool includeCreditBills)
            => ServiceRegistry.Resolve<IInvoiceRepository>().getLastVchForFixSeriesCol(seriesCodes, includeCashBills, includeCreditBills);
    }
}

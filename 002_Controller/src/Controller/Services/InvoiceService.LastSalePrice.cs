using System;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>The item's last sale price at this MRP in the warehouse up to the date (IInvoiceRepository.getItemLastSalePrice).</summary>
        public double GetItemLastSalePrice(int itemCode, int mcCode, DateTime upToDate, double mrp)
            => Repo.getItemLastSalePrice(itemCode, mcCode, upToDate, mrp);
    }
}

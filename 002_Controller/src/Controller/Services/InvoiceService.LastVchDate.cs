using System;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>Date of the latest voucher in the company's data.</summary>
        public DateTime GetLastVchDate() => Repo.GetLastVchDate();
    }
}

using System;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// True when the voucher number exists in the series (vouchers exclVchCode / exclRefCode left out); the
        /// found voucher's date, code, reference code and type come back through the ref arguments.
        /// </summary>
        public bool vchNoExistInSeries(int seriesCode, string vchNo, ref DateTime vchDate, ref long vchCode, ref long refCode,
            long exclVchCode, long exclRefCode, ref int vchType)
        {
            bool found = Repo.vchNoExistInSeries(seriesCode, vchNo, out DateTime d, out long vc, out long rc, exclVchCode, exclRefCode, out int vt);
            vchDate = d; vchCode = vc; refCode = rc; vchType = vt;
            return found;
        }
    }
}

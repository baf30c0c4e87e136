using System;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// GSTIN checks for the party and company screens: the status the GST portal last gave for a
    /// GSTIN is kept through the master repository (saveGSTINStatusDet / getGSTStatusDet).
    /// </summary>
    public partial class GSTINValidationService
    {
        private IMasterServiceRepository masterServiceRepository;

        public GSTINValidationService()
        {
        }

        public GSTINValidationService(IMasterServiceRepository repository)
        {
            masterServiceRepository = repository;
        }

        private IMasterServiceRepository Repo =>
            masterServiceRepository ?? (masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>());

        /// <summary>
        /// True when the GSTIN was active on the given date by its saved portal status (or no status
        /// is saved for it). Otherwise false, with the saved status text (e.g. "Cancelled") in status.
        /// A GSTIN cancelled after the date was still active on it.
        /// </summary>
        public bool Check4ActiveGSTIN(string gstin, bool showMessage, DateTime date, out string status)
        {
            status = string.Empty;
            GSTStatusDetDTO det = Repo.getGSTStatusDet(gstin);
            if (det == null || string.IsNullOrWhiteSpace(det.Status)) return true;
            if (det.Status.Trim().Equals("Active", StringComparison.OrdinalIgnoreCase)) return true;
            if (det.CancellationDate_Dt.HasValue && det.CancellationDate_Dt.Value.Date > date.Date) return true;
            status = det.Status.Trim();
            return false;
        }

        /// <summary>
        /// The current and the previous financial year (April to March) as "2025-26", "2024-25".
        /// </summary>
        public (string, string) GetFinancialYears()
        {
            DateTime today = DateTime.Today;
            int start = today.Month >= 4 ? today.Year : today.Year - 1;
            return (FyText(start), FyText(start - 1));
        }

        private static string FyText(int startYear)
        {
            return startYear + "-" + ((startYear + 1) % 100).ToString("00");
        }
    }
}

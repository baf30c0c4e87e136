using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Carries the pending GST ITC entries of the open year into the next year's data.
    /// </summary>
    public class ITCPendingService
    {
        private IITCPendingRepository repo;
        private IITCPendingRepository Repo => repo ?? (repo = ServiceRegistry.Resolve<IITCPendingRepository>());

        /// <summary>
        /// The pending entries of the open year; mastersOk is false when a master they use is
        /// missing in the next year.
        /// </summary>
        public List<GeneralDTO> GetITCPendingVchDet(out bool mastersOk)
        {
            if (Repo == null) throw new InvalidOperationException("No ITC pending repository is registered.");
            List<GeneralDTO> rows = Repo.getITCPendingVchDet() ?? new List<GeneralDTO>();
            mastersOk = rows.Count == 0 || Repo.mastersExistInNextFY(rows);
            return rows;
        }

        /// <summary>The entries grouped by the financial year (April to March, keyed by its first year) of their voucher date.</summary>
        public Dictionary<string, List<GeneralDTO>> GetITCPendingVchDet4CurYear(List<GeneralDTO> rows)
        {
            return (rows ?? new List<GeneralDTO>())
                .GroupBy(r => (r.Date1.Month >= 4 ? r.Date1.Year : r.Date1.Year - 1).ToString())
                .ToDictionary(g => g.Key, g => g.ToList());
        }

        /// <summary>Writes each year's entries into the open (next year's) data.</summary>
        public void UpdateITCPendingVchs(Dictionary<string, List<GeneralDTO>> yearWise)
        {
            if (yearWise == null || yearWise.Count == 0) return;
            if (Repo == null) throw new InvalidOperationException("No ITC pending repository is registered.");
            foreach (var kv in yearWise) Repo.saveITCPendingVchs(kv.Key, kv.Value);
        }
    }
}

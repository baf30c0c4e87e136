using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    /// <summary>
    /// The voucher list rows over IVchListingRepository: each page comes back as report rows with
    /// the voucher date in C1, its number in C2, the party (or, for account rows, the account) in
    /// C3 and the voucher code in L1, together with the total the same filters give.
    /// </summary>
    public partial class VchListingService
    {
        public VchListingService()
        {
            vchListingRepository = ServiceRegistry.Resolve<IVchListingRepository>();
            holdVoucherService = ServiceRegistry.IsRegistered<IHoldVoucherService>() ? ServiceRegistry.Resolve<IHoldVoucherService>() : null;
        }

        private static ReportRowsDTO row(int vchCode, DateTime? date, string vchNo, string name)
            => new ReportRowsDTO { L1 = vchCode, C1 = date?.ToString("dd-MM-yyyy") ?? "", C2 = vchNo ?? "", C3 = name ?? "" };

        public (List<ReportRowsDTO> rows, int totalCount) getVchList4VchWisePaged(int vchType, int skip, int take, DateTime? fromDate, DateTime? toDate,
            List<int> tranTypeFilter = null, string searchTerm = null, bool includeTaxAmounts = false, bool iSRpt = false,
            string statusFilter = null, VchListingFilterCriteria filterCriteria = null, bool searchSeries = false)
        {
            // A list of some tran types (the challan list's 3-5, the plain issues' and receipts' 0 and 2) pages over the vouchers of those.
            var page = tranTypeFilter?.Count > 0
                ? vchListingRepository.getVchList4VchWisePaged(vchType, 0, int.MaxValue, fromDate, toDate, null, searchTerm, null, filterCriteria).Where(t => tranTypeFilter.Contains(t.TranType)).ToList()
                : vchListingRepository.getVchList4VchWisePaged(vchType, skip, take, fromDate, toDate, null, searchTerm, null, filterCriteria);
            var rows = (tranTypeFilter?.Count > 0 ? page.Skip(skip).Take(take) : page).Select(t => row(t.VchCode, t.Date, t.VchNo, vchListingRepository.getMastNames(t.VchCode).partyName)).ToList();
            return (rows, tranTypeFilter?.Count > 0 ? page.Count : vchListingRepository.getVchList4VchWiseCount(vchType, fromDate, toDate, null, searchTerm, null, filterCriteria));
        }

        public (List<ReportRowsDTO> rows, int totalCount) getVchList4ItemWisePaged(int vchType, int skip, int take, DateTime? fromDate, DateTime? toDate,
            List<int> tranTypeFilter = null, string searchTerm = null, bool includeTaxAmounts = false,
            VchListingFilterCriteria filterCriteria = null, bool searchSeries = false, bool searchHsn = false)
        {
            // As the voucher-wise list: the lines of the vouchers of the tran types given.
            var page = tranTypeFilter?.Count > 0
                ? vchListingRepository.getVchList4ItemWisePaged(vchType, 0, int.MaxValue, fromDate, toDate, null, searchTerm, filterCriteria)
                    .Where(l => tranTypeFilter.Contains(vchListingRepository.getTran1ByVchCode(l.VchCode)?.TranType ?? 0)).ToList()
                : vchListingRepository.getVchList4ItemWisePaged(vchType, skip, take, fromDate, toDate, null, searchTerm, filterCriteria);
            var rows = (tranTypeFilter?.Count > 0 ? page.Skip(skip).Take(take) : page).Select(t => row(t.VchCode, t.Date, t.VchNo, vchListingRepository.getMastNames(t.VchCode).partyName)).ToList();
            return (rows, tranTypeFilter?.Count > 0 ? page.Count : vchListingRepository.getVchList4ItemWiseCount(vchType, fromDate, toDate, null, searchTerm, filterCriteria));
        }

        public (List<ReportRowsDTO> rows, int totalCount) getVchList4AccountingVchPaged(int vchType, int skip, int take, DateTime? fromDate, DateTime? toDate,
            string searchTerm = null, bool iSRpt = false, VchListingFilterCriteria filterCriteria = null, bool searchSeries = false)
        {
            var page = vchListingRepository.getVchList4AccountingVchPaged(vchType, skip, take, fromDate, toDate, searchTerm, filterCriteria);
            var rows = page.Select(t => row(t.VchCode, t.Date, t.VchNo,
                t.MasterCode1.HasValue ? vchListingRepository.getMaster1ByCode(t.MasterCode1.Value)?.Name : "")).ToList();
            return (rows, vchListingRepository.getVchList4AccountingVchCount(vchType, fromDate, toDate, searchTerm, filterCriteria));
        }

        public VchListingTotalsDTO getVchListTotals(int vchType, DateTime? fromDate, DateTime? toDate, List<int> tranTypeFilter = null, VchListingFilterCriteria filters = null)
            => vchListingRepository.getVchList4InventoryTotals(vchType, fromDate, toDate, null, filters);
    }
}

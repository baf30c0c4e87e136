using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Entities;

namespace Controller.Services
{
    public partial class MastListingService
    {
        /// <summary>Master types whose masters carry a master series group (their DTOs keep one).</summary>
        private static readonly HashSet<int> MsgMasterTypes = new HashSet<int>
        {
            MasterConstants.AGRP_MAST, MasterConstants.ACC_MAST, MasterConstants.CC_MAST, MasterConstants.IGRP_MAST,
            MasterConstants.ITEM_MAST, MasterConstants.BS_MAST, MasterConstants.MC_MAST, MasterConstants.ST_MAST,
            MasterConstants.PT_MAST, MasterConstants.SCHEME_MAST,
        };

        /// <summary>Whether the master listing of the type offers the master series group filter (the company keeps master series groups).</summary>
        public bool isFilterAvailableForMasterType(int masterType)
        {
            return CompSettings.EnableMasterSeriesGroup && MsgMasterTypes.Contains(masterType);
        }

        /// <summary>
        /// A master as a listing row: L1 its code, C1 name, C2 alias, C3 its group's name, C7 and C24 its status
        /// ("Active" / "Deactive", the listing's status column), C17 its print name.
        /// </summary>
        public static ReportRowsDTO toListingRow(Master1Entity m)
        {
            string status = m.RecordStatus == MasterConstants.DEACTIVATE_MASTER ? "Deactive" : "Active";
            return new ReportRowsDTO
            {
                L1 = m.Code,
                C1 = m.Name,
                C2 = m.Alias,
                C3 = m.ParentGroupCode.HasValue && m.ParentGroupCode.Value > 0 ? MasterHelper.masterCode2NameIfExist(m.ParentGroupCode.Value) : "",
                C7 = status,
                C17 = m.PrintName,
                C24 = status,
            };
        }

        /// <summary>
        /// Every master of the listing's filters (search, status tab "All"/"Active"/"Inactive", group, groups left
        /// out, master series group) in the listing's order, as rows: the export of the whole list.
        /// </summary>
        public List<ReportRowsDTO> getAllMastList(int masterType, string searchTerm, string statusFilter, int? groupCode,
            List<int> excludingGroups, string sortColumn, bool ascending, long? mastSeriesGrpCode)
        {
            var rows = new List<ReportRowsDTO>();
            foreach (Master1Entity m in Repo.getMastListPaged(masterType, 0, 0, searchTerm, statusFilter, groupCode, excludingGroups,
                sortColumn, ascending, mastSeriesGrpCode))
                rows.Add(toListingRow(m));
            return rows;
        }
        /// <summary>
        /// One page of the master listing (FrmMastListing) as rows (see toListingRow), with the number of masters
        /// the filters match on the status tab, and how many of them (any status) are active and inactive. The
        /// arguments are those of IMastListingRepository.getMastListPaged as the listing passes them: search,
        /// status tab, group, groups left out, sort column, ascending, master series group.
        /// </summary>
        public (List<ReportRowsDTO> rows, int totalCount, int activeCount, int inactiveCount) getMastListPage(int masterType, int offset, int limit,
            string searchTerm, string statusFilter, int? groupCode, List<int> excludingGroups, string sortColumn, bool ascending, long? mastSeriesGrpCode)
        {
            var rows = new List<ReportRowsDTO>();
            foreach (Master1Entity m in Repo.getMastListPaged(masterType, offset, limit, searchTerm, statusFilter, groupCode, excludingGroups,
                sortColumn, ascending, mastSeriesGrpCode))
                rows.Add(toListingRow(m));
            int total = Repo.getMastListCount(masterType, searchTerm, statusFilter, groupCode, excludingGroups, out int all, out int active, mastSeriesGrpCode);
            return (rows, total, active, all - active);
        }
    }
}

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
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
        /// A master as a listing row, in the columns the listing layout of its type (004 Mast_ListingConfig) names:
        /// L1 its code, C1 its name, C2 its alias (a state's or country's code), the group's name, and the status
        /// ("Active" / "Deactive") in the type's status column. data is the page's IMastListingRepository.loadBulkLookupData:
        /// group names, opening balances (a cost centre's, debit positive) and the items', accounts' and sale/purchase
        /// types' saved records, whose details fill the other columns of those layouts. Amounts show with the company's decimals, blank when 0.
        /// </summary>
        public static ReportRowsDTO toListingRow(Master1Entity m, MastListingBulkLookupData data)
        {
            string status = m.RecordStatus == MasterConstants.DEACTIVATE_MASTER ? "Deactive" : "Active";
            string group = data.GroupNames.TryGetValue(m.Code, out string g) ? g : "";
            var row = new ReportRowsDTO { L1 = m.Code, C1 = m.Name, C2 = m.Alias };
            switch (m.MasterType)
            {
                case MasterConstants.ACC_MAST:
                    data.Accounts.TryGetValue(m.Code, out AccountDTO a);
                    AddressDTO ad = a?.Address ?? new AddressDTO();
                    row.C3 = group; row.C4 = a?.TypeOfDealerGST; row.C5 = ad.GSTNo; row.C6 = amount(a?.OPBal ?? 0); row.C7 = status;
                    row.C9 = ad.Email; row.C11 = ad.AccNo; row.C14 = ad.CountryName; row.C15 = amount(ad.Distance); row.C16 = ad.ITPAN;
                    row.C17 = m.PrintName; row.C18 = ad.StateName; row.C19 = ad.Transport; row.C20 = a?.AccCatCol;
                    row.C25 = days(a?.CreditDaysForSale ?? 0); row.C26 = days(a?.CreditDaysForPurc ?? 0); row.C27 = ad.DLNo; row.C28 = ad.DLNo2;
                    break;
                case MasterConstants.ITEM_MAST:
                    ItemDTO i = data.Items.TryGetValue(m.Code, out ItemDTO saved) && saved != null ? saved : new ItemDTO();
                    row.C3 = group; row.C4 = i.MainUnit ?? i.MainUnitName; row.C5 = amount(i.SalePrice); row.C6 = i.OPStockInMainUnit;
                    row.C7 = i.TaxCategory; row.C8 = i.HSNCode; row.C11 = m.PrintName; row.C12 = i.CompoundPurcDisc; row.C13 = i.CompoundSalesDisc;
                    row.C14 = amount(i.MinSalePrice); row.C15 = amount(i.MRP); row.C17 = amount(i.PurchasePrice); row.C18 = i.ItemCatCol;
                    row.C19 = i.AltUnit ?? i.AltUnitName; row.C20 = i.ConFactor == 0 ? "" : i.ConFactor.ToString(CultureInfo.CurrentCulture);
                    row.C22 = amount(i.SalesDiscount); row.C23 = amount(i.PurcDiscount); row.C24 = status;
                    break;
                case MasterConstants.AGRP_MAST: case MasterConstants.CCGRP_MAST: case MasterConstants.IGRP_MAST: case MasterConstants.MCGRP_MAST:
                    row.C3 = group; row.C4 = (m.ParentGroupCode ?? 0) > 0 ? "No" : "Yes"; row.C5 = status;
                    break;
                case MasterConstants.UNIT_MAST:
                    row.C3 = m.PrintName; row.C4 = m.Text1; row.C5 = m.Text3; row.C6 = m.Text2;   // UQC (GST), (e-way bill), (e-invoice)
                    break;
                case MasterConstants.CC_MAST:
                    double bal = data.OpeningBalances.TryGetValue(m.Code, out double b) ? b : 0;
                    row.C3 = group; row.C4 = bal > 0 ? amount(bal) : ""; row.C5 = bal < 0 ? amount(-bal) : "";
                    break;
                case MasterConstants.BS_MAST: row.C3 = status; break;
                case MasterConstants.ST_MAST: case MasterConstants.PT_MAST:
                    data.SalePurcTypes.TryGetValue(m.Code, out STPTMastDTO t);
                    row.C2 = t == null ? "" : t.Type == 1 ? "Inter-State" : "Local"; row.C3 = status;   // Type 1: the central (inter-state) region
                    break;
                case MasterConstants.MC_MAST: row.C3 = group; row.C4 = status; break;
                case MasterConstants.BROKER_MAST:
                    BrokerMastDTO broker = null;
                    data.Brokers?.TryGetValue(m.Code, out broker);
                    row.C3 = broker?.Address?.Mobile; row.C4 = broker?.Address?.WhatsAppNo; row.C5 = broker?.Address?.Email; row.C6 = status;
                    break;
            }
            return row;
        }

        private static string amount(double value) => value == 0 ? "" : ConvertHelper.double2String(value, "N" + CompSettings.CurDecimal);

        private static string days(int value) => value == 0 ? "" : value.ToString(CultureInfo.CurrentCulture);

        /// <summary>The masters as listing rows (toListingRow), with the page's names, balances and saved records looked up at once.</summary>
        private List<ReportRowsDTO> toListingRows(int masterType, List<Master1Entity> masters)
        {
            var rateIN = new Dictionary<long, double?>();
            var vchType = new Dictionary<long, int?>();
            MastListingBulkLookupData data = Repo.loadBulkLookupData(masters, masterType, ref rateIN, ref vchType);
            return masters.Select(m => toListingRow(m, data)).ToList();
        }

        /// <summary>
        /// Every master of the listing's filters (search, status tab "All"/"Active"/"Inactive", group, groups left
        /// out, master series group) in the listing's order, as rows: the export of the whole list.
        /// </summary>
        public List<ReportRowsDTO> getAllMastList(int masterType, string searchTerm, string statusFilter, int? groupCode,
            List<int> excludingGroups, string sortColumn, bool ascending, long? mastSeriesGrpCode)
        {
            return toListingRows(masterType, Repo.getMastListPaged(masterType, 0, 0, searchTerm, statusFilter, groupCode, excludingGroups,
                sortColumn, ascending, mastSeriesGrpCode));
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
            var rows = toListingRows(masterType, Repo.getMastListPaged(masterType, offset, limit, searchTerm, statusFilter, groupCode, excludingGroups,
                sortColumn, ascending, mastSeriesGrpCode));
            int total = Repo.getMastListCount(masterType, searchTerm, statusFilter, groupCode, excludingGroups, out int all, out int active, mastSeriesGrpCode);
            return (rows, total, active, all - active);
        }
    }
}

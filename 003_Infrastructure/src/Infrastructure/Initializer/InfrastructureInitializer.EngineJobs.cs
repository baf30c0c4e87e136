using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF;

namespace Infrastructure.Initializer
{
    public static partial class InfrastructureInitializer
    {
        /// <summary>
        /// Hands the engine's stand-in what a user's job asks the engine about this company's own data: the voucher series
        /// made for the mobile app, masters, stock (GP ratio, frozen months, an item in a material centre), the data freeze,
        /// the bulk upload's status, statements on the company's data, names and the super user.
        /// </summary>
        private static void handEngineJobData(IMasterDbContext context, MasterServiceRepository masters)
        {
            BusyEngine.ProgramData.SaveVchSeries = (name, vchType) =>
            {
                // An existing series is found by its master name; else it is made as the series screen makes it.
                int code = masters.getMasterCode(MasterHelper.series2MasterName(vchType, (name ?? "").Trim()), MasterConstants.SERIES_MAST);
                var dto = new VchSeriesIDDTO { SeriesName = name, VchType = vchType };
                string msg = "";
                return code != 0 ? code : new VchSeriesConfigService().saveVchSeries(dto, 1, "", MasterConstants.SERIES_MAST, ref msg) ? dto.VchSeriesID : 0;
            };
            BusyEngine.ProgramData.MasterCodes = (type, group) => masters.getAllMasterCode(type, group);
            BusyEngine.ProgramData.FirstMasterCode = type => masters.getAllMasterCode(type, 0).FirstOrDefault();
            BusyEngine.ProgramData.ClosingStockWithGPRatio = new MasterService(masters).getClosingStockWithGPRatio;
            BusyEngine.ProgramData.ClosingStockFrozen = (stockAcc, month) =>
            {
                int[] frozen = masters.getFolioSum(stockAcc).FreezeStockVals;
                return month >= 1 && month < frozen.Length && frozen[month] == 1;
            };
            BusyEngine.ProgramData.DataFreeze = () =>
            {
                FreezeConfigDTO cfg = CompSettings.FREEZE_INFO ?? CompSettings.FreezConfig;
                return cfg == null ? (false, DateTime.MinValue, 0) : (cfg.DataFreezed, cfg.FreezeDate, (int)cfg.FreezeType);
            };
            BusyEngine.ProgramData.Recordset = query => bulkUploadStatusQuery.IsMatch(query ?? "") ? bulkUploadStatus(context) : null;
            BusyEngine.ProgramData.ExecuteStatement = sql =>
            {
                // The mobile app's vouchers are kept through the cloud-sync repository; any other statement runs on the database.
                if (!clearMobileAppVouchers.IsMatch(sql ?? "")) return context.Database.ExecuteSqlCommand(sql);
                int rows = context.VchDataMobileAppSet.Count();
                new CloudSyncRepository(context).DeleteVchDataMobileApp();
                return rows;
            };
            BusyEngine.ProgramData.ItemMCStock = (item, mc, date, vchCode) =>
            {
                // The item lines of the vouchers up to the date, as BarCodeRepository.getItemStockList sums them (the
                // alternate quantity is kept unsigned, so it takes the sign of the main one).
                DateTime dayAfter = date.Date.AddDays(1);
                int itemCode = (int)item, mcCode = (int)mc, leftOut = (int)vchCode;
                var lines = context.Tran2Set.Where(t => t.RecType == VoucherConstants.T2_ITEM_DATA && t.Date < dayAfter && t.MasterCode1 == itemCode
                        && (mcCode == 0 || t.MasterCode2 == mcCode) && t.VchCode != leftOut).Select(t => new { t.Value1, t.AltQty }).ToList();
                return (Math.Round(lines.Sum(l => l.Value1), 3), Math.Round(lines.Sum(l => Math.Sign(l.Value1) * Math.Abs(l.AltQty)), 3));
            };
            BusyEngine.ProgramData.ItemMainUnitName = itemName => masters.getItemUnitNames(masters.getMasterCode(itemName, MasterConstants.ITEM_MAST)).Item1;
            BusyEngine.ProgramData.MasterTypeName = new MastConfigService().MasterType2Name;
            BusyEngine.ProgramData.VchTypeName = vchType => CommonFnc.vchType2FullName(vchType);
            BusyEngine.ProgramData.MonthName = CommonFnc.GetFullMonthStr;
            BusyEngine.ProgramData.ConversionTypeName = ImportFieldMapper.ConversionTypeNum2Str;
            BusyEngine.ProgramData.SuperUserName = new UserRepository(context).getBusySuperUser;
        }

        private static readonly Regex bulkUploadStatusQuery = new Regex(@"^\s*select\s+\*\s+from\s+CloudSyncStatus\s*;?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex clearMobileAppVouchers = new Regex(@"^\s*delete\s+from\s+VchDataMobileApp\s*;?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The bulk upload's status as the engine's CloudSyncStatus row gives it (BulkStatus, BulkDateTime): the latest row
        /// the program keeps (CloudSyncRepository: its Syncid the status, Updatedat when); no row when none is kept.
        /// </summary>
        private static ADODB.Recordset bulkUploadStatus(IMasterDbContext context)
        {
            var rows = new DataTable();
            rows.Columns.Add("BulkStatus", typeof(int));
            rows.Columns.Add("BulkDateTime", typeof(DateTime));
            var last = context.CloudSyncStatusSet.OrderByDescending(s => s.Updatedat).ThenByDescending(s => s.Syncid).FirstOrDefault();
            if (last != null) rows.Rows.Add(last.Syncid, (object)last.Updatedat ?? DBNull.Value);
            return new ADODB.Recordset(rows);
        }
    }
}

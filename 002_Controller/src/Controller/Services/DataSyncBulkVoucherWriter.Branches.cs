using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;
using Newtonsoft.Json;

namespace Controller.Services
{
    /// <summary>
    /// Head office side of the bulk voucher sync: the vouchers of the chosen types / series dated from..to are
    /// queued, each as its JSON, in the data-sync queue for every chosen branch that may receive their series
    /// (BranchVoucherEntitlement), from which the branches take them on their next exchange with the head office.
    /// </summary>
    public partial class DataSyncBulkVoucherWriter
    {
        /// <summary>A series of a voucher type a chosen branch may not receive.</summary>
        public class RightsGap
        {
            public int VchType { get; set; }
            public long SeriesCode { get; set; }
            public string SeriesName { get; set; }
            public string BranchName { get; set; }
        }

        /// <summary>The chosen series of the selection, or every series of its type when none is chosen.</summary>
        private static List<VchSeriesIDDTO> seriesOf(BulkVoucherSelection sel)
        {
            var all = new MasterService().loadAllVchSeries(false, sel.VchType) ?? new List<VchSeriesIDDTO>();
            if (sel.SeriesCodes == null || sel.SeriesCodes.Count == 0) return all;
            return all.Where(s => sel.SeriesCodes.Contains(s.TmpCode)).ToList();
        }

        /// <summary>
        /// The (series, branch) pairs of the selections whose branch may not receive the series;
        /// pairsChecked = how many pairs were checked.
        /// </summary>
        public IEnumerable<RightsGap> FindRightsGaps(List<BulkVoucherSelection> selections, List<SyncBranchRef> branches, out int pairsChecked)
        {
            pairsChecked = 0;
            var gaps = new List<RightsGap>();
            if (selections == null || branches == null) return gaps;
            var rights = BranchVoucherEntitlement.LoadFor(branches.Select(b => (long)b.Code).ToList());
            foreach (var sel in selections)
                foreach (var s in seriesOf(sel))
                    foreach (var b in branches)
                    {
                        pairsChecked++;
                        if (!rights.TryGetValue(b.Code, out var r) || !r.MayReceive(s.TmpCode))
                            gaps.Add(new RightsGap { VchType = sel.VchType, SeriesCode = s.TmpCode, SeriesName = s.SeriesName, BranchName = b.Name });
                    }
            return gaps;
        }

        /// <summary>
        /// Queues the vouchers dated fromDate..toDate of the selections for each branch that may receive their
        /// series; vouchers no chosen branch may receive are counted in SkippedNoRight. Stops (Aborted) when ct
        /// is cancelled.
        /// </summary>
        public BulkVoucherWriteResult WriteVouchersToBranches(List<BulkVoucherSelection> selections, List<int> branchCodes,
            DateTime fromDate, DateTime toDate, IProgress<BulkSyncProgress> progress, CancellationToken ct)
        {
            var result = new BulkVoucherWriteResult();
            if (selections == null || selections.Count == 0 || branchCodes == null || branchCodes.Count == 0) return result;
            var queue = ServiceRegistry.Resolve<IDataSyncQueueRepository>();
            var invoices = ServiceRegistry.Resolve<IInvoiceRepository>();
            var rights = BranchVoucherEntitlement.LoadFor(branchCodes.Select(b => (long)b).ToList());
            var log = new List<string> { "Bulk voucher synchronization " + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"),
                "Period: " + fromDate.ToString("dd-MM-yyyy") + " to " + toDate.ToString("dd-MM-yyyy"),
                "Branches: " + string.Join(", ", branchCodes) };
            try
            {
                foreach (var sel in selections)
                {
                    string typeName = sel.Name ?? sel.VchType.ToString();
                    foreach (var s in seriesOf(sel))
                    {
                        var to = branchCodes.Where(b => rights.TryGetValue(b, out var r) && r.MayReceive(s.TmpCode)).ToList();
                        foreach (var (vchCode, vchNo) in invoices.getVchCodesByTypeAndSeriesForBulkImage(sel.VchType, s.TmpCode) ?? new List<(long, string)>())
                        {
                            if (ct.IsCancellationRequested)
                            {
                                result.Aborted = true;
                                result.ErrMsg = "Bulk voucher synchronization was stopped.";
                                log.Add(result.ErrMsg);
                                result.LogFilePath = DataSyncBulkMasterWriter.writeLog("BulkVoucherSync", log);
                                return result;
                            }
                            string json = invoices.getInvoiceByCode(vchCode);
                            if (string.IsNullOrEmpty(json)) continue;
                            var dto = JsonConvert.DeserializeObject<InvoiceDTO>(json);
                            if (dto == null || dto.Date < fromDate.Date || dto.Date > toDate.Date.AddDays(1).AddTicks(-1)) continue;
                            if (to.Count == 0) { result.SkippedNoRight++; continue; }
                            progress?.Report(new BulkSyncProgress { Message = "Queuing " + typeName + " " + vchNo + "..." });
                            foreach (int branch in to)
                                queue.InsertHoToBoVoucherRow((int)vchCode, (int)SyncRecordType.HoToBo, vchNo, branch, json, dto.Date, null, null, DateTime.Now, "HO");
                            result.VouchersQueued++;
                            result.SyncedByType.TryGetValue(typeName, out int n);
                            result.SyncedByType[typeName] = n + 1;
                        }
                    }
                    log.Add(typeName + ": " + (result.SyncedByType.TryGetValue(typeName, out int c) ? c : 0) + " voucher(s) queued");
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.ErrMsg = e.Message;
                log.Add("Error: " + e.Message);
            }
            log.Add("Total: " + result.VouchersQueued + ", skipped (no right): " + result.SkippedNoRight);
            result.LogFilePath = DataSyncBulkMasterWriter.writeLog("BulkVoucherSync", log);
            return result;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Head office side of the bulk master sync: the masters of the chosen types / groups are queued, each with
    /// its whole record as JSON (DataSyncBOTransferService.masterRecord), in the data-sync queue (IDataSyncQueueRepository.InsertHoToBoMasterRow) from which the
    /// branch offices take them on their next "Exchange Data with Head Office".
    /// </summary>
    public partial class DataSyncBulkMasterWriter
    {
        /// <summary>A master type a chosen branch may not receive (the branch does not take masters).</summary>
        public class RightsGap
        {
            public int MasterType { get; set; }
            public string BranchName { get; set; }
        }

        /// <summary>
        /// The (master type, branch) pairs whose branch takes no masters; pairs = how many pairs were checked.
        /// </summary>
        public IEnumerable<RightsGap> FindRightsGaps(List<BulkMasterSelection> ordered, List<SyncBranchRef> branches, out int pairs)
        {
            pairs = 0;
            var gaps = new List<RightsGap>();
            if (ordered == null || branches == null) return gaps;
            var rights = BranchVoucherEntitlement.LoadFor(branches.Select(b => (long)b.Code).ToList());
            foreach (int type in ordered.Select(s => s.MasterType).Distinct())
                foreach (var b in branches)
                {
                    pairs++;
                    if (!rights.TryGetValue(b.Code, out var r) || !r.SyncMasters)
                        gaps.Add(new RightsGap { MasterType = type, BranchName = b.Name ?? r?.BranchName });
                }
            return gaps;
        }

        /// <summary>
        /// Queues the masters of each selection, in the given order (groups before the masters that refer to
        /// them), for the branches; each master is queued once (a master row of the queue is taken by every
        /// branch that syncs masters). Writes a log of what was queued.
        /// </summary>
        public BulkMasterWriteResult WriteMastersToBranches(List<BulkMasterSelection> ordered, List<int> branchCodes, IProgress<BulkSyncProgress> progress)
        {
            var result = new BulkMasterWriteResult();
            if (ordered == null || ordered.Count == 0 || branchCodes == null || branchCodes.Count == 0)
            {
                result.ErrMsg = "No master or branch selected.";
                return result;
            }
            var queue = ServiceRegistry.Resolve<IDataSyncQueueRepository>();
            var masters = ServiceRegistry.Resolve<IMasterServiceRepository>();
            var log = new List<string> { "Bulk master synchronization " + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"),
                "Branches: " + string.Join(", ", branchCodes) };
            var done = new HashSet<(int, int)>();
            try
            {
                foreach (var sel in ordered)
                {
                    progress?.Report(new BulkSyncProgress { Message = "Queuing " + (sel.Name ?? sel.MasterType.ToString()) + "..." });
                    var names = queue.GetMasterCodeNameMap((short)sel.MasterType) ?? new Dictionary<int, string>();
                    IEnumerable<int> codes = sel.GrpCode > 0
                        ? masters.getAllChildsFromDataBase(sel.GrpCode, true, sel.MasterType).Select(c => (int)c).Where(names.ContainsKey)
                        : names.Keys;
                    int n = 0;
                    foreach (int code in codes.ToList())
                    {
                        if (!done.Add((sel.MasterType, code))) continue;
                        string data = DataSyncBOTransferService.masterRecord(sel.MasterType, names[code]);
                        queue.InsertHoToBoMasterRow(code, (short)sel.MasterType, names[code], data, null, DateTime.Now, null);
                        n++;
                    }
                    result.MastersResolved += n;
                    log.Add((sel.Name ?? sel.MasterType.ToString()) + ": " + n + " master(s) queued");
                }
                result.Success = true;
            }
            catch (Exception e)
            {
                result.ErrMsg = e.Message;
                log.Add("Error: " + e.Message);
            }
            log.Add("Total: " + result.MastersResolved);
            result.LogFilePath = writeLog("BulkMasterSync", log);
            return result;
        }

        /// <summary>Writes the log lines to a file in the temp folder; null when it can not be written.</summary>
        internal static string writeLog(string name, List<string> lines)
        {
            try
            {
                string path = Path.Combine(Path.GetTempPath(), name + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
                File.WriteAllLines(path, lines);
                return path;
            }
            catch (IOException) { return null; }
            catch (UnauthorizedAccessException) { return null; }
        }
    }
}

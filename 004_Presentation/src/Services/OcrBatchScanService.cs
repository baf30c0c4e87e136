using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;

namespace Presentation.Services
{
    /// <summary>
    /// The background side of "AI Scan": files logged in the AI log (IAILogInfoRepository) are
    /// scanned one at a time while the service runs; an inline scan a voucher screen runs itself
    /// can be handed over to it when it takes too long. Every status change of a log row is
    /// announced through RowChanged (with the row's LogID). The service starts with the AI Scan
    /// page or after login, and stops whenever the company's database context goes away.
    /// A finished scan's data (its payload in standard form) is kept with its log row for the AI Scan
    /// page to open.
    /// </summary>
    public static partial class OcrBatchScanService
    {
        /// <summary>Raised (on a worker thread) after a log row's status changed.</summary>
        public static event Action<int> RowChanged;

        private static readonly object gate = new object();
        private static CancellationTokenSource cts;
        private static volatile bool inlineRunning;
        private static volatile int scanningLogId;
        private static readonly List<Task> adoptedScans = new List<Task>();

        /// <summary>True while a voucher screen runs its own (inline) scan.</summary>
        public static bool inlineScanRunning => inlineRunning;

        public static void BeginInlineScan() => inlineRunning = true;

        /// <summary>Ends the inline scan; calling it again is harmless.</summary>
        public static void EndInlineScan() => inlineRunning = false;

        /// <summary>True while any scan runs: inline, a logged row, or an adopted one.</summary>
        public static bool scanInProgress()
        {
            lock (gate)
            {
                adoptedScans.RemoveAll(t => t.IsCompleted);
                return inlineRunning || scanningLogId != 0 || adoptedScans.Count > 0;
            }
        }

        /// <summary>
        /// Before leaving the company (change of year, logout): true when no scan runs, or the user
        /// agrees to leave anyway.
        /// </summary>
        public static bool confirmLeaveWithScan()
        {
            if (!scanInProgress()) return true;
            return PopupService.Instance.AskYesNo(
                "A document scan (AI Scan) is still in progress. If you continue, it is stopped and will be scanned again later. Continue?",
                "Scan In Progress");
        }

        /// <summary>Starts the worker that scans the pending log rows; does nothing when it runs.</summary>
        public static void Start()
        {
            lock (gate)
            {
                if (cts != null) return;
                cts = new CancellationTokenSource();
                CancellationToken token = cts.Token;
                Task.Run(() => workerLoop(token), token);
            }
        }

        /// <summary>Stops the worker; safe to call when it is not running.</summary>
        public static void Stop()
        {
            lock (gate)
            {
                if (cts == null) return;
                cts.Cancel();
                cts = null;
            }
        }

        /// <summary>The voucher created from this scan was saved: the log row is done.</summary>
        public static void MarkProcessed(int logId)
        {
            repository()?.MarkProcessed(logId);
            RowChanged?.Invoke(logId);
        }

        /// <summary>
        /// Takes over an inline scan that is still running: it is logged as scanning under AI Scan
        /// and its result is kept there when it finishes. False when it could not be logged.
        /// </summary>
        public static bool AdoptRunningScan(string filePath, string typeLabel, Task<OcrScanOutcome> scanTask)
        {
            IAILogInfoRepository repo = repository();
            if (repo == null || scanTask == null) return false;
            int logId = repo.Insert(new AILogInfoDTO
            {
                FileName = System.IO.Path.GetFileName(filePath),
                FilePath = filePath,
                DocType = typeLabel,
                ScanDateTime = DateTime.Now,
                Status = AILogInfoDTO.ST_SCANNING,
                CreatedBy = Convert.ToString(GlobalVars.currUser)
            });
            if (logId <= 0) return false;
            Task done = scanTask.ContinueWith(t => finishScan(logId, t.Status == TaskStatus.RanToCompletion ? t.Result : null,
                t.Exception?.GetBaseException().Message), TaskScheduler.Default);
            lock (gate) adoptedScans.Add(done);
            RowChanged?.Invoke(logId);
            return true;
        }

        private static void workerLoop(CancellationToken token)
        {
            try
            {
                repository()?.ResetStaleScanning();
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("OcrBatchScanService.workerLoop", "reset of stale scans failed", ex, "", "", 0);
            }
            while (!token.IsCancellationRequested)
            {
                AILogInfoDTO next = null;
                try
                {
                    next = repository()?.GetActive()
                        .Where(r => r.Status == AILogInfoDTO.ST_PENDING)
                        .OrderBy(r => r.ScanDateTime).ThenBy(r => r.LogID)
                        .FirstOrDefault();
                }
                catch (Exception ex)
                {
                    CommonFnc.logErrorToFile("OcrBatchScanService.workerLoop", "reading the scan log failed", ex, "", "", 0);
                }
                if (next == null)
                {
                    token.WaitHandle.WaitOne(2000);
                    continue;
                }
                scanningLogId = next.LogID;
                try
                {
                    repository().UpdateStatus(next.LogID, AILogInfoDTO.ST_SCANNING);
                    RowChanged?.Invoke(next.LogID);
                    OcrScanOutcome outcome = null;
                    string error = null;
                    try
                    {
                        scanLoggedFile(next, ref outcome);
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                    }
                    if (!token.IsCancellationRequested)
                        finishScan(next.LogID, outcome, error);
                }
                finally
                {
                    scanningLogId = 0;
                }
            }
        }

        /// <summary>
        /// Records a finished scan: ready with its result kept, or an error with the reason.
        /// </summary>
        private static void finishScan(int logId, OcrScanOutcome outcome, string error)
        {
            IAILogInfoRepository repo = repository();
            if (repo == null) return;
            bool ok = outcome != null && outcome.Ok && outcome.Dto != null;
            if (ok)
            {
                keepScanResult(repo, logId, outcome);
                repo.UpdateStatus(logId, AILogInfoDTO.ST_READY);
            }
            else
            {
                CommonFnc.logErrorToFile("OcrBatchScanService.finishScan", "scan " + logId + " failed: "
                    + (error ?? outcome?.Resp ?? "no result"), null, "", "", 0);
                repo.UpdateStatus(logId, AILogInfoDTO.ST_ERROR);
            }
            RowChanged?.Invoke(logId);
        }

        /// <summary>An inline scan a voucher screen runs (and may hand over with AdoptRunningScan).</summary>
        public static OcrScanOutcome RunScan(Controller.OCR.OCRService ocr, string filePath, string ocrType)
            => OcrScanWorker.ScanFile(ocr, filePath, ocrType);

        /// <summary>Scans a logged file as the document type its row names.</summary>
        private static void scanLoggedFile(AILogInfoDTO row, ref OcrScanOutcome outcome)
        {
            if (!Presentation.ViewModels.FrmOcrBatchScanViewModel.TryMapType(row.DocType, out short _, out string ocrType))
                throw new InvalidOperationException("Please pick a document type.");
            outcome = OcrScanWorker.ScanFile(new Controller.OCR.OCRService(), row.FilePath, ocrType);
        }

        /// <summary>Keeps a ready scan's result with its log row, for the AI Scan page to open.</summary>
        private static void keepScanResult(IAILogInfoRepository repo, int logId, OcrScanOutcome outcome)
            => repo.SaveStandardJson(logId, outcome.StandardJson);

        private static IAILogInfoRepository repository()
            => ServiceRegistry.IsRegistered<IAILogInfoRepository>() ? ServiceRegistry.Resolve<IAILogInfoRepository>() : null;
    }
}

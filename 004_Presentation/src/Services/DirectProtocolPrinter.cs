using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Presentation.Services
{
    /// <summary>
    /// Writes raw bytes to a Windows printer queue as a RAW job, bypassing every
    /// translation/driver layer above it. Thin wrapper over the spooler's
    /// OpenPrinter / StartDocPrinter / WritePrinter / EndDocPrinter / ClosePrinter
    /// API.
    ///
    /// The bytes the caller hands over are the printer's native command stream,
    /// so the spooler just forwards them to the queue's port without any
    /// rasterization on the host.
    ///
    /// Returns a bool so the caller can decide whether to fall back to another
    /// print path.
    /// </summary>
    public static class DirectProtocolPrinter
    {
        // Debug breadcrumb in the Temp folder.
        private static readonly string DebugLog = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "barcode_print_debug.log");
        private static void dbg(string message)
        {
            // Logging failures are swallowed so that diagnostics can never make a print job fail.
            try { System.IO.File.AppendAllText(DebugLog, DateTime.Now.ToString("HH:mm:ss.fff") + "  [DirectProtocolPrinter] " + message + Environment.NewLine); } catch { }
        }

        // pDatatype must be "RAW" so the spooler writes the bytes straight to
        // whatever back-end the queue's port monitor speaks.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DOC_INFO_1
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPWStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDatatype;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int StartDocPrinter(IntPtr hPrinter, int level, ref DOC_INFO_1 pDocInfo);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// Write <paramref name="payload"/> to <paramref name="printerName"/> as
        /// a RAW job. Returns true if the spooler accepted the entire job
        /// (written == payload.Length); false on any failure, with the Win32
        /// last-error written to the debug log.
        ///
        /// The managed array is pinned for the duration of the synchronous
        /// WritePrinter calls instead of being copied.
        /// </summary>
        public static bool WriteRaw(string printerName, byte[] payload, string jobName = null)
        {
            if (string.IsNullOrWhiteSpace(printerName)) { dbg("WriteRaw: empty printer name → false"); return false; }
            if (payload == null || payload.Length == 0) { dbg($"WriteRaw('{printerName}'): empty payload → false"); return false; }
            // A blank job name falls back to a fixed title, since the name is what shows in the
            // print queue.
            if (string.IsNullOrWhiteSpace(jobName)) jobName = "BusyMagic barcode label";
            dbg($"WriteRaw: printer='{printerName}', payload={payload.Length}B, " +
                $"jobName='{jobName}'");

            IntPtr hPrinter = IntPtr.Zero;
            bool docStarted = false, pageStarted = false;
            var pinned = default(GCHandle);
            bool pinnedAllocated = false;

            try
            {
                // Some failures report success with a zero handle, so the handle is checked as
                // well as the return value.
                if (!OpenPrinter(printerName, out hPrinter, IntPtr.Zero) || hPrinter == IntPtr.Zero)
                {
                    int err = Marshal.GetLastWin32Error();
                    dbg($"WriteRaw: OpenPrinter('{printerName}') failed, Win32 err={err}");
                    return false;
                }

                // A null pOutputFile sends the job to the queue's port instead of to a file.
                var doc = new DOC_INFO_1 { pDocName = jobName, pOutputFile = null, pDatatype = "RAW" };
                int jobId = StartDocPrinter(hPrinter, 1, ref doc);
                // StartDocPrinter returns the job id, and zero means failure. The docStarted flag
                // stays false here, so the finally block will not call EndDocPrinter.
                if (jobId <= 0)
                {
                    int err = Marshal.GetLastWin32Error();
                    dbg($"WriteRaw: StartDocPrinter failed, Win32 err={err}");
                    return false;
                }
                docStarted = true;
                dbg($"WriteRaw: StartDocPrinter ok, jobId={jobId}");

                if (!StartPagePrinter(hPrinter))
                {
                    int err = Marshal.GetLastWin32Error();
                    dbg($"WriteRaw: StartPagePrinter failed, Win32 err={err}");
                    return false;
                }
                pageStarted = true;

                // Pin the array so the GC cannot move it while raw pointers into it go to
                // WritePrinter; the finally block frees the pin on every path.
                pinned = GCHandle.Alloc(payload, GCHandleType.Pinned);
                pinnedAllocated = true;
                IntPtr ptr = pinned.AddrOfPinnedObject();

                // Write in chunks and keep going on a partial write.
                int totalWritten = 0;
                // WritePrinter may accept fewer bytes than asked, so the loop moves forward by the
                // count actually written. Example: a 150,000-byte payload goes out as 65,536 +
                // 65,536 + 18,928 when every call is fully accepted.
                while (totalWritten < payload.Length)
                {
                    int remaining = payload.Length - totalWritten;
                    int thisWrite = Math.Min(remaining, MaxChunkBytes);
                    IntPtr chunkPtr = IntPtr.Add(ptr, totalWritten);
                    if (!WritePrinter(hPrinter, chunkPtr, thisWrite, out int written))
                    {
                        int err = Marshal.GetLastWin32Error();
                        dbg($"WriteRaw: WritePrinter failed at offset={totalWritten}, " +
                            $"chunk={thisWrite}, Win32 err={err}");
                        return false;
                    }
                    // A successful call that wrote zero bytes would keep the loop spinning
                    // forever, so it counts as a refusal.
                    if (written <= 0)
                    {
                        dbg($"WriteRaw: WritePrinter returned written={written} at " +
                            $"offset={totalWritten} (chunk={thisWrite}) — spooler refused");
                        return false;
                    }
                    totalWritten += written;
                }

                dbg($"WriteRaw: ok, totalWritten={totalWritten}B");
                // This is only false if a write overshot, since the loop exits once totalWritten
                // reaches the payload length.
                return totalWritten == payload.Length;
            }
            catch (Exception ex)
            {
                dbg($"WriteRaw THREW {ex.GetType().Name}: {ex.Message}");
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "DirectProtocolPrinter.WriteRaw",
                    "error : " + ex.Message, ex, "", "", 0);
                return false;
            }
            finally
            {
                // pinnedAllocated and pinned.IsAllocated guard against partial init.
                try { if (pinnedAllocated && pinned.IsAllocated) pinned.Free(); }
                catch (Exception fex) { dbg($"WriteRaw cleanup (Pinned.Free) threw {fex.GetType().Name}: {fex.Message}"); }

                // Unwind in reverse order: end the page, then the document, then close the handle.
                // Each step only runs if its start succeeded, and each step's failure is caught so
                // the later steps still run.
                if (hPrinter != IntPtr.Zero)
                {
                    try { if (pageStarted) EndPagePrinter(hPrinter); }
                    catch (Exception pex) { dbg($"EndPagePrinter threw: {pex.Message}"); }
                    try { if (docStarted)  EndDocPrinter(hPrinter); }
                    catch (Exception dex) { dbg($"EndDocPrinter threw: {dex.Message}"); }
                    try { ClosePrinter(hPrinter); }
                    catch (Exception cex) { dbg($"ClosePrinter threw: {cex.Message}"); }
                }
            }
        }

        // Largest number of bytes handed to a single WritePrinter call.
        private const int MaxChunkBytes = 65536;
    }
}

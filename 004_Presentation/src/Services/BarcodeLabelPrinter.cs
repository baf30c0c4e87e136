/*
 * Prints a label PDF to a named Windows printer at the label's own size. PrintLabelPdf checks its
 * inputs, reads the first page's size in points and logs printer diagnostics through
 * NativePrinting. It then asks NativePrinting for a driver-checked DEVMODE that carries that size
 * as custom paper, and falls back to a PaperSize override when none comes back. A PrintDocument
 * raises PrintPage once per PDF page, and each call renders one page at the graphics DPI, passes
 * it through thresholdToBlackAndWhite and draws it at the origin. PrintLabelPdf owns the DEVMODE
 * handle and frees it after Print returns, and every step appends to one shared debug log.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Controller.Helpers;

namespace Presentation.Services
{
    // BarcodeLabelPrinter prints a rendered barcode-label PDF to the chosen
    // thermal printer at the label size, by driving
    // System.Drawing.Printing.PrintDocument: each PDF page is rendered with
    // PdfiumViewer's PdfDocument.Render at the printer's DPI, thresholded to
    // pure black and white, and drawn unscaled onto the print page.
    public static class BarcodeLabelPrinter
    {
        // Shared debug log at %TEMP%\barcode_print_debug.log.
        private static readonly string DebugLog =
            System.IO.Path.Combine(System.IO.Path.GetTempPath(), "barcode_print_debug.log");

        // Appends a timestamped "[BCLabelPrinter]" line to the debug log.
        // Wrapped in a try/catch so an unwritable log never breaks the print flow.
        private static void dbg(string message)
        {
            try
            {
                // AppendAllText creates the file if it is absent and opens and closes it on every
                // call, so no file handle is held between messages.
                System.IO.File.AppendAllText(
                    DebugLog,
                    $"{DateTime.Now:HH:mm:ss.fff}  [BCLabelPrinter] {message}{Environment.NewLine}");
            }
            catch { /* non-fatal — keep printing even if log writes fail */ }
        }

        // How luminance is cut in the manual BW threshold pass:
        //   gray = (R*299 + G*587 + B*114) / 1000  (ITU-R BT.601 luma)
        //   if (alpha > 0 && gray < ThermalBlackThreshold)  -> black (0,0,0,255)
        //   else                                            -> white (255,255,255,255)
        private const int ThermalBlackThreshold = 160;

        /// <summary>
        /// Prints every page of the PDF on printerName, with PrinterSettings.Copies set to copies.
        /// A blank or non-existent path throws FileNotFoundException, and a blank printer name
        /// throws ArgumentException. Copies below 1 become 1, and a PDF with no pages returns
        /// without printing. The paper and bitmap size come from page 0 only, so later pages are
        /// rasterised at page 0's size. Exceptions raised while a page is rendered are logged and
        /// end the job rather than escaping.
        /// </summary>
        public static void PrintLabelPdf(string pdfFilePath, string printerName, int copies, bool reversePageOrder = false)
        {
            // The path is checked before any PDF or native work so that a bad path fails fast, and
            // the dbg line is written before the throw so the log records the cause.
            if (string.IsNullOrWhiteSpace(pdfFilePath) || !System.IO.File.Exists(pdfFilePath))
            {
                dbg($"PrintLabelPdf: pdf missing — '{pdfFilePath}'");
                throw new System.IO.FileNotFoundException("Label PDF not found.", pdfFilePath);
            }
            if (string.IsNullOrWhiteSpace(printerName))
            {
                dbg("PrintLabelPdf: empty printer name");
                throw new ArgumentException("Printer name required.", nameof(printerName));
            }
            // Zero or negative counts are treated as one copy rather than rejected.
            if (copies < 1) copies = 1;

            // reversePageOrder flips which PDF page becomes printer-page 1.
            dbg($"PrintLabelPdf: enter pdf='{pdfFilePath}', printer='{printerName}', " +
                $"copies={copies}, reversePageOrder={reversePageOrder}");

            // The PDF stays open for the whole job because the PrintPage handler renders from
            // pdfDoc page by page while Print() runs, and disposing it earlier would leave the
            // handler nothing to render.
            using (var pdfDoc = global::PdfiumViewer.PdfDocument.Load(pdfFilePath))
            {
                int pageCount = pdfDoc.PageCount;
                // An empty PDF returns before any printer is opened, so no diagnostics are logged
                // and no job is spooled.
                if (pageCount == 0)
                {
                    dbg("PrintLabelPdf: PDF has 0 pages — nothing to print");
                    return;
                }

                // ---- Label size from the first PDF page (points → inches) ------
                // The hundredths-of-an-inch values are only used by the
                // PaperSize fallback and to size the rendered bitmap.
                SizeF firstPageSize = pdfDoc.PageSizes[0];
                // PDF page sizes are in points, 72 per inch; a 288 × 144 pt page gives 4.0 × 2.0
                // in.
                double widthInches  = firstPageSize.Width  / 72d;
                double heightInches = firstPageSize.Height / 72d;
                // Rounded to hundredths of an inch for PaperSize: 4.0 in gives 400, while a 60 mm
                // height (2.362204 in) gives 236, which is 59.944 mm, about 0.06 mm short.
                int paperWidthH  = (int)Math.Round(widthInches  * 100d);
                int paperHeightH = (int)Math.Round(heightInches * 100d);
                dbg($"PrintLabelPdf: pageCount={pageCount}, " +
                    $"PDF page = {widthInches:F6} × {heightInches:F6} in " +
                    $"(= {widthInches * 25.4:F4} × {heightInches * 25.4:F4} mm); " +
                    $"PaperSize fallback = {paperWidthH} × {paperHeightH} hundredths-in " +
                    $"(= {paperWidthH * 0.254:F4} × {paperHeightH * 0.254:F4} mm — lossy)");

                // Runs before the PrintDocument is built, only writes to the log, opens and closes
                // its own printer handle and catches its own exceptions, so it does not change the
                // job.
                NativePrinting.DumpPrinterDiagnostics(printerName);

                // ---- PrintDocument standard path -------------------------
                using (PrintDocument printDoc = new PrintDocument())
                {
                    // The file name without its extension becomes the spooler job name.
                    printDoc.DocumentName = System.IO.Path.GetFileNameWithoutExtension(pdfFilePath);
                    printDoc.PrinterSettings.PrinterName = printerName;
                    // The PrintPage handler has no copy loop of its own, so the copy count is left
                    // to the printer settings.
                    printDoc.PrinterSettings.Copies = (short)copies;

                    // Apply the printer's Printing Preferences DEVMODE with a custom
                    // paper size set to the label size; falls back to a PaperSize
                    // override when the DEVMODE can't be loaded.
                    var userPrefsDevmode = NativePrinting.LoadUserPreferencesDevmode(
                        printerName, widthInches, heightInches);

                    // Read only by the log line in the finally block; it records whether
                    // SetHdevmode actually ran.
                    bool appliedUserPrefs = false;
                    try
                    {
                        // IntPtr.Zero is the sentinel that NativePrinting returns on any failure,
                        // and it selects the PaperSize fallback branch.
                        if (userPrefsDevmode != IntPtr.Zero)
                        {
                            // Replaces the printer settings with the label-sized DEVMODE before
                            // any page settings are read from them.
                            printDoc.PrinterSettings.SetHdevmode(userPrefsDevmode);
                            // Re-sync DefaultPageSettings with the applied DEVMODE.
                            printDoc.DefaultPageSettings = printDoc.PrinterSettings.DefaultPageSettings;
                            appliedUserPrefs = true;
                            dbg($"PrintLabelPdf: applied user Printing Preferences DEVMODE " +
                                $"(custom paper {widthInches * 25.4:F4} × " +
                                $"{heightInches * 25.4:F4} mm — exact, no hundredths-inch round-trip).");
                        }
                        else
                        {
                            dbg("PrintLabelPdf: could not load user-prefs DEVMODE (see [NativePrinting] log lines); " +
                                "falling back to PaperSize-only override.");
                            // PaperSize takes hundredths of an inch, so this path carries the
                            // rounding loss logged above. The same size object is set on the
                            // document's and the printer's default page settings so that the two
                            // agree.
                            PaperSize rawSize = new PaperSize("BCLabel", paperWidthH, paperHeightH);
                            printDoc.DefaultPageSettings.PaperSize = rawSize;
                            printDoc.PrinterSettings.DefaultPageSettings.PaperSize = rawSize;
                        }

                        // Portrait orientation, zero margins and OriginAtMargins=false put the
                        // graphics origin at the top-left of the printable area rather than
                        // offsetting it by margins, and the unscaled draw at 0,0 relies on that.
                        printDoc.DefaultPageSettings.Landscape = false;
                        printDoc.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);
                        printDoc.OriginAtMargins = false;

                        // ---- PrintPage handler -------------------------------------
                        int currentPage = 0;
                        // The handler closes over currentPage, pageCount, pdfDoc and the paper
                        // sizes. PrintDocument calls it again while HasMorePages is true, so
                        // currentPage serves as the page cursor across calls.
                        printDoc.PrintPage += (sender, e) =>
                        {
                            try
                            {
                                // Guards against a call after the last page; it ends the job
                                // without drawing.
                                if (currentPage >= pageCount) { e.HasMorePages = false; return; }

                                // Forward: printer-page N ← PDF[N].
                                // Reverse: printer-page N ← PDF[pageCount-1-N].
                                int sourcePageIndex = reversePageOrder
                                    ? pageCount - 1 - currentPage
                                    : currentPage;

                                // With reverse order and 3 pages, calls 0, 1 and 2 read PDF pages
                                // 2, 1 and 0. This page's own size is used only to log how its
                                // raster would differ from the paper-sized one.
                                SizeF size = pdfDoc.PageSizes[sourcePageIndex];
                                float pdfWidthInches  = size.Width  / 72f;
                                float pdfHeightInches = size.Height / 72f;

                                // Read back the DPI the graphics context is using.
                                float dpiX = e.Graphics.DpiX;
                                float dpiY = e.Graphics.DpiY;

                                // The bitmap is sized to the PaperSize (hundredths of an
                                // inch), not to the PDF page, so it stays inside the
                                // graphics-context bounds.
                                float paperWidthInches  = paperWidthH  / 100f;
                                float paperHeightInches = paperHeightH / 100f;
                                // At 203 DPI a 400-hundredths width gives 4.00 × 203 = 812 dots,
                                // which is what the PDF's 4.0 in gives as well.
                                int renderWidth  = (int)Math.Round(paperWidthInches  * dpiX);
                                int renderHeight = (int)Math.Round(paperHeightInches * dpiY);
                                int pdfRenderWidth  = (int)Math.Round(pdfWidthInches  * dpiX);
                                int pdfRenderHeight = (int)Math.Round(pdfHeightInches * dpiY);
                                // For a 60 mm height at 203 DPI, the PDF size gives round(479.53)
                                // = 480 dots but the 2.36 in PaperSize gives round(479.08) = 479.
                                // That one-dot difference is logged here, and the PaperSize value
                                // is the one rendered.
                                if (renderWidth != pdfRenderWidth || renderHeight != pdfRenderHeight)
                                {
                                    dbg($"PrintLabelPdf: rasterise sized to PaperSize " +
                                        $"{renderWidth}×{renderHeight} dots (PDF would have given " +
                                        $"{pdfRenderWidth}×{pdfRenderHeight}) — Δ={pdfRenderWidth - renderWidth}×" +
                                        $"{pdfRenderHeight - renderHeight} dot(s) to keep bitmap inside " +
                                        "graphics-context bounds and avoid driver top-margin offset.");
                                }

                                // Disable smoothing + interpolation so no anti-alias pass runs
                                e.Graphics.SmoothingMode     = System.Drawing.Drawing2D.SmoothingMode.None;
                                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                                // Half pixel offset and high-speed compositing complete the
                                // settings for a plain pixel copy of the already pure
                                // black-and-white bitmap.
                                e.Graphics.PixelOffsetMode   = System.Drawing.Drawing2D.PixelOffsetMode.Half;
                                e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;

                                // Renders the chosen page into a bitmap of exactly renderWidth ×
                                // renderHeight pixels at the printer's DPI, and the final argument
                                // asks Pdfium to render for printing. The raw render and its
                                // thresholded copy are both disposed on each page, so memory does
                                // not grow with the page count.
                                using (Bitmap rendered = (Bitmap)pdfDoc.Render(sourcePageIndex,
                                                                                renderWidth, renderHeight,
                                                                                dpiX, dpiY, true))
                                {
                                    // DrawImageUnscaled — 1:1 pixel copy
                                    using (Bitmap bw = thresholdToBlackAndWhite(rendered))
                                    {
                                        // DrawImageUnscaled sizes the image by its resolution,
                                        // which thresholdToBlackAndWhite copies from the rendered
                                        // page, so with matching DPI each bitmap pixel lands on
                                        // one device dot.
                                        e.Graphics.DrawImageUnscaled(bw, 0, 0);
                                    }
                                }
                                dbg($"PrintLabelPdf: rendered+thresholded page {currentPage + 1}/{pageCount} " +
                                    $"(pdfIdx={sourcePageIndex}{(reversePageOrder ? " — reverse order" : "")}) " +
                                    $"— {renderWidth} × {renderHeight} dots @ " +
                                    $"{dpiX:F0}×{dpiY:F0} DPI");

                                // The cursor advances only after a successful draw, and
                                // HasMorePages tells PrintDocument whether to call the handler
                                // again.
                                currentPage++;
                                e.HasMorePages = currentPage < pageCount;
                            }
                            catch (Exception exPage)
                            {
                                // A failure on any page stops the job there. Setting HasMorePages
                                // to false ends printing, and the exception goes to both the debug
                                // log and the shared error log instead of escaping Print().
                                dbg($"PrintLabelPdf: PrintPage THREW {exPage.GetType().Name}: {exPage.Message}");
                                CommonFnc.logErrorToFile("BarcodeLabelPrinter.PrintPage",
                                    "error : " + exPage.Message, exPage, "", "", 0);
                                e.HasMorePages = false;
                            }
                        };

                        dbg($"PrintLabelPdf: calling printDoc.Print()");
                        // Print() runs on this thread and calls the PrintPage handler once per
                        // page before it returns.
                        printDoc.Print();
                        dbg($"PrintLabelPdf: printDoc.Print() returned");
                    }
                    finally
                    {
                        // The handle is freed whether printing succeeded or threw, because
                        // LoadUserPreferencesDevmode hands its ownership to this caller.
                        if (userPrefsDevmode != IntPtr.Zero)
                        {
                            NativePrinting.GlobalFree(userPrefsDevmode);
                            dbg($"PrintLabelPdf: freed user-prefs DEVMODE handle " +
                                $"(applied={appliedUserPrefs}).");
                        }
                    }
                }
            }
        }

        // ----------------------------------------------------------------------
        // Manual monochrome (BW) threshold conversion.
        //
        // Copies the 32bpp ARGB pixels of the rendered page into a managed
        // buffer (including stride padding), computes the BT.601 luma of each
        // pixel and writes pure black when the pixel is non-transparent and
        // darker than ThermalBlackThreshold, pure white otherwise. The result
        // is then converted to Format1bppIndexed; if that conversion fails the
        // 32bpp canvas is returned instead.
        // ----------------------------------------------------------------------
        private static Bitmap thresholdToBlackAndWhite(Bitmap source)
        {
            int width  = source.Width;
            int height = source.Height;

            // A new 32bpp canvas is created so the source bitmap is left untouched, and the caller
            // still owns and disposes source.
            Bitmap canvas = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            // Carry the source DPI over so the print keeps its physical size.
            canvas.SetResolution(source.HorizontalResolution, source.VerticalResolution);

            var rect = new System.Drawing.Rectangle(0, 0, width, height);

            // Both bitmaps are locked as 32bpp ARGB whatever their stored format, so GDI+ converts
            // on lock and every pixel reads as the bytes B, G, R, A.
            BitmapData srcData = source.LockBits(rect, ImageLockMode.ReadOnly,
                                                 PixelFormat.Format32bppArgb);
            BitmapData dstData = canvas.LockBits(rect, ImageLockMode.WriteOnly,
                                                 PixelFormat.Format32bppArgb);
            try
            {
                // Stride may include padding bytes beyond width * 4 — this buffer
                // mirrors the source layout exactly.
                int stride      = srcData.Stride;
                // The source stride is reused for the destination, which holds because both locks
                // use the same width and the same 32bpp format.
                int totalBytes  = stride * height;
                byte[] srcBuf   = new byte[totalBytes];
                byte[] dstBuf   = new byte[totalBytes];

                // One bulk copy in and one out avoid per-pixel interop; padding bytes are copied
                // in but never read.
                Marshal.Copy(srcData.Scan0, srcBuf, 0, totalBytes);

                for (int y = 0; y < height; y++)
                {
                    int rowOffset = y * stride;
                    for (int x = 0; x < width; x++)
                    {
                        // Each pixel starts 4 bytes after the previous one in its row; with a
                        // stride of 3248, x=10 on row y=2 is at 2×3248+40 = 6536.
                        int p = rowOffset + x * 4;
                        byte bByte = srcBuf[p + 0];
                        byte gByte = srcBuf[p + 1];
                        byte rByte = srcBuf[p + 2];
                        byte aByte = srcBuf[p + 3];

                        // Integer luma: pure red (255,0,0) gives 76 and becomes black, while a mid
                        // grey of 170 gives 170 and stays white.
                        int luma = (rByte * 299 + gByte * 587 + bByte * 114) / 1000;

                        // A fully transparent pixel always maps to white even when its colour
                        // bytes are dark, so unpainted PDF background cannot print as black.
                        byte norm = (aByte > 0 && luma < ThermalBlackThreshold) ? (byte)0 : (byte)255;

                        dstBuf[p + 0] = norm; // B
                        dstBuf[p + 1] = norm; // G
                        dstBuf[p + 2] = norm; // R
                        dstBuf[p + 3] = 255;  // A (always opaque)
                    }
                }

                Marshal.Copy(dstBuf, 0, dstData.Scan0, totalBytes);
            }
            finally
            {
                // Both locks are released even if the loop throws, so neither bitmap is left
                // locked.
                source.UnlockBits(srcData);
                canvas.UnlockBits(dstData);
            }

            // Convert the thresholded canvas to a 1-bit monochrome bitmap.
            System.Drawing.Rectangle clipRect = new System.Drawing.Rectangle(0, 0, width, height);
            try
            {
                // Every pixel is already pure black or white, so the 1bpp clone keeps the same
                // pixels at one bit each.
                Bitmap indexed = canvas.Clone(clipRect, PixelFormat.Format1bppIndexed);
                // The resolution is set again on the clone so that DrawImageUnscaled sizes it the
                // same way as the canvas.
                indexed.SetResolution(source.HorizontalResolution, source.VerticalResolution);
                canvas.Dispose();
                return indexed;
            }
            catch
            {
                // If the 1bpp conversion throws, the caller gets the 32bpp canvas instead, which
                // already holds the same pure black-and-white pixels.
                return canvas;
            }
        }

        // The Windows GDI / winspool.drv plumbing the print path needs. All
        // methods are best-effort: on any Win32 / interop error they log and
        // return a sentinel (IntPtr.Zero, no-op) rather than propagating.
        private static class NativePrinting
        {
            // ---- winspool.drv DocumentProperties constants -------------------
            private const int DM_OUT_BUFFER = 0x00000002;
            private const int DM_IN_BUFFER  = 0x00000008;

            // GMEM_MOVEABLE | GMEM_ZEROINIT: moveable, zeroed memory.
            private const uint GMEM_MOVEABLE = 0x0002;
            private const uint GMEM_ZEROINIT = 0x0040;
            private const uint GHND          = GMEM_MOVEABLE | GMEM_ZEROINIT;

            // Struct layout offsets into DEVMODEW (wingdi.h).
            private const int OFFSET_DMFIELDS    = 72;   // DWORD dmFields
            /// <summary>
            /// DEVMODEW opens with a 64-byte device name and four 2-byte fields, which puts
            /// dmFields at 72. Offset 76 holds dmOrientation, so dmPaperSize is at 78, with the
            /// length and width after it.
            /// </summary>
            private const int OFFSET_PAPERSIZE   = 78;   // short dmPaperSize
            private const int OFFSET_PAPERLENGTH = 80;   // short dmPaperLength (tenths mm)
            private const int OFFSET_PAPERWIDTH  = 82;   // short dmPaperWidth  (tenths mm)
            /// <summary>
            /// dmFields bits that mark which of the paper members above the driver should treat as
            /// set.
            /// </summary>
            private const int DM_PAPERSIZE       = 0x00000002;
            private const int DM_PAPERLENGTH     = 0x00000004;
            private const int DM_PAPERWIDTH      = 0x00000008;
            private const short DMPAPER_USER     = 256;  // dmPaperSize value for "user-defined dimensions"

            /// <summary>
            /// Opens a printer handle, and each caller closes it with ClosePrinter in a finally
            /// block.
            /// </summary>
            [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool OpenPrinter(
                string pPrinterName,
                out IntPtr phPrinter,
                IntPtr pDefault);

            [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool ClosePrinter(IntPtr hPrinter);

            // First call with null buffers returns the DEVMODE size; with
            // DM_OUT_BUFFER it fills pDevModeOutput; with DM_IN_BUFFER | DM_OUT_BUFFER
            // the driver merges pDevModeInput and writes the result back.
            [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesW", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern int DocumentProperties(
                IntPtr hwnd,
                IntPtr hPrinter,
                [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName,
                IntPtr pDevModeOutput,
                IntPtr pDevModeInput,
                int fMode);

            /// <summary>
            /// The DEVMODE given to SetHdevmode is a moveable HGLOBAL from GlobalAlloc and must be
            /// locked to get a pointer, unlike the Marshal.AllocHGlobal buffers that the
            /// diagnostics use.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            private static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);

            /// <summary>
            /// Public because PrintLabelPdf frees the returned DEVMODE handle itself.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            public  static extern IntPtr GlobalFree(IntPtr hMem);

            [DllImport("kernel32.dll", SetLastError = true)]
            private static extern IntPtr GlobalLock(IntPtr hMem);

            [DllImport("kernel32.dll", SetLastError = true)]
            private static extern bool GlobalUnlock(IntPtr hMem);

            /// <summary>
            /// Called twice: first with no buffer to learn pcbNeeded, then with a buffer of that
            /// size, which receives pcReturned FORM_INFO_1 records.
            /// </summary>
            [DllImport("winspool.drv", EntryPoint = "EnumFormsW", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern bool EnumForms(
                IntPtr hPrinter,
                int Level,
                IntPtr pForm,
                int cbBuf,
                out int pcbNeeded,
                out int pcReturned);

            // LoadUserPreferencesDevmode — load the printer's DEVMODE, set
            // dmPaperSize/length/width to the label size, then let the driver
            // canonicalise it. Returns the resulting DEVMODE HGLOBAL (caller owns
            // and must GlobalFree) or IntPtr.Zero on any Win32 / interop error.
            //
            // Call sequence:
            //   1. OpenPrinter(printerName, &hPrinter, NULL)
            //   2. DocumentProperties(NULL, hPrinter, name, NULL, NULL, 0) — query DEVMODE size
            //   3. GlobalAlloc-zero a buffer of that size, GlobalLock to get pointer
            //   4. DocumentProperties(..., DM_OUT_BUFFER) — fill with the current DEVMODE
            //   5. Set dmFields |= DM_PAPERSIZE | DM_PAPERLENGTH | DM_PAPERWIDTH,
            //      dmPaperSize = DMPAPER_USER, dmPaperLength, dmPaperWidth (tenths-of-mm)
            //   6. DocumentProperties(..., DM_IN_BUFFER | DM_OUT_BUFFER) — canonicalise
            //   7. Log what the driver kept, GlobalUnlock, return the handle
            //   8. ClosePrinter(hPrinter)
            public static IntPtr LoadUserPreferencesDevmode(string printerName,
                                                            double widthInches,
                                                            double heightInches)
            {
                // These four locals drive cleanup, because the finally unlocks, frees and closes
                // only what they still record as held.
                IntPtr printer = IntPtr.Zero;
                IntPtr devModeHandle = IntPtr.Zero;
                IntPtr pDevModeOut = IntPtr.Zero;
                bool devModeLocked = false;
                try
                {
                    // A failed open returns the zero sentinel before anything is allocated, so the
                    // finally has only the printer handle to check.
                    if (!OpenPrinter(printerName, out printer, IntPtr.Zero) || printer == IntPtr.Zero)
                    {
                        nativeDbg($"OpenPrinter('{printerName}') failed, Win32 err={Marshal.GetLastWin32Error()}");
                        return IntPtr.Zero;
                    }

                    // ---- Size-query call.
                    int sizeBytes = DocumentProperties(IntPtr.Zero, printer, printerName,
                                                       IntPtr.Zero, IntPtr.Zero, 0);
                    // A non-positive size means the driver reported no DEVMODE, so nothing is
                    // allocated and the zero sentinel is returned.
                    if (sizeBytes <= 0)
                    {
                        nativeDbg($"DocumentProperties size-query returned {sizeBytes}, " +
                                  $"Win32 err={Marshal.GetLastWin32Error()}");
                        return IntPtr.Zero;
                    }

                    // Zero-initialised, so any bytes the driver leaves unwritten read as zero.
                    devModeHandle = GlobalAlloc(GHND, (UIntPtr)(ulong)sizeBytes);
                    if (devModeHandle == IntPtr.Zero)
                    {
                        nativeDbg($"GlobalAlloc({sizeBytes}) failed, Win32 err={Marshal.GetLastWin32Error()}");
                        return IntPtr.Zero;
                    }

                    // The moveable block has to be locked to get a writable address, and
                    // devModeLocked records this so the finally unlocks it on an early return.
                    pDevModeOut = GlobalLock(devModeHandle);
                    if (pDevModeOut == IntPtr.Zero)
                    {
                        nativeDbg($"GlobalLock failed, Win32 err={Marshal.GetLastWin32Error()}");
                        return IntPtr.Zero;
                    }
                    devModeLocked = true;

                    // ---- Fill call: writes the driver's current DEVMODE.
                    int filled = DocumentProperties(IntPtr.Zero, printer, printerName,
                                                    pDevModeOut, IntPtr.Zero, DM_OUT_BUFFER);
                    // Only a negative return code counts as a failure here, whereas the size query
                    // above also rejects zero.
                    if (filled < 0)
                    {
                        nativeDbg($"DocumentProperties(DM_OUT_BUFFER) failed rc={filled}, " +
                                  $"Win32 err={Marshal.GetLastWin32Error()}");
                        return IntPtr.Zero;
                    }

                    // ---- Custom paper: dmFields + dmPaperSize + length + width.
                    short widthTenthsMm  = (short)Math.Round(widthInches  * 254.0);
                    // There are 254 tenths of a millimetre per inch, so a 4.0 in width gives 1016
                    // and a 2.362204 in height gives round(600.0) = 600.
                    short heightTenthsMm = (short)Math.Round(heightInches * 254.0);

                    // Existing dmFields bits are kept and only the three paper bits are added, so
                    // the other fields the driver reported stay marked as set.
                    int dmFields = Marshal.ReadInt32(pDevModeOut, OFFSET_DMFIELDS);
                    dmFields |= DM_PAPERSIZE | DM_PAPERLENGTH | DM_PAPERWIDTH;
                    Marshal.WriteInt32(pDevModeOut, OFFSET_DMFIELDS, dmFields);

                    // dmPaperLength takes the label height and dmPaperWidth takes the label width.
                    Marshal.WriteInt16(pDevModeOut, OFFSET_PAPERSIZE,   DMPAPER_USER);
                    Marshal.WriteInt16(pDevModeOut, OFFSET_PAPERLENGTH, heightTenthsMm);
                    Marshal.WriteInt16(pDevModeOut, OFFSET_PAPERWIDTH,  widthTenthsMm);

                    // ---- Canonicalise call: DM_IN_BUFFER | DM_OUT_BUFFER lets the
                    // driver validate our DMPAPER_USER + custom dims.
                    filled = DocumentProperties(IntPtr.Zero, printer, printerName,
                                                pDevModeOut, pDevModeOut,
                                                DM_IN_BUFFER | DM_OUT_BUFFER);
                    // The same pointer went in as input and output, so the driver's canonicalised
                    // DEVMODE has now overwritten the edited buffer in place; a negative code
                    // discards it.
                    if (filled < 0)
                    {
                        nativeDbg($"DocumentProperties(DM_IN|DM_OUT) failed rc={filled}, " +
                                  $"Win32 err={Marshal.GetLastWin32Error()}");
                        return IntPtr.Zero;
                    }

                    // Log which fields the driver kept after canonicalisation.
                    int dmFieldsOut   = Marshal.ReadInt32(pDevModeOut, OFFSET_DMFIELDS);
                    short dmPaperOut  = Marshal.ReadInt16(pDevModeOut, OFFSET_PAPERSIZE);
                    short dmLenOut    = Marshal.ReadInt16(pDevModeOut, OFFSET_PAPERLENGTH);
                    short dmWidOut    = Marshal.ReadInt16(pDevModeOut, OFFSET_PAPERWIDTH);

                    // These checks affect only the log, because the handle is returned whether or
                    // not the driver kept the custom size.
                    bool userPaperKept = dmPaperOut == DMPAPER_USER;
                    bool dimsKept      = (dmLenOut == heightTenthsMm && dmWidOut == widthTenthsMm);

                    // Unlocked before returning because SetHdevmode receives the handle, not the
                    // pointer, and clearing the flag keeps the finally from unlocking a second
                    // time.
                    GlobalUnlock(devModeHandle);
                    devModeLocked = false;

                    nativeDbg(
                        $"LoadUserPreferencesDevmode: ok — size={sizeBytes}B, " +
                        $"requested=({widthInches:F6}×{heightInches:F6}\") " +
                        $"= ({widthInches*25.4:F4}×{heightInches*25.4:F4} mm) → " +
                        $"DEVMODE paper={widthTenthsMm}×{heightTenthsMm} tenths-mm " +
                        $"(={widthTenthsMm/10.0:F2}×{heightTenthsMm/10.0:F2} mm). " +
                        $"Rounding loss (mm): " +
                        $"W={(widthInches*25.4 - widthTenthsMm/10.0):+0.0000;-0.0000;0.0000} " +
                        $"H={(heightInches*25.4 - heightTenthsMm/10.0):+0.0000;-0.0000;0.0000}");
                    string paperStatus = dmPaperOut == DMPAPER_USER
                        ? "DMPAPER_USER (custom — driver honoured our override)"
                        : $"stock #{dmPaperOut} (driver REVERTED our DMPAPER_USER — " +
                          "stored-form Length will win)";
                    nativeDbg(
                        $"LoadUserPreferencesDevmode: post-canonicalise — " +
                        $"dmFields=0x{dmFieldsOut:X8} " +
                        $"dmPaperSize={dmPaperOut} ({paperStatus}), " +
                        $"dmPaperLength={dmLenOut} tenths-mm " +
                        $"(= {dmLenOut/10.0:F2} mm), " +
                        $"dmPaperWidth={dmWidOut} tenths-mm " +
                        $"(= {dmWidOut/10.0:F2} mm), " +
                        $"keptUserPaper={userPaperKept}, " +
                        $"keptDimensions={dimsKept}");
                    if (!userPaperKept)
                    {
                        nativeDbg($"  ⚠ driver reverted dmPaperSize {DMPAPER_USER} → " +
                                  $"{dmPaperOut}. Driver is using its stored stock entry's " +
                                  $"Length for paper-feed advance, not our dmPaperLength. " +
                                  $"This is the root cause of multi-copy drift on this format.");
                    }
                    else if (!dimsKept)
                    {
                        nativeDbg($"  ⚠ driver kept DMPAPER_USER but clamped dimensions " +
                                  $"to {dmWidOut}×{dmLenOut}. Driver may still use its " +
                                  $"own physical-calibration Length.");
                    }

                    // Ownership passes to the caller here, and PrintLabelPdf must call GlobalFree
                    // on the handle.
                    IntPtr returned = devModeHandle;
                    devModeHandle = IntPtr.Zero;   // prevent the finally from freeing on the success path
                    return returned;
                }
                catch (Exception ex)
                {
                    // Any managed exception, such as one from the Marshal reads, is logged and
                    // turned into the zero sentinel, and the finally still releases whatever was
                    // acquired.
                    nativeDbg($"LoadUserPreferencesDevmode THREW {ex.GetType().Name}: {ex.Message}");
                    return IntPtr.Zero;
                }
                finally
                {
                    // Runs on every exit. A failure path unlocks and frees the partly built
                    // DEVMODE, while on success devModeHandle is already zero, so only the printer
                    // handle is closed.
                    if (devModeLocked && devModeHandle != IntPtr.Zero) GlobalUnlock(devModeHandle);
                    if (devModeHandle != IntPtr.Zero) GlobalFree(devModeHandle);
                    if (printer != IntPtr.Zero) ClosePrinter(printer);
                }
            }

            // ----------------------------------------------------------------
            // DumpPrinterDiagnostics — read-only inspection of the printer's
            // driver-stored forms and its current DEVMODE paper fields, written
            // to the debug log. Called once per PrintLabelPdf run.
            public static void DumpPrinterDiagnostics(string printerName)
            {
                IntPtr hPrinter = IntPtr.Zero;
                try
                {
                    // Opens its own printer handle, separate from the one
                    // LoadUserPreferencesDevmode opens, and closes it in the finally.
                    if (!OpenPrinter(printerName, out hPrinter, IntPtr.Zero) ||
                        hPrinter == IntPtr.Zero)
                    {
                        nativeDbg($"DumpPrinterDiagnostics: OpenPrinter('{printerName}') failed, " +
                                  $"Win32 err={Marshal.GetLastWin32Error()}");
                        return;
                    }
                    // Forms are logged before the DEVMODE so that a stock dmPaperSize number in
                    // the second section can be compared with the form list above it.
                    dumpForms(hPrinter, printerName);
                    dumpCurrentDevmode(hPrinter, printerName);
                }
                catch (Exception ex)
                {
                    nativeDbg($"DumpPrinterDiagnostics THREW {ex.GetType().Name}: {ex.Message}");
                }
                finally
                {
                    if (hPrinter != IntPtr.Zero) ClosePrinter(hPrinter);
                }
            }

            /// <summary>
            /// Logs each form reported for this printer with its size and imageable area in
            /// millimetres. FORM_INFO_1 stores thousandths of a millimetre, so cx = 101600 logs as
            /// 101.600 mm.
            /// </summary>
            private static void dumpForms(IntPtr hPrinter, string printerName)
            {
                IntPtr pBuf = IntPtr.Zero;
                try
                {
                    // First call with pBuf=0 → returns required byte size in pcbNeeded.
                    EnumForms(hPrinter, 1, IntPtr.Zero, 0, out int needed, out _);
                    // The size query's return value is ignored, and a non-positive pcbNeeded is
                    // what ends the listing.
                    if (needed <= 0)
                    {
                        nativeDbg($"DumpPrinterDiagnostics: EnumForms size-query returned {needed}, " +
                                  $"Win32 err={Marshal.GetLastWin32Error()} (no forms?)");
                        return;
                    }
                    // AllocHGlobal is enough here because the buffer never leaves this method and
                    // is freed in the finally.
                    pBuf = Marshal.AllocHGlobal(needed);

                    bool ok = EnumForms(hPrinter, 1, pBuf, needed, out needed, out int count);
                    if (!ok)
                    {
                        nativeDbg($"DumpPrinterDiagnostics: EnumForms failed, " +
                                  $"Win32 err={Marshal.GetLastWin32Error()}");
                        return;
                    }

                    nativeDbg($"=== Driver-stored forms for '{printerName}' (count={count}) ===");
                    // Records sit back to back, so record i starts i × stride bytes into the
                    // buffer, which requires the marshalled struct size to match the native
                    // record.
                    int stride = Marshal.SizeOf(typeof(FORM_INFO_1));
                    for (int i = 0; i < count; i++)
                    {
                        var fi = (FORM_INFO_1)Marshal.PtrToStructure(
                            new IntPtr(pBuf.ToInt64() + i * stride), typeof(FORM_INFO_1));
                        string name = fi.pName == IntPtr.Zero ? "<null>" : (Marshal.PtrToStringUni(fi.pName) ?? "<null>");
                        // Flags values 0, 1 and 2 are labelled USER, BUILTIN and PRINTER, and any
                        // other value is logged as its raw number.
                        string flags = fi.Flags == 0 ? "USER" :
                                       fi.Flags == 1 ? "BUILTIN" :
                                       fi.Flags == 2 ? "PRINTER" :
                                       $"flags={fi.Flags}";
                        double sizeW   = fi.Size.cx / 1000.0;
                        double sizeH   = fi.Size.cy / 1000.0;
                        double imgL    = fi.ImageableArea.left   / 1000.0;
                        double imgT    = fi.ImageableArea.top    / 1000.0;
                        double imgR    = fi.ImageableArea.right  / 1000.0;
                        double imgB    = fi.ImageableArea.bottom / 1000.0;
                        nativeDbg(
                            $"  [{i:D3}] flags={flags,-7} " +
                            $"size={sizeW,7:F3}×{sizeH,7:F3} mm  " +
                            $"imageable=(L={imgL,7:F3} T={imgT,7:F3} R={imgR,7:F3} B={imgB,7:F3}) mm  " +
                            $"name='{name}'");
                    }
                    nativeDbg($"=== end forms ({count} total) ===");
                }
                catch (Exception ex)
                {
                    nativeDbg($"dumpForms THREW {ex.GetType().Name}: {ex.Message}");
                }
                finally
                {
                    if (pBuf != IntPtr.Zero) Marshal.FreeHGlobal(pBuf);
                }
            }

            /// <summary>
            /// Reads the driver's current DEVMODE without changing it and logs its dmFields, paper
            /// number, length and width; a dmPaperLength of 600 logs as 60.00 mm = 2.3622 in.
            /// </summary>
            private static void dumpCurrentDevmode(IntPtr hPrinter, string printerName)
            {
                IntPtr pBuf = IntPtr.Zero;
                try
                {
                    int size = DocumentProperties(IntPtr.Zero, hPrinter, printerName,
                                                  IntPtr.Zero, IntPtr.Zero, 0);
                    if (size <= 0)
                    {
                        nativeDbg($"DumpPrinterDiagnostics: DocumentProperties size-query " +
                                  $"returned {size}, Win32 err={Marshal.GetLastWin32Error()}");
                        return;
                    }
                    // Sized exactly as the driver requested; unlike the GlobalAlloc buffer it is
                    // not zeroed, so only the fields the driver writes are meaningful.
                    pBuf = Marshal.AllocHGlobal(size);
                    int filled = DocumentProperties(IntPtr.Zero, hPrinter, printerName,
                                                    pBuf, IntPtr.Zero, DM_OUT_BUFFER);
                    if (filled < 0)
                    {
                        nativeDbg($"DumpPrinterDiagnostics: DocumentProperties(DM_OUT_BUFFER) " +
                                  $"failed rc={filled}, Win32 err={Marshal.GetLastWin32Error()}");
                        return;
                    }

                    int        dmFields    = Marshal.ReadInt32 (pBuf, OFFSET_DMFIELDS);
                    short      dmPaperSize = Marshal.ReadInt16 (pBuf, OFFSET_PAPERSIZE);
                    short      dmPaperLen  = Marshal.ReadInt16 (pBuf, OFFSET_PAPERLENGTH);
                    short      dmPaperWid  = Marshal.ReadInt16 (pBuf, OFFSET_PAPERWIDTH);
                    string     paperMode   = dmPaperSize == DMPAPER_USER ? "DMPAPER_USER (custom)" : $"stock #{dmPaperSize}";

                    nativeDbg($"=== Current driver DEVMODE for '{printerName}' (size={size}B) ===");
                    // The literal masks are the same bits as DM_PAPERSIZE, DM_PAPERLENGTH and
                    // DM_PAPERWIDTH.
                    nativeDbg($"  dmFields=0x{dmFields:X8} " +
                              $"(PAPERSIZE={(dmFields & 0x00000002) != 0}, " +
                              $"PAPERLENGTH={(dmFields & 0x00000004) != 0}, " +
                              $"PAPERWIDTH={(dmFields & 0x00000008) != 0})");
                    nativeDbg($"  dmPaperSize   = {dmPaperSize} ({paperMode})");
                    nativeDbg($"  dmPaperLength = {dmPaperLen} tenths-mm " +
                              $"(= {dmPaperLen/10.0:F2} mm = {dmPaperLen/254.0:F4} in)");
                    nativeDbg($"  dmPaperWidth  = {dmPaperWid} tenths-mm " +
                              $"(= {dmPaperWid/10.0:F2} mm = {dmPaperWid/254.0:F4} in)");
                    // A zero dmPaperSize gets no note, since it is neither a stock number nor
                    // DMPAPER_USER.
                    if (dmPaperSize != DMPAPER_USER && dmPaperSize != 0)
                    {
                        nativeDbg($"  ⚠ NOTE: dmPaperSize is a stock paper number — driver may " +
                                  $"use its stored form entry's Length, not our custom dmPaperLength. " +
                                  $"Check the matching form above.");
                    }
                    nativeDbg($"=== end DEVMODE ===");
                }
                catch (Exception ex)
                {
                    nativeDbg($"dumpCurrentDevmode THREW {ex.GetType().Name}: {ex.Message}");
                }
                finally
                {
                    if (pBuf != IntPtr.Zero) Marshal.FreeHGlobal(pBuf);
                }
            }

            /// <summary>
            /// The same best-effort append as dbg, writing to the same file but tagged
            /// [NativePrinting] so that lines from the two sources can be told apart.
            /// </summary>
            private static void nativeDbg(string message)
            {
                try
                {
                    System.IO.File.AppendAllText(
                        DebugLog,
                        $"{DateTime.Now:HH:mm:ss.fff}  [NativePrinting] {message}{Environment.NewLine}");
                }
                catch { /* tail log best-effort */ }
            }

            // structs ---------------------------------------------------
            // FORM_INFO_1 layout (winspool.h):
            //   DWORD      Flags
            //   LPWSTR     pName
            //   SIZEL      Size               {int cx; int cy;}  mm × 1000
            //   RECTL      ImageableArea      {int left; int top; int right; int bottom;}
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private struct FORM_INFO_1
            {
                /// <summary>
                /// Field order and types must match the native record, because
                /// Marshal.PtrToStructure reads each one straight from the raw EnumForms buffer.
                /// </summary>
                public int  Flags;
                public IntPtr pName;
                public SIZEL Size;
                public RECTL ImageableArea;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct RECTL
            {
                /// <summary>
                /// Edges in thousandths of a millimetre, which dumpForms divides by 1000 for the
                /// log.
                /// </summary>
                public int left, top, right, bottom;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct SIZEL
            {
                /// <summary>
                /// Width and height in thousandths of a millimetre, scaled the same way as RECTL.
                /// </summary>
                public int cx, cy;
            }
        }
    }
}

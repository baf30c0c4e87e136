/*
 * Shows a help popup with two tabs, a help guide and a keyboard-shortcut list, both backed by one
 * view model. The overloaded constructors load the shortcuts, and optionally guide text and a
 * video link, then choose the starting tab. selectTab swaps the visible panel and restyles both
 * tab buttons. Escape or the close button closes the popup through the shared PopupService. Print
 * writes the two shortcut columns to a timestamped PDF with the nested exporter, closes the popup,
 * then opens that PDF in a print preview.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Controller.Constants;
using Controller.Helpers;
using Controller.Printing.Services;
using Domain.DTOs;
using Presentation.Helpers;
using Presentation.ViewModels;
using WpfThreading = System.Windows.Threading;

namespace Presentation.Views
{
    public partial class FrmHelpShortcut : Page
    {
        private FrmHelpShortcutViewModel vm;

        public FrmHelpShortcut()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            vm = new FrmHelpShortcutViewModel();
            DataContext = vm;
            // The shortcuts tab is the default, and the four-argument constructor switches to the
            // guide tab after this runs.
            selectTab(1);
            Focusable = true;
            Loaded += FrmHelpShortcut_Loaded;
            PreviewKeyDown += FrmHelpShortcut_PreviewKeyDown;
        }

        private void FrmHelpShortcut_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is deferred to Input priority so it is set after loading finishes, and focus
            // inside the page lets key presses route through its PreviewKeyDown.
            Dispatcher.BeginInvoke(WpfThreading.DispatcherPriority.Input, new Action(() =>
            {
                Keyboard.Focus(BtnClosePopup);
            }));
        }

        private void FrmHelpShortcut_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Presentation.Services.PopupService.Instance.Close();
                e.Handled = true;
            }
        }

        /// <summary>
        /// This chains to the parameterless constructor, so the view model exists before
        /// LoadShortcuts is called.
        /// </summary>
        public FrmHelpShortcut(string formName, List<ShortcutItem> shortcuts) : this()
        {
            vm.LoadShortcuts(formName, shortcuts);
        }

        public FrmHelpShortcut(string formName, string videoDescription, string videoUrl, List<ShortcutItem> shortcuts) : this()
        {
            // The guide is loaded first, and selectTab(0) runs last so it overrides the default
            // tab chosen in this().
            vm.LoadHelpGuide(formName, videoDescription, videoUrl);
            vm.LoadShortcuts(formName, shortcuts);
            selectTab(0);
        }

        public void SelectHelpGuideTab()
        {
            selectTab(0);
        }

        private void BtnHelpGuide_Click(object sender, RoutedEventArgs e) { selectTab(0); }
        private void BtnShortcuts_Click(object sender, RoutedEventArgs e) { selectTab(1); }
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e) { Presentation.Services.PopupService.Instance.Close(); }

        private void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When provider is 1, the PDF goes into dataPath combined with compCode; any other
                // value uses the folder that detectBusyPath returns.
                string saveDir = GlobalVars.provider == 1 ? System.IO.Path.Combine(GlobalVars.dataPath, GlobalVars.compCode) : CommonFnc.detectBusyPath();
                // If the chosen folder is blank or does not exist, the system temp folder is used
                // instead.
                if (string.IsNullOrWhiteSpace(saveDir) || !System.IO.Directory.Exists(saveDir)) saveDir = System.IO.Path.GetTempPath();
                // The yyyyMMddHHmmss stamp gives a different name to each export made in a
                // different second, and the names sort by time.
                string savePath = System.IO.Path.Combine(saveDir, "F1Help_Shortcuts_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf");
                HelpShortcutPdfExporter.Export(savePath, vm.FormTitle, vm.ReleaseVersion, vm.LeftShortcuts, vm.RightShortcuts);
                PrinterConfigDTO printerConfig = new PrintingService().getHardwareConfig();
                // The popup is closed before the preview is opened.
                Presentation.Services.PopupService.Instance.Close();
                PrintPreviewPage.openPreviewWithPdf(savePath, printerConfig, false, false);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not print shortcuts: " + ex.Message, "Print", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void selectTab(int tabIndex)
        {
            // New brushes are built on every call, and the same primary brush becomes whichever
            // tab button is selected.
            SolidColorBrush primaryBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2563EB"));
            SolidColorBrush transparentBrush = Brushes.Transparent;

            // Index 0 shows the guide panel, and any other value shows the shortcuts panel.
            if (tabIndex == 0)
            {
                PanelHelpGuide.Visibility = Visibility.Visible;
                PanelShortcuts.Visibility = Visibility.Collapsed;

                BtnHelpGuide.Background = primaryBrush;
                IcoHelpGuide.Foreground = Brushes.White;
                TxtHelpGuide.Foreground = Brushes.White;
                TxtHelpGuide.FontWeight = FontWeights.SemiBold;

                BtnShortcuts.Background = transparentBrush;
                IcoShortcuts.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#1F2937");
                TxtShortcuts.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#1F2937");
                TxtShortcuts.FontWeight = FontWeights.Normal;
            }
            else
            {
                PanelHelpGuide.Visibility = Visibility.Collapsed;
                PanelShortcuts.Visibility = Visibility.Visible;

                BtnShortcuts.Background = primaryBrush;
                IcoShortcuts.Foreground = Brushes.White;
                TxtShortcuts.Foreground = Brushes.White;
                TxtShortcuts.FontWeight = FontWeights.SemiBold;

                BtnHelpGuide.Background = transparentBrush;
                IcoHelpGuide.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#1F2937");
                TxtHelpGuide.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#1F2937");
                TxtHelpGuide.FontWeight = FontWeights.Normal;
            }
        }

        /// <summary>
        /// Writes the help page's shortcut lists to a PDF: the title and
        /// release version on top, then the left list and the right list in two columns of
        /// action / key rows, continued on further pages as needed.
        /// </summary>
        private static class HelpShortcutPdfExporter
        {
            /// <summary>
            /// Both inputs are copied into lists, with null treated as empty, and the pages are
            /// then filled row by row. Each page starts with the title line, skips two row heights,
            /// and draws rows in 16-point steps until it reaches the bottom margin. The do-while
            /// adds pages while rows remain, so empty input still produces one page that holds only
            /// the title.
            /// </summary>
            public static void Export(string path, string title, string version,
                IEnumerable<ShortcutItem> left, IEnumerable<ShortcutItem> right)
            {
                var doc = new PdfSharp.Pdf.PdfDocument();
                var titleFont = new PdfSharp.Drawing.XFont("Arial", 14, PdfSharp.Drawing.XFontStyleEx.Bold);
                var font = new PdfSharp.Drawing.XFont("Arial", 9, PdfSharp.Drawing.XFontStyleEx.Regular);
                const double margin = 40, rowH = 16;
                List<ShortcutItem> l = left == null ? new List<ShortcutItem>() : new List<ShortcutItem>(left);
                List<ShortcutItem> r = right == null ? new List<ShortcutItem>() : new List<ShortcutItem>(right);
                // rows is the length of the longer list, and i persists across pages so each new
                // page resumes where the previous one stopped.
                int rows = System.Math.Max(l.Count, r.Count), i = 0;
                do
                {
                    PdfSharp.Pdf.PdfPage page = doc.AddPage();
                    using (PdfSharp.Drawing.XGraphics g = PdfSharp.Drawing.XGraphics.FromPdfPage(page))
                    {
                        // Each column is half the width inside the margins; for example, a
                        // 600-point-wide page gives (600 - 80) / 2 = 260.
                        double colW = (page.Width.Point - 2 * margin) / 2, y = margin;
                        g.DrawString((title ?? "") + "   " + (version ?? ""), titleFont, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XPoint(margin, y));
                        y += 2 * rowH;
                        // Rows stop before the bottom margin; for example, with a page height of
                        // 840, y runs 72, 88 … 792, which gives 46 rows per page.
                        for (; i < rows && y < page.Height.Point - margin; i++, y += rowH)
                        {
                            // Once the shorter list runs out, its column stays blank for the
                            // remaining rows.
                            if (i < l.Count) drawRow(g, font, l[i], margin, y, colW);
                            if (i < r.Count) drawRow(g, font, r[i], margin + colW, y, colW);
                        }
                    }
                } while (i < rows);
                doc.Save(path);
            }

            private static void drawRow(PdfSharp.Drawing.XGraphics g, PdfSharp.Drawing.XFont font, ShortcutItem item, double x, double y, double colW)
            {
                // The action text is drawn at the column's left edge and the key at 65% of the
                // column width; a null item or null field draws as empty text.
                g.DrawString(item?.Action ?? "", font, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XPoint(x, y));
                g.DrawString(item?.Key ?? "", font, PdfSharp.Drawing.XBrushes.Black, new PdfSharp.Drawing.XPoint(x + colW * 0.65, y));
            }
        }
    }
}

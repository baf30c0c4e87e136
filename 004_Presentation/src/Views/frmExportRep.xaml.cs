/*
 * Shows export settings for a report and collects the output file path. The constructor passes the
 * export type, voucher code, temporary path, report name and the per-format generator callbacks
 * straight into the view model and makes it the DataContext. `setupPopups` then configures the
 * input boxes from that view model's option lists. When the view model raises `BrowseRequested`,
 * the page runs the save dialog itself and writes the chosen path into both the text box and
 * `viewModel.FileName`. Escape steps back through the shared navigation service.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Microsoft.Win32;
using Domain.Enums;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmExportRep.xaml
    /// </summary>
    public partial class frmExportRep : Page
    {
        /// <summary>
        /// Must be assigned before `setupPopups` runs, because that method reads the option list
        /// counts and the current `DataFormat` from it.
        /// </summary>
        private frmExportRepViewModel viewModel;

        public frmExportRep(ExportFileType fileType = ExportFileType.ExcelFile, int vchCode = 0, string tmpFilePath = "",
            Action<string> excelGenerator = null, Action<string> csvGenerator = null,
            Func<string> pdfGenerator = null, string reportName = null,
            Action<string, int, int> googleSheetGenerator = null, bool hideExtraExcelOptions = false)
        {
            InitializeComponent();
            // The page and each of the four popup cards are attached to the theme one by one.
            Services.ThemeManager.Attach(this); Services.ThemeManager.Attach(PopupDataFormatCard); Services.ThemeManager.Attach(PopupShowZeroNumericFieldCard); Services.ThemeManager.Attach(PopupForBlankColumnCard); Services.ThemeManager.Attach(PopupAttachLinkCard);
            viewModel = new frmExportRepViewModel(fileType, vchCode, tmpFilePath, excelGenerator, csvGenerator, pdfGenerator, reportName, googleSheetGenerator, hideExtraExcelOptions);
            DataContext = viewModel;

            // Reuses the click handler with null arguments, which is harmless because
            // `BtnBrowse_Click` never reads its sender or event args.
            viewModel.BrowseRequested += () => BtnBrowse_Click(null, null);

            setupPopups();

            Loaded += (s, ev) =>
            {
                // ApplicationIdle priority delays the focus call until the dispatcher has finished
                // its higher-priority pending work, such as layout and rendering, after load.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtDataFormat.Focus();
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            };
        }

        /// <summary>
        /// ESC navigates back when the navigation service can go back.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                var nav = Services.NavigationService.Instance;
                // If there is no navigation service or no page to go back to, the key is left
                // unhandled and keeps routing.
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The four list-backed boxes get the same setup, with `MaxElmt` taken from the matching
        /// option collection so the list can show every option. The delimiter, password and file
        /// name boxes get `BoxType` 0 and their own character limits.
        /// </summary>
        private void setupPopups()
        {
            LstDataFormat.Visibility = Visibility.Visible;
            TxtDataFormat.BoxType = 4;
            TxtDataFormat.MaxChar = 50;
            TxtDataFormat.MaxElmt = viewModel.DataFormatOptions.Count;
            TxtDataFormat.ShowListAtStartup = true;
            TxtDataFormat.UpdateListBox(LstDataFormat);

            // A preset data format is copied into the box only when it is non-empty, so an empty
            // value leaves the box's default text alone.
            if (!string.IsNullOrEmpty(viewModel.DataFormat))
            {
                TxtDataFormat.Text = viewModel.DataFormat;
            }

            LstShowZeroNumericField.Visibility = Visibility.Visible;
            TxtShowZeroNumericField.BoxType = 4;
            TxtShowZeroNumericField.MaxChar = 50;
            TxtShowZeroNumericField.MaxElmt = viewModel.ShowZeroNumericFieldOptions.Count;
            TxtShowZeroNumericField.ShowListAtStartup = true;
            TxtShowZeroNumericField.UpdateListBox(LstShowZeroNumericField);

            LstForBlankColumn.Visibility = Visibility.Visible;
            TxtForBlankColumn.BoxType = 4;
            TxtForBlankColumn.MaxChar = 50;
            TxtForBlankColumn.MaxElmt = viewModel.ForBlankColumnOptions.Count;
            TxtForBlankColumn.ShowListAtStartup = true;
            TxtForBlankColumn.UpdateListBox(LstForBlankColumn);

            LstAttachLink.Visibility = Visibility.Visible;
            TxtAttachLink.BoxType = 4;
            TxtAttachLink.MaxChar = 50;
            TxtAttachLink.MaxElmt = viewModel.AttachLinkOptions.Count;
            TxtAttachLink.ShowListAtStartup = true;
            TxtAttachLink.UpdateListBox(LstAttachLink);

            TxtDelimiter.BoxType = 0;
            TxtDelimiter.MaxChar = 5;

            TxtPasswordToOpenFile.BoxType = 0;
            TxtPasswordToOpenFile.MaxChar = 50;

            TxtFileName.BoxType = 0;
            TxtFileName.MaxChar = 500;
        }

        /// <summary>
        /// Seeds the dialog from the current path. For example, "C:\Exports\rep.xlsx" gives the
        /// start directory "C:\Exports" and the name "rep.xlsx". An empty path leaves both fields
        /// empty.
        /// </summary>
        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            string currentFile = viewModel.FileName ?? "";
            string initialDir = "";
            string fileName = "";

            if (!string.IsNullOrEmpty(currentFile))
            {
                initialDir = System.IO.Path.GetDirectoryName(currentFile);
                fileName = System.IO.Path.GetFileName(currentFile);
            }

            string filter;
            int filterIndex = 1;

            // Matches the exact display strings of the data format. "CSV" and "Text File -
            // Delimited" share the *.csv filter, and any unlisted format falls back to the single
            // All Files filter. `filterIndex` stays 1, so the first filter in the string is
            // preselected.
            switch (viewModel.DataFormat)
            {
                case "PDF":
                    filter = "PDF Files|*.pdf|All Files|*.*";
                    break;
                case "Microsoft Excel":
                    filter = "Excel Files|*.xlsx;*.xls|All Files|*.*";
                    break;
                case "CSV":
                case "Text File - Delimited":
                    filter = "CSV Files|*.csv|All Files|*.*";
                    break;
                case "HTML":
                    filter = "HTML Files|*.html;*.htm|All Files|*.*";
                    break;
                case "Text File - Fixed Width":
                    filter = "Text Files|*.txt|All Files|*.*";
                    break;
                default:
                    filter = "All Files|*.*";
                    break;
            }

            // A remembered directory that no longer exists is replaced with an empty string, so
            // the dialog opens at its own default location.
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = filter,
                FilterIndex = filterIndex,
                Title = "Save Export File",
                FileName = fileName,
                InitialDirectory = !string.IsNullOrEmpty(initialDir) && System.IO.Directory.Exists(initialDir)
                    ? initialDir
                    : "",
            };

            // ShowDialog returns a nullable bool. Cancelling gives false, and both the text box
            // and the view model then keep their previous path.
            if (saveFileDialog.ShowDialog() == true)
            {
                TxtFileName.Text = saveFileDialog.FileName;
                viewModel.FileName = saveFileDialog.FileName;
            }
        }
    }
}

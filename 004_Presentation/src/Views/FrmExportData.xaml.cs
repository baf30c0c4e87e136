using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmExportData : Page
    {
        /// <summary>
        /// Created once per page and set as DataContext; the key handler and the date checks below
        /// all use this instance.
        /// </summary>
        private FrmExportDataViewModel vm;
        /// <summary>
        /// Loaded can fire again when the page re-enters the visual tree. This flag stops handlers
        /// being added twice to each series box.
        /// </summary>
        private bool _seriesWired = false;

        // Property name on the picker QuaraNex → VchType code passed to the service.
        private static readonly Dictionary<string, int> SeriesPropToVchType =
            new Dictionary<string, int>
            {
                ["SaleQuotationSeries"]    = 26,
                ["PurcQuotationSeries"]    = 27,
                ["SaleOrderSeries"]        = 12,
                ["PurcOrderSeries"]        = 13,
                ["SalesSeries"]            = 9,
                ["SalesReturnSeries"]      = 3,
                ["PurchaseSeries"]         = 2,
                ["PurchaseReturnSeries"]   = 10,
                ["PaymentSeries"]          = 19,
                ["ReceiptSeries"]          = 14,
                ["ContraSeries"]           = 15,
                ["JournalSeries"]          = 16,
                ["CreditNoteSeries"]       = 18,
                ["DebitNoteSeries"]        = 17,
                ["MaterialIssueSeries"]    = 11,
                ["MaterialReceiptSeries"]  = 4,
                ["StockTransferSeries"]    = 5,
                ["StockJournalSeries"]     = 8
            };

        public FrmExportData()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmExportDataViewModel();
            this.DataContext = vm;

            // Closing from the view model goes through quitRec. It does nothing when there is no
            // back history.
            vm.CloseRequested += delegate { quitRec(); };

            // Page-level key handling so Esc/F2 work regardless of which control has focus.
            this.PreviewKeyDown += onPreviewKeyDown;

            // The walk uses VisualTreeHelper, which only reaches the page's templated children
            // once the page is loaded, not in the constructor.
            this.Loaded += delegate { wireSeriesPickers(); };

            // Per-QuaraNex validation closures.
            VchStartDateBox.ValidateEntry += delegate (object s, Controls.ValidateEntryEventArgs e)
            {
                if (!vm.validateFyDateField(VchStartDateBox.Text,
                        "Vch. Start Date", "Invalid Vch. Start Date")) { e.IsValid = false; }
            };
            VchEndDateBox.ValidateEntry += delegate (object s, Controls.ValidateEntryEventArgs e)
            {
                // The end-date boxes check their own date first and return early. The
                // start-not-after-end check then only runs on a valid end date. The start-date
                // boxes never check the ordering.
                if (!vm.validateFyDateField(VchEndDateBox.Text,
                        "Vch. End Date", "Invalid End Date")) { e.IsValid = false; return; }
                if (!vm.validateStartNotAfterEnd(VchStartDateBox.Text, VchEndDateBox.Text))
                { e.IsValid = false; }
            };
            EntryStartDateBox.ValidateEntry += delegate (object s, Controls.ValidateEntryEventArgs e)
            {
                if (!vm.validateFyDateField(EntryStartDateBox.Text,
                        "Entry Start Date", "Invalid Entry Start Date")) { e.IsValid = false; }
            };
            EntryEndDateBox.ValidateEntry += delegate (object s, Controls.ValidateEntryEventArgs e)
            {
                if (!vm.validateFyDateField(EntryEndDateBox.Text,
                        "Entry End Date", "Invalid Entry End Date")) { e.IsValid = false; return; }
                if (!vm.validateStartNotAfterEnd(EntryStartDateBox.Text, EntryEndDateBox.Text))
                { e.IsValid = false; }
            };
        }

        // ------------------------------------------------------------------
        // Series picker wiring
        // Each QuaraNex on the page whose Text binding path is a known series
        // property gets a VchType tag; on focus we refresh the popup contents
        // with the series list for that VchType.
        // ------------------------------------------------------------------
        private void wireSeriesPickers()
        {
            if (_seriesWired) return;
            _seriesWired = true;

            foreach (Controls.QuaraNex bt in findVisualChildren<Controls.QuaraNex>(this))
            {
                // The binding path must equal a dictionary key exactly; a dotted path such as
                // "X.SalesSeries" is skipped. Boxes with no Text binding give null and are
                // skipped.
                string path = bt.GetBindingExpression(Controls.QuaraNex.TextProperty)?.ParentBinding?.Path?.Path;
                if (path == null) continue;
                if (!SeriesPropToVchType.TryGetValue(path, out int vchType)) continue;

                // Tag carries the VchType to the focus handler.
                bt.Tag = vchType;
                // The foreach variable is fresh on each pass, so each handler refreshes the list
                // for its own box.
                bt.PreviewGotKeyboardFocus += delegate { onSeriesGotFocus(bt); };
                bt.BoxType = 4;
                bt.UpdateListBox(LstSeriesName, SeriesPopup);
            }
        }

        private void onSeriesGotFocus(Controls.QuaraNex bt)
        {
            // Boxes whose Tag is not an int are left alone.
            if (!(bt.Tag is int vchType)) return;
            // A list box keeps the click handlers of every box it is given (QuaraNex.UpdateListBox), each of which would
            // take a series clicked in it: the box entered gets a list of its own in the popup.
            SeriesPopup.Child = LstSeriesName = new ListBox();

            // One popup and list serve every series box, so the previous box's entries are cleared
            // first. With one series or none, no "--ALL--" row is added.
            LstSeriesName.Items.Clear();
            List<string> series = updateSeriesList(vchType);
            // "--ALL--" first when there is more than one series
            if (series.Count > 1) LstSeriesName.Items.Add("--ALL--");
            foreach (string s in series) LstSeriesName.Items.Add(s);

            // Anchors the shared popup under whichever box just took focus.
            SeriesPopup.PlacementTarget = bt;
            bt.UpdateListBox(LstSeriesName, SeriesPopup);
            bt.ResetFilterCache();
        }

        // Superuser sees all series; an ordinary user sees the user-filtered
        // series, with fallback to all series if that filter returns none.
        private List<string> updateSeriesList(int vchType)
        {
            if (UserPolicy.isSuperUser()())
                return getAllVchSeries(vchType);

            // Never null; a null service result becomes an empty list, so Count is safe.
            List<string> filtered = getAllVchSeriesForCurUser(vchType);
            return filtered.Count == 0 ? getAllVchSeries(vchType) : filtered;
        }

        // All series for this VchType.
        private List<string> getAllVchSeries(int vchType)
        {
            List<VchSeriesIDDTO> all = new MasterService().loadAllVchSeries(true, vchType);
            List<string> result = new List<string>();
            // A null service result gives an empty list. Names keep the service's order.
            if (all != null) foreach (VchSeriesIDDTO dto in all) result.Add(dto.SeriesName);
            return result;
        }

        // User-filtered series.
        private List<string> getAllVchSeriesForCurUser(int vchType)
        {
            List<string> result = new InvoiceService().GetSeriesList(vchType);
            // Null becomes empty so updateSeriesList can fall back on Count == 0.
            return result ?? new List<string>();
        }

        // Depth-first walk over the visual tree yielding every descendant of type T.
        private static IEnumerable<T> findVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) yield break;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match) yield return match;
                // Recurses into matches as well, so a QuaraNex nested inside another is also
                // yielded.
                foreach (T nested in findVisualChildren<T>(child)) yield return nested;
            }
        }

        // ------------------------------------------------------------------
        // Key handling
        // Esc → quitRec, F2 → Export. When MC-config overlay is open, Esc → overlay Quit.
        // ------------------------------------------------------------------
        private void quitRec()
        {
            if (Presentation.Services.NavigationService.Instance.CanGoBack)
                Presentation.Services.NavigationService.Instance.GoBack();
        }

        // ------------------------------------------------------------------
        // MC-config overlay wiring.
        // ------------------------------------------------------------------
        private void CloseMCConfig_Click(object sender, RoutedEventArgs e)
        {
            (vm.CurrentMCConfigPage as Presentation.Views.FrmConfigMC)?.Quit();
        }

        /// <summary>
        /// Precedence: a running export, then the open overlay, then the page's own Esc/F2.
        /// </summary>
        private void onPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Export busy: Esc cancels the export; all other keys swallowed.
            if (vm.IsExporting)
            {
                if (e.Key == Key.Escape) vm.tryStopExport();
                // While exporting, every key is marked handled, so typing into any field is
                // blocked.
                e.Handled = true;
                return;
            }

            // MC-config overlay keys — Esc quits and F2 saves the overlay.
            if (vm.IsMCConfigOpen)
            {
                // If the overlay content is not a FrmConfigMC, Esc and F2 are still consumed with
                // no effect.
                FrmConfigMC cfg = vm.CurrentMCConfigPage as FrmConfigMC;
                if (e.Key == Key.Escape) { cfg?.Quit(); e.Handled = true; return; }
                if (e.Key == Key.F2)     { cfg?.Save(); e.Handled = true; return; }
                // Other keys pass through to the overlay's controls.
                return;
            }

            if (e.Key == Key.Escape) { quitRec(); e.Handled = true; return; }
            // F2 runs the same command as the export button. Unhandled keys reach the focused
            // control.
            if (e.Key == Key.F2)     { vm.ExportCommand.Execute(null); e.Handled = true; return; }
        }
    }
}

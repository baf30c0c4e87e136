using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Interfaces;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Column widths of the report grid (ApplyColumnWidths in ReportGridView.LayoutHelpers): uniform, auto-fit, and the
    /// widths the user set, kept per report in the company data ("header=width;...").
    /// Also the ledger reconcile write of the F4 action (ReportGridView.xaml.cs).
    /// </summary>
    public partial class ReportGridView : Page, IExportable
    {
        private bool _widthsSubscribed;

        private int widthsRepID() => _viewModel?.RepOptionsVM?.RepID ?? _viewModel?.RepID ?? 0;

        /// <summary>Every shown column gets the same share of the grid width.</summary>
        private void applyUniformColumnWidths()
        {
            foreach (var c in ReportDataGrid.Columns)
                c.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
        }

        /// <summary>Every column sized to its header and cells.</summary>
        private void autoFitColumnWidths()
        {
            foreach (var c in ReportDataGrid.Columns)
                c.Width = DataGridLength.Auto;
        }

        /// <summary>Puts back the widths saved for this report (columns matched by header); unknown headers keep theirs.</summary>
        private void restoreReportColumnWidthsFromDb()
        {
            string saved;
            try { saved = ServiceRegistry.Resolve<IMasterServiceRepository>().getReportColumnWidths(widthsRepID()); }
            catch (Exception) { return; }
            if (string.IsNullOrEmpty(saved)) return;
            foreach (string part in saved.Split(';'))
            {
                int eq = part.LastIndexOf('=');
                if (eq <= 0) continue;
                string header = part.Substring(0, eq);
                if (!double.TryParse(part.Substring(eq + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out double w) || w <= 0) continue;
                var col = ReportDataGrid.Columns.FirstOrDefault(c => Convert.ToString(c.Header) == header);
                if (col != null) col.Width = new DataGridLength(w);
            }
        }

        /// <summary>Saves the report's column widths whenever the user resizes a column.</summary>
        private void subscribeColumnWidthChanges()
        {
            if (_widthsSubscribed) return;
            _widthsSubscribed = true;
            // The widths as laid out are the starting point; only a change from them is saved.
            Dispatcher.BeginInvoke(new Action(() => _lastSavedWidths = currentColumnWidths()), System.Windows.Threading.DispatcherPriority.Loaded);
            ReportDataGrid.PreviewMouseLeftButtonUp += (s, e) => saveReportColumnWidths();
        }

        private string _lastSavedWidths;

        private string currentColumnWidths() => string.Join(";", ReportDataGrid.Columns
            .Where(c => c.Header != null && c.ActualWidth > 0)
            .Select(c => Convert.ToString(c.Header).Replace(";", ",") + "=" + Math.Round(c.ActualWidth, 1).ToString(CultureInfo.InvariantCulture)));

        private void saveReportColumnWidths()
        {
            string widths = currentColumnWidths();
            if (_lastSavedWidths == null || widths == _lastSavedWidths) return;
            _lastSavedWidths = widths;
            try { ServiceRegistry.Resolve<IMasterServiceRepository>().saveReportColumnWidths(widthsRepID(), widths); }
            catch (Exception) { }
        }

        /// <summary>Sets the reconciled flag and remarks of a voucher's ledger line (table 1 or 17, see the F4 action).</summary>
        private void updateReconStatusInLedger(bool reconciled, string remarks, long vchCode, int ledType, int tableNo, DateTime revDate)
        {
            ServiceRegistry.Resolve<IMasterServiceRepository>().updateReconStatusInLedger(reconciled, remarks, vchCode, ledType, tableNo, revDate);
        }
    }
}

// This is the popup's plainest working form. The report grid seeds it with
// SetData, waits for RequestClose (sender, saved) and then reads ReconcileEntry and Remarks.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmLedgerReconcile : Page
    {
        public event EventHandler<bool> RequestClose;

        public bool ReconcileEntry { get; private set; }
        public string Remarks { get; private set; } = "";

        public FrmLedgerReconcile()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            Loaded += (s, e) => ChkReconcile.Focus();
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2) { save(); e.Handled = true; }
                else if (e.Key == Key.Escape) { RequestClose?.Invoke(this, false); e.Handled = true; }
            };
        }

        public void SetData(bool reconcileEntry, string narration)
        {
            ReconcileEntry = reconcileEntry;
            Remarks = narration ?? "";
            ChkReconcile.IsChecked = reconcileEntry;
            TxtRemarks.Text = Remarks;
        }

        private void save()
        {
            ReconcileEntry = ChkReconcile.IsChecked == true;
            Remarks = TxtRemarks.Text ?? "";
            RequestClose?.Invoke(this, true);
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e) => save();

        private void BtnCancel_Click(object sender, RoutedEventArgs e) => RequestClose?.Invoke(this, false);
    }
}

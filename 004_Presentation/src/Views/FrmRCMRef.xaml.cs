// This is the screen's plainest working form. It hosts FrmRCMRefViewModel
// (menu: MainWindowViewModel.openRCMRef; popup: CreateAccVchDoubleEntryViewModel.OpenRCMRefPopup), shows
// the RCM rows in a grid, recalculates a row's tax when its taxable value or rate is edited and keeps the
// footer totals in step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Controller.DTOs;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmRCMRef : Page
    {
        public FrmRCMRefViewModel ViewModel { get; }

        public FrmRCMRef() : this(new FrmRCMRefViewModel(false))
        {
        }

        public FrmRCMRef(RCMRefData data, bool viaAddEdit) : this(new FrmRCMRefViewModel(data, viaAddEdit))
        {
        }

        private FrmRCMRef(FrmRCMRefViewModel vm)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ViewModel = vm;
            DataContext = vm;

            // The nature and ITC lists are text; each entry is paired with its code so the grid stores
            // the code in the row (RCMNature / ITCEligibility).
            ColRCMNature.ItemsSource = vm.RCMNatureList.Select(s => new KeyValuePair<int, string>(vm.RCMNatureStringToType(s), s)).ToList();
            ColITC.ItemsSource = vm.ITCEligibilityList.Select(s => new KeyValuePair<int, string>(vm.ITCStringToType(s), s)).ToList();
            ColRate.Binding = new Binding { Mode = BindingMode.OneWay, Converter = new CellTextConverter("rate") };
            ColIGST.Binding = new Binding { Mode = BindingMode.OneWay, Converter = new CellTextConverter("igst") };
            ColCGST.Binding = new Binding { Mode = BindingMode.OneWay, Converter = new CellTextConverter("cgst") };
            ColSGST.Binding = new Binding { Mode = BindingMode.OneWay, Converter = new CellTextConverter("sgst") };

            GrdRCM.CellEditEnding += GrdRCM_CellEditEnding;
            vm.InvoiceNumbersGenerated += (s, e) => GrdRCM.Items.Refresh();
            Loaded += (s, e) => refreshTotals();
        }

        /// <summary>
        /// Commits a pending grid edit and refreshes the totals, so GetData reads what the user typed.
        /// </summary>
        public void SaveGridToViewModel()
        {
            GrdRCM.CommitEdit(DataGridEditingUnit.Row, true);
            refreshTotals();
        }

        private void GrdRCM_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit || !(e.Row.Item is ItemGstDetDTO item)) return;

            if (e.Column == ColRate)
            {
                // The rate cell is the total rate; the view model splits it into IGST or CGST + SGST.
                string text = (e.EditingElement as TextBox)?.Text;
                decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out decimal rate);
                ViewModel.UpdateTaxAmounts(item, rate);
                afterRowChanged();
            }
            else if (e.Column == ColTaxable || e.Column == ColCessPerc)
            {
                // The bound value reaches the row only after this event, so the tax is worked out then.
                Dispatcher.BeginInvoke(new Action(() => { ViewModel.UpdateTaxAmounts(item); afterRowChanged(); }));
            }
        }

        private void afterRowChanged()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                GrdRCM.CommitEdit(DataGridEditingUnit.Row, true);
                GrdRCM.Items.Refresh();
                refreshTotals();
            }));
        }

        private void refreshTotals()
        {
            var cols = GrdRCM.Columns;
            ViewModel.UpdateTotals((row, col) => CellTextConverter.Text(ViewModel.GridItems[row], cols[col]),
                ViewModel.GridItems.Count, cols.IndexOf(ColTaxable), cols.IndexOf(ColIGST), cols.IndexOf(ColCGST),
                cols.IndexOf(ColSGST), cols.IndexOf(ColCess));
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            SaveGridToViewModel();
            if (ViewModel.OkCommand.CanExecute(this)) ViewModel.OkCommand.Execute(this);
        }

        /// <summary>
        /// Text of the computed cells of a row: the total rate, and the tax split as IGST (ZeroTaxType 1)
        /// or CGST + SGST (ZeroTaxType 0), as FrmRCMRefViewModel.UpdateTaxAmounts stores them.
        /// </summary>
        private sealed class CellTextConverter : IValueConverter
        {
            private readonly string kind;
            public CellTextConverter(string kind) { this.kind = kind; }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is ItemGstDetDTO item ? Text(item, kind) : "";
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }

            public static string Text(ItemGstDetDTO item, DataGridColumn col)
            {
                if (col is DataGridTextColumn tc && tc.Binding is Binding b)
                {
                    if (b.Converter is CellTextConverter c) return Text(item, c.kind);
                    switch (b.Path?.Path)
                    {
                        case "TaxableAmt": return item.TaxableAmt.ToString("N2");
                        case "SchgAmt": return item.SchgAmt.ToString("N2");
                    }
                }
                return "";
            }

            public static string Text(ItemGstDetDTO item, string kind)
            {
                bool igst = item.ZeroTaxType == 1;
                switch (kind)
                {
                    case "rate": return (item.TaxPercent + item.TaxPercent1).ToString(CultureInfo.CurrentCulture);
                    case "igst": return (igst ? item.TaxAmt : 0).ToString("N2");
                    case "cgst": return (igst ? 0 : item.TaxAmt).ToString("N2");
                    case "sgst": return (igst ? 0 : item.TaxAmt1).ToString("N2");
                }
                return "";
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controller.Constants;
using Controller.DTOs;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// FrmSchemeMastViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close or a save is done. The date ranges, the detail rows and the selected series are
    /// the view's; it hands them to the view model through its delegates.
    /// </summary>
    public partial class FrmSchemeMast : Page
    {
        private readonly FrmSchemeMastViewModel vm;
        private readonly ObservableCollection<DateRangeDTO> dateRanges = new ObservableCollection<DateRangeDTO>();
        private readonly ObservableCollection<SchemeDetailDTO> detailRows = new ObservableCollection<SchemeDetailDTO>();

        public FrmSchemeMast(int mode = 1, string name = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmSchemeMastViewModel(mode, name);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.SaveCompleted += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            GridDates.ItemsSource = dateRanges;
            GridDetails.ItemsSource = detailRows;
            // A refused change of a scheme choice takes the focus back to its box.
            vm.RequestRefocus += property => FieldFocus.To(this, property, TxtName);
            vm.AddRowsConfirmed += (s, count) => { for (int i = 0; i < count; i++) detailRows.Add(new SchemeDetailDTO()); };
            var seriesBoxes = new Dictionary<int, TextBox>
            {
                [(int)VoucherConstants.SALE] = TxtSalesSeries,
                [(int)VoucherConstants.PURCHASE] = TxtPurchaseSeries,
                [(int)VoucherConstants.SALE_ORDER] = TxtSalesOrderSeries,
                [(int)VoucherConstants.SALE_QUOTATION] = TxtSalesQuotationSeries,
                [(int)VoucherConstants.MATERIAL_ISSUE] = TxtMaterialIssueSeries,
                [(int)VoucherConstants.SALE_RETURN] = TxtSalesReturnSeries,
                [(int)VoucherConstants.PURCHASE_RETURN] = TxtPurchaseReturnSeries,
                [(int)VoucherConstants.PURCHASE_ORDER] = TxtPurchaseOrderSeries,
                [(int)VoucherConstants.PURCHASE_QUOTATION] = TxtPurchaseQuotationSeries,
                [(int)VoucherConstants.MATERIAL_RECEIPT] = TxtMaterialReceiptSeries,
                [(int)VoucherConstants.STOCK_TRANSFER] = TxtStockTransferSeries,
            };

            // Ranges count only while the date filter is ticked; a range loaded back ticks it.
            vm.CollectDateRanges = () =>
            {
                GridDates.CommitEdit(DataGridEditingUnit.Row, true);
                return vm.FilterOnTime ? dateRanges.ToList() : new List<DateRangeDTO>();
            };
            vm.ApplyDateRanges = ranges => { refill(dateRanges, ranges); vm.FilterOnTime = ranges.Count > 0; };
            vm.ValidateTimeGrid = () =>
            {
                int bad = vm.CollectDateRanges().FindIndex(r => r.FROMDATE == default || r.TODATE < r.FROMDATE);
                return bad < 0 ? null : $"Invalid Entry at S.N. {bad + 1}.";
            };

            vm.CollectDetailRows = () =>
            {
                GridDetails.CommitEdit(DataGridEditingUnit.Row, true);
                return detailRows.ToList();
            };
            vm.ApplyDetailRows = rows => refill(detailRows, rows);
            // Each row names what the scheme is applicable for: the item, the item group or the field's value.
            vm.ValidateDetailGrid = () =>
            {
                var rows = vm.CollectDetailRows();
                for (int i = 0; i < rows.Count; i++)
                {
                    string key = vm.ApplicableFor switch
                    {
                        "Item-wise" => rows[i].ItemName,
                        "Item Group-wise" or "Item Group" => rows[i].IGRPName,
                        "Item Optional Field" => rows[i].OFValue,
                        _ => "-"
                    };
                    if (string.IsNullOrWhiteSpace(key)) return $"Specify {vm.ApplicableFor} at S.N. {i + 1}.";
                }
                return null;
            };

            vm.GetSelectedSeriesNames = vchType => seriesBoxes.TryGetValue(vchType, out var box)
                ? box.Text.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToList()
                : new List<string>();
            vm.ApplySelectedSeries = (vchType, names) => { if (seriesBoxes.TryGetValue(vchType, out var box)) box.Text = string.Join(", ", names); };

            vm.FocusFailedField = () =>
            {
                UIElement field = vm.FailedField switch
                {
                    SchemeField.Alias => TxtAlias,
                    SchemeField.SelectParty => TxtSelectParty,
                    SchemeField.Voucher => ChkSales,
                    SchemeField.SchemeConfig => CmbAppliedOn,
                    SchemeField.DetailGrid => GridDetails,
                    SchemeField.TimeGrid => GridDates,
                    _ => TxtName
                };
                field.Focus();
            };

            // The record loaded in modify mode reached the view model before these delegates were set.
            vm.RefreshGrids();

            Loaded += (s, e) => TxtName.Focus();
        }

        private static void refill<T>(ObservableCollection<T> target, List<T> items)
        {
            target.Clear();
            foreach (var item in items) target.Add(item);
        }
    }
}

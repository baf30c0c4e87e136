using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Select Pending Orders (FrmSelectOrderVch): lists the orders still pending in the previous financial
    /// year's data, one row per order (or per order item when the orders carry item details); the user ticks
    /// the orders to take over and proceeds (F2: each becomes an order of this year with what is pending of
    /// it, InvoiceService.carryForwardOrder), opens one for modification (Enter) or cancels (Esc).
    /// </summary>
    public class SelectOrderVchViewModel : INotifyPropertyChanged
    {
        private string _vchNoColumnHeader = "Order No.";
        private bool _showItemWiseColumns;
        private List<PendingVchItem> _items = new List<PendingVchItem>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The previous financial year (its start year), whose pending orders are listed.</summary>
        private static int prevFy => CompSettings.CurFY.Year - 1;

        public ObservableCollection<PendingOrderViewModel> PendingOrders { get; } = new ObservableCollection<PendingOrderViewModel>();

        public ICommand ModifyVoucherCommand { get; }
        public ICommand ProceedCommand { get; }
        public ICommand CancelCommand { get; }

        public SelectOrderVchViewModel()
        {
            ModifyVoucherCommand = new RelayCommand(o => modifyVoucher(o as PendingOrderViewModel), o => o is PendingOrderViewModel p && p.VchCode > 0);
            ProceedCommand = new RelayCommand(_ => proceed(), _ => PendingOrders.Any(p => p.IsSelected));
            CancelCommand = new RelayCommand(_ => NavigationService.Instance.GoBack());
            loadPendingOrders();
        }

        public string VchNoColumnHeader
        {
            get => _vchNoColumnHeader;
            set { _vchNoColumnHeader = value; onPropertyChanged(); }
        }

        public bool ShowItemWiseColumns
        {
            get => _showItemWiseColumns;
            set { _showItemWiseColumns = value; onPropertyChanged(); }
        }

        /// <summary>Orders pending at the end of the previous financial year, all parties.</summary>
        private void loadPendingOrders()
        {
            PendingOrders.Clear();
            try
            {
                var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                if (!DbContextLifecycle.financialYearAvailable(prevFy))
                    throw new InvalidOperationException(string.Format("Data for financial year {0}-{1:00} is not available.", prevFy, (prevFy + 1) % 100));
                PendingVchItemResult result = repo.getPenOrderItemsInVchForYear(prevFy);
                _items = (result?.Items ?? new Dictionary<int, Controller.DTOs.PendingVchItem>())
                    .OrderBy(k => k.Key).Select(k => k.Value)
                    .Select(p => new PendingVchItem
                    {
                        VchNo = p.VchNo,
                        VchCode = p.VchId,
                        Dated = p.CreateStamp == DateTime.MinValue ? "" : p.CreateStamp.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
                        ItemName = p.ItemName,
                        Qty = p.Quantity.ToString(CultureInfo.InvariantCulture),
                        UnitName = p.ItemUnit,
                        Amount = p.fNetAmount.ToString("N2", CultureInfo.InvariantCulture),
                        ItemSrNo = p.TLinNo
                    }).ToList();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Pending Orders", ex.Message);
                _items = new List<PendingVchItem>();
            }

            foreach (var it in _items)
            {
                PendingOrders.Add(new PendingOrderViewModel
                {
                    OrderNo = it.VchNo,
                    Dated = it.Dated,
                    ItemName = it.ItemName,
                    Qty = it.Qty,
                    UnitName = it.UnitName,
                    Amount = it.Amount,
                    VchCode = it.VchCode,
                    IsOpeningBalance = it.IsOpeningBalance
                });
            }
            ShowItemWiseColumns = _items.Any(i => !string.IsNullOrEmpty(i.ItemName));
        }

        private void proceed()
        {
            var service = new InvoiceService();
            var failed = new List<string>();
            foreach (var order in PendingOrders.Where(p => p.IsSelected && p.VchCode > 0).GroupBy(p => p.VchCode).Select(g => g.First()))
            {
                string err = "";
                if (!service.carryForwardOrder(order.VchCode, prevFy, ref err)) failed.Add(order.OrderNo + ": " + err);
            }
            if (failed.Count > 0) PopupService.Instance.ShowError("Pending Orders", string.Join("\n", failed));
            NavigationService.Instance.GoBack();
        }

        private void modifyVoucher(PendingOrderViewModel order)
        {
            if (order == null || order.VchCode <= 0) return;
            // Orders come from the previous financial year: their type is read there, and the invoice screen opens them there.
            if (!ServiceRegistry.Resolve<IInvoiceRepository>().getVchTypeAndDateForYear(order.VchCode, prevFy, out int vchType, out DateTime _) || vchType == 0) return;
            NavigationService.Instance.NavigateTo(new Views.CreateInvoice((short)vchType, 2, order.VchCode, false, true, prevFy, false, null));
        }

        private void onPropertyChanged([CallerMemberName] string name = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

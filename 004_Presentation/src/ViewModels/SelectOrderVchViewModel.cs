using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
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
    /// Select Pending Orders (FrmSelectOrderVch): lists the orders still pending from before the current
    /// financial year, one row per order (or per order item when the orders carry item details); the user ticks
    /// the orders to take over and proceeds (F2), opens one for modification (Enter) or cancels (Esc).
    /// </summary>
    public class SelectOrderVchViewModel : INotifyPropertyChanged
    {
        private string _vchNoColumnHeader = "Order No.";
        private bool _showItemWiseColumns;
        private List<PendingVchItem> _items = new List<PendingVchItem>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised by Proceed with the ticked orders.</summary>
        public event EventHandler<SelectionCompletedEventArgs> SelectionCompleted;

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

        /// <summary>Orders pending as on the day before the current financial year starts, all parties.</summary>
        private void loadPendingOrders()
        {
            PendingOrders.Clear();
            try
            {
                var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                DateTime asOn = CompSettings.CurFY.AddDays(-1);
                PendingVchItemResult result = repo.getPenOrderItemsInVch(0L, 0L, "", 0, 0, asOn);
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
            var selected = PendingOrders.Where(p => p.IsSelected).ToList();
            var args = new SelectionCompletedEventArgs
            {
                SelectedVchCodes = selected.Where(p => !p.IsOpeningBalance).Select(p => p.VchCode).Distinct().ToList(),
                SelectedOpRefs = selected.Where(p => p.IsOpeningBalance).Select(p => p.OrderNo).Distinct().ToList(),
                HasItemDetails = ShowItemWiseColumns,
                ItemCol = _items.Where(i => selected.Any(p => p.VchCode == i.VchCode && p.OrderNo == i.VchNo)).ToList(),
                RefDataCol = _items.Where(i => i.IsOpeningBalance && selected.Any(p => p.OrderNo == i.VchNo)).ToList()
            };
            SelectionCompleted?.Invoke(this, args);
            NavigationService.Instance.GoBack();
        }

        private void modifyVoucher(PendingOrderViewModel order)
        {
            if (order == null || order.VchCode <= 0) return;
            // Orders come from the previous financial year; the invoice screen opens them there.
            int vchType = ServiceRegistry.Resolve<IVchListingRepository>().getTran1ByVchCode((int)order.VchCode)?.VchType ?? 0;
            if (vchType == 0) return;
            NavigationService.Instance.NavigateTo(new Views.CreateInvoice((short)vchType, 2, order.VchCode, false, true, CompSettings.CurFY.Year - 1, false, null));
        }

        private void onPropertyChanged([CallerMemberName] string name = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}

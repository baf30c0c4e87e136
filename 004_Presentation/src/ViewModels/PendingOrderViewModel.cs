/*
 * Defines the row type for a pending-order selection grid and the plain objects used to hand back
 * what the user picked. PendingOrderViewModel raises change events only when a value actually
 * changes, so the grid can bind its checkbox and text columns two-way. PendingVchItem carries a
 * pending entry with item serial, reference code and due date for the caller. SelectionResult and
 * SelectionCompletedEventArgs carry the same set of members, the selected voucher codes, opening
 * references and item or reference lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Pending Order grid items
    /// </summary>
    public class PendingOrderViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The display fields are kept as preformatted strings, so the grid shows them as given
        /// without any number or date formatting.
        /// </summary>
        private bool _isSelected;
        private string _orderNo;
        private string _dated;
        private string _itemName;
        private string _qty;
        private string _unitName;
        private string _amount;

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Each setter compares before assigning, so setting the same value again raises no
                // event and does not loop back through the binding.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    onPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string OrderNo
        {
            get => _orderNo;
            set
            {
                if (_orderNo != value)
                {
                    _orderNo = value;
                    onPropertyChanged(nameof(OrderNo));
                }
            }
        }

        public string Dated
        {
            get => _dated;
            set
            {
                if (_dated != value)
                {
                    _dated = value;
                    onPropertyChanged(nameof(Dated));
                }
            }
        }

        public string ItemName
        {
            get => _itemName;
            set
            {
                if (_itemName != value)
                {
                    _itemName = value;
                    onPropertyChanged(nameof(ItemName));
                }
            }
        }

        public string Qty
        {
            get => _qty;
            set
            {
                if (_qty != value)
                {
                    _qty = value;
                    onPropertyChanged(nameof(Qty));
                }
            }
        }

        public string UnitName
        {
            get => _unitName;
            set
            {
                if (_unitName != value)
                {
                    _unitName = value;
                    onPropertyChanged(nameof(UnitName));
                }
            }
        }

        public string Amount
        {
            get => _amount;
            set
            {
                if (_amount != value)
                {
                    _amount = value;
                    onPropertyChanged(nameof(Amount));
                }
            }
        }

        /// <summary>
        /// VchCode and IsOpeningBalance raise no change events, because they identify the row
        /// rather than being shown or edited.
        /// </summary>
        public long VchCode { get; set; }
        public bool IsOpeningBalance { get; set; }
    }

    /// <summary>
    /// Represents a pending voucher item
    /// </summary>
    public class PendingVchItem
    {
        /// <summary>
        /// A plain data holder with no change notification, so edits made after binding are not
        /// shown in a grid.
        /// </summary>
        public bool IsSelected { get; set; }
        public string VchNo { get; set; }
        public string Dated { get; set; }
        public long VchCode { get; set; }
        public bool IsOpeningBalance { get; set; }
        public string ItemName { get; set; }
        public string Qty { get; set; }
        public string UnitName { get; set; }
        public string Amount { get; set; }
        public int ItemSrNo { get; set; }
        public long Tran3RefCode { get; set; }
        public DateTime DueDate { get; set; }
    }

    /// <summary>
    /// Result object returned when user confirms selection
    /// </summary>
    public class SelectionResult
    {
        /// <summary>
        /// The lists start empty, never null, so callers can add to them or loop over them straight
        /// away.
        /// </summary>
        public List<long> SelectedVchCodes { get; set; } = new List<long>();
        public List<string> SelectedOpRefs { get; set; } = new List<string>();
        public bool HasItemDetails { get; set; }
        public List<PendingVchItem> ItemCol { get; set; } = new List<PendingVchItem>();
        public List<PendingVchItem> RefDataCol { get; set; } = new List<PendingVchItem>();
    }

    /// <summary>
    /// Event arguments for selection completed
    /// </summary>
    public class SelectionCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike SelectionResult, these lists have no initializer and stay null unless whoever
        /// raises the event sets them.
        /// </summary>
        public List<long> SelectedVchCodes { get; set; }
        public List<string> SelectedOpRefs { get; set; }
        public bool HasItemDetails { get; set; }
        public List<PendingVchItem> ItemCol { get; set; }
        public List<PendingVchItem> RefDataCol { get; set; }
    }
}

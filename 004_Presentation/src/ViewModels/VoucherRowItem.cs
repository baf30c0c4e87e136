/*
 * Wraps one ReportRowsDTO as a bindable report row. The C1 to C22 and L1 properties read and write
 * straight through to that DTO and raise PropertyChanged only when a value actually changes.
 * Selection and the e-way bill and e-invoice flags live on the wrapper, not in the DTO. Whether a
 * row is held, is actionable and shows a checkbox is computed on each read from L1, C8 and C1. The
 * C1, C3 and C8 setters re-announce those computed properties so bound views recheck them.
 */
using System;
using System.ComponentModel;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public class VoucherRowItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        /// <summary>
        /// The same DTO instance is kept for the life of the row; every column setter mutates it
        /// and getRowData hands it out, so callers holding it see edits made through bindings.
        /// </summary>
        private readonly ReportRowsDTO _rowData;
        private bool? _hasEWayBill;
        private bool? _hasEInvoice;

        public VoucherRowItem(ReportRowsDTO rowData)
        {
            // A null argument is replaced with an empty DTO, so the getters below never
            // dereference null.
            _rowData = rowData ?? new ReportRowsDTO();
        }

        /// <summary>
        /// Returns the wrapped instance itself, not a copy, including the empty one made for a null
        /// argument.
        /// </summary>
        public ReportRowsDTO getRowData()
        {
            return _rowData;
        }

        public string C1
        {
            get => _rowData.C1;
            set
            {
                // The string != comparison is ordinal and case-sensitive, so changing only letter
                // case counts as a change and raises events, while assigning identical text raises
                // nothing.
                if (_rowData.C1 != value)
                {
                    _rowData.C1 = value;
                    OnPropertyChanged(nameof(C1));
                    // ShowCheckbox reads C1, so the computed properties are re-announced after the
                    // column's own notification.
                    updateShowCheckbox();
                }
            }
        }

        public string C2
        {
            get => _rowData.C2;
            set
            {
                if (_rowData.C2 != value)
                {
                    _rowData.C2 = value;
                    OnPropertyChanged(nameof(C2));
                }
            }
        }

        public string C3
        {
            get => _rowData.C3;
            set
            {
                if (_rowData.C3 != value)
                {
                    _rowData.C3 = value;
                    OnPropertyChanged(nameof(C3));
                    updateShowCheckbox();
                }
            }
        }

        public string C4
        {
            get => _rowData.C4;
            set
            {
                if (_rowData.C4 != value)
                {
                    _rowData.C4 = value;
                    OnPropertyChanged(nameof(C4));
                }
            }
        }

        public string C5
        {
            get => _rowData.C5;
            set
            {
                if (_rowData.C5 != value)
                {
                    _rowData.C5 = value;
                    OnPropertyChanged(nameof(C5));
                }
            }
        }

        public string C6
        {
            get => _rowData.C6;
            set
            {
                if (_rowData.C6 != value)
                {
                    _rowData.C6 = value;
                    OnPropertyChanged(nameof(C6));
                }
            }
        }

        public string C7
        {
            get => _rowData.C7;
            set
            {
                if (_rowData.C7 != value)
                {
                    _rowData.C7 = value;
                    OnPropertyChanged(nameof(C7));
                }
            }
        }

        public string C8
        {
            get => _rowData.C8;
            set
            {
                if (_rowData.C8 != value)
                {
                    _rowData.C8 = value;
                    OnPropertyChanged(nameof(C8));
                    // IsHeldRow compares C8 with Hold, so a change here can flip IsHeldRow,
                    // IsActionable and ShowCheckbox.
                    updateShowCheckbox();
                }
            }
        }

        public string C9
        {
            get => _rowData.C9;
            set
            {
                if (_rowData.C9 != value)
                {
                    _rowData.C9 = value;
                    OnPropertyChanged(nameof(C9));
                }
            }
        }

        public string C10
        {
            get => _rowData.C10;
            set
            {
                if (_rowData.C10 != value)
                {
                    _rowData.C10 = value;
                    OnPropertyChanged(nameof(C10));
                }
            }
        }

        public string C11
        {
            get => _rowData.C11;
            set
            {
                if (_rowData.C11 != value)
                {
                    _rowData.C11 = value;
                    OnPropertyChanged(nameof(C11));
                }
            }
        }

        public string C12
        {
            get => _rowData.C12;
            set
            {
                if (_rowData.C12 != value)
                {
                    _rowData.C12 = value;
                    OnPropertyChanged(nameof(C12));
                }
            }
        }

        public string C13
        {
            get => _rowData.C13;
            set
            {
                if (_rowData.C13 != value)
                {
                    _rowData.C13 = value;
                    OnPropertyChanged(nameof(C13));
                }
            }
        }

        public string C14
        {
            get => _rowData.C14;
            set
            {
                if (_rowData.C14 != value)
                {
                    _rowData.C14 = value;
                    OnPropertyChanged(nameof(C14));
                }
            }
        }

        public string C15
        {
            get => _rowData.C15;
            set
            {
                if (_rowData.C15 != value)
                {
                    _rowData.C15 = value;
                    OnPropertyChanged(nameof(C15));
                }
            }
        }

        public string C16
        {
            get => _rowData.C16;
            set
            {
                if (_rowData.C16 != value)
                {
                    _rowData.C16 = value;
                    OnPropertyChanged(nameof(C16));
                }
            }
        }

        public string C17
        {
            get => _rowData.C17;
            set
            {
                if (_rowData.C17 != value)
                {
                    _rowData.C17 = value;
                    OnPropertyChanged(nameof(C17));
                }
            }
        }

        public string C18
        {
            get => _rowData.C18;
            set
            {
                if (_rowData.C18 != value)
                {
                    _rowData.C18 = value;
                    OnPropertyChanged(nameof(C18));
                }
            }
        }

        public string C19
        {
            get => _rowData.C19;
            set
            {
                if (_rowData.C19 != value)
                {
                    _rowData.C19 = value;
                    OnPropertyChanged(nameof(C19));
                }
            }
        }

        public string C20
        {
            get => _rowData.C20;
            set
            {
                if (_rowData.C20 != value)
                {
                    _rowData.C20 = value;
                    OnPropertyChanged(nameof(C20));
                }
            }
        }

        public string C21
        {
            get => _rowData.C21;
            set
            {
                if (_rowData.C21 != value)
                {
                    _rowData.C21 = value;
                    OnPropertyChanged(nameof(C21));
                }
            }
        }

        public string C22
        {
            get => _rowData.C22;
            set
            {
                if (_rowData.C22 != value)
                {
                    _rowData.C22 = value;
                    OnPropertyChanged(nameof(C22));
                }
            }
        }

        public long L1
        {
            get => _rowData.L1;
            set
            {
                if (_rowData.L1 != value)
                {
                    _rowData.L1 = (int)value;
                    OnPropertyChanged(nameof(L1));
                }
            }
        }

        /// <summary>
        /// Read-only passthroughs that raise no notifications; a view sees changes to them in the
        /// DTO only when it reads them again.
        /// </summary>
        public bool IsTempVoucher => _rowData.IsTempVoucher;

        public string VchSeriesName => _rowData.VchSeriesName;

        /// <summary>
        /// Selection is kept on the wrapper, not in the DTO, so the object from getRowData carries
        /// no selection state.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// A row is held only when L1 is zero or negative and C8 equals Hold in any letter case.
        /// For example, L1 0 with C8 HOLD gives true, and L1 12 with C8 Hold gives false. A null or
        /// empty C8 gives false before Equals is called.
        /// </summary>
        public bool IsHeldRow => L1 <= 0 && !string.IsNullOrEmpty(C8) && C8.Equals("Hold", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Always the opposite of IsHeldRow, recomputed on each read.
        /// </summary>
        public bool IsActionable => !IsHeldRow;

        /// <summary>
        /// Nullable, so null is a third state apart from true and false; both this and HasEInvoice
        /// start as null and notify only on a real change.
        /// </summary>
        public bool? HasEWayBill
        {
            get => _hasEWayBill;
            set
            {
                if (_hasEWayBill != value)
                {
                    _hasEWayBill = value;
                    OnPropertyChanged(nameof(HasEWayBill));
                }
            }
        }

        public bool? HasEInvoice
        {
            get => _hasEInvoice;
            set
            {
                if (_hasEInvoice != value)
                {
                    _hasEInvoice = value;
                    OnPropertyChanged(nameof(HasEInvoice));
                }
            }
        }

        /// <summary>
        /// A plain auto-property kept outside the DTO; setting it raises no PropertyChanged.
        /// </summary>
        public bool EWayBillLookupDone { get; set; }

        /// <summary>
        /// Checks run in order: a null, empty or whitespace C1 gives false, then a held row gives
        /// false, and any other row gives true. For example, C1 with text, L1 0 and C8 Hold gives
        /// false.
        /// </summary>
        public bool ShowCheckbox
        {
            get
            {
                if (string.IsNullOrWhiteSpace(C1))
                    return false;

                if (IsHeldRow)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Raises all three computed names together, because they share inputs and a binding keeps
        /// its last value until it is told to read again.
        /// </summary>
        private void updateShowCheckbox()
        {
            OnPropertyChanged(nameof(ShowCheckbox));
            OnPropertyChanged(nameof(IsHeldRow));
            OnPropertyChanged(nameof(IsActionable));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the name explicitly rather than through CallerMemberName; every caller here passes
        /// nameof or a computed property's name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

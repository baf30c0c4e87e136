/*
 * A bindable row for a pending-reference grid: each setter stores its value and then raises
 * PropertyChanged with the property's name, so a bound cell refreshes. Setters raise the event
 * even when the new value equals the old one, and they neither check nor convert anything. Dates
 * are kept as strings and the amount as a decimal. ShowPendingRefsViewModel reads IsSelected when
 * OK runs and writes it from its select-all checkbox.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class PendingRefItem : INotifyPropertyChanged
    {
        #region Fields
        private bool _isSelected;
        private string _refNo;
        private string _refDate;
        private string _dueDate;
        private string _type;
        private decimal _billAmount;
        private string _refGroup;
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName would fill prop with the calling member's name, but every setter here
        /// passes nameof explicitly, so that default is not used.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            // The null-conditional invoke makes raising the event a no-op while no view is
            // subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Besides the row's own checkbox, ShowPendingRefsViewModel.selectAll writes this for every
        /// row, and each write raises the event.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                onPropertyChanged(nameof(IsSelected));
            }
        }

        public string RefNo
        {
            get => _refNo;
            set
            {
                _refNo = value;
                onPropertyChanged(nameof(RefNo));
            }
        }

        public string RefDate
        {
            get => _refDate;
            set
            {
                _refDate = value;
                onPropertyChanged(nameof(RefDate));
            }
        }

        public string DueDate
        {
            get => _dueDate;
            set
            {
                _dueDate = value;
                onPropertyChanged(nameof(DueDate));
            }
        }

        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                onPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// This is a decimal, unlike the string fields, so it starts at 0 rather than null.
        /// </summary>
        public decimal BillAmount
        {
            get => _billAmount;
            set
            {
                _billAmount = value;
                onPropertyChanged(nameof(BillAmount));
            }
        }

        public string RefGroup
        {
            get => _refGroup;
            set
            {
                _refGroup = value;
                onPropertyChanged(nameof(RefGroup));
            }
        }
        #endregion
    }
}

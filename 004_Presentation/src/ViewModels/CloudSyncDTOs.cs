/*
 * Defines data carriers for the presentation layer: a bindable voucher row that reports each
 * property change, and two event-argument types that pass a record plus mode, index and code
 * values to whoever handles the event. The master arguments hold their DTO as a plain object next
 * to its JSON text. The voucher arguments hold a typed InvoiceDTO and an awaitable callback that
 * takes a long.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public class VoucherEntryItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _srNo;
        private string _vchSeries;
        private string _vchDate;
        private string _type;
        private string _vchNo;
        private string _partyName;
        private double _amount;
        private string _appUser;
        private string _narration;
        private string _eWayEInv;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so each setter
        /// calls this with no argument; the null-conditional invoke does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every setter raises PropertyChanged on each assignment, even when the new value equals
        /// the old one.
        /// </summary>
        public bool IsSelected { get => _isSelected; set { _isSelected = value; OnPropertyChanged(); } }
        public string SrNo { get => _srNo; set { _srNo = value; OnPropertyChanged(); } }
        public string VchSeries { get => _vchSeries; set { _vchSeries = value; OnPropertyChanged(); } }
        public string VchDate { get => _vchDate; set { _vchDate = value; OnPropertyChanged(); } }
        public string Type { get => _type; set { _type = value; OnPropertyChanged(); } }
        public string VchNo { get => _vchNo; set { _vchNo = value; OnPropertyChanged(); } }
        public string PartyName { get => _partyName; set { _partyName = value; OnPropertyChanged(); } }
        public double Amount { get => _amount; set { _amount = value; OnPropertyChanged(); } }
        public string AppUser { get => _appUser; set { _appUser = value; OnPropertyChanged(); } }
        public string Narration { get => _narration; set { _narration = value; OnPropertyChanged(); } }
        public string EWayEInv { get => _eWayEInv; set { _eWayEInv = value; OnPropertyChanged(); } }
    }

    public class CloudSyncMasterEventArgs : EventArgs
    {
        /// <summary>
        /// Typed as object, so a handler must cast it to the concrete DTO type itself.
        /// </summary>
        public object DTO { get; set; }
        public string OriginalJson { get; set; }
        public int AutoCode { get; set; }
        public int MasterCode { get; set; }
        public int SelectedIndex { get; set; }
        public int InputMode { get; set; }
        public string MasterName { get; set; }
    }

    public class CloudSyncVoucherEventArgs : EventArgs
    {
        public InvoiceDTO DTO { get; set; }
        public short VchType { get; set; }
        public bool CanEdit { get; set; }
        public int InputMode { get; set; }
        public int AutoCode { get; set; }
        public int AutoVchNo { get; set; }
        public int SelectedIndex { get; set; }
        public long VchCodeResult { get; set; }
        /// <summary>
        /// Takes a long and returns a Task, so the code that raises the event can await it.
        /// </summary>
        public Func<long, Task> OnCompleted { get; set; }
    }
}

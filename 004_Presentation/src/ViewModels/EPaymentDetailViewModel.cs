/*
 * Holds one row of an e-payment detail list for binding: a selection flag and eight text values,
 * each kept in a backing field and announced through PropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Controller.DTOs;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class EPaymentDetailViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _date, _vchNo, _party, _amount, _instType, _bankName, _acNo, _ifsc;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills name with the caller's member name when it is omitted, but every
        /// setter here passes nameof explicitly, so the raised name always matches the property.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Each setter compares before storing, so assigning an equal value (ordinal string
        /// equality for the text properties) raises no PropertyChanged; for example, setting Amount
        /// to "10" twice notifies only once.
        /// </summary>
        public bool IsSelected { get => _isSelected; set { if (_isSelected != value) { _isSelected = value; onPropertyChanged(nameof(IsSelected)); } } }
        public string Date { get => _date; set { if (_date != value) { _date = value; onPropertyChanged(nameof(Date)); } } }
        public string VchNo { get => _vchNo; set { if (_vchNo != value) { _vchNo = value; onPropertyChanged(nameof(VchNo)); } } }
        public string Party { get => _party; set { if (_party != value) { _party = value; onPropertyChanged(nameof(Party)); } } }
        public string Amount { get => _amount; set { if (_amount != value) { _amount = value; onPropertyChanged(nameof(Amount)); } } }
        public string InstType { get => _instType; set { if (_instType != value) { _instType = value; onPropertyChanged(nameof(InstType)); } } }
        public string BankName { get => _bankName; set { if (_bankName != value) { _bankName = value; onPropertyChanged(nameof(BankName)); } } }
        public string AcNo { get => _acNo; set { if (_acNo != value) { _acNo = value; onPropertyChanged(nameof(AcNo)); } } }
        public string IFSC { get => _ifsc; set { if (_ifsc != value) { _ifsc = value; onPropertyChanged(nameof(IFSC)); } } }
    }
}

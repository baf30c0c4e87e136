/*
 * Holds one row of billing details for data binding: a serial number, an optional date and string
 * fields for the bill, party, contact, tax and identity values. Every property setter stores its
 * value and then raises PropertyChanged with that property's name, so bound views can refresh
 * after any change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class BillingDetailRow : INotifyPropertyChanged
    {
        private int _sn;
        private DateTime? _date;
        private string _vchBillNo;
        private string _partyName;
        private string _address;
        private string _state;
        private string _mobile;
        private string _emailId;
        private string _gstin;
        private string _itPan;
        private string _aadhaarNo;

        /// <summary>
        /// The setter raises the event without comparing old and new values, so assigning an
        /// unchanged value still notifies every listener.
        /// </summary>
        public int Sn { get => _sn; set { _sn = value; onPropertyChanged(nameof(Sn)); } }
        /// <summary>
        /// A null Date means the row carries no date.
        /// </summary>
        public DateTime? Date { get => _date; set { _date = value; onPropertyChanged(nameof(Date)); } }
        public string VchBillNo { get => _vchBillNo; set { _vchBillNo = value; onPropertyChanged(nameof(VchBillNo)); } }
        public string PartyName { get => _partyName; set { _partyName = value; onPropertyChanged(nameof(PartyName)); } }
        public string Address { get => _address; set { _address = value; onPropertyChanged(nameof(Address)); } }
        public string State { get => _state; set { _state = value; onPropertyChanged(nameof(State)); } }
        public string Mobile { get => _mobile; set { _mobile = value; onPropertyChanged(nameof(Mobile)); } }
        public string EmailId { get => _emailId; set { _emailId = value; onPropertyChanged(nameof(EmailId)); } }
        public string Gstin { get => _gstin; set { _gstin = value; onPropertyChanged(nameof(Gstin)); } }
        public string ItPan { get => _itPan; set { _itPan = value; onPropertyChanged(nameof(ItPan)); } }
        public string AadhaarNo { get => _aadhaarNo; set { _aadhaarNo = value; onPropertyChanged(nameof(AadhaarNo)); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters pass the name explicitly through nameof, so CallerMemberName only supplies
        /// it when a caller omits the argument.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the event is null, and the null-conditional call then raises
            // nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

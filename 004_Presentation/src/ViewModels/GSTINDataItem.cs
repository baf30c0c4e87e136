/*
 * Holds one row of GSTIN data for data binding. Each property setter stores its value and then
 * raises PropertyChanged with that property's name, so bound views refresh. Setters notify even
 * when the new value equals the old one.
 */
using System.Windows;
using Microsoft.Win32;

namespace Presentation.ViewModels
{
    public class GSTINDataItem : System.ComponentModel.INotifyPropertyChanged
    {
        private bool isSelected;
        private string accountName, typeOfDealer, gstin, source, validated, status, validatedOn, filingFreq;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected { get => isSelected; set { isSelected = value; onPropertyChanged("IsSelected"); } }
        public string AccountName { get => accountName; set { accountName = value; onPropertyChanged("AccountName"); } }
        public string TypeOfDealer { get => typeOfDealer; set { typeOfDealer = value; onPropertyChanged("TypeOfDealer"); } }
        public string GSTIN { get => gstin; set { gstin = value; onPropertyChanged("GSTIN"); } }
        public string Source { get => source; set { source = value; onPropertyChanged("Source"); } }
        public string Validated { get => validated; set { validated = value; onPropertyChanged("Validated"); } }
        /// <summary>
        /// IsInvalid has no setter of its own, so this setter also raises its change notice;
        /// without that, bound views would keep a stale IsInvalid.
        /// </summary>
        public string Status { get => status; set { status = value; onPropertyChanged("Status"); onPropertyChanged("IsInvalid"); } }
        /// <summary>
        /// Exact, case-sensitive match: "Invalid" or "Suspended" gives true, while "invalid", null
        /// or any other text gives false.
        /// </summary>
        public bool IsInvalid => status == "Invalid" || status == "Suspended";
        public string ValidatedOn { get => validatedOn; set { validatedOn = value; onPropertyChanged("ValidatedOn"); } }
        public string FilingFreq { get => filingFreq; set { filingFreq = value; onPropertyChanged("FilingFreq"); } }

        /// <summary>
        /// Every caller passes the name explicitly, so the CallerMemberName default goes unused
        /// here. With no subscribers, the null-conditional invoke does nothing.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}

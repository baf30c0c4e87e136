/*
 * Two row models for data binding, each holding one imported row. Every property setter stores the
 * new value in its backing field and then raises PropertyChanged, named through CallerMemberName,
 * so a bound view can refresh that single column. MasterImportItem carries a short set of
 * descriptive text fields. TransactionImportItem adds a nullable date, a numeric amount and a
 * cancellation flag. Neither class checks or compares values, so assigning the same value again
 * still notifies every listener.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class MasterImportItem : INotifyPropertyChanged
    {
        private bool isSelected;
        /// <summary>
        /// A setter raises the event just like any other field, so code that ticks many rows fires
        /// one notification per row.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                // With no argument, the compiler supplies "IsSelected" as the name, so renaming
                // the property keeps the notification in step without editing strings.
                OnPropertyChanged();
            }
        }

        private int serialNumber;
        public int SerialNumber
        {
            get => serialNumber;
            set
            {
                serialNumber = value;
                OnPropertyChanged();
            }
        }

        private string masterName;
        public string MasterName
        {
            get => masterName;
            set
            {
                masterName = value;
                OnPropertyChanged();
            }
        }

        private string masterType;
        public string MasterType
        {
            get => masterType;
            set
            {
                masterType = value;
                OnPropertyChanged();
            }
        }

        private string mobileAppUser;
        public string MobileAppUser
        {
            get => mobileAppUser;
            set
            {
                mobileAppUser = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional invoke skips raising when nobody has subscribed. An explicit null
        /// name builds event args that WPF bindings read as "all properties changed".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Every setter follows the same store-then-notify pattern as MasterImportItem. Only the fields
    /// differ, and this class keeps its own separate PropertyChanged event.
    /// </summary>
    public class TransactionImportItem : INotifyPropertyChanged
    {
        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged();
            }
        }

        private int serialNumber;
        public int SerialNumber
        {
            get => serialNumber;
            set
            {
                serialNumber = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Nullable, so a row can hold no date at all instead of a placeholder such as
        /// DateTime.MinValue.
        /// </summary>
        private DateTime? date;
        public DateTime? Date
        {
            get => date;
            set
            {
                date = value;
                OnPropertyChanged();
            }
        }

        private string type;
        public string Type
        {
            get => type;
            set
            {
                type = value;
                OnPropertyChanged();
            }
        }

        private string vchSeries;
        public string VchSeries
        {
            get => vchSeries;
            set
            {
                vchSeries = value;
                OnPropertyChanged();
            }
        }

        private string vchNo;
        public string VchNo
        {
            get => vchNo;
            set
            {
                vchNo = value;
                OnPropertyChanged();
            }
        }

        private string partyName;
        public string PartyName
        {
            get => partyName;
            set
            {
                partyName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Stored as a binary double, so a decimal such as 0.1 is kept only approximately. Adding
        /// up many amounts can therefore differ in the last digits from exact decimal arithmetic.
        /// </summary>
        private double amount;
        public double Amount
        {
            get => amount;
            set
            {
                amount = value;
                OnPropertyChanged();
            }
        }

        private string appUser;
        public string AppUser
        {
            get => appUser;
            set
            {
                appUser = value;
                OnPropertyChanged();
            }
        }

        private bool isCancelled;
        /// <summary>
        /// The flag is independent of Amount. Setting it to true leaves the stored amount
        /// untouched.
        /// </summary>
        public bool IsCancelled
        {
            get => isCancelled;
            set
            {
                isCancelled = value;
                OnPropertyChanged();
            }
        }

        private string narration;
        public string Narration
        {
            get => narration;
            set
            {
                narration = value;
                OnPropertyChanged();
            }
        }

        private string brokerName;
        public string BrokerName
        {
            get => brokerName;
            set
            {
                brokerName = value;
                OnPropertyChanged();
            }
        }

        private string eInvEWayStatus;
        public string EInvEWayStatus
        {
            get => eInvEWayStatus;
            set
            {
                eInvEWayStatus = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// If the name is wrong, a bound column stays stale even though its field changed, because
        /// listeners match on the exact property name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
